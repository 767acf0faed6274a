// Stand-in for the TPU shell's shortcut bar (DRAVEVIO.Robotics.Paint.TPU.Controls): the row of buttons under a screen.
using System.Linq;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.TPU.Controls
{
	public class TpuShortcutBar : FlowLayoutPanel
	{
		/// <summary>
		/// Raised when an item is clicked.
		/// </summary>
		public event Handler<TpuShortcut> ItemClicked;

		public TpuShortcutBar()
		{
			Dock = DockStyle.Bottom;
			Height = 32;
		}

		public TpuShortcut Add(string id, string text)
		{
			TpuShortcut item = new TpuShortcut(id);
			item.Text = text;
			item.Click += delegate { ItemClicked?.Invoke(item); };
			Controls.Add(item);
			return item;
		}

		/// <summary>
		/// The item of that id, or null.
		/// </summary>
		public TpuShortcut GetItem(string id)
		{
			return Controls.OfType<TpuShortcut>().FirstOrDefault(item => item.ID == id);
		}

		/// <summary>
		/// Clears every item's <see cref="TpuShortcut.Selected"/>.
		/// </summary>
		public void Reset()
		{
			foreach (TpuShortcut item in Controls.OfType<TpuShortcut>())
			{
				item.Selected = false;
			}
		}

		/// <summary>
		/// A button of the bar; a selected one is shown pressed. It never takes the focus from the screen.
		/// </summary>
		public class TpuShortcut : CheckBox
		{
			public TpuShortcut(string id)
			{
				ID = id;
				Appearance = Appearance.Button;
				AutoCheck = false;
				Width = 60;
				Margin = new Padding(1);
				SetStyle(ControlStyles.Selectable, false);
			}

			public string ID { get; private set; }

			public bool Selected
			{
				get { return Checked; }
				set { Checked = value; }
			}
		}
	}
}
