// Stand-in for the TPU shell's screen base (DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase): the shell's side of
// a screen, with the life cycle, keys, shortcut bar and popups as the shell runs them.
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using RobController = DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller;
using ScreenResources = DRAVEVIO.Robotics.Paint.Resources.Resources;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
	public class TpuWindowBaseRobot : UserControl
	{
		private static readonly Dictionary<Keys, enumKeys> _tpuKeys = new Dictionary<Keys, enumKeys>
		{
			{ Keys.Up, enumKeys.MENUUP },
			{ Keys.Down, enumKeys.MENUDOWN },
			{ Keys.Left, enumKeys.LEFT },
			{ Keys.Right, enumKeys.RIGHT },
			{ Keys.Enter, enumKeys.TPUENTER }
		};

		private ScreenResources _resources;
		private TpuShortcutBar _menu;

		public RobController Controller { get; set; }

		/// <summary>
		/// The screen's texts: by default the string table embedded under the screen's type.
		/// </summary>
		public ScreenResources Resources
		{
			get { return _resources ?? (_resources = new ScreenResources(GetType())); }
		}

		/// <summary>
		/// The screen's shortcut bar; a click on one of its items runs <see cref="OnTpuCommand"/>.
		/// </summary>
		public TpuShortcutBar Menu
		{
			get { return _menu; }
			set
			{
				if (_menu != null)
				{
					_menu.ItemClicked -= OnTpuCommand;
				}
				_menu = value;
				if (_menu != null)
				{
					_menu.ItemClicked += OnTpuCommand;
				}
			}
		}

		#region Life cycle

		protected override void OnHandleCreated(System.EventArgs e)
		{
			base.OnHandleCreated(e);
			TpuActivate();
			ThreadPool.QueueUserWorkItem(delegate
			{
				object data = TpuInitializeData();
				BeginInvoke(new Handler(() => TpuInitializeDataFinished(data)));
			});
		}

		protected override void OnHandleDestroyed(System.EventArgs e)
		{
			TpuDeinitializeData();
			base.OnHandleDestroyed(e);
		}

		protected virtual void TpuActivate()
		{
		}

		protected virtual object TpuInitializeData()
		{
			return null;
		}

		protected virtual void TpuInitializeDataFinished(object data)
		{
		}

		protected virtual void TpuDeinitializeData()
		{
		}

		public virtual bool TpuCanCloseWindow()
		{
			return true;
		}

		#endregion

		#region Commands, keys and popups

		public virtual void OnTpuCommand(TpuShortcutBar.TpuShortcut sender)
		{
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			enumKeys key;
			if (_tpuKeys.TryGetValue(keyData & Keys.KeyCode, out key) && OnTpuKeyChar(new TpuKeyEventArgs(key)))
			{
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected virtual bool OnTpuKeyChar(TpuKeyEventArgs tpuKey)
		{
			return false;
		}

		/// <summary>
		/// Whether that key is held; of the modifiers only SHIFT is known here.
		/// </summary>
		protected bool TpuKeyPressed(enumKeys key)
		{
			return key == enumKeys.SHIFT && (ModifierKeys & Keys.Shift) == Keys.Shift;
		}

		/// <summary>
		/// Shows the popup without waiting for it; <see cref="TpuPopupFinished"/> runs when it is hidden.
		/// </summary>
		protected void TpuShowPopup(TpuPopupBase tpuPopup)
		{
			System.EventHandler hidden = null;
			hidden = delegate
			{
				if (!tpuPopup.Visible)
				{
					tpuPopup.VisibleChanged -= hidden;
					Focus();
					TpuPopupFinished(tpuPopup);
				}
			};
			tpuPopup.VisibleChanged += hidden;
			tpuPopup.Show(FindForm());
		}

		protected virtual void TpuPopupFinished(TpuPopupBase tpuPopup)
		{
		}

		#endregion
	}
}
