/*
 * Checks the IO topology screen: a property grid with one row per bus and its units beneath, plus
 * a flat items control over the same model. Each test opens the example form over the config below
 * and waits for the grid to fill. It then changes unit states by command or on the controller
 * model. Finally it reads back row texts, background colours, selection and expansion, or the
 * event fields left after closing.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.IO;
using Xunit;

namespace Tests
{
	public class TpuWndIOTopologyTests
	{
		/// <summary>
		/// Panel has no physical state given, Board10 and Board11 carry Inible and Removed, and
		/// Pump starts deactivated and not present.
		/// </summary>
		private static readonly string[] Config =
		{
			"BUS Local",
			"UNIT Panel Local",
			"UNIT Board10 Local Inible",
			"UNIT Board11 Local Removed",
			"BUS DeviceNet",
			"UNIT Pump DeviceNet Deactivated NotPresent"
		};

		private static TpuPropertyGrid Open(Screen screen)
		{
			TpuPropertyGrid grid = screen.Get<TpuPropertyGrid>();
			// Ready once both bus rows exist and a row is selected.
			Screen.WaitFor(() => grid.Items.Count == 2 && grid.Selection != null);
			return grid;
		}

		private static TpuPropertyItem Row(TpuPropertyGrid grid, int bus, int unit = -1)
		{
			// A unit index below zero means the bus row itself.
			return (TpuPropertyItem)(unit < 0 ? grid.Items[bus] : grid.Items[bus].Children[unit]);
		}

		private static string Text(TpuPropertyItem row)
		{
			return string.Join(" ", row.Name, row.Value, row.Value2);
		}

		private static Color Colour(TpuPropertyItem row)
		{
			return ((SolidBrush)row.BackgroundBrush).Color;
		}

		#region Jobs

		[Fact]
		public void OpeningListsEachBusWithItsUnits()
		{
			using (Screen screen = new Screen("topology", Config))
			{
				TpuPropertyGrid grid = Open(screen);

				Assert.Equal(new[] { "Local: Panel Board10 Board11", "DeviceNet: Pump" },
					grid.Items.Select(bus => bus.Name + ":" + string.Concat(bus.Children.Select(unit => " " + unit.Name))));
				// A bus given no states reads Activated Running.
				Assert.Equal("Local Activated Running", Text(Row(grid, 0)));
				Assert.Equal("Pump Deactivated NotPresent", Text(Row(grid, 1, 0)));
			}
		}

		[Fact]
		public void SetLStateTogglesTheSelectedUnit()
		{
			using (Screen screen = new Screen("topology", Config))
			{
				TpuPropertyGrid grid = Open(screen);
				// SetLState flips the selected unit's logical state, and the selection stays on
				// the row at that position; for Pump the change reaches the controller model too.
				grid.Selection = Row(grid, 0, 0);
				screen.Command("SetLState");
				Screen.WaitFor(() => Row(grid, 0, 0).Value == "Deactivated");
				Assert.Same(Row(grid, 0, 0), grid.Selection);
				screen.Command("SetLState");
				Screen.WaitFor(() => Row(grid, 0, 0).Value == "Activated");

				grid.Selection = Row(grid, 1, 0);
				screen.Command("SetLState");
				Screen.WaitFor(() => Row(grid, 1, 0).Value == "Activated");
				Assert.Equal(RobIOUnitLogicalState.Activated, screen.Controller.IOSystem.Buses[1].Units[0].LogicalState);
			}
		}

		[Fact]
		public void AStateChangedOnTheControllerIsShownAnew()
		{
			using (Screen screen = new Screen("topology", Config))
			{
				TpuPropertyGrid grid = Open(screen);
				Bus local = screen.Controller.IOSystem.Buses[0];
				grid.Items[0].Expanded = true;

				// A physical state changed on the model repaints the rows: Board10 turns yellow
				// for Inhibited, and Panel, brushless after opening, becomes white. A bus change
				// keeps its row expanded.
				local.Units[1].PhysicalState = RobIOUnitPhysicalState.Inhibited;
				Screen.WaitFor(() => Row(grid, 0, 1).Value2 == "Inhibited");
				Assert.Equal(new[] { Color.White, Color.Yellow }, new[] { Colour(Row(grid, 0, 0)), Colour(Row(grid, 0, 1)) });

				local.PhysicalState = RobIOUnitPhysicalState.NotPresent;
				Screen.WaitFor(() => Row(grid, 0).Value2 == "NotPresent");
				Assert.True(grid.Items[0].Expanded);
			}
		}

		[Fact]
		public void ClosingUnsubscribesFromEveryBusAndUnit()
		{
			using (Screen screen = new Screen("topology", Config))
			{
				Open(screen);
				screen.Form.Close();

				// The Changed backing fields hold the event handlers, so null on every bus and
				// unit means closing removed each subscription.
				FieldInfo busChanged = typeof(IOUnitStates<Bus>).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Instance);
				FieldInfo unitChanged = typeof(IOUnitStates<Unit>).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Instance);
				Assert.All(screen.Controller.IOSystem.Buses, bus => Assert.Null(busChanged.GetValue(bus)));
				Assert.All(screen.Controller.IOSystem.Buses.SelectMany(bus => bus.Units), unit => Assert.Null(unitChanged.GetValue(unit)));
			}
		}

		[Fact]
		public void TheItemsControlShowsEachBusAndUnit()
		{
			using (Screen screen = new Screen("items", Config))
			{
				TpuIOPropertyItem items = screen.Get<TpuIOPropertyItem>();

				// The items control lists each bus before its units in one flat list.
				Assert.Equal(new[] { "Local", "Panel", "Board10", "Board11", "DeviceNet", "Pump" }, items.Items.Select(item => item.Name));
				Assert.Equal("Deactivated", items.GetValue(items.Items[5]));
				Assert.Equal("Inible", ((TpuPropertyItem)items.Items[2]).Value2);
				items.CollapseAll();
				Assert.DoesNotContain(items.Items, item => item.Expanded);
			}
		}

		#endregion

		#region Rules

		[Fact]
		public void AUnitRowIsColouredByItsPhysicalState()
		{
			using (Screen screen = new Screen("topology", Config))
			{
				TpuPropertyGrid grid = Open(screen);

				// Panel has no brush, while Inible shows red, Removed yellow and NotPresent light
				// gray.
				Assert.Null(Row(grid, 0, 0).BackgroundBrush);
				Assert.Equal(new[] { Color.Red, Color.Yellow, Color.LightGray },
					new[] { Colour(Row(grid, 0, 1)), Colour(Row(grid, 0, 2)), Colour(Row(grid, 1, 0)) });
			}
		}

		#endregion
	}
}
