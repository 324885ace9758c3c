/*
 * Shows a scan box for checkpoint codes and moves the hosting work-item form to its next step.
 * When the factory reports a scanner, each read fills the box and advances at once. Typed text is
 * matched against CheckPoints on each key release, and a match shows the checkpoint's name and
 * starts nextTimer, which advances after WaitNext ticks. CheckPoints must be assigned before
 * typing starts, and RemoveHandlers detaches the scanner when the control is done.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Devices.Scanners;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls
{
    public partial class ScanCheckPointControl : UserControl, IRemoveHandlers
    {
        private IBarcodeScanner scanner = null;
        /// <summary>
        /// Ticks left before the automatic advance; with 2, the first tick leaves 1 and the second
        /// reaches 0 and calls Next.
        /// </summary>
        public int WaitNext = 2;
        /// <summary>
        /// Maps a scanned code to a pair of checkpoint ID and display name.
        /// </summary>
        public Dictionary<string, KeyValuePair<int, string>> CheckPoints { get; set; }

        public IWorkItemForm WorkItemForm
        {
            get
            {
                // Null when the top-level control is not an IWorkItemForm, so the Next calls below
                // need such a host.
                return TopLevelControl as IWorkItemForm;
            }
        }
        public override string Text
        {
            get
            {
                return txtScan.Text;
            }
            set
            {
                txtScan.Text = value;
            }
        }
        public bool ReadOnly
        {
            get
            {
                return txtScan.ReadOnly;
            }
            set
            {
                txtScan.ReadOnly = value;
            }
        }


        public ScanCheckPointControl()
        {
            InitializeComponent();

            if (ScannerFactory.HasScanner)
            {
                scanner = ScannerFactory.GetScannerProvider().GetBarcodeScanner();
                // Snapin internally starts listening , 
                // so we need to turn it on before adding barcode read handler
                scanner.ScannerEnable = true;
                scanner.BarcodeRead += new EventHandler<BarcodeReadEventArgs>(scanner_BarcodeRead);
            }
        }

        void scanner_BarcodeRead(object sender, BarcodeReadEventArgs e)
        {
            // A scanner read advances without checking the code against CheckPoints.
            txtScan.Text = e.Text;            
            this.WorkItemForm.Next();
        }

        private void txtScan_KeyUp(object sender, KeyEventArgs e)
        {
            // Runs after every key, so a match is found once the typed text equals a whole key.
            if (CheckPoints.ContainsKey(this.Text))
            {
                lblCheckPointLabel.Visible = lblCheckPoint.Visible = true;
                lblCheckPoint.Text = CheckPoints[this.Text].Value;
                nextTimer.Enabled = true;
            }
        }

        public int? CheckpointID
        {
            get
            {
                if (CheckPoints.ContainsKey(this.Text))
                {
                    return CheckPoints[this.Text].Key;
                }
                return null;
            }
        }

        private void btnSkipCheckpoint_Click(object sender, EventArgs e)
        {
            this.WorkItemForm.Next();
        }

        private void chkScanCheckpoint_CheckStateChanged(object sender, EventArgs e)
        {
            txtScan.Enabled = chkScanCheckpoint.Checked;
        }

        private void nextTimer_Tick(object sender, EventArgs e)
        {
            // Ticks can still arrive after disposal; skipping them leaves the disposed labels and
            // form untouched.
            if (!IsDisposed)
            {
                WaitNext--;
                this.statusBar1.Text = "Checkpoint scanned.";
                if (WaitNext <= 0)
                {
                    nextTimer.Enabled = false;
                    this.WorkItemForm.Next();
                }
            }
        }
        #region IRemoveHandlers Members

        public void RemoveHandlers()
        {
            if (scanner != null)
            {
                // A new delegate for the same method and target compares equal, so this removes
                // the one added in the constructor.
                scanner.BarcodeRead -= new EventHandler<BarcodeReadEventArgs>(scanner_BarcodeRead);
                scanner.ScannerOn = false;
            }
        }

        #endregion
    }
}
