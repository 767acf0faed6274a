/*
 * Drives the IO signal screen end to end. The Jobs tests open the example form over a controller
 * loaded from a written config, and act through Screen with keys, shortcut-bar commands and
 * clicks. Screen.WaitFor pumps messages until the view catches up. The Rules tests instead build
 * an IoScreenController straight from a loaded controller, with no form, and check selection,
 * settability and subscriptions. Some tests change a signal's Blocked or Value on the controller
 * model to see the screen follow.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem;
using DRAVEVIO.Robotics.Paint.Drawing;
using DRAVEVIO.Robotics.Paint.Resources;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.IO;
using Xunit;

namespace Tests
{
	public class IOScreenWindowTests
	{
		/// <summary>
		/// Four signals marked common make Most common, so the page count reads 1 / 4. doDead sits
		/// on the deactivated unit, doHorn lacks common, and aoFlow carries the range 0 to 500 that
		/// the number pad takes as its limits.
		/// </summary>
		private static readonly string[] Config =
		{
			"BUS Local",
			"UNIT Panel Local",
			"UNIT Dead Local Deactivated",
			"SIGNAL doLamp DO Panel common",
			"SIGNAL diStart DI Panel common",
			"SIGNAL doDead DO Dead common",
			"SIGNAL aoFlow AO Panel common 0 500",
			"SIGNAL doHorn DO Panel"
		};

		/// <summary>
		/// Fourteen most common signals, seven with each initial letter: more than the screen shows.
		/// </summary>
		private static readonly string[] Many = new[] { "BUS Local", "UNIT Panel Local" }
			.Concat(Enumerable.Range(0, 14).Select(i => string.Format("SIGNAL {0}{1} DO Panel common", "ab"[i / 7], i % 7)))
			.ToArray();

		private static Screen Open(string[] config)
		{
			Screen screen = new Screen("io", config);
			IoScreenController controller = ScreenController(screen);
			// Waits for the first signal list and an enabled Simulate item, then pumps 200 ms more
			// so pending updates are handled before the test acts.
			Screen.WaitFor(() => controller.Signals.Count > 0 && screen.Window.Menu.GetItem("Simulate").Enabled, 200);
			return screen;
		}

		private static IoScreenController ScreenController(Screen screen)
		{
			// A wrong field name fails with an exception.
			return screen.Field<IoScreenController>("_ioScreenController");
		}

		private static IOSignal Signal(Screen screen, string name)
		{
			// Reads the signal from the controller model itself, across all signals; Single fails
			// if the name is missing or repeated.
			return screen.Controller.IOSystem.GetSignals(IOFilterType.Undefined).Single(signal => signal.Name == name);
		}

		private static IoScreenController Controller(params string[] config)
		{
			// No form is involved; the Rules tests index the selection by the names' alphabetical
			// order, and with two lines three signals already need scrolling.
			IoScreenController controller = new IoScreenController(Screen.Load(config));
			controller.SelectCategory(IoSelection.AllSignals);
			controller.SetVisibleLines(2);
			return controller;
		}

		#region Jobs

		[Fact]
		public void OpeningShowsTheMostCommonSignalsUnderTheHeaders()
		{
			using (Screen screen = Open(Config))
			{
				// Blocking aoFlow before the paint makes its row begin with Sim, while the other
				// rows begin with an empty marker.
				Signal(screen, "aoFlow").Blocked = true;
				// Records the texts of one paint in order: title, page count, an empty text and
				// three headers, then four texts per signal row.
				List<Tuple<string, Brush>> drawn = Screen.Drawn(screen.Get<IoScreenViewer>());
				List<string> shown = drawn.Select(text => text.Item1).ToList();

				Assert.Equal(new[] { "Most common", "1 / 4", "", "Name", "Value", "Type" }, shown.GetRange(0, 6));
				Assert.Equal(new[] { "Sim", "aoFlow", "0.00", "AO", "", "diStart", "0", "DI" }, shown.GetRange(6, 8));
				// doDead is on the deactivated unit; its value Invalid, drawn at index 16, uses
				// the red brush, while doLamp's value at index 20 uses black.
				Assert.Equal(new[] { "", "doDead", "Invalid", "DO", "", "doLamp", "0.00", "DO" }, shown.GetRange(14, 8));
				Assert.Equal(GdiProxy.RedBrush, drawn[16].Item2);
				Assert.Equal(GdiProxy.BlackBrush, drawn[20].Item2);
				Assert.Equal(new[] { 10F, 10F }, new[] { screen.Get<IoScreenViewer>().Font.Size, screen.Get<IoScreenFilterViewer>().Font.Size });
			}
		}

		[Fact]
		public void AnEmptyCategoryShowsThatItHasNoSignals()
		{
			using (Screen screen = Open(Config))
			{
				// Nothing is blocked in a fresh screen, so the viewer draws its notice instead of
				// rows.
				ScreenController(screen).SelectCategory(IoSelection.SimulatedSignals);

				Assert.Contains("Simulated signals: no IO signals", Screen.Shown(screen.Get<IoScreenViewer>()));
			}
		}

		[Fact]
		public void KeysAndClicksMoveTheSelection()
		{
			using (Screen screen = Open(Many))
			{
				IoScreenController controller = ScreenController(screen);
				int visible = controller.VisibleSignals;
				// One Down per visible line walks past the last visible row, so the view scrolls
				// by one: top 1, list starting at a1. A settle time of 0 lets each key follow as
				// soon as the line has moved.
				for (int line = 1; line <= visible; line++)
				{
					screen.Key(Keys.Down);
					Screen.WaitFor(() => controller.SelectedLine == line, 0);
				}
				Screen.WaitFor(() => controller.Signals[0].Name != "a0");
				Assert.Equal(new[] { 1, visible }, new[] { controller.TopSignal, controller.Signals.Count });
				Assert.Equal("a1", controller.Signals[0].Name);

				// Left returns to the first signal; Right goes to the last page, so with, say, 10
				// visible lines the selection is 10 and the top 4.
				screen.Key(Keys.Left);
				Screen.WaitFor(() => controller.SelectedLine == 0 && controller.TopSignal == 0);
				screen.Key(Keys.Right);
				Screen.WaitFor(() => controller.SelectedLine == visible && controller.TopSignal == 14 - visible);

				IoScreenViewer viewer = screen.Get<IoScreenViewer>();
				// The fourth text row maps to the signal at top + 1; a click on the first row,
				// above the signals, leaves the selection unchanged.
				Screen.Click(viewer, 30, viewer.CharHeight * 3 + 2);
				Assert.Equal(14 - visible + 1, controller.SelectedLine);
				Screen.Click(viewer, 30, viewer.CharHeight / 2);
				Assert.Equal(14 - visible + 1, controller.SelectedLine);

				// From a0, ShiftRight reaches b0, the first name with the next initial letter;
				// ShiftLeft from b0 lands on a6; End selects index 13.
				controller.Navigate(NavigationDirection.Home);
				controller.Navigate(NavigationDirection.ShiftRight);
				Assert.Equal("b0", controller.GetSelectedSignalName());
				controller.Navigate(NavigationDirection.ShiftLeft);
				Assert.Equal("a6", controller.GetSelectedSignalName());
				controller.Navigate(NavigationDirection.End);
				Assert.Equal(new[] { 13, 14 - visible }, new[] { controller.SelectedLine, controller.TopSignal });
			}
		}

		[Fact]
		public void TheViewListChoosesTheCategory()
		{
			using (Screen screen = Open(Config))
			{
				IoScreenController controller = ScreenController(screen);
				IoScreenFilterViewer list = screen.Get<IoScreenFilterViewer>();
				IoScreenFilterController filter = screen.Field<IoScreenFilterController>("_ioScreenFilterController");
				// Down moves the list from Most common to All signals; Enter applies it and hides
				// the list, giving all five signals.
				screen.Command("View");
				Assert.True(list.Visible);
				screen.Key(Keys.Down);
				Screen.WaitFor(() => filter.SelectedIoSelection == IoSelection.AllSignals);
				screen.Key(Keys.Enter);
				Screen.WaitFor(() => controller.IoSelection == IoSelection.AllSignals);
				Assert.False(list.Visible);
				Assert.Equal(5, controller.TotalSignalsCounts);

				screen.Command("View");
				// A single click at 2.5 line heights only selects the third entry, Digital inputs.
				// The double-click at 3.5 applies the fourth, Digital outputs: doLamp, doDead and
				// doHorn.
				Screen.WaitFor(() => list.Height > 5 * list.CharHeight);
				Screen.Click(list, 10, list.CharHeight * 5 / 2);
				Assert.Equal(IoSelection.DigitalInputs, filter.SelectedIoSelection);
				Screen.Click(list, 10, list.CharHeight * 7 / 2, "OnDoubleClick");
				Screen.WaitFor(() => controller.IoSelection == IoSelection.DigitalOutputs);
				Assert.Equal(3, controller.TotalSignalsCounts);

				screen.Command("View");
				filter.SetVisibleLines(4);
				screen.Key(Keys.Up);
				Screen.WaitFor(() => list.Height < 5 * list.CharHeight);
				Screen.Click(list, 10, list.CharHeight / 2);
				Assert.Equal(IoSelection.GroupsInput, filter.SelectedIoSelection);
				// Closing while the list is open hides only the list; the form stays shown.
				screen.Form.Close();
				Assert.False(list.Visible);
				Assert.True(screen.Form.Visible);
			}
		}

		[Fact]
		public void SetWritesTheSelectedSignal()
		{
			using (Screen screen = Open(Config))
			{
				TpuShortcutBar menu = screen.Window.Menu;
				TpuPopupNumPad pad = TpuPopupNumPad.Instance;
				// aoFlow is first, and Enter opens the number pad with its configured limits.
				Assert.Equal("123...", menu.GetItem("SetValue").Text);
				screen.Key(Keys.Enter);
				Screen.WaitFor(() => pad.Visible);
				Assert.Equal(new[] { 0.0, 500 }, new[] { pad.Min, pad.Max });
				pad.Value = 42;
				pad.Controls.OfType<Button>().Single(button => button.Text == "OK").PerformClick();
				Screen.WaitFor(() => Signal(screen, "aoFlow").Value == 42);

				// diStart is an input: the value item reads 1 and both set items are disabled.
				screen.Key(Keys.Down);
				Screen.WaitFor(() => menu.GetItem("SetValue").Text == "1" && !menu.GetItem("Set0").Enabled && !menu.GetItem("SetValue").Enabled);
				screen.Key(Keys.Down);
				Screen.WaitFor(() => ScreenController(screen).SelectedLine == 2, 0);
				screen.Key(Keys.Down);
				Screen.WaitFor(() => menu.GetItem("Set0").Enabled && menu.GetItem("SetValue").Enabled);
				IOSignal lamp = Signal(screen, "doLamp");
				// On doLamp each command writes at once: SetValue gives 1, Set0 gives 0, and Enter
				// then gives 1 again.
				screen.Command("SetValue");
				Assert.Equal(1, lamp.Value);
				screen.Command("Set0");
				Assert.Equal(0, lamp.Value);
				screen.Key(Keys.Enter);
				Assert.Equal(1, lamp.Value);
			}
		}

		[Fact]
		public void SimulateTogglesTheSelectedSignal()
		{
			using (Screen screen = Open(Config))
			{
				IoScreenController controller = ScreenController(screen);
				TpuShortcutBar menu = screen.Window.Menu;
				// Simulating the input selects the item, enables Set0 and blocks the signal in the
				// model, making it the only simulated signal.
				screen.Key(Keys.Down);
				Screen.WaitFor(() => controller.GetSelectedSignalName() == "diStart" && !menu.GetItem("Set0").Enabled);
				screen.Command("Simulate");
				Screen.WaitFor(() => menu.GetItem("Simulate").Selected && menu.GetItem("Set0").Enabled);
				Assert.True(Signal(screen, "diStart").Blocked);

				controller.SelectCategory(IoSelection.SimulatedSignals);
				Assert.Equal(new[] { "diStart" }, controller.Signals.Select(signal => signal.Name));
			}
		}

		[Fact]
		public void AValueChangedOnTheControllerIsShown()
		{
			using (Screen screen = Open(Config))
			{
				// TextDrawn is a static event, so the handler is removed afterwards to stop it
				// recording in later tests.
				List<string> painted = new List<string>();
				Action<string, Brush, Rectangle> record = (text, brush, rect) => painted.Add(text);
				Drawing.TextDrawn += record;
				Signal(screen, "doLamp").Value = 1;
				Screen.WaitFor(() => painted.Contains("1.00"));
				Drawing.TextDrawn -= record;
			}
		}

		[Fact]
		public void TextsAreReadAgainAfterTheLanguageChanges()
		{
			using (Screen screen = Open(Config))
			{
				IoScreenController controller = ScreenController(screen);
				Assert.Equal("Name", controller.GetHeaderNameText());
				// New resources alone keep the cached header; only the language change makes the
				// controller read it again, and these resources then give HeaderName.
				controller.SetResources(new Resources(typeof(object)));
				Assert.Equal("Name", controller.GetHeaderNameText());

				ResourceManager.Instance.Language = Language.German;
				Assert.Equal("HeaderName", controller.GetHeaderNameText());
			}
		}

		#endregion

		#region Rules

		/// <summary>
		/// Traced: doOk is settable only in Manual with motors off, and motors on or Auto restrict
		/// it. doNone and doDead are restricted in their rows, doAuto is settable in Auto, and the
		/// input diIn is neither settable nor restricted.
		/// </summary>
		[Theory]
		[InlineData("doOk", "Manual", "MotorsOff", true, false)]
		[InlineData("doOk", "Manual", "MotorsOn", false, true)]
		[InlineData("doNone", "Manual", "MotorsOff", false, true)]
		[InlineData("doOk", "Auto", "MotorsOff", false, true)]
		[InlineData("doAuto", "Auto", "MotorsOff", true, false)]
		[InlineData("doDead", "Manual", "MotorsOff", false, true)]
		[InlineData("diIn", "Manual", "MotorsOff", false, false)]
		public void ASignalIsSettableOnlyWhereNothingRestrictsIt(string name, string mode, string state, bool settable, bool restricted)
		{
			IoScreenController controller = Controller("MODE " + mode, "STATE " + state, "BUS Local", "UNIT Panel Local",
				"UNIT Dead Local Deactivated", "SIGNAL diIn DI Panel", "SIGNAL doAuto DO Panel auto", "SIGNAL doDead DO Dead",
				"SIGNAL doNone DO Panel none", "SIGNAL doOk DO Panel");
			// Because the array follows the shown order, a name's index is its line.
			controller.SetSelectedLine(Array.IndexOf(new[] { "diIn", "doAuto", "doDead", "doNone", "doOk" }, name));

			Assert.Equal(new[] { settable, restricted }, new[] { controller.IsSelectedSignalSettable(), controller.IsSelectedSignalRestricted() });
		}

		[Fact]
		public void NavigateStopsAtBothEndsOfTheList()
		{
			IoScreenController controller = Controller("BUS Local", "UNIT Panel Local", "SIGNAL a DO Panel", "SIGNAL b DO Panel", "SIGNAL c DO Panel");
			// With three signals on two lines, Up at the top stays at 0, 0. ScrollPageDown then
			// Down reaches signal 2 with top 1, and ScrollPageUp returns to 0, 0.
			controller.Navigate(NavigationDirection.Up);
			Assert.Equal(new[] { 0, 0 }, new[] { controller.SelectedLine, controller.TopSignal });
			controller.Navigate(NavigationDirection.ScrollPageDown);
			controller.Navigate(NavigationDirection.Down);
			Assert.Equal(new[] { 2, 1 }, new[] { controller.SelectedLine, controller.TopSignal });
			controller.Navigate(NavigationDirection.ScrollPageUp);
			Assert.Equal(new[] { 0, 0 }, new[] { controller.SelectedLine, controller.TopSignal });
		}

		[Fact]
		public void SignalsInBothTheOldAndTheNewViewStaySubscribed()
		{
			IoScreenController controller = Controller("BUS Local", "UNIT Panel Local", "SIGNAL a DO Panel", "SIGNAL b DO Panel", "SIGNAL c DO Panel");
			Func<string, object> field = name => typeof(IoScreenController).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
			// After each switch between two and three lines, and once both private flags are
			// clear, every shown signal must be subscribed, including those kept from the previous
			// view.
			for (int change = 0; change < 100; change++)
			{
				controller.SetVisibleLines(2 + change % 2);
				Screen.WaitFor(() => !(bool)field("_unsubAllRunning") && !(bool)field("_addSubRunning"), 0);
				Assert.Empty(controller.Signals.Except((List<IOSignal>)field("_subscribedList")));
			}
		}

		[Fact]
		public void TheViewListWrapsRoundBothWays()
		{
			IoScreenFilterController filter = new IoScreenFilterController(null, null);
			filter.SetVisibleLines(4);
			filter.Navigate(NavigationDirection.UP);
			Assert.Equal(IoSelection.SimulatedSignals, filter.SelectedIoSelection);
			Assert.Equal(6, filter.TopLine);
			filter.Navigate(NavigationDirection.DOWN);
			Assert.Equal(IoSelection.MostCommon, filter.SelectedIoSelection);
			Assert.Equal(0, filter.TopLine);
		}

		#endregion
	}
}
