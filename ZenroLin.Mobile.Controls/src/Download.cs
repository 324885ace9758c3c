/*
 * Holds a progress bar and three labels, and the caller sets Progress and Status as the download
 * goes on. Each setter repaints the form at once with Refresh, so the change shows without waiting
 * for the message loop.
 */
using System;
using System.Windows.Forms;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// Small progress window shown while an upgrade downloads: Progress is the percentage done and
    /// Status the step being taken.
    /// </summary>
    public class Download : StyledForm
    {
        public Download()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Values outside 0 to 100 are held at the nearest end.
        /// </summary>
        public int Progress
        {
            get { return this.prgDownload.Value; }
            set
            {
                // The value is clamped before it is assigned because ProgressBar.Value throws for
                // values outside Minimum to Maximum. With the default range left by the designer,
                // 130 becomes 100 and -5 becomes 0.
                this.prgDownload.Value = Math.Max(this.prgDownload.Minimum, Math.Min(this.prgDownload.Maximum, value));
                // The label reads the clamped value back from the bar, so it always matches what
                // the bar shows.
                this.lblProgress.Text = string.Format("{0}%", this.prgDownload.Value);
                this.Refresh();
            }
        }

        public string Status
        {
            get { return this.lblStatus.Text; }
            set
            {
                this.lblStatus.Text = value;
                // Repaints at once, as Progress does.
                this.Refresh();
            }
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.prgDownload = new System.Windows.Forms.ProgressBar();
            this.lblProgress = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblTitle.Location = new System.Drawing.Point(3, 60);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(234, 20);
            this.lblTitle.Text = "Downloading Upgrade";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // prgDownload
            // 
            this.prgDownload.Location = new System.Drawing.Point(10, 90);
            this.prgDownload.Name = "prgDownload";
            this.prgDownload.Size = new System.Drawing.Size(220, 20);
            // 
            // lblProgress
            // 
            this.lblProgress.Location = new System.Drawing.Point(3, 114);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(234, 20);
            this.lblProgress.Text = "0%";
            this.lblProgress.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(3, 138);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(234, 40);
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // Download
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.prgDownload);
            this.Controls.Add(this.lblTitle);
            this.Name = "Download";
            this.Text = "Download";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.ProgressBar prgDownload;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.Label lblStatus;

        #endregion
    }
}
