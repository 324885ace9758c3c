namespace ZenroLin.Mobile.Devices.GPS
{
    partial class GPSSearch
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblSatelliteCount = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Location = new System.Drawing.Point(4, 4);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(217, 20);
            this.lblTitle.Text = "Searching for GPS satellites...";
            // 
            // lblSatelliteCount
            // 
            this.lblSatelliteCount.Location = new System.Drawing.Point(4, 28);
            this.lblSatelliteCount.Name = "lblSatelliteCount";
            this.lblSatelliteCount.Size = new System.Drawing.Size(217, 20);
            this.lblSatelliteCount.Text = "Found 0 Satellites";
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(4, 52);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(217, 20);
            this.lblStatus.Text = "Awaiting Satellites";
            // 
            // GPSSearch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(225, 78);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblSatelliteCount);
            this.Controls.Add(this.lblTitle);
            this.MinimizeBox = false;
            this.Name = "GPSSearch";
            this.Text = "GPS";
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblSatelliteCount;
        private System.Windows.Forms.Label lblStatus;
    }
}
