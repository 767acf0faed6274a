using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.TPU.Screens.IO;
using Xunit;

namespace Tests
{
	public class IOScreenWindowTests
	{
		private static readonly string[] Config =
		{
			"BUS Local",
			"UNIT Panel Local",
			"SIGNAL doLamp DO Panel common",
			"SIGNAL diStart DI Panel common",
			"SIGNAL doHorn DO Panel",
			"SIGNAL aoFlow AO Panel common 0 500"
		};

		[Fact]
		public void OpeningListsTheMostCommonSignals()
		{
			using (Screen screen = new Screen("io", Config))
			{
				IoScreenViewer viewer = screen.Get<IoScreenViewer>();
				Screen.WaitFor(() => Screen.Shown(viewer).Contains("diStart"));
				List<string> shown = Screen.Shown(viewer);

				Assert.Equal(new[] { "Most common", "1 / 3", "", "Name", "Value", "Type" }, shown.GetRange(0, 6));
				Assert.Equal(new[] { "aoFlow", "diStart", "doLamp" }, new[] { shown[7], shown[11], shown[15] });
				Assert.DoesNotContain("doHorn", shown);
			}
		}
	}
}
