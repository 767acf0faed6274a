namespace DRAVEVIO.Robotics.Paint.TPU.Screens.IO
{
  partial class IOScreenWindow
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.IoScreenViewer = new DRAVEVIO.Robotics.Paint.TPU.Screens.IO.IoScreenViewer();
      this.IoScreenFilterViewer = new DRAVEVIO.Robotics.Paint.TPU.Screens.IO.IoScreenFilterViewer();
      this.SuspendLayout();
      // 
      // IoScreenFilterViewer
      // 
      this.IoScreenFilterViewer.BackColor = System.Drawing.Color.WhiteSmoke;
      this.IoScreenFilterViewer.FontSize = 10F;
      this.IoScreenViewer.Location = new System.Drawing.Point(0, 0);
      this.IoScreenViewer.Name = "IoScreenViewer";
      this.IoScreenViewer.Size = new System.Drawing.Size(320, 192);
      this.IoScreenViewer.TabIndex = 0;
      this.IoScreenViewer.Text = "IoScreenViewer";
      // 
      // IoScreenFilterViewer
      // 
      this.IoScreenFilterViewer.BackColor = System.Drawing.Color.WhiteSmoke;
      this.IoScreenFilterViewer.FontSize = 10F;
      this.IoScreenFilterViewer.Location = new System.Drawing.Point(270, 0);
      this.IoScreenFilterViewer.Name = "IoScreenFilterViewer";
      this.IoScreenFilterViewer.Size = new System.Drawing.Size(50, 50);
      this.IoScreenFilterViewer.TabIndex = 1;
      this.IoScreenFilterViewer.Text = "IoScreenFilterViewer";
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.BackColor = System.Drawing.Color.White;
      this.Controls.Add(this.IoScreenFilterViewer);
      this.Controls.Add(this.IoScreenViewer);
      this.Name = "IOScreenWindow";
      this.Size = new System.Drawing.Size(320, 192);
      this.ResumeLayout(false);

    }

    private IoScreenViewer IoScreenViewer;
    private IoScreenFilterViewer IoScreenFilterViewer;

    #endregion
  }
}
