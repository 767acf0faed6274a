// Stand-in for the TPU shell's controls library (DRAVEVIO.Robotics.Paint.TPU and .TPU.Controls):
// the base of its drawn controls, their drawing arguments, the shared brushes and pens, and the key codes.
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.TPU.Controls;

namespace DRAVEVIO.Robotics.Paint.TPU
{
	/// <summary>
	/// A control that draws itself in <see cref="DoDrawGraphics"/>.
	/// </summary>
	public class TpuControlBase : Control
	{
		protected bool m_bTpuCanFocus = true;

		public BorderFrame BorderFrame { get; set; }

		/// <summary>
		/// When set, the control's background is its parent's.
		/// </summary>
		public bool Transparent { get; set; }

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			SetStyle(ControlStyles.Selectable, m_bTpuCanFocus);
		}

		/// <summary>
		/// A handle made before the control had a parent (by CreateGraphics, say) is let go, so that the control
		/// is made anew inside its parent: under Mono a hidden one would stay in the parking window.
		/// </summary>
		protected override void OnParentChanged(System.EventArgs e)
		{
			if (IsHandleCreated && Parent != null && !Parent.IsHandleCreated)
			{
				DestroyHandle();
			}
			base.OnParentChanged(e);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Color color = Transparent && Parent != null ? Parent.BackColor : BackColor;
			using (SolidBrush brush = new SolidBrush(color))
			{
				e.Graphics.FillRectangle(brush, ClientRectangle);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			DoDrawGraphics(new DrawEventArgs(e.Graphics), ClientRectangle);
		}

		protected virtual void DoDrawGraphics(DrawEventArgs e, Rectangle rcClient)
		{
			if (BorderFrame == BorderFrame.Flat)
			{
				e.Graphics.DrawRectangle(GdiProxy.GrayPen, rcClient.X, rcClient.Y, rcClient.Width - 1, rcClient.Height - 1);
			}
		}
	}
}

namespace DRAVEVIO.Robotics.Paint.TPU.Controls
{
	public enum BorderFrame
	{
		None,
		Flat
	}

	public enum enumKeys
	{
		SHIFT,
		CAP,
		LEFT,
		RIGHT,
		MENUUP,
		MENUDOWN,
		TPUENTER
	}

	public class DrawEventArgs
	{
		public DrawEventArgs(Graphics graphics)
		{
			Graphics = graphics;
		}

		public Graphics Graphics { get; private set; }
	}

	public class TpuKeyEventArgs
	{
		public TpuKeyEventArgs(enumKeys keyData)
		{
			KeyData = keyData;
		}

		public enumKeys KeyData { get; private set; }
	}

	public static class GdiProxy
	{
		public static readonly Brush LightGrayBrush = new SolidBrush(Color.LightGray);
		public static readonly Brush GrayBrush = new SolidBrush(Color.Gray);
		public static readonly Brush BlackBrush = new SolidBrush(Color.Black);
		public static readonly Brush WhiteBrush = new SolidBrush(Color.White);
		public static readonly Brush RedBrush = new SolidBrush(Color.Red);
		public static readonly Brush LightRedBrush = new SolidBrush(Color.FromArgb(240, 128, 128));
		public static readonly Pen GrayPen = new Pen(Color.Gray);
		public static readonly Pen LightGrayPen = new Pen(Color.LightGray);
		public static readonly Pen DarkBluePen = new Pen(Color.DarkBlue);
		public static readonly Pen RedPen = new Pen(Color.Red);
		public static readonly Pen WhitePen = new Pen(Color.White);
		public static readonly Pen Grey25Pen = new Pen(Color.FromArgb(64, 64, 64));
	}
}
