/*
 * Collects barcodes and lists them one row per scan. Barcodes arrive from a hardware reader, when
 * ScannerFactory reports one, or from the text box. Typed input completes when the text reaches
 * exactly BarcodeLength characters or Enter is pressed. Each scan raises ItemScanned so handlers
 * can add column values, then appends a list row and records the code in ScannedCodes. Deleting
 * selected rows removes the matching codes by row index and raises ItemRemoved. RemoveHandlers
 * detaches from the reader.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Devices;
using ZenroLin.Mobile.Devices.Scanners;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    public class ScanControl : UserControl, IRemoveHandlers
    {
        #region Declarations

        /// <summary>
        /// Carries one barcode and a map of column header text to cell value. Each key in
        /// ReturnValues becomes a list column, and its value fills that column in the new row.
        /// </summary>
        public class ScannedEventArgs
        {
            public string BarCode { get; set; }
            public Dictionary<string, object> ReturnValues { get; set; }

            public ScannedEventArgs(string BarCode)
            {
                this.BarCode = BarCode;
                ReturnValues = new Dictionary<string, object>();
            }

            public ScannedEventArgs()
            {
                ReturnValues = new Dictionary<string, object>();
            }
        }

        public delegate void ScannedEventHandler(object sender, ScannedEventArgs e);
        public event ScannedEventHandler ItemScanned;
        public event ScannedEventHandler ItemRemoved;

        /// <summary>
        /// Set to 11 by the constructor. When typed text reaches exactly this length, the scan
        /// completes without Enter.
        /// </summary>
        public int BarcodeLength { get; set; }
        /// <summary>
        /// Kept in the same order as the list rows, because deletion uses a row's index to find its
        /// code here.
        /// </summary>
        public List<string> ScannedCodes { get; set; }
        /// <summary>
        /// The first entry is the key under which Scanned stores the barcode, so it becomes the
        /// first column header on the first scan.
        /// </summary>
        public string[] Columns = new[] { "Barcode" };

        #endregion

        public ScanControl()
        {
            InitializeComponent();

            ScannedCodes = new List<string>();

            // Without a reader, scanner stays null and input comes only from the text box.
            // RemoveHandlers checks for that null.
            if (ScannerFactory.HasScanner)
            {
                scanner = ScannerFactory.GetScannerProvider().GetBarcodeScanner();
                scanner.ScannerEnable = true;
                scanner.BarcodeRead += scanner_BarcodeRead;
            }

            BarcodeLength = 11;
        }

        public override string Text
        {
            get
            {
                return txtScanTextBox.Text;
            }
            set
            {
                txtScanTextBox.Text = value;
            }
        }

        IBarcodeScanner scanner;

        private void scanner_BarcodeRead(object sender, BarcodeReadEventArgs e)
        {
            // The reader raises this on its own thread; the text box and list are the UI's.
            if (this.InvokeRequired)
            {
                // Invoke waits until the UI thread has run this same method, where InvokeRequired
                // is false and Scanned is reached.
                this.Invoke(new Action<object, BarcodeReadEventArgs>(scanner_BarcodeRead), new object[] { sender, e });
                return;
            }
            Scanned(e.Text);
        }

        /// <summary>
        /// Sends focus to the text box so keyboard wedge input lands there.
        /// </summary>
        private void ScanInControl_GotFocus(object sender, EventArgs e)
        {
            txtScanTextBox.Focus();
        }

        private void dataGrid1_GotFocus(object sender, EventArgs e)
        {
            txtScanTextBox.Focus();
        }

        private void txtScanTextBox_TextChanged(object sender, EventArgs e)
        {
            statusBar1.Text = txtScanTextBox.Text;

            if (txtScanTextBox.Text.Length > 0)
                statusBar1.Text = string.Format("Scanning ({0} scanned)", listView1.Items.Count);
            else
                statusBar1.Text = string.Format("Scanner Ready  ({0} scanned)", listView1.Items.Count);

            // The check is for equality. With 11, the eleventh character triggers Scanned, which
            // clears the box; text pasted past 11 characters waits for Enter.
            if (txtScanTextBox.Text.Length == BarcodeLength)
                Scanned();
        }

        private void txtScanTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter on an empty box is ignored, so a stray Enter adds no blank row.
            if (e.KeyCode == Keys.Enter && txtScanTextBox.Text.Length > 0)
                Scanned();
        }

        public void Scanned()
        {
            Scanned(txtScanTextBox.Text);
        }

        public void Scanned(string barCode)
        {
            // Clearing the box raises TextChanged with empty text. The barCode parameter has
            // already captured the value.
            txtScanTextBox.Text = "";
            statusBar1.Text = "Item Scanned: Adding";
            // The barcode is prefilled under Columns[0]. Handlers may overwrite it or add further
            // columns before the row is built.
            ScannedEventArgs _arg = new ScannedEventArgs(barCode) { ReturnValues = new Dictionary<string, object> { { Columns[0], barCode } } };
            OnItemScanned(_arg);
            // Reads BarCode after the handlers ran, so a handler that changes BarCode changes the
            // stored code.
            ScannedCodes.Add(_arg.BarCode);
            statusBar1.Text = string.Format("Scanner Ready  ({0} scanned)", listView1.Items.Count);
        }

        /// <summary>
        /// Runs in two passes. The first adds any missing column (180 wide, left aligned); the
        /// second sizes an array to the column count and puts each value at its column's index.
        /// With columns Barcode and Qty and values {Barcode:"123"}, the row is ["123", null]. No
        /// row is added when ReturnValues is empty.
        /// </summary>
        protected virtual void OnItemScanned(ScannedEventArgs e)
        {
            if (ItemScanned != null)
                ItemScanned(this, e);

            if (e.ReturnValues.Count > 0)
            {
                bool exists;

                foreach (KeyValuePair<string, object> _kvp in e.ReturnValues)
                {
                    exists = false;

                    foreach (ColumnHeader _col in listView1.Columns)
                    {
                        if (_col.Text == _kvp.Key)
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                        listView1.Columns.Add(_kvp.Key, 180, HorizontalAlignment.Left);
                }

                int _columnIndex;
                int _colNum;

                {
                    string[] values = new string[listView1.Columns.Count];

                    foreach (KeyValuePair<string, object> _kvp in e.ReturnValues)
                    {
                        _columnIndex = 0;
                        // The first pass created a column for every key, so the search finds a
                        // match.
                        _colNum = 0;

                        foreach (ColumnHeader _col in listView1.Columns)
                        {
                            if (_col.Text == _kvp.Key)
                            {
                                _colNum = _columnIndex;
                                break;
                            }

                            _columnIndex++;
                        }

                        values[_colNum] = Convert.ToString(_kvp.Value);
                    }

                    listView1.Items.Add(new ListViewItem(values));
                }
            }
        }

        protected virtual void OnItemRemoved(ScannedEventArgs e)
        {
            if (ItemRemoved != null)
                ItemRemoved(this, e);
        }

        /// <summary>
        /// Joins codes in scan order, e.g. ["A1","B2"] gives "A1,B2"; an empty list gives "".
        /// </summary>
        public override string ToString()
        {
            return string.Join(",", ScannedCodes.ToArray());
        }

        private void listView1_KeyDown(object sender, KeyEventArgs e)
        {
            if (listView1.SelectedIndices.Count > 0)
            {
                if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
                {
                    // Selected rows are gathered first, because rows are removed from Items inside
                    // the loop below.
                    List<ListViewItem> selected = new List<ListViewItem>();

                    foreach (ListViewItem item in listView1.Items)
                        if (item.Selected)
                            selected.Add(item);

                    // Button2 makes No the default answer.
                    if (selected.Count > 0 && MessageBox.Show(string.Format("Delete {0} Scanned Items?", selected.Count), "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        for (int i = 0; i < selected.Count; i++)
                        {
                            // The index is looked up afresh each time because earlier removals
                            // shift rows. With rows 1 and 3 selected, the second one sits at index
                            // 2 once row 1 is gone. RemoveAt uses that same index, so ScannedCodes
                            // stays aligned.
                            int _listViewId = listView1.Items.IndexOf(selected[i]);
                            string _id = ScannedCodes[_listViewId];
                            ScannedCodes.RemoveAt(_listViewId);

                            listView1.Items.Remove(selected[i]);
                            OnItemRemoved(new ScannedEventArgs(_id));
                        }

                        statusBar1.Text = string.Format("{0} Items Deleted", selected.Count);
                    }
                }
            }
        }

        public void RemoveHandlers()
        {
            if (scanner != null)
            {
                // Detaches only when a reader was created in the constructor.
                this.scanner.BarcodeRead -= scanner_BarcodeRead;
            }
        }

        #region Designer Code

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.txtScanTextBox = new System.Windows.Forms.TextBox();
            this.listView1 = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 295);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Size = new System.Drawing.Size(238, 22);
            this.statusBar1.Text = "Scanner Ready";
            // 
            // txtScanTextBox
            // 
            this.txtScanTextBox.AcceptsReturn = true;
            this.txtScanTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtScanTextBox.Location = new System.Drawing.Point(0, 0);
            this.txtScanTextBox.Name = "txtScanTextBox";
            this.txtScanTextBox.Size = new System.Drawing.Size(238, 21);
            this.txtScanTextBox.TabIndex = 2;
            this.txtScanTextBox.WordWrap = false;
            this.txtScanTextBox.TextChanged += new System.EventHandler(this.txtScanTextBox_TextChanged);
            this.txtScanTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtScanTextBox_KeyUp);
            // 
            // listView1
            // 
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.Location = new System.Drawing.Point(0, 21);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(238, 274);
            this.listView1.TabIndex = 3;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView1_KeyDown);
            // 
            // ScanControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.txtScanTextBox);
            this.Controls.Add(this.statusBar1);
            this.Name = "ScanControl";
            this.Size = new System.Drawing.Size(238, 317);
            this.GotFocus += new System.EventHandler(this.ScanInControl_GotFocus);
            this.ResumeLayout(false);
        }

        private StatusBar statusBar1;
        private TextBox txtScanTextBox;
        private ListView listView1;
        #endregion
    }
}
