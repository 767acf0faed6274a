namespace DRAVEVIO.Robotics.Paint.TPU.Screens.IO
{
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using DRAVEVIO.Robotics.Paint.TPU.Controls;
    
	partial class TpuWndIOTopology
	{
		
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		private TpuPropertyGrid propertyGrid;
		
		/// <summary>
		/// Disposes resources used by this form.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null)
					components.Dispose();
			}
            base.Dispose (disposing);
        }
        
        #region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
        	this.propertyGrid  = new TpuPropertyGrid();
        	this.SuspendLayout();
        	// 
        	// propertyGrid
        	// 
        	this.propertyGrid.AlwaysShowCursor  = true;
        	this.propertyGrid.BackColor  = Color.White;
        	this.propertyGrid.Location  = new Point(0,0);
        	this.propertyGrid.Name  = "propertyGrid";
        	this.propertyGrid.Size  = new Size(320,192);
        	this.propertyGrid.TabIndex  = 0;
        	this.propertyGrid.WholeLineSelect  = true;
        	// 
        	// TpuWndIOTopology
        	// 
        	this.AutoScaleDimensions  = new SizeF(96f,96f);
        	this.AutoScaleMode  = AutoScaleMode.Dpi;
        	this.BackColor  = Color.White;
        	this.Controls.Add(this.propertyGrid);
        	this.Name  = "TpuWndIOTopology";
			this.Size  = new System.Drawing.Size(320, 192);
        	this.ResumeLayout(false);
        }

        public delegate void GuiDelegate();
        #endregion
    }
}
