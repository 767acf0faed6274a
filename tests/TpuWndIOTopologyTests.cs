using System.Linq;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using Xunit;

namespace Tests
{
	public class TpuWndIOTopologyTests
	{
		private static readonly string[] Config =
		{
			"BUS Local",
			"UNIT Panel Local",
			"UNIT Board10 Local Inible",
			"BUS DeviceNet",
			"UNIT Pump DeviceNet Deactivated NotPresent"
		};

		[Fact]
		public void OpeningListsEachBusWithItsUnits()
		{
			using (Screen screen = new Screen("topology", Config))
			{
				TpuPropertyGrid grid = screen.Get<TpuPropertyGrid>();
				Screen.WaitFor(() => grid.Items.Count == 2);

				Assert.Equal(new[] { "Local: Panel Board10", "DeviceNet: Pump" },
					grid.Items.Select(bus => bus.Name + ":" + string.Concat(bus.Children.Select(unit => " " + unit.Name))));
			}
		}
	}
}
