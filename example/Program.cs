// The start: plays the TPU shell's part for one screen of this project.
// Example.exe <io|topology|items> [config]
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.IO;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;

namespace Example
{
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length == 0 || Array.IndexOf(new[] { "io", "topology", "items" }, args[0]) < 0)
			{
				Console.Error.WriteLine("usage: Example.exe <io|topology|items> [config]");
				return 2;
			}
			Controller controller = Controller.Load(args.Length > 1 ? args[1] : "stubs/EIO.cfg");
			Application.Run(CreateForm(args[0], controller));
			return 0;
		}

		/// <summary>
		/// A form with the screen named, given the controller and a shortcut bar with the items it asks for;
		/// the form stays open while the screen cannot close.
		/// </summary>
		public static Form CreateForm(string name, Controller controller)
		{
			Form form = new Form { Text = name, ClientSize = new Size(320, 192) };
			if (name == "items")
			{
				form.Controls.Add(CreateItems(controller));
				return form;
			}
			TpuWindowBaseRobot window;
			string[] ids;
			if (name == "io")
			{
				window = new IOScreenWindow();
				ids = new[] { "Set0", "SetValue", "Simulate", "View", "Edit.Value" };
			}
			else
			{
				window = new TpuWndIOTopology();
				ids = new[] { "SetLState" };
			}
			window.Controller = controller;
			window.Menu = new TpuShortcutBar();
			foreach (string id in ids)
			{
				window.Menu.Add(id, id);
			}
			form.ClientSize = new Size(320, 192 + window.Menu.Height);
			form.Controls.Add(window);
			form.Controls.Add(window.Menu);
			form.FormClosing += (sender, e) => e.Cancel = !window.TpuCanCloseWindow();
			return form;
		}

		/// <summary>
		/// The TpuIOPropertyItem control's own example: a row for each bus and each unit.
		/// </summary>
		public static TpuIOPropertyItem CreateItems(Controller controller)
		{
			TpuIOPropertyItem items = new TpuIOPropertyItem { Dock = DockStyle.Fill, BackColor = Color.White };
			foreach (Bus bus in controller.IOSystem.Buses)
			{
				items.Add(bus);
				foreach (Unit unit in bus.Units)
				{
					items.Add(unit);
				}
			}
			return items;
		}
	}
}
