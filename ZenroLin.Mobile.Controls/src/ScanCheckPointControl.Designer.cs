namespace ZenroLin.Mobile.Controls
{
    partial class ScanCheckPointControl
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblCheckPointLabel;
        private System.Windows.Forms.Timer nextTimer;
        private System.Windows.Forms.Label lblCheckPoint;
        public System.Windows.Forms.TextBox txtScan;
        private System.Windows.Forms.CheckBox chkScanCheckpoint;
        private System.Windows.Forms.StatusBar statusBar1;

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
            this.txtScan = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lblCheckPointLabel = new System.Windows.Forms.Label();
            this.nextTimer = new System.Windows.Forms.Timer();
            this.lblCheckPoint = new System.Windows.Forms.Label();
            this.chkScanCheckpoint = new System.Windows.Forms.CheckBox();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.SuspendLayout();
            // 
            // txtScan
            // 
            this.txtScan.Location = new System.Drawing.Point(12, 42);
            this.txtScan.Name = "txtScan";
            this.txtScan.Size = new System.Drawing.Size(215, 21);
            this.txtScan.TabIndex = 1;
            this.txtScan.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtScan_KeyUp);
            // 
            // label2
            // 
            this.label2.ForeColor = System.Drawing.Color.Red;
            this.label2.Location = new System.Drawing.Point(132, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(16, 15);
            this.label2.Text = "*";
            // 
            // lblCheckPointLabel
            // 
            this.lblCheckPointLabel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.lblCheckPointLabel.Location = new System.Drawing.Point(12, 100);
            this.lblCheckPointLabel.Name = "lblCheckPointLabel";
            this.lblCheckPointLabel.Size = new System.Drawing.Size(206, 20);
            this.lblCheckPointLabel.Text = "Check Point Scanned :";
            this.lblCheckPointLabel.Visible = false;
            // 
            // nextTimer
            // 
            this.nextTimer.Tick += new System.EventHandler(this.nextTimer_Tick);
            // 
            // lblCheckPoint
            // 
            this.lblCheckPoint.BackColor = System.Drawing.SystemColors.ControlLight;
            this.lblCheckPoint.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.lblCheckPoint.Location = new System.Drawing.Point(12, 121);
            this.lblCheckPoint.Name = "lblCheckPoint";
            this.lblCheckPoint.Size = new System.Drawing.Size(206, 20);
            this.lblCheckPoint.Text = "Homebase";
            this.lblCheckPoint.Visible = false;
            // 
            // chkScanCheckpoint
            // 
            this.chkScanCheckpoint.Checked = true;
            this.chkScanCheckpoint.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkScanCheckpoint.Location = new System.Drawing.Point(12, 16);
            this.chkScanCheckpoint.Name = "chkScanCheckpoint";
            this.chkScanCheckpoint.Size = new System.Drawing.Size(127, 20);
            this.chkScanCheckpoint.TabIndex = 12;
            this.chkScanCheckpoint.Text = "Scan Checkpoint";
            this.chkScanCheckpoint.CheckStateChanged += new System.EventHandler(this.chkScanCheckpoint_CheckStateChanged);
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 275);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Size = new System.Drawing.Size(240, 22);
            this.statusBar1.Text = "Scan Checkpoint";
            // 
            // ScanCheckPointControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.statusBar1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.chkScanCheckpoint);
            this.Controls.Add(this.lblCheckPoint);
            this.Controls.Add(this.lblCheckPointLabel);
            this.Controls.Add(this.txtScan);
            this.Name = "ScanCheckPointControl";
            this.Size = new System.Drawing.Size(240, 297);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
