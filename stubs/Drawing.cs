// Stand-in for the maker's drawing library (DRAVEVIO.Robotics.Paint.Drawing), drawing through System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DRAVEVIO.Robotics.Paint.Drawing
{
	public enum FillDirection
	{
		Horizontal,
		Vertical
	}

	public static class Drawing
	{
		/// <summary>
		/// Raised with each text that <see cref="DrawText"/> draws, so that a test can read what a screen shows.
		/// </summary>
		public static event Action<string, Brush, Rectangle> TextDrawn;

		public static Size MeasureStringEx(Graphics g, string text, Font font)
		{
			return Size.Ceiling(g.MeasureString(text, font));
		}

		public static void DrawText(Graphics g, string text, Font font, Brush brush, Rectangle rect, StringFormat format)
		{
			g.DrawString(text, font, brush, rect, format);
			TextDrawn?.Invoke(text, brush, rect);
		}

		public static void GradientFill(Graphics g, Rectangle rect, Color from, Color to, FillDirection direction)
		{
			if (rect.Width <= 0 || rect.Height <= 0)
			{
				return;
			}
			LinearGradientMode mode = direction == FillDirection.Vertical ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal;
			using (LinearGradientBrush brush = new LinearGradientBrush(rect, from, to, mode))
			{
				g.FillRectangle(brush, rect);
			}
		}
	}
}
