/*
 * Shows a checklist of products and marks a row when its barcode arrives, either from a hardware
 * scanner event or typed into the text box. It also lets the user attach a reason to rows left
 * unchecked. Both input paths feed SelectByBarcode, which checks the matching row and returns the
 * control to input mode through Ready. Row state lives in the ListView itself: the row text is the
 * product code, Tag holds the document ID, sub-item 1 holds the reason and the back colour records
 * whether the row was scanned. Convert reads those values back into Product objects. Changes
 * through SetChecked or the check boxes set IsDirty, and nothing here clears it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ZenroLin.Mobile.Devices.Scanners;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.Controls
{
    public partial class ScanProductsControl : UserControl, IDirty, IRemoveHandlers
    {
        /// <summary>
        /// Null when ScannerFactory reports no scanner; then only typed input drives lookups, and
        /// RemoveHandlers skips the unsubscribe.
        /// </summary>
        private IBarcodeScanner scanner;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public int BarcodeLength { set; get; }
        public Color EndorsedColor { set; get; }
        public Color SelectedColor { set; get; }
        public bool IsDirty { set; get; }
        /// <summary>
        /// Rebuilds a Product from a row: Scanned is true only when the row's back colour equals
        /// SelectedColor, so changing SelectedColor after rows are coloured makes them read as not
        /// scanned. Reads sub-item 1, which AddProduct always creates.
        /// </summary>
        public Product Convert(ListViewItem item)
        {
            return new Product
            {
                DocumentID = System.Convert.ToString(item.Tag),
                ProductCode = item.Text,
                Reason = item.SubItems[1].Text,
                Scanned = item.BackColor == this.SelectedColor
            };
        }

        public class Product
        {
            public string DocumentID { set; get; }
            public string ProductCode { set; get; }
            public string Reason { set; get; }
            public bool Scanned { set; get; }
        }

        public ScanProductsControl()
        {
            InitializeComponent();
            // A typed entry triggers a lookup once it reaches this many characters; see
            // txtBarcode_TextChanged.
            BarcodeLength = 12;
            EndorsedColor = Color.Pink;
            SelectedColor = Color.LightGreen;

            if (ScannerFactory.HasScanner)
            {
                // The scanner is enabled and subscribed here; RemoveHandlers detaches this
                // subscription.
                scanner = ScannerFactory.GetScannerProvider().GetBarcodeScanner();
                scanner.ScannerEnable = true;
                scanner.BarcodeRead += scanner_BarcodeRead;
            }
        }

        private void scanner_BarcodeRead(object sender, BarcodeReadEventArgs e)
        {
            // The reader raises this on its own thread; the list and status bar are the UI's.
            if (this.InvokeRequired)
            {
                // Re-runs this same handler on the UI thread with the original arguments, and the
                // return stops the worker-thread call from touching the controls.
                this.Invoke(new Action<object, BarcodeReadEventArgs>(scanner_BarcodeRead), new object[] { sender, e });
                return;
            }
            statusBar.Text = "Item Scanned : Searching";
            if (SelectByBarcode(e.Text))
            {
                statusBar.Text = "Item scanned, Scanner Ready";
            }
            else
            {
                statusBar.Text = "Item scanned was not in list.";
            }
            // Clears any partly typed text so the next typed code starts from empty.
            txtBarcode.Text = "";
        }

        public void LoadTest()
        {
            // ValueMember and DisplayMember name the ComboBoxItem properties that are stored and
            // shown for the two sample reasons added below.
            cboEndorseReason.ValueMember = "Value";
            cboEndorseReason.DisplayMember = "Text";

            //Load the combobox with some data
            this.cboEndorseReason.Items.AddRange(new ComboBoxItem[]
            {
                new ComboBoxItem { Value = "101", Text = "Missing" },
                new ComboBoxItem { Text = "Declined", Value = "102" }
            });

            this.Items = new System.Collections.Generic.List<Product>(new Product[] 
                { 
                    new Product { ProductCode = "1234567" },
                    new Product { ProductCode = "7654321" },
                    new Product { ProductCode = "1234321" }
                });
        }

        public List<Product> Items
        {
            get
            {
                // Builds a fresh list from the rows on each call, so editing the returned list
                // does not change the control.
                List<Product> ret = new List<Product>();

                this.lstProducts.Items.ForEach(p => ret.Add(Convert(p)));

                return ret;
            }
            set
            {
                // Appends each product after any existing rows rather than replacing them.
                value.ForEach(p => this.AddProduct(p));
            }
        }

        public void AddProduct(Product product)
        {
            // Tag carries the document ID that Convert returns, and the reason goes into sub-item
            // 1, so every row has the column that Convert and the edit code index.
            ListViewItem item = new ListViewItem { Text = product.ProductCode, Tag = product.DocumentID };
            item.SubItems.Add(product.Reason);
            if (product.Scanned)
            {
                item.BackColor = SelectedColor;
                item.Checked = true;
            }
            lstProducts.Items.Add(item);
        }

        public bool SelectByBarcode(string barCode)
        {
            // Matches on exact row text; with duplicate codes only the first matching row is
            // checked.
            ListViewItem item = lstProducts.Items.FirstOrDefault(p => p.Text == barCode);

            if (item != null)
            {
                SetChecked(item, true);
                Ready();
                return true;
            }

            return false;
        }

        private void contextMenu1_Popup(object sender, EventArgs e)
        {
            // Offers Supply Reason only when at least one row is selected.
            mnuEdit.Enabled = (lstProducts.SelectedIndices.Count >= 1);
        }

        private void lstProducts_ItemActivate(object sender, EventArgs e)
        {
            txtBarcode.Focus();
        }

        private void lstProducts_GotFocus(object sender, EventArgs e)
        {
        }

        private void lstProducts_KeyDown(object sender, KeyEventArgs e)
        {
            txtBarcode.Focus();
        }

        private void txtBarcode_TextChanged(object sender, EventArgs e)
        {
            // Example with BarcodeLength 12: the first 11 characters do nothing, and the 12th runs
            // the lookup. Clearing the box then raises TextChanged again with length 0, which is
            // below the limit and does nothing.
            if (txtBarcode.Text.Length >= BarcodeLength)
            {
                statusBar.Text = "Item Scanned : Searching";
                if (SelectByBarcode(txtBarcode.Text))
                {
                    statusBar.Text = "Item scanned, Scanner Ready";
                }
                else
                {
                    statusBar.Text = "Item scanned was not in list.";
                }
                txtBarcode.Text = "";
            }
        }

        private void mnuEdit_Click(object sender, EventArgs e)
        {
            foreach (int idx in lstProducts.SelectedIndices)
            {
                // Pre-selects the combo entry whose value equals the row's current reason before
                // the edit panel is shown.
                cboEndorseReason.SelectByValue(System.Convert.ToString(lstProducts.Items[idx].SubItems[1].Text));
                Edit();
            }
        }

        /// <summary>
        /// Puts the control into 'edit mode'.
        /// </summary>
        protected virtual void Edit()
        {
            pnlEdit.Visible = true;
        }

        /// <summary>
        /// Returns the control to 'Input Mode'.
        /// </summary>
        protected virtual void Ready()
        {
            //unselect the selected items in the controls.

            foreach (int idx in lstProducts.SelectedIndices)
            {
                // Clearing the selection ends the edit, since btnEditOK writes to whichever rows
                // are selected.
                lstProducts.Items[idx].Selected = false;
            }
            statusBar.Text = "Scanner Ready";
            txtBarcode.Focus();
            pnlEdit.Visible = false;

            txtBarcode.Enabled = lstProducts.Enabled = true;
        }

        private void btnEditOK_Click(object sender, EventArgs e)
        {
            // Without a chosen reason nothing changes and the edit panel stays open.
            if (cboEndorseReason.IsSelected())
            {
                foreach (int idx in lstProducts.SelectedIndices)
                {
                    // The reason column stores the item's Value, not its displayed Text, and that
                    // value is what mnuEdit_Click looks up again.
                    lstProducts.Items[idx].SubItems[1].Text = cboEndorseReason.SelectedComboBoxItem().Value;
                    // Passing false colours the row with EndorsedColor and unticks it while
                    // keeping the reason just written.
                    SetChecked(lstProducts.Items[idx], false);

                    Ready();
                }
            }
            else
            {
                statusBar.Text = "Please select a reason for endorsement.";
            }
        }

        protected void SetChecked(ListViewItem item, bool Checked)
        {
            // Checked rows take SelectedColor and lose any reason; unchecked rows take
            // EndorsedColor and keep theirs.
            item.BackColor = (Checked ? SelectedColor : EndorsedColor);
            item.Checked = Checked;
            if (Checked)
                item.SubItems[1].Text = "";

            IsDirty = true;
        }

        private void lstProducts_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Ignores notifications where the check state does not actually change.
            if (e.NewValue != e.CurrentValue)
                if (e.NewValue == CheckState.Checked)
                {
                    // Unlike SetChecked, ticking through the check box keeps any reason already in
                    // the row.
                    lstProducts.Items[e.Index].BackColor = SelectedColor;
                    Ready();
                    this.IsDirty = true;
                }
                else
                {
                    // Unchecking a row that has no reason selects it and opens the edit panel so a
                    // reason can be chosen. A row that already has a reason keeps it.
                    lstProducts.Items[e.Index].BackColor = EndorsedColor;
                    if (string.IsNullOrEmpty(lstProducts.Items[e.Index].SubItems[1].Text))
                    {
                        lstProducts.Items[e.Index].Selected = true;
                        Edit();
                        this.IsDirty = true;
                    }
                }
        }

        private void btnEditCancel_Click(object sender, EventArgs e)
        {
            // Leaves the rows as they are, so a row unticked just before keeps EndorsedColor with
            // no reason.
            Ready();
        }

        #region IRemoveHandlers Members

        public void RemoveHandlers()
        {
            // Detaches the scanner event so the scanner no longer calls into this control; nothing
            // happens when there is no scanner.
            if (scanner != null)
                scanner.BarcodeRead -= scanner_BarcodeRead;
        }

        #endregion
    }
}
