/*
 * Shows the controller's IO buses as top-level rows of a property grid, with each bus's units as
 * child rows coloured by physical state, and lets the user toggle the selected unit's logical
 * state. TpuInitializeData builds the grid and subscribes to every bus and unit Changed event;
 * TpuDeinitializeData removes the same handlers, so the two calls belong in pairs. All grid
 * changes made from BuildPropertyGrid and the change handlers are posted with BeginInvoke, so they
 * run on the control's thread in the order they were posted. A bus or unit change rebuilds the row
 * items from their Tag objects and carries over each row's expansion and the selection.
 */
using System;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.IO
{
	/// <summary>
	/// IO topology window.
	/// </summary>
	public partial  class TpuWndIOTopology 
		: TpuWindowBaseRobot
{
		#region Construction
		
		/// <summary>
		/// A constructor method for this class instance.
		/// </summary>
		public TpuWndIOTopology() : base()
		{
			InitializeComponent();
		}
		
		#endregion
		#region Data management methods
		
		/// <summary>
		/// A method to initialize all TPU data, i.e., all data that may change
		/// when the underlying module(s) are changed.
		/// </summary>
		/// <returns>Always null.</returns>
		protected override object TpuInitializeData()
		{
			base.TpuInitializeData();
			BuildPropertyGrid();
			
			return null;
		}
		
		/// <summary>
		/// A method to deinitialize all TPU data.
		/// </summary>
		protected override void TpuDeinitializeData()
		{
			base.TpuDeinitializeData();
			
			// Removal works with new delegate instances because delegates compare equal by target
			// and method, so these match the handlers added in BuildPropertyGrid.
			foreach (Bus bus in Controller.IOSystem.Buses)
			{
				bus.Changed -= new Handler<Bus>(bus_Changed);
				
				foreach (Unit unit in bus.Units)
				{
					unit.Changed -= new Handler<Unit>(unit_Changed);
				}
			}
		}
		
		/// <summary>
		/// Build the property grid with all buses and their units.
		/// </summary>
		private void BuildPropertyGrid()
		{
			// The clear is queued, not run directly, so it runs before the queued adds below and
			// the grid ends up holding only the current buses.
			BeginInvoke(new GuiDelegate(() => propertyGrid.Items.Clear()));
			
			TpuPropertyItem tpuPropertyItemUnit;
			
			foreach (Bus bus in Controller.IOSystem.Buses)
			{
				bus.Changed += new Handler<Bus>(bus_Changed);
				TpuPropertyItem tpuPropertyItem = new TpuPropertyItem(bus.Name, bus.LogicalState.ToString(), bus.PhysicalState.ToString());
				// Tag keeps the Bus so that UpdatePropertyGrid can rebuild this row from its
				// current state.
				tpuPropertyItem.Tag = bus;
				
				foreach (Unit unit in bus.Units)
				{
					unit.Changed += new Handler<Unit>(unit_Changed);
					tpuPropertyItemUnit = new TpuPropertyItem(unit.Name, unit.LogicalState.ToString(), unit.PhysicalState.ToString());
					// Unit colour and expansion depend on physical state, e.g. a Removed unit gets
					// yellow and is expanded. NotPresentChangedId is collapsed. Any unlisted state
					// keeps the item's default brush and expansion.
					switch (unit.PhysicalState)
					{
        				case RobIOUnitPhysicalState.Inible:
        					tpuPropertyItemUnit.BackgroundBrush = new SolidBrush(Color.Red);
        					tpuPropertyItemUnit.Expanded = true;
        					break;
        				case RobIOUnitPhysicalState.Inhibited:
        				case RobIOUnitPhysicalState.Removed:
        					tpuPropertyItemUnit.BackgroundBrush = new SolidBrush(Color.Yellow);
        					tpuPropertyItemUnit.Expanded = true;
        					break;
        				case RobIOUnitPhysicalState.NotPresent:
        				case RobIOUnitPhysicalState.NotPresentBeenPresent:
        				case RobIOUnitPhysicalState.SettingParameters:
        				case RobIOUnitPhysicalState.SimulatedInputAndOutput:
        					tpuPropertyItemUnit.BackgroundBrush = new SolidBrush(Color.LightGray);
        					tpuPropertyItemUnit.Expanded = true;
        					break;
	                    case RobIOUnitPhysicalState.NotPresentChangedId:
		                    tpuPropertyItemUnit.Expanded = false; 
		                    break;
	                }
					
					tpuPropertyItemUnit.Tag = unit;
					tpuPropertyItem.Children.Add(tpuPropertyItemUnit);
				}

				// tpuPropertyItem is declared inside the loop, so each queued lambda adds its own
				// bus row, not the last one.
				BeginInvoke(new GuiDelegate(() => propertyGrid.Items.Add(tpuPropertyItem)));
			}

			// Queued after every add, so the redraw and root selection see the full list.
			BeginInvoke(new GuiDelegate(() =>
			                            {
			                            	propertyGrid.Invalidate();
											propertyGrid.SelectRoot();
			                            }));
		}
		
		private void UpdatePropertyGrid(Bus bus, Unit unit)
		{
			// Rows are rebuilt in order until the row named like the changed bus. For buses A, B
			// and C with B changed, A and B are rebuilt and C is left as is. A unit change passes
			// a null bus, so every row is rebuilt.
			for(int i= 0; i < propertyGrid.Items.Count; i++)
			{
				TpuPropertyItem		tpuPropertyItem = null,
									tpuPropertyItemUnit = null;
				Bus tpuBus = propertyGrid.Items[i].Tag as Bus;
				if (tpuBus != null)
				{
					// The replacement item takes the bus's current states and keeps the old row's
					// expansion and Tag.
					tpuPropertyItem = new TpuPropertyItem(tpuBus.Name, tpuBus.LogicalState.ToString(), tpuBus.PhysicalState.ToString());
					tpuPropertyItem.Expanded = propertyGrid.Items[i].Expanded;
					tpuPropertyItem.Tag = propertyGrid.Items[i].Tag;
					
					for (int j = 0; j < propertyGrid.Items[i].Children.Count; j ++)
					{
						Unit tpuUnit = propertyGrid.Items[i].Children[j].Tag as Unit;
						tpuPropertyItemUnit = new TpuPropertyItem(tpuUnit.Name, tpuUnit.LogicalState.ToString(), tpuUnit.PhysicalState.ToString());
						// Unlike BuildPropertyGrid, unlisted states get a white brush, so a unit
						// that leaves a flagged state loses its colour. Expansion comes from the
						// old row, not from the state.
						switch (tpuUnit.PhysicalState)
						{
        					case RobIOUnitPhysicalState.Inible:
        						tpuPropertyItemUnit.BackgroundBrush = new SolidBrush(Color.Red);
        						break;
        					case RobIOUnitPhysicalState.Inhibited:
        					case RobIOUnitPhysicalState.Removed:
        						tpuPropertyItemUnit.BackgroundBrush = new SolidBrush(Color.Yellow);
        						break;
        					case RobIOUnitPhysicalState.NotPresent:
        					case RobIOUnitPhysicalState.NotPresentBeenPresent:
        					case RobIOUnitPhysicalState.SettingParameters:
        					case RobIOUnitPhysicalState.SimulatedInputAndOutput:
        						tpuPropertyItemUnit.BackgroundBrush = new SolidBrush(Color.LightGray);
        						break;
        					default:
        						tpuPropertyItemUnit.BackgroundBrush = new SolidBrush(Color.White);
        						break;
        				}
						
						tpuPropertyItemUnit.Expanded = propertyGrid.Items[i].Children[j].Expanded;					
						tpuPropertyItemUnit.Tag = propertyGrid.Items[i].Children[j].Tag;
						// Selection is matched by reference to the old child and moved to its
						// replacement, so it stays on the same unit.
						if (propertyGrid.Selection == propertyGrid.Items[i].Children[j])
							propertyGrid.Selection = tpuPropertyItemUnit;
						tpuPropertyItem.Children.Add(tpuPropertyItemUnit);
					}
				}
				// selection.Name <=> tpuPropertyItem.Name
				ITpuPropertyItem selection = propertyGrid.Selection;
				if (selection == propertyGrid.Items[i])
					propertyGrid.Selection = tpuPropertyItem;
				propertyGrid.Items[i] = tpuPropertyItem;
				if(selection.Name.Equals(tpuPropertyItem.Name, StringComparison.OrdinalIgnoreCase))
				{
					propertyGrid.EnsureSelectionIsVisible();
				}
				
				// Bus names are compared without regard to case.
				if (bus != null && bus.Name.Equals(tpuBus.Name, StringComparison.OrdinalIgnoreCase))
				{
					break;
				}
			}
			propertyGrid.Invalidate();
		}
		#endregion
		
		#region Event handlers (bus/unit signals)
		
		private void unit_Changed(Unit sender)
		{
			// The handler only queues the update, so the grid is changed on the control's thread.
			// A null bus makes the update rebuild every row.
			BeginInvoke(new GuiDelegate(() => UpdatePropertyGrid(null, sender)));
		}
		
		private void bus_Changed(Bus sender)
		{
			BeginInvoke(new GuiDelegate(() => UpdatePropertyGrid(sender, null)));
		}
		
		#endregion
		#region BaseTpuWindow overrides
		
		/// <summary>
		/// Called when the TPU button bar has acquired a ButtonBar_ButtonClick event.
		/// </summary>
		/// <param name="sender">The event source.</param>
		public override void OnTpuCommand(TpuShortcutBar.TpuShortcut sender)
		{
			base.OnTpuCommand(sender);
			
			// Only "SetLState" is handled here; other commands are left to the base class.
			switch (sender.ID)
			{
				case "SetLState":
					ITpuPropertyItem item = propertyGrid.Selection;
					// Acts only when the selected row is a unit row; bus rows and an empty
					// selection are ignored.
					if ((item != null) && (item.Tag is Unit))
					{
						ToggleUnitLogicalState(item.Tag as Unit);
					}
					break;
			}
		}
		
		/// <summary>
		/// Activated becomes Deactivated, and any other logical state becomes Activated. The result
		/// of SetLogicalState is returned but OnTpuCommand does not use it.
		/// </summary>
		private bool ToggleUnitLogicalState(Unit unit)
		{
			if (unit.LogicalState == RobIOUnitLogicalState.Activated)
				return unit.SetLogicalState(RobIOUnitLogicalState.Deactivated);
			return unit.SetLogicalState(RobIOUnitLogicalState.Activated);
		}
		
		#endregion
	}
	
	#region Sub classes
	
	/// <summary>
	/// A type to specify which signal type to show.
	/// </summary>
	public enum IoSelection : int
	{
		/// <summary>
		/// Values count up from 0, so AllSignals is 1 and SimulatedSignals is 9.
		/// </summary>
		MostCommon = 0,
		AllSignals,
		DigitalInputs,
		DigitalOutputs,
		AnalogInputs,
		AnalogOutputs,
		GroupsInput,
		GroupsOutput,
		SafetySignals,
		SimulatedSignals
	}
	
	/// <summary>
	/// A direction to move the selection in; the upper-case names are aliases of the others.
	/// </summary>
	public enum NavigationDirection : int
	{
		/// <summary>
		/// None is 0 and Up through ShiftRight are 1 to 8. The aliases share those values, e.g.
		/// LEFT equals ScrollPageUp (3), so ToString on a shared value may return either name.
		/// </summary>
		None = 0,
		Up,
		Down,
		ScrollPageUp,
		ScrollPageDown,
		Home,
		End,
		ShiftLeft,
		ShiftRight,
		UP = Up,
		DOWN = Down,
		LEFT = ScrollPageUp,
		RIGHT = ScrollPageDown,
		START = Home,
		END = End,
		SHIFTLEFT = ShiftLeft,
		SHIFTRIGHT = ShiftRight
	}
	#endregion
}
