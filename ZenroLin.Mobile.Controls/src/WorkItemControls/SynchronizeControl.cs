/*
 * Synchronize first checks that no background sync is running and that there is a connection. It
 * then subscribes to the shared agent's SessionProgress, runs the sync and unsubscribes in
 * finally, so the bar and status label follow the sync only while the call lasts. Validate runs
 * Synchronize once if needed and returns whether it succeeded. RemoveHandlers detaches the
 * progress handler for the work item's cleanup.
 */
using System;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Sync;

namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    /// <summary>
    /// Runs a sync from inside a work item, with its progress shown on the control. The sync
    /// starts from the Synchronise button, or from Next when it has not run yet; Next lets the
    /// work item go on only after a sync has finished.
    /// </summary>
    public class SynchronizeControl : UserControl, IValidate, IRemoveHandlers
    {
        /// <summary>
        /// Set only after the sync code returns without throwing and never reset, so once it is set
        /// Validate passes without syncing again.
        /// </summary>
        private bool synchronized;

        public SynchronizeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True once a sync has finished here.
        /// </summary>
        public bool Synchronized
        {
            get { return this.synchronized; }
        }

        public bool Validate()
        {
            if (!this.synchronized)
            {
                this.Synchronize();
            }

            return this.synchronized;
        }

        /// <summary>
        /// Sends the local changes and fetches the server's, as the main menu's Synchronise does.
        /// A sync already running in the background, or no connection, is reported and nothing
        /// is started.
        /// </summary>
        public void Synchronize()
        {
            // A running sync blocks a new one unless SyncExpired is also true.
            if (ClientSyncAgent.IsSyncing && !ClientSyncAgent.SyncExpired)
            {
                SetStatus("Background sync is in progress.");
                return;
            }

            if (!Connection.Connected)
            {
                SetStatus("Cannot synchronize, you are disconnected.");
                return;
            }

            // The button stays disabled and the wait cursor shows until finally restores both,
            // whether or not the sync throws.
            this.btnSynchronize.Enabled = false;
            Cursor.Current = Cursors.WaitCursor;
            // Subscribed before the try, so the unsubscribe in finally always pairs with it.
            ClientSyncAgent.Current.SessionProgress += this.Current_SessionProgress;
            try
            {
                this.prgSync.Value = 0;
                SetStatus("Start Synchronising");

                ClientSyncAgent syncAgent = DataAccess.GetSyncAgent();
                // The transfer runs only when SetupPushOrRequestSync returns true or SyncExpired
                // is true. Either way the bar is then filled and synchronized is set, so Validate
                // passes even when no transfer took place.
                if (syncAgent.SetupPushOrRequestSync() || ClientSyncAgent.SyncExpired)
                {
                    syncAgent.SyncOrInitializeAndSync();
                }

                this.prgSync.Value = this.prgSync.Maximum;
                SetStatus("Sync : " + ClientSyncAgent.LastProgressMessage);
                this.synchronized = true;
            }
            catch (Exception ex)
            {
                // The error is handled and shown, and synchronized keeps its value. After a failed
                // first sync, Validate still returns false.
                ExceptionHandling.HandleException(ex, true);
                SetStatus(string.Format("Unable to synchronize right now... {0}", ex.Message));
            }
            finally
            {
                ClientSyncAgent.Current.SessionProgress -= this.Current_SessionProgress;
                this.btnSynchronize.Enabled = true;
                Cursor.Current = Cursors.Default;
            }
        }

        private void SetStatus(string text)
        {
            this.lblStatus.Text = text;
            this.lblStatus.Refresh();
        }

        /// <summary>
        /// Progress may come from the sync's own thread, so it is passed to the UI thread.
        /// </summary>
        private void Current_SessionProgress(object sender, SynchronizationProgressEventArgs e)
        {
            // Events that arrive after the control is disposed are dropped, since its controls can
            // no longer be updated.
            if (this.IsDisposed)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                // Queues the same handler with the same arguments on the UI thread without
                // waiting, so the sync thread is not held up. The queued call then finds
                // InvokeRequired false.
                this.BeginInvoke(new EventHandler<SynchronizationProgressEventArgs>(this.Current_SessionProgress), sender, e);
                return;
            }

            // PercentCompleted is clamped because ProgressBar.Value rejects values outside its
            // range; for example, 105 shows as 100.
            this.prgSync.Value = Math.Max(this.prgSync.Minimum, Math.Min(this.prgSync.Maximum, e.PercentCompleted));
            SetStatus(e.SyncStage);
        }

        private void btnSynchronize_Click(object sender, EventArgs e)
        {
            this.Synchronize();
        }

        public void RemoveHandlers()
        {
            // Detaches this control's handler from the shared agent, so the agent no longer calls
            // into it once the work item is done.
            ClientSyncAgent.Current.SessionProgress -= this.Current_SessionProgress;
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
            this.lblInfo = new System.Windows.Forms.Label();
            this.btnSynchronize = new System.Windows.Forms.Button();
            this.prgSync = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.Location = new System.Drawing.Point(3, 10);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(234, 40);
            this.lblInfo.Text = "Synchronise your data with the server.";
            // 
            // btnSynchronize
            // 
            this.btnSynchronize.Location = new System.Drawing.Point(60, 55);
            this.btnSynchronize.Name = "btnSynchronize";
            this.btnSynchronize.Size = new System.Drawing.Size(120, 25);
            this.btnSynchronize.TabIndex = 0;
            this.btnSynchronize.Text = "Synchronise";
            this.btnSynchronize.Click += new System.EventHandler(this.btnSynchronize_Click);
            // 
            // prgSync
            // 
            this.prgSync.Location = new System.Drawing.Point(10, 95);
            this.prgSync.Name = "prgSync";
            this.prgSync.Size = new System.Drawing.Size(220, 20);
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(3, 120);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(234, 60);
            // 
            // SynchronizeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.prgSync);
            this.Controls.Add(this.btnSynchronize);
            this.Controls.Add(this.lblInfo);
            this.Name = "SynchronizeControl";
            this.Size = new System.Drawing.Size(240, 297);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Button btnSynchronize;
        private System.Windows.Forms.ProgressBar prgSync;
        private System.Windows.Forms.Label lblStatus;

        #endregion
    }
}
