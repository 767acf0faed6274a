/*
 * Shows the robot controller's I/O signals and lets the user navigate, set and simulate them from
 * the pendant keys and shortcut bar. The window owns two models: a signal-list controller that
 * does the reads and writes, and a filter controller whose list of categories decides which
 * signals the list shows. A boolean flag records whether the filter overlay is open, and it
 * decides whether navigation and Enter go to the filter or to the signal list. Model work runs on
 * thread-pool threads. Shortcut-bar changes are marshalled back to the UI thread with BeginInvoke.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.IO
{
  [Guid("3B6A5FAF-DAA1-45A6-9E26-F38589609926")]
  public partial class IOScreenWindow : TpuWindowBaseRobot
  {
    /// <summary>
    /// Created on first activation and kept across later activations; the filter controller reads
    /// categories from the signal controller passed to it.
    /// </summary>
    IoScreenController _ioScreenController;
    IoScreenFilterController _ioScreenFilterController;
    /// <summary>
    /// Mirrors the filter viewer's visibility, because ToggleVisible returns the new state. It is
    /// read by key handling, by window closing and by the Enter handler.
    /// </summary>
    bool _ioScreenFilterVisible;

    public IOScreenWindow()
    {
      InitializeComponent();
    }

    #region FormActive

    /// <summary>
    /// Each activation starts with the filter overlay hidden and the flag cleared, so the pair
    /// stays in step.
    /// </summary>
    protected override void TpuActivate()
    {
      base.TpuActivate();

      // Instantiate / migrate corresponding model instances

      if (null == _ioScreenController)
      {
        _ioScreenController = new IoScreenController(this.Controller);
      }

      if (null == _ioScreenFilterController)
      {
        _ioScreenFilterController = new IoScreenFilterController(_ioScreenController, this.Resources);
      }

      // Do not start with the select mode

      if (null != this.IoScreenFilterViewer)
      {
        this.IoScreenFilterViewer.Visible = false;
      }

      _ioScreenFilterVisible = false;

    }
    #endregion

    /// <summary>
    /// Uses the controllers that TpuActivate creates, and subscribes the two handlers that
    /// TpuDeinitializeData later removes.
    /// </summary>
    protected override object TpuInitializeData()
    {
      // Ensure that the common initialization procedures for the robotbase are called
      base.TpuInitializeData();

      this.IoScreenViewer.SetIoScreenController(_ioScreenController);

      _ioScreenController.ModelUpdated += new EventHandler(_ioScreenController_ModelUpdated);
      _ioScreenFilterController.OnEnter += new EventHandler(_ioScreenFilterController_OnEnter);

      // Calling the Enter handler directly loads the category selected in the filter (index 0
      // after construction). The flag is false here, so only the category load runs.
      _ioScreenFilterController_OnEnter(null, new EventArgs());

      return null;
    }

    /// <summary>
    /// While the filter is open, a close request instead runs the View command, which hides the
    /// filter, and the window stays open.
    /// </summary>
    public override bool TpuCanCloseWindow()
    {
      if (_ioScreenFilterVisible)
      {
        OnTpuCommand(GetTpuShortcutView());
        Menu.Reset();
        this.Menu.Invalidate();
        return false;
      }

      return base.TpuCanCloseWindow();
    }

    /// <summary>
    /// Hides the filter if it is shown. The category load then goes to a pool thread so the UI
    /// thread is not blocked while signals are fetched.
    /// </summary>
    void _ioScreenFilterController_OnEnter(object sender, EventArgs e)
    {
      if (_ioScreenFilterVisible)
      {
        _ioScreenFilterVisible = this.IoScreenFilterViewer.ToggleVisible();
      }
      ThreadPool.QueueUserWorkItem(delegate
      {
        _ioScreenController.SelectCategory(_ioScreenFilterController.SelectedIoSelection);
      });

    }

    void _ioScreenController_ModelUpdated(object sender, EventArgs e)
    {
      // Post it to a separate thread to assure it is processed last

      ThreadPool.QueueUserWorkItem(delegate
      {
        UpdateMenu();
      });
    }


    /// <summary>
    /// Runs on a pool thread and queries the controller there, then applies the results to the
    /// shortcuts on the UI thread. With no selected signal, Set0, SetValue and Simulate are all
    /// disabled.
    /// </summary>
    private void UpdateMenu()
    {
      if (!_ioScreenController.IsThereASelectedSignal())
      {
        BeginInvoke(new Handler(delegate
        {
          try
          {
            TpuShortcutBar.TpuShortcut shortcutSetValue = GetTpuShortcutSetValue();
            if (null != shortcutSetValue)
            {
              shortcutSetValue.Enabled = false;
            }
            TpuShortcutBar.TpuShortcut shortcutSimulate = GetTpuShortcutSimulate();
            if (null != shortcutSimulate)
            {
              shortcutSimulate.Enabled = false;
            }
            TpuShortcutBar.TpuShortcut shortcutSet0 = GetTpuShortcutSet0();
            if (null != shortcutSet0)
            {
              shortcutSet0.Enabled = false;
            }
          }
          catch (Exception ex)
          {
            Log.Exception(ex);
          }
        }));

        return;
      }

      bool isSignalDigital = _ioScreenController.IsSelectedSignalDigital();
      bool isSelectedSignalBlocked = _ioScreenController.IsSelectedSignalBlocked();
      bool isSignalQualityGood = _ioScreenController.IsSelectedSignalQualityGood();

      // Set0 and SetValue are enabled only for settable signals. SetValue reads "1" for digital
      // signals and "123..." otherwise. The Simulate pressed state follows the blocked state only
      // when signal quality is good, and is left unchanged otherwise.
      BeginInvoke(new Handler(delegate
        {
          GetTpuShortcutSet0().Enabled = _ioScreenController.IsSelectedSignalSettable();

          GetTpuShortcutSetValue();
          if (isSignalDigital)
          {
            this.GetTpuShortcutSetValue().Text = "1";
          }
          else
          {
            this.GetTpuShortcutSetValue().Text = "123...";
          }
          this.GetTpuShortcutSetValue().Invalidate();
          this.GetTpuShortcutSetValue().Enabled = _ioScreenController.IsSelectedSignalSettable();

          GetTpuShortcutSimulate().Enabled = !_ioScreenController.IsSelectedSignalRestricted();
          if (isSignalQualityGood)
          {
            GetTpuShortcutSimulate().Selected = isSelectedSignalBlocked;
          }
          
        }));
    }

    private TpuShortcutBar.TpuShortcut GetTpuShortcutSet0()
    {
      return Menu.GetItem("Set0");
    }

    private TpuShortcutBar.TpuShortcut GetTpuShortcutSetValue()
    {
      return Menu.GetItem("SetValue");
    }

    private TpuShortcutBar.TpuShortcut GetTpuShortcutSimulate()
    {
      return Menu.GetItem("Simulate");
    }

    private TpuShortcutBar.TpuShortcut GetTpuShortcutView()
    {
      return Menu.GetItem("View");
    }

    /// <summary>
    /// Removing a newly built delegate works because delegate equality compares target and method,
    /// so the subscriptions from TpuInitializeData are undone.
    /// </summary>
    protected override void TpuDeinitializeData()
    {
      _ioScreenFilterController.OnEnter -= new EventHandler(_ioScreenFilterController_OnEnter);
      _ioScreenController.ModelUpdated -= new EventHandler(_ioScreenController_ModelUpdated);
      this.IoScreenViewer.SetIoScreenController(null);
    }

    protected override void TpuInitializeDataFinished(Object data)
    {
      base.TpuInitializeDataFinished(data);

      // Uses the integer quotient of viewer height by character height, minus two. For example, a
      // height of 192 with a character height of 16 gives 12 - 2 = 10 visible lines.
      int lines = (int)Math.Ceiling((double)(this.IoScreenViewer.Height / this.IoScreenViewer.CharHeight)) - 2;

      _ioScreenController.SetVisibleLines(lines);
      _ioScreenController.SetResources(Resources);

      this.IoScreenFilterViewer.SetIoScreenFilterController(_ioScreenFilterController);
    }

    /// <summary>
    /// CAP is treated the same as SHIFT.
    /// </summary>
    bool IsShiftPressed()
    {
      return TpuKeyPressed(enumKeys.SHIFT) || TpuKeyPressed(enumKeys.CAP);
    }

    /// <summary>
    /// The base class gets the key first. After that every key is reported as handled, because the
    /// method always returns true.
    /// </summary>
    protected override bool OnTpuKeyChar(TpuKeyEventArgs tpuKey)
    {
      if (base.OnTpuKeyChar(tpuKey))
        return true;

      // Starts at the enum's default value, and navigation is dispatched only if a case below
      // changed it.
      NavigationDirection direction = new NavigationDirection();

      switch (tpuKey.KeyData)
      {
        case enumKeys.RIGHT:
          if (IsShiftPressed())
          {
            direction = NavigationDirection.SHIFTRIGHT;
          } else
            direction = NavigationDirection.RIGHT;
          break;
        case enumKeys.LEFT:
          if (IsShiftPressed())
          {
            direction = NavigationDirection.SHIFTLEFT;
          } else
            direction = NavigationDirection.LEFT;
          break;

        case enumKeys.MENUUP:

          if (IsShiftPressed())
          {
            direction = NavigationDirection.START;
          }
          else
            direction = NavigationDirection.UP;

          break;

        case enumKeys.MENUDOWN:

          if (IsShiftPressed())
          {
            direction = NavigationDirection.END;
          }
          else
            direction = NavigationDirection.DOWN;

          break;

        // With the filter open, Enter fires OnEnter, which closes the filter and loads the chosen
        // category. Otherwise, settable digital signals toggle, and settable analog or group
        // signals open a number pad bounded by the signal's min and max.
        case enumKeys.TPUENTER:

          if (_ioScreenFilterVisible)
          {
            _ioScreenFilterController.CallOnEnter();
          }
          else if (IsShiftPressed()) // SHIFT+Enter
          {
            OnTpuCommand(Menu.GetItem("Edit.Value"));
          }
          else
          {
            if (_ioScreenController.IsSelectedSignalDigital())
            {
              if (_ioScreenController.IsSelectedSignalSettable())
              {
                _ioScreenController.ToggleDigitalValue();
              }
            }
            // Accept analog and group output
            if ((_ioScreenController.IsSelectedSignalAnalog()) | (_ioScreenController.IsSelectedSignalGroup()))
            {
              if (_ioScreenController.IsSelectedSignalSettable())
              {
                TpuPopupNumPad numPad = TpuPopupNumPad.Instance.Set(
                  _ioScreenController.GetSelectedSignalValue(),
                  _ioScreenController.GetSelectedSignalName());
                numPad.Min = _ioScreenController.GetSelectedSignalMinValue();
                numPad.Max = _ioScreenController.GetSelectedSignalMaxValue();
                TpuShowPopup(numPad);
              }
            }
          }
          break;
      }

      if (direction != new NavigationDirection())
      {
        // Whether the filter or the signal list gets the move is decided by the flag as it stands
        // when the pool thread runs.
        ThreadPool.QueueUserWorkItem(delegate
        {
          if (_ioScreenFilterVisible)
          {
            _ioScreenFilterController.Navigate(direction);
          }
          else
          {
            _ioScreenController.Navigate(direction);
          }
        });
      }

      return true;
    }



    // ON TPU COMMAND
    public override void OnTpuCommand(TpuShortcutBar.TpuShortcut sender)
    {
      // Set0 writes 0. SetValue writes 1 to digital signals and opens the number pad for other
      // signals. Simulate flips the blocked state. View toggles the filter and refreshes the menu.
      switch (sender.ID)
      {
        case "Set0":
          _ioScreenController.SetSelectedSignal(0);
          break;

        case "SetValue":
          if (_ioScreenController.IsSelectedSignalDigital())
          {
            _ioScreenController.SetSelectedSignal(1);
          }
          else
          {
            TpuPopupNumPad numPad = TpuPopupNumPad.Instance.Set(
              _ioScreenController.GetSelectedSignalValue(),
              _ioScreenController.GetSelectedSignalName());
            numPad.Min = _ioScreenController.GetSelectedSignalMinValue();
            numPad.Max = _ioScreenController.GetSelectedSignalMaxValue();
            TpuShowPopup(numPad);
          }

          break;

        case "Simulate":
          _ioScreenController.SetSelectedSignalBlocked(!_ioScreenController.IsSelectedSignalBlocked());
          break;

        case "View":
          _ioScreenFilterVisible = this.IoScreenFilterViewer.ToggleVisible();
          _ioScreenController_ModelUpdated(null, new EventArgs());
          break;
        default:
          break;
      }
    }



    /// <summary>
    /// Only an OK from a number pad writes a value. The write runs on a pool thread, and a
    /// NullReferenceException is logged rather than thrown.
    /// </summary>
    protected override void TpuPopupFinished(TpuPopupBase tpuPopup)
    {
      base.TpuPopupFinished(tpuPopup);

      TpuPopupNumPad numPad = tpuPopup as TpuPopupNumPad;
      if (null != numPad)
      {
        if (numPad.DialogResult != DialogResult.OK)
          return;

        ThreadPool.QueueUserWorkItem(delegate
          {
            try
            {
              _ioScreenController.SetSelectedSignal(numPad.Value);
            }
            catch (NullReferenceException nre)
            {
              Log.Exception(nre);
            }
          });
      }
    }
  }
}
