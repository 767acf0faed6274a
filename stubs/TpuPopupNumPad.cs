// Stand-in for the TPU shell's popups (DRAVEVIO.Robotics.Paint.TPU.Controls): a window over the screen,
// and the number pad that enters a signal's value.
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.TPU.Controls
{
	public class TpuPopupBase : Form
	{
		public TpuPopupBase()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}
	}

	/// <summary>
	/// A number entry with OK and Cancel; the entry is kept inside <see cref="Min"/> and <see cref="Max"/>.
	/// </summary>
	public class TpuPopupNumPad : TpuPopupBase
	{
		private static TpuPopupNumPad _instance;
		private readonly Label _name = new Label();
		private readonly NumericUpDown _number = new NumericUpDown();

		public TpuPopupNumPad()
		{
			ClientSize = new Size(200, 94);
			BackColor = Color.WhiteSmoke;
			_name.SetBounds(10, 8, 180, 20);
			_number.SetBounds(10, 32, 180, 20);
			_number.DecimalPlaces = 2;
			Button ok = new Button { Text = "OK", Bounds = new Rectangle(10, 62, 85, 24) };
			Button cancel = new Button { Text = "Cancel", Bounds = new Rectangle(105, 62, 85, 24) };
			ok.Click += delegate { Finish(DialogResult.OK); };
			cancel.Click += delegate { Finish(DialogResult.Cancel); };
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { _name, _number, ok, cancel });
		}

		public static TpuPopupNumPad Instance
		{
			get { return _instance ?? (_instance = new TpuPopupNumPad()); }
		}

		public double Min
		{
			get { return (double)_number.Minimum; }
			set { _number.Minimum = (decimal)value; }
		}

		public double Max
		{
			get { return (double)_number.Maximum; }
			set { _number.Maximum = (decimal)value; }
		}

		public double Value
		{
			get { return (double)_number.Value; }
			set { _number.Value = (decimal)value; }
		}

		/// <summary>
		/// Makes the pad ready to enter the value of that name, with no bounds.
		/// </summary>
		public TpuPopupNumPad Set(double value, string name)
		{
			Text = _name.Text = name;
			DialogResult = DialogResult.None;
			_number.Minimum = decimal.MinValue;
			_number.Maximum = decimal.MaxValue;
			_number.Value = (decimal)value;
			return this;
		}

		private void Finish(DialogResult result)
		{
			DialogResult = result;
			Hide();
		}
	}
}
