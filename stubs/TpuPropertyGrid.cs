// Stand-in for the TPU shell's property grid (DRAVEVIO.Robotics.Paint.TPU.Controls): rows of three columns,
// the children of an expanded row under it; a click selects a row and opens or closes one that has children.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.TPU.Controls
{
	public interface ITpuPropertyItem
	{
		string Name { get; }

		object Tag { get; set; }

		bool Expanded { get; set; }

		IList<ITpuPropertyItem> Children { get; }
	}

	public class TpuPropertyItem : ITpuPropertyItem
	{
		private readonly List<ITpuPropertyItem> _children = new List<ITpuPropertyItem>();

		public TpuPropertyItem(string name, string value, string value2)
		{
			Name = name;
			Value = value;
			Value2 = value2;
		}

		public string Name { get; private set; }

		public string Value { get; private set; }

		public string Value2 { get; private set; }

		public Brush BackgroundBrush { get; set; }

		public object Tag { get; set; }

		public bool Expanded { get; set; }

		public IList<ITpuPropertyItem> Children
		{
			get { return _children; }
		}
	}

	public class TpuPropertyValueItem : TpuPropertyItem
	{
		public TpuPropertyValueItem(string name, string value, string value2)
			: base(name, value, value2)
		{
		}

		/// <summary>
		/// The value (second column) of that item.
		/// </summary>
		public string GetValue(ITpuPropertyItem item)
		{
			TpuPropertyItem propertyItem = item as TpuPropertyItem;
			return propertyItem == null ? null : propertyItem.Value;
		}
	}

	public class TpuPropertyGrid : Control
	{
		private const int Indent = 12;
		private readonly List<ITpuPropertyItem> _items = new List<ITpuPropertyItem>();
		private readonly Brush _selectionBrush = new SolidBrush(Color.FromArgb(173, 195, 232));
		private int _topRow;

		public TpuPropertyGrid()
		{
			DoubleBuffered = true;
		}

		public List<ITpuPropertyItem> Items
		{
			get { return _items; }
		}

		public ITpuPropertyItem Selection { get; set; }

		/// <summary>
		/// Shows the selection also while the grid has no focus.
		/// </summary>
		public bool AlwaysShowCursor { get; set; }

		/// <summary>
		/// Marks the selection over the whole line rather than over its name.
		/// </summary>
		public bool WholeLineSelect { get; set; }

		private int RowHeight
		{
			get { return Font.Height + 4; }
		}

		public void SelectRoot()
		{
			Selection = _items.Count > 0 ? _items[0] : null;
			EnsureSelectionIsVisible();
		}

		public void EnsureSelectionIsVisible()
		{
			int row = GetRows().FindIndex(r => r.Key == Selection);
			int visibleRows = Math.Max(1, ClientSize.Height / RowHeight);
			if (row >= 0 && row < _topRow)
			{
				_topRow = row;
			}
			else if (row >= _topRow + visibleRows)
			{
				_topRow = row - visibleRows + 1;
			}
			Invalidate();
		}

		/// <summary>
		/// The rows shown, each with its depth: every item, and under an expanded one its children.
		/// </summary>
		private List<KeyValuePair<ITpuPropertyItem, int>> GetRows()
		{
			List<KeyValuePair<ITpuPropertyItem, int>> rows = new List<KeyValuePair<ITpuPropertyItem, int>>();
			AddRows(rows, _items, 0);
			return rows;
		}

		private static void AddRows(List<KeyValuePair<ITpuPropertyItem, int>> rows, IEnumerable<ITpuPropertyItem> items, int depth)
		{
			foreach (ITpuPropertyItem item in items)
			{
				rows.Add(new KeyValuePair<ITpuPropertyItem, int>(item, depth));
				if (item.Expanded)
				{
					AddRows(rows, item.Children, depth + 1);
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			List<KeyValuePair<ITpuPropertyItem, int>> rows = GetRows();
			int[] edges = { 0, Width * 2 / 5, Width * 13 / 20, Width };
			for (int row = _topRow; row < rows.Count; row++)
			{
				ITpuPropertyItem item = rows[row].Key;
				TpuPropertyItem propertyItem = item as TpuPropertyItem;
				Rectangle line = new Rectangle(0, (row - _topRow) * RowHeight, Width, RowHeight);
				if (propertyItem != null && propertyItem.BackgroundBrush != null)
				{
					e.Graphics.FillRectangle(propertyItem.BackgroundBrush, line);
				}
				if (item == Selection && (AlwaysShowCursor || Focused))
				{
					e.Graphics.FillRectangle(_selectionBrush, line.X, line.Y, WholeLineSelect ? line.Width : edges[1], line.Height);
				}
				string sign = item.Children.Count == 0 ? "  " : item.Expanded ? "- " : "+ ";
				string[] texts = { sign + item.Name, propertyItem == null ? null : propertyItem.Value, propertyItem == null ? null : propertyItem.Value2 };
				for (int column = 0; column < texts.Length; column++)
				{
					int left = edges[column] + (column == 0 ? rows[row].Value * Indent : 0);
					Rectangle cell = new Rectangle(left + 2, line.Y + 2, edges[column + 1] - left - 4, line.Height - 2);
					TextRenderer.DrawText(e.Graphics, texts[column], Font, cell, ForeColor, TextFormatFlags.EndEllipsis);
				}
				e.Graphics.DrawLine(Pens.LightGray, 0, line.Bottom - 1, Width, line.Bottom - 1);
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			List<KeyValuePair<ITpuPropertyItem, int>> rows = GetRows();
			int row = _topRow + e.Y / RowHeight;
			if (row >= rows.Count)
			{
				return;
			}
			Selection = rows[row].Key;
			if (Selection.Children.Count > 0)
			{
				Selection.Expanded = !Selection.Expanded;
			}
			EnsureSelectionIsVisible();
		}
	}
}
