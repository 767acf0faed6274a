/*
 * Two owner-drawn touch-panel controls that paint state held by a controller. IoScreenViewer draws
 * a table of I/O signals: a title row, a column header, striped rows, a selection highlight and a
 * proportional scroll indicator. IoScreenFilterViewer draws a small list of filter choices,
 * resizes itself to fit the text and anchors itself to its parent's bottom-right area. Each viewer
 * repaints when its controller raises ModelUpdated, and turns clicks into a line index that it
 * writes back to the controller. Font changes recompute the character height, and every row
 * position and hit test is derived from that height.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Drawing;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem.Internal;


namespace DRAVEVIO.Robotics.Paint.TPU.Screens.IO
{
	/// <summary>
	/// Summary description for IOScreenViewer.
	/// </summary>
	public class IoScreenViewer : TpuControlBase
	{
		/// <summary>
		/// Column indexes shared by _HEADER, _headerSize, _stringFormats and the per-row signal
		/// array; 0 to 3 is also the left-to-right drawing order.
		/// </summary>
		private const int ICON = 0;
		private const int NAME = 1;
		private const int VALUE = 2;
		private const int TYPE = 3;
		private const int _valueDigits = 2;

		private Brush _selectionFillBrush = new SolidBrush(Color.FromArgb(173, 195, 232));
		private Brush _scrollBarFillBrush = new SolidBrush(Color.FromArgb(76, 132, 205));
		
		private StringFormat _stringFormatNearNear;
		private StringFormat _stringFormatFarNear;
		private StringFormat _stringFormatCenterNear;
		private StringFormat _stringFormatCenterCenter;

		private Font _fontBold;
		private Brush _lineFillBrush = new SolidBrush(Color.WhiteSmoke);

		/// <summary>
		/// The ICON slot stays empty; the other three header texts are read again from the
		/// controller on every paint.
		/// </summary>
		private string[] _HEADER = new string[] { string.Empty, string.Empty, string.Empty, string.Empty};
		private string _blockedText = string.Empty;
		private string _invalidSignalText = string.Empty;

		/// <summary>
		/// Column widths in pixels. The initial 48s are all replaced in the constructor.
		/// </summary>
		private int[] _headerSize = new int[] {48, 48, 48, 48};
		private StringFormat[] _stringFormats = new StringFormat[4];
		/// <summary>
		/// Height of one row. All rows, including the two rows above the signals, are stacked at
		/// multiples of this value.
		/// </summary>
		private int _charHeight;
		/// <summary>
		/// Zero when every signal fits; otherwise equal to _verticalSpacer, and the scroll track is
		/// half of it wide.
		/// </summary>
		private int _scrollBarSpacer;
		private int _verticalSpacer;

		private IoScreenController _ioScreenController = null;

		public IoScreenViewer()
		{
			this.m_bTpuCanFocus=false;
			this.BorderFrame =BorderFrame.None;
			this.Name = "IoScreenViewer";
			this.Size = new System.Drawing.Size(320, 192);
			this.Transparent = true;
			
			DoubleBuffered = true;
			
			// Assigning FontSize runs CalculateCharSize, so _charHeight and _fontBold exist before
			// the first paint. No controller is attached yet, so no visible-line count is sent
			// here.
			FontSize = 10F;
			
			_stringFormatNearNear = new StringFormat();
			_stringFormatNearNear.Alignment = StringAlignment.Near;
			_stringFormatNearNear.LineAlignment = StringAlignment.Near;
			
			_stringFormatFarNear = new StringFormat();
			_stringFormatFarNear.Alignment = StringAlignment.Far;
			_stringFormatFarNear.LineAlignment = StringAlignment.Near;

			_stringFormatCenterNear = new StringFormat();
			_stringFormatCenterNear.Alignment = StringAlignment.Center;
			_stringFormatCenterNear.LineAlignment = StringAlignment.Near;

			_stringFormatCenterCenter = new StringFormat();
			_stringFormatCenterCenter.Alignment = StringAlignment.Center;
			_stringFormatCenterCenter.LineAlignment = StringAlignment.Center;

			_headerSize[ICON] = 20; // 20
			_headerSize[VALUE] = 90;
			_headerSize[TYPE] = 55;
			// NAME takes whatever width is left: with a 320-pixel client width, 320 - 20 - 90 - 55
			// = 155. This runs only in the constructor; OnResize does not recompute it.
			_headerSize[NAME] = this.ClientRectangle.Width - _headerSize[ICON] - _headerSize[VALUE] - _headerSize[TYPE];

			_stringFormats[ICON] = _stringFormatCenterNear;
			_stringFormats[NAME] = _stringFormatNearNear;
			_stringFormats[VALUE] = _stringFormatFarNear;
			_stringFormats[TYPE] = _stringFormatCenterNear;
		}

		#region Public methods

		/// <summary>
		/// Detaches from the previous controller before attaching the new one, so the old one no
		/// longer triggers repaints. Passing null leaves the viewer detached, and painting then
		/// stops after the base drawing.
		/// </summary>
		internal void SetIoScreenController(IoScreenController ioScreenController)
		{
			if (_ioScreenController != null)
			{				
				_ioScreenController.ModelUpdated -= new EventHandler(modelUpdated);
				_ioScreenController = null;
			}
			
			_ioScreenController = ioScreenController;
			
			if (_ioScreenController != null)
			{
				_ioScreenController.ModelUpdated += new EventHandler(modelUpdated);
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The event may be raised off the UI thread. BeginInvoke queues Invalidate on the
		/// control's thread without blocking the caller.
		/// </summary>
		private void modelUpdated(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new Paint.Handler(Invalidate));
				return;
			}
			Invalidate();
		}
		
		public int CharHeight
		{
			get
			{
				return _charHeight;
			}
		}
		
		/// <summary>
		/// Builds a new font with the same family and style, recomputes the metrics and repaints.
		/// </summary>
		public float FontSize
		{
			get
			{
				return Font.Size;
			}
			set 
			{
				base.Font = new Font(Font.FontFamily, value, Font.Style);
				CalculateCharSize();
				Invalidate();
			}
		}   
		
		/// <summary>
		/// Recreates the bold header font, disposing the previous one, and measures "|" to get the
		/// row height. Visible lines are the client height divided by that height; for example, 192
		/// / 16 = 12.
		/// </summary>
		private void CalculateCharSize()
		{
			if (_fontBold != null)
				_fontBold.Dispose();
			_fontBold = new Font(Font.Name, Font.Size, FontStyle.Bold);
			Graphics g = CreateGraphics();
			_charHeight = Drawing.Drawing.MeasureStringEx(g, "|", Font).Height;
			_verticalSpacer = _charHeight / 2;

			if (_ioScreenController != null)
			{
				_ioScreenController.SetVisibleLines(this.ClientRectangle.Height / _charHeight);
			}
			
			if (g != null)
				g.Dispose();
		}
		
		/// <summary>
		/// Any font assignment recomputes the metrics, but unlike FontSize this setter does not
		/// call Invalidate itself.
		/// </summary>
		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set 
			{
				base.Font = value;
				CalculateCharSize();
			}
		}

		/// <summary>
		/// Row 0 holds the selection text and indicator, row 1 the column header, and signals start
		/// at row 2. The variable i counts the rows already used, and each row's Y is i *
		/// _charHeight.
		/// </summary>
		protected override void DoDrawGraphics(DrawEventArgs e, Rectangle rcClient)
		{
			base.DoDrawGraphics(e, rcClient);
			if (_ioScreenController == null)
				return;

			Graphics g = e.Graphics;
			IList<IOSignal> signals = _ioScreenController.Signals;
			
			// The scroll bar is reserved only when the controller holds more signals than fit.
			if (_ioScreenController.TotalSignalsCounts > _ioScreenController.VisibleSignals)
			{
				//Bigger than a standard scroll bar
				_scrollBarSpacer = _verticalSpacer;
			}
			else
			{
				_scrollBarSpacer = 0;
			}

			
			Rectangle rect = rcClient;
			rect.Height = CharHeight;
			
			
			// A disabled control is greyed over the whole client area, and the odd-row striping
			// below is skipped.
			if (!Enabled)
			{
				g.FillRectangle(GdiProxy.LightGrayBrush, rcClient);
			}
			
			int i = 0;
			int x = 0;
			Rectangle rectSignal = new Rectangle(0, 0, 0, CharHeight);
			string text;
			text = _ioScreenController.GetIoSelectionText();
			// Offsets the title text so it lines up with a character-sized cell centred in the
			// ICON column; with a 16-pixel row, (20 - 16) / 2 = 2.
			rectSignal.X = (_headerSize[ICON] - CharHeight)/2;
			rectSignal.Width = this.ClientSize.Width / 2 - rectSignal.X;
			
			Drawing.Drawing.DrawText(g, text, Font, GdiProxy.GrayBrush, rectSignal, _stringFormatNearNear);

			text = _ioScreenController.GetSelectionIndicatorText();
			// The indicator text starts where the left text ends and is right-aligned in the other
			// half of the row.
			rectSignal.X = rectSignal.Width;
			rectSignal.Width = this.ClientSize.Width /2 ;
			Drawing.Drawing.DrawText(g, text, Font, GdiProxy.GrayBrush, rectSignal, _stringFormatFarNear);
			
			i++;
			string[] signal = new string[_HEADER.Length];

			_HEADER[NAME] = _ioScreenController.GetHeaderNameText();
			_HEADER[VALUE] = _ioScreenController.GetHeaderValueText();
			_HEADER[TYPE] = _ioScreenController.GetHeaderTypeText();
			
			for (int hd = 0; hd < _HEADER.Length; hd++)
			{
				text = _HEADER[hd];
				rectSignal.X = x;
				rectSignal.Width = _headerSize[hd];
				rectSignal.Y = i * _charHeight;
				Drawing.Drawing.GradientFill(g, rectSignal, Color.FromArgb(240, 240, 240), Color.FromArgb(209, 209, 209), FillDirection.Vertical);
				// The height shrinks by one so the bottom line falls inside the cell instead of on
				// the next row; it is restored after drawing.
				rectSignal.Height -= 1;
				// bottom
				g.DrawLine(GdiProxy.GrayPen, rectSignal.Left, rectSignal.Bottom, rectSignal.Right, rectSignal.Bottom);
				Drawing.Drawing.DrawText(g, text, _fontBold, GdiProxy.BlackBrush, rectSignal, _stringFormats[hd]);
				rectSignal.Height += 1;
				x += _headerSize[hd];
			}

            i++;

			// With no signals, a message is centred in the area below the first row and the method
			// returns before drawing a scroll bar or rows.
			if (signals.Count == 0)
			{
				// No_signals
				rectSignal = this.ClientRectangle;
				rectSignal.Height -= _charHeight;
				rectSignal.Y = _charHeight;
				Drawing.Drawing.DrawText(g, _ioScreenController.GetNoSignalsText(), Font, GdiProxy.GrayBrush, rectSignal, _stringFormatCenterCenter);
				return;
			}
            else
            {
                if (Enabled)
                {
                    for (int line = 0; line < signals.Count; line++)
                    {
                        // Odd rows get a light stripe across all four columns, shifted down by the
                        // two rows above them.
                        if (line % 2 > 0)
                        {
                            rectSignal.X = 0;
                            rectSignal.Width = 0;
                            for (int hd = 0; hd < _headerSize.Length; hd++)
                            {
                                rectSignal.Width += _headerSize[hd];
                            }
                            rectSignal.Y = line * _charHeight + i * _charHeight;
                            rectSignal.Height -= 1;
                            g.FillRectangle(_lineFillBrush, rectSignal);
                            rectSignal.Height += 1;
                        }
                    }
                }
            }
			// The track sits at the right edge. With a 16-pixel row the spacer is 8, so the track
			// starts at Right - 8 and is 4 pixels wide.
			if (_ioScreenController.TotalSignalsCounts > _ioScreenController.VisibleSignals)
			{
				Rectangle rcScroll = rcClient;
				rcScroll.Y = rcClient.Top + i * _charHeight;
				rcScroll.Height = _ioScreenController.VisibleSignals * _charHeight;
				rcScroll.X = rcClient.Right - _charHeight + _scrollBarSpacer;
				rcScroll.Width = _scrollBarSpacer / 2;
				g.FillRectangle(GdiProxy.WhiteBrush, rcScroll);

				Rectangle rcThumb = rcScroll;
				// The thumb size and position are proportional to the visible and top signal
				// counts. For example, with 30 signals, 10 visible, top 5 and a 160-pixel track,
				// the thumb is 53 pixels high and starts 26 pixels down.
				int totalSections = _ioScreenController.TotalSignalsCounts * _charHeight;
				int topSection = _ioScreenController.TopSignal * _charHeight;
				int visibleSections = _ioScreenController.VisibleSignals * _charHeight;
				rcThumb.Width = _scrollBarSpacer / 2;
				rcThumb.Height = (int)System.Math.Ceiling((double)(visibleSections * rcScroll.Height / totalSections));
				rcThumb.Y = (int)System.Math.Ceiling((double)(topSection * rcScroll.Height / totalSections + rcScroll.Top));
				g.FillRectangle(_scrollBarFillBrush, rcThumb);
				
				rcScroll.X -= 1;
				rcScroll.Height -= 1;
				g.DrawRectangle(GdiProxy.LightGrayPen, rcScroll);
			}

			// signals holds the rows being shown, and line is relative to TopSignal, so TopSignal
			// + line is the absolute index compared with SelectedLine.
			for (int line = 0; line < signals.Count; line++)
			{ 
				signal[ICON] = string.Empty;
				signal[NAME] = signals[line].Name;
				
				// Input signals are shown with "0" format, all others with "0.00" format
				if (((signals[line].Type & IOSignalType.DigitalInput) == IOSignalType.DigitalInput) ||
				    ((signals[line].Type & IOSignalType.GroupInput) == IOSignalType.GroupInput))
				{
					// Invariant culture keeps '.' as the separator. "f0" rounds, so 0.6 shows as
					// "1"; analog values such as 3.14159 show as "3.14".
					signal[VALUE] = signals[line].Value.ToString("f0", System.Globalization.CultureInfo.InvariantCulture);
				}
				else
				{
				    signal[VALUE] = signals[line].Value.ToString("f2", System.Globalization.CultureInfo.InvariantCulture);
				}
				
				signal[TYPE] = signals[line].SignalTypeString;
				
				// The selected row is filled blue when its value quality is Good and light red
				// otherwise, with lines on its top and bottom edges.
				if ((_ioScreenController.TopSignal + line) == _ioScreenController.SelectedLine)
				{
					rectSignal.X = 0;
					rectSignal.Width = 0;
					for (int hd = 0; hd < _headerSize.Length; hd++)
					{
						rectSignal.Width += _headerSize[hd];
					}
					rectSignal.Y = i * _charHeight;
					rectSignal.Height -= 1;
					if (signals[line].Quality == RobIOSignalValueQuality.Good)
					{
						g.FillRectangle(_selectionFillBrush, rectSignal);
						g.DrawLine(GdiProxy.DarkBluePen, rectSignal.Left, rectSignal.Top, rectSignal.Right, rectSignal.Top);
						g.DrawLine(GdiProxy.DarkBluePen, rectSignal.Left, rectSignal.Bottom, rectSignal.Right, rectSignal.Bottom);
					}
					else
					{
						g.FillRectangle(GdiProxy.LightRedBrush, rectSignal);
						g.DrawLine(GdiProxy.RedPen, rectSignal.Left, rectSignal.Top, rectSignal.Right, rectSignal.Top);
						g.DrawLine(GdiProxy.RedPen, rectSignal.Left, rectSignal.Bottom, rectSignal.Right, rectSignal.Bottom);
					}
					rectSignal.Height += 1;
				}

                // The same two texts are fetched for every row and used only for blocked or
                // bad-quality signals.
                _blockedText = _ioScreenController.GetSimulateText();
                _invalidSignalText = _ioScreenController.GetInvalidSignalText();

				x = 0;
				for (int hd = 0; hd < signal.Length; hd++)
				{
					text = signal[hd];
					rectSignal.X = x;
					rectSignal.Width = _headerSize[hd];
					rectSignal.Y = i * _charHeight;
					// A blocked signal shows the simulate text in the otherwise empty ICON column.
					if (signals[line].Blocked && hd == ICON)
					{
						text = _blockedText;
					}

					if (signals[line].Quality == RobIOSignalValueQuality.Good)
					{
						if ((_ioScreenController.TopSignal + line) == _ioScreenController.SelectedLine)
						{
							Drawing.Drawing.DrawText(g, text, Font, GdiProxy.WhiteBrush, rectSignal, _stringFormats[hd]);
						}
						else
						{
							Drawing.Drawing.DrawText(g, text, Font, GdiProxy.BlackBrush, rectSignal, _stringFormats[hd]);
						}
					}
					else
					{
						// For a signal whose quality is not Good, the value is replaced by the
						// invalid-signal text and the row is drawn in red, or in white when
						// selected.
						if (hd == VALUE)
						{
							text = _invalidSignalText;
						}
						
						if ((_ioScreenController.TopSignal + line) == _ioScreenController.SelectedLine)
						{
							Drawing.Drawing.DrawText(g, text, Font, GdiProxy.WhiteBrush, rectSignal, _stringFormats[hd]);
						}
						else
						{
							Drawing.Drawing.DrawText(g, text, Font, GdiProxy.RedBrush, rectSignal, _stringFormats[hd]);
						}
					}

					x += _headerSize[hd];
				}
				i++;
			}
		}
		
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Invalidate();
		}

		/// <summary>
		/// A click on a signal row makes that row the selected line in the controller.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
		if (Enabled)
			{
				int index = GetSelectedIndex();
				if (index != -1)
				{
					_ioScreenController.SetSelectedLine(index);
				}
			}
		}
		
		/// <summary>
		/// Converts the screen mouse position to client coordinates and rejects the two rows above
		/// the signals. For example, with a 16-pixel row, TopSignal 5 and y = 70: (70 - 32) / 16 =
		/// 2, which gives index 7. Indexes at or past TotalSignalsCounts are rejected too.
		/// </summary>
		private int GetSelectedIndex()
		{
			Point p = MousePosition;
			p = new Point(p.X, Control.MousePosition.Y);
			p = PointToClient(p);
			
			if (p.X < ClientRectangle.X || p.X > ClientRectangle.Right || p.Y < ClientRectangle.Top + (2 * _charHeight) || p.Y > ClientRectangle.Bottom)
				return -1;

			int index = ((p.Y - (2 * _charHeight) - ClientRectangle.Top) / _charHeight) + _ioScreenController.TopSignal;
			
			if (index < 0 || index >= _ioScreenController.TotalSignalsCounts)
				return -1;
			
			return index;
		}
		#endregion	
	}
	
	/// <summary>
	/// Popup list that starts hidden, is shown and hidden with ToggleVisible, and fits its size to
	/// the longest line during painting.
	/// </summary>
	public class IoScreenFilterViewer : TpuControlBase
	{
		private StringFormat _stringFormatIoSelection;
		private int _charHeight;
		/// <summary>
		/// The last size this control gave itself. Paint compares these values with the measured
		/// content to decide whether to resize.
		/// </summary>
		private int _lastWidth;
		private int _lastHeight;
		/// <summary>
		/// Both spacers are a quarter of the row height: _verticalSpacer pads left and right, and
		/// _horizontalSpacer pads top and bottom.
		/// </summary>
		private int _verticalSpacer;
		private int _scrollBarSpacer;
		private int _horizontalSpacer;
		private IoScreenFilterController _ioScreenFilterController;
		
		private Brush _selectionFillBrush = new SolidBrush(Color.FromArgb(173, 195, 232));
		private Brush _scrollBarFillBrush = new SolidBrush(Color.FromArgb(76, 132, 205));
		
		public IoScreenFilterViewer()
		{
			m_bTpuCanFocus=false;
			BorderFrame=BorderFrame.Flat;
			
			Name = "IoScreenFilterViewer";
			Size = new Size(100, 50);
			Transparent = true;
			
			DoubleBuffered = true;
			
			_stringFormatIoSelection = new StringFormat();
			_stringFormatIoSelection.Alignment = StringAlignment.Near;
			_stringFormatIoSelection.LineAlignment = StringAlignment.Near;
			
			Visible = false;
			
			// Seeded from the design size so the first paint resizes only when the content differs
			// from it.
			_lastWidth = Width;
			_lastHeight = Height;
		}

		#region Public methods

		/// <summary>
		/// Same attach and detach pattern as the table viewer: the previous controller's handler is
		/// removed first.
		/// </summary>
		public void SetIoScreenFilterController(IoScreenFilterController ioScreenFilterController)
		{
			if (_ioScreenFilterController != null)
			{				
				_ioScreenFilterController.ModelUpdated -= new EventHandler(_ioScreenFilterController_ModelUpdated);
				_ioScreenFilterController = null;
			}
			
			_ioScreenFilterController = ioScreenFilterController;
			
			if (_ioScreenFilterController != null)
			{
				_ioScreenFilterController.ModelUpdated += new EventHandler(_ioScreenFilterController_ModelUpdated);
			}
		}
		
		#endregion
		
		#region Private methods
		
		/// <summary>
		/// Marshals the repaint to the UI thread when the event arrives from another thread.
		/// </summary>
		private void _ioScreenFilterController_ModelUpdated(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new Paint.Handler(Invalidate));
				return;
			}
			Invalidate();
		}
		
		/// <summary>
		/// Returns the new visibility, so a caller can update its own state from a single call.
		/// </summary>
		public bool ToggleVisible()
		{
			Visible = !Visible;
			return Visible;
		}

		public float FontSize
		{
			get
			{
				return Font.Size;
			}
			set 
			{
				base.Font = new Font(Font.FontFamily, value, Font.Style);
				CalculateCharSize();
				Invalidate();
			}
		}   
		
		/// <summary>
		/// Unlike the table viewer, this sends no visible-line count to the controller and keeps no
		/// bold font.
		/// </summary>
		private void CalculateCharSize()
		{
			Graphics g = CreateGraphics();
			_charHeight = Drawing.Drawing.MeasureStringEx(g, "|", Font).Height;
			_verticalSpacer = _charHeight / 4;
			_horizontalSpacer = _verticalSpacer;
			
			if (g != null)
				g.Dispose();
		}
		
		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set 
			{
				base.Font = value;
				CalculateCharSize();
			}
		}

		public int CharHeight
		{
			get
			{
				return _charHeight;
			}
		}
		
		/// <summary>
		/// Each line's rectangle and the widest line are measured first. If the control's size
		/// differs from the content, it resizes and repaints; the border and text are drawn only on
		/// a pass where the size already matches.
		/// </summary>
		protected override void DoDrawGraphics(DrawEventArgs e, Rectangle rcClient)
		{
			base.DoDrawGraphics(e, rcClient);

			Graphics g = e.Graphics;
			int maxWidth = 0;
			int maxHeight = 0;
			List<String> lines;
			Rectangle r = rcClient;
			Rectangle rect;
			List<Rectangle> selectedLines = new List<Rectangle>();
			List<Rectangle> allLines = new List<Rectangle>();
			int i = 0;
			int j = 0;
			
			// The background is filled even when no controller is attached.
			Drawing.Drawing.GradientFill(g, rcClient, Color.WhiteSmoke, Color.FromArgb(217, 214, 207), FillDirection.Horizontal);

			if (_ioScreenFilterController == null)
				return;
			
			lines = _ioScreenFilterController.GetLines();
			
			if (_ioScreenFilterController.FilterListLength > _ioScreenFilterController.VisibleLines)
			{
				//Bigger than a standard scroll bar
				_scrollBarSpacer = _verticalSpacer;
			}
			else
			{
				_scrollBarSpacer = 0;
			}
			
			// For example, 5 lines of 16 pixels with a spacer of 4 give a height of 80 + 8 = 88.
			maxHeight = (lines.Count * _charHeight) + (2 * _horizontalSpacer);
			
			r.Height = CharHeight;
			
			r.Inflate(-(_scrollBarSpacer + _verticalSpacer + _verticalSpacer), 0);
			
			// Here the scroll track is on the left edge, offset by the scroll spacer.
			if (_ioScreenFilterController.FilterListLength > _ioScreenFilterController.VisibleLines)
			{
				Rectangle rcScroll = rcClient;
				rcScroll.Y = _horizontalSpacer;
				rcScroll.Height = _ioScreenFilterController.VisibleLines * CharHeight;
				rcScroll.X = rcClient.Left + _scrollBarSpacer;
				rcScroll.Width = _scrollBarSpacer / 2;
				g.FillRectangle(GdiProxy.WhiteBrush, rcScroll);

				Rectangle rcThumb = rcScroll;
				int totalSections = _ioScreenFilterController.FilterListLength * CharHeight;
				int topSection = _ioScreenFilterController.TopLine * CharHeight;
				int visibleSections = _ioScreenFilterController.VisibleLines * CharHeight;
				rcThumb.Width = _scrollBarSpacer / 2;
				rcThumb.Height = (int)System.Math.Ceiling((double)(visibleSections * rcScroll.Height / totalSections));
				rcThumb.Y = (int)System.Math.Ceiling((double)(topSection * rcScroll.Height / totalSections + rcScroll.Top));
				g.FillRectangle(_scrollBarFillBrush, rcThumb);
				
				rcScroll.X -= 1;
				rcScroll.Height -= 1;
				g.DrawRectangle(GdiProxy.LightGrayPen, rcScroll);
			}

			if (lines != null)
			{
				foreach (string line in lines)
				{
					r.X = _scrollBarSpacer + _verticalSpacer;
					r.Y = i * CharHeight + _horizontalSpacer;
					// Line width is scroll spacer + left pad + text width + right pad. With no
					// scroll bar, a spacer of 4 and 60-pixel text, that is 0 + 4 + 60 + 4 = 68.
					r.Width = _scrollBarSpacer + _verticalSpacer + Drawing.Drawing.MeasureStringEx(e.Graphics, line, Font).Width + _verticalSpacer;
					if (maxWidth < r.Width)
						maxWidth = r.Width;
					
					// The selected line is counted from TopLine. Its highlight is narrower than
					// the text rectangle by two spacers.
					if (i == _ioScreenFilterController.FilterListIndex - _ioScreenFilterController.TopLine)
					{
						rect = r;
						rect.Width = r.Width - (2 * _verticalSpacer);
						selectedLines.Add(rect);
					}

					allLines.Add(r);
					i++;
				}

				foreach (Rectangle selectedLine in selectedLines)
				{
					g.FillRectangle(_selectionFillBrush, selectedLine);
					j++;
				}
				
			}
			
			// Only one dimension changes per pass, width first. Each change re-anchors the control
			// to Parent.Right and Parent.Height and invalidates, so later passes finish the height
			// and then draw.
			if (_lastWidth != maxWidth)
			{
				_lastWidth = maxWidth;
				this.Width = _lastWidth;
				Location = new Point(Parent.Right - this.Width, Parent.Height - this.Height);
				Invalidate();
			}
			else if(_lastHeight != maxHeight)
			{
				_lastHeight = maxHeight;
				Height = _lastHeight;
				Location = new Point(Parent.Right - this.Width, Parent.Height - this.Height);
				Invalidate();
			}
			else
			{
				// Draws a raised bevel: light grey and white on the top and left edges, grey and
				// darker grey on the bottom and right edges.
				g.DrawLine(GdiProxy.LightGrayPen, rcClient.Left, rcClient.Top, rcClient.Left, rcClient.Bottom - 1);
				g.DrawLine(GdiProxy.LightGrayPen, rcClient.Left + 1, rcClient.Top, rcClient.Right - 1, rcClient.Top);
				g.DrawLine(GdiProxy.WhitePen, rcClient.Left + 1, rcClient.Top+ 1, rcClient.Left + 1, rcClient.Bottom - 2);
				g.DrawLine(GdiProxy.WhitePen, rcClient.Left + 1, rcClient.Top + 1, rcClient.Right - 3, rcClient.Top + 1);
				g.DrawLine(GdiProxy.GrayPen, rcClient.Left + 1, rcClient.Bottom - 2, rcClient.Right - 2, rcClient.Bottom - 2);

				g.DrawLine(GdiProxy.Grey25Pen, rcClient.Left, rcClient.Bottom - 1, rcClient.Right, rcClient.Bottom - 1);

				g.DrawLine(GdiProxy.GrayPen, rcClient.Right - 2, rcClient.Bottom - 2, rcClient.Right - 2, rcClient.Top + 1);
				g.DrawLine(GdiProxy.Grey25Pen, rcClient.Right - 1, rcClient.Bottom - 1, rcClient.Right - 1, rcClient.Top);

				if (lines != null)
				{
					// allLines was filled in the same order as lines, so j pairs each rectangle
					// with its text.
					j = 0;
					foreach (Rectangle line in allLines)
					{
						Drawing.Drawing.DrawText(g, lines[j], Font, GdiProxy.BlackBrush, line, _stringFormatIoSelection);
						j++;
					}
				}
			}
		}
	
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Invalidate();
		}

		/// <summary>
		/// The clicked absolute index is cast directly to IoSelection, so list positions must match
		/// that enum's values.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
		if (Enabled)
			{
				int index = GetSelectedIndex();
				if (index != -1)
				{
					_ioScreenFilterController.SelectedIoSelection= (IoSelection)index;
				}
			}
		}

		/// <summary>
		/// A double-click selects the entry and then confirms it through CallOnEnter.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
		if (Enabled)
			{
				int index = GetSelectedIndex();
				if (index != -1)
				{
					_ioScreenFilterController.SelectedIoSelection= (IoSelection)index;
					_ioScreenFilterController.CallOnEnter();
				}
			}
		}
		
		/// <summary>
		/// Removes the top padding and divides by the row height, then adds TopLine. For example,
		/// with 16-pixel rows, padding 4, y = 40 and TopLine 0: 36 / 16 = 2.
		/// </summary>
		private int GetSelectedIndex()
		{
			Point p = MousePosition;
			p = new Point(p.X, Control.MousePosition.Y);
			p = PointToClient(p);
			
			if (p.X < ClientRectangle.X || p.X > ClientRectangle.Right || p.Y < ClientRectangle.Top || p.Y > ClientRectangle.Bottom)
				return -1;

			int index = (p.Y - _horizontalSpacer - ClientRectangle.Top) / _charHeight + _ioScreenFilterController.TopLine;
			if (index < 0 || index >= _ioScreenFilterController.FilterListLength)
				return -1;
			
			return index;
		}
		
		#endregion
	}
}
