using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Drawing;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// A screen of the example on a shown form, over a controller loaded from a config that the test writes.
	/// </summary>
	public sealed class Screen : IDisposable
	{
		public Screen(string name, params string[] config)
		{
			string path = Path.GetTempFileName();
			File.WriteAllLines(path, config);
			Controller = Controller.Load(path);
			File.Delete(path);
			Window = Example.Program.CreateScreen(name, Controller);
			Form = new Form();
			Form.Controls.Add(Window);
			Form.Controls.Add(Window.Menu);
			Form.Show();
		}

		public Controller Controller { get; private set; }

		public TpuWindowBaseRobot Window { get; private set; }

		public Form Form { get; private set; }

		/// <summary>
		/// The screen's control of that type.
		/// </summary>
		public T Get<T>() where T : Control
		{
			return Window.Controls.OfType<T>().Single();
		}

		/// <summary>
		/// The texts, each with its brush, that the control draws when it is painted now.
		/// </summary>
		public static List<Tuple<string, Brush>> Drawn(Control control)
		{
			List<Tuple<string, Brush>> texts = new List<Tuple<string, Brush>>();
			Action<string, Brush, Rectangle> record = (text, brush, rect) => texts.Add(Tuple.Create(text, brush));
			Drawing.TextDrawn += record;
			using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
			{
				control.DrawToBitmap(bitmap, control.ClientRectangle);
			}
			Drawing.TextDrawn -= record;
			return texts;
		}

		public static List<string> Shown(Control control)
		{
			return Drawn(control).Select(text => text.Item1).ToList();
		}

		/// <summary>
		/// Runs the form's messages until the condition holds; fails after five seconds.
		/// </summary>
		public static void WaitFor(Func<bool> condition)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.ElapsedMilliseconds > 5000)
				{
					throw new TimeoutException();
				}
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		public void Dispose()
		{
			Form.Dispose();
		}
	}
}
