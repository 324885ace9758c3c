using System;
using System.Threading;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.Sync;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// The one progress window of every sync and database download: Value is the percentage done
    /// and Status the stage. Callers show it, feed it progress and close it; a closed one is made
    /// anew by Instance.
    /// </summary>
    public class SynchronizingProgressForm : SingletonStyledForm<SynchronizingProgressForm>
    {
        public SynchronizingProgressForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Values outside 0 to 100 are held at the nearest end.
        /// </summary>
        public int Value
        {
            get { return this.prgSync.Value; }
            set
            {
                this.prgSync.Value = Math.Max(this.prgSync.Minimum, Math.Min(this.prgSync.Maximum, value));
                this.lblPercentage.Text = string.Format("{0}%", this.prgSync.Value);
            }
        }

        public string Status
        {
            get { return this.lblStatus.Text; }
            set { this.lblStatus.Text = value; }
        }

        /// <summary>
        /// Back to the start before a new sync: no progress and no stage.
        /// </summary>
        public void ResetSyncForm()
        {
            this.Value = 0;
            this.Status = string.Empty;
            this.Refresh();
        }

        /// <summary>
        /// Downloads the initial database on a background thread while this window keeps showing
        /// the progress. Returns OK when the database was provisioned and Retry when it was not, so
        /// the caller can build it with a sync instead.
        /// </summary>
        public DialogResult InitialSyncAynsc()
        {
            ResetSyncForm();

            bool done = false;
            bool provisioned = false;

            try
            {
                ClientDatabaseProvisioning provisioning = new ClientDatabaseProvisioning();
                provisioning.Progress += (sender, e) =>
                {
                    if (!this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            this.Value = e.PercentCompleted;
                            this.Status = e.SyncStage;
                        }));
                    }
                };

                provisioning.ProvisionAsync(result =>
                {
                    provisioned = result;
                    done = true;
                });

                // The window stays responsive while the download runs.
                while (!done)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
                return DialogResult.Retry;
            }

            return provisioned ? DialogResult.OK : DialogResult.Retry;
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
            this.prgSync = new System.Windows.Forms.ProgressBar();
            this.lblPercentage = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblTitle.Location = new System.Drawing.Point(3, 60);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(234, 20);
            this.lblTitle.Text = "Synchronizing";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // prgSync
            // 
            this.prgSync.Location = new System.Drawing.Point(10, 90);
            this.prgSync.Name = "prgSync";
            this.prgSync.Size = new System.Drawing.Size(220, 20);
            // 
            // lblPercentage
            // 
            this.lblPercentage.Location = new System.Drawing.Point(3, 114);
            this.lblPercentage.Name = "lblPercentage";
            this.lblPercentage.Size = new System.Drawing.Size(234, 20);
            this.lblPercentage.Text = "0%";
            this.lblPercentage.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(3, 138);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(234, 40);
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // SynchronizingProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblPercentage);
            this.Controls.Add(this.prgSync);
            this.Controls.Add(this.lblTitle);
            this.Name = "SynchronizingProgressForm";
            this.Text = "Synchronizing";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.ProgressBar prgSync;
        private System.Windows.Forms.Label lblPercentage;
        private System.Windows.Forms.Label lblStatus;

        #endregion
    }
}
