using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Drawing;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// The example's form for a screen, shown, over a controller loaded from a config that the test writes.
	/// </summary>
	public sealed class Screen : IDisposable
	{
		/// <summary>
		/// The form is shown before the constructor returns, so its handle exists and the window's
		/// data loading has begun. Tests run one at a time because they share the mouse pointer and
		/// the static Drawing.TextDrawn event.
		/// </summary>
		public Screen(string name, params string[] config)
		{
			Controller = Load(config);
			Form = Example.Program.CreateForm(name, Controller);
			// Null for a form without a TpuWindowBaseRobot; Get then searches the form itself.
			Window = Form.Controls.OfType<TpuWindowBaseRobot>().FirstOrDefault();
			Form.Show();
		}

		public Controller Controller { get; private set; }

		public TpuWindowBaseRobot Window { get; private set; }

		public Form Form { get; private set; }

		public static Controller Load(params string[] config)
		{
			// The file is deleted in the finally block even when Load throws, so Controller.Load
			// must finish reading it before it returns.
			string path = Path.GetTempFileName();
			File.WriteAllLines(path, config);
			try
			{
				return Controller.Load(path);
			}
			finally
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// The control of that type on the window, or on the form where there is no window.
		/// </summary>
		public T Get<T>() where T : Control
		{
			return ((Control)Window ?? Form).Controls.OfType<T>().Single();
		}

		/// <summary>
		/// The window's private field of that name.
		/// </summary>
		public T Field<T>(string name)
		{
			return (T)Window.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Window);
		}

		/// <summary>
		/// Presses the key on the window, as the message loop hands it on.
		/// </summary>
		public void Key(Keys key)
		{
			// Sent through PreProcessMessage so that ProcessCmdKey, and with it the window's key
			// table, sees the key as it would from the message loop.
			Message message = Message.Create(Window.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
			Window.PreProcessMessage(ref message);
		}

		/// <summary>
		/// Presses the item of the shortcut bar.
		/// </summary>
		public void Command(string id)
		{
			Window.OnTpuCommand(Window.Menu.GetItem(id));
		}

		/// <summary>
		/// Clicks (or double-clicks) the control at that point, with the mouse there.
		/// </summary>
		public static void Click(Control control, int x, int y, string handler = "OnClick")
		{
			// OnClick gets no coordinates, so the point reaches the control only through the
			// cursor position. This moves the real mouse pointer.
			Cursor.Position = control.PointToScreen(new Point(x, y));
			typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
		}

		/// <summary>
		/// The texts, each with its brush, that the control draws when it is painted now.
		/// </summary>
		public static List<Tuple<string, Brush>> Drawn(Control control)
		{
			List<Tuple<string, Brush>> texts = new List<Tuple<string, Brush>>();
			Action<string, Brush, Rectangle> record = (text, brush, rect) => texts.Add(Tuple.Create(text, brush));
			Drawing.TextDrawn += record;
			// A control of zero width or height fails here, because Bitmap needs both to be above
			// zero.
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
		/// Runs the form's messages until the condition holds, then a little longer; fails after five seconds.
		/// </summary>
		public static void WaitFor(Func<bool> condition, int settle = 50)
		{
			Stopwatch watch = Stopwatch.StartNew();
			// The timeout is checked only while the condition is false; with settle 0 the method
			// returns as soon as the condition holds.
			while (!condition())
			{
				Xunit.Assert.True(watch.ElapsedMilliseconds < 5000, "timed out waiting");
				Pump();
			}
			for (watch.Restart(); watch.ElapsedMilliseconds < settle; )
			{
				Pump();
			}
		}

		private static void Pump()
		{
			Application.DoEvents();
			// Sleeping 5 ms keeps the wait from spinning the processor.
			System.Threading.Thread.Sleep(5);
		}

		public void Dispose()
		{
			Form.Dispose();
		}
	}
}
