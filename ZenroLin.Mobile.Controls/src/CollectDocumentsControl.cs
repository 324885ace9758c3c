/*
 * Keeps document numbers with quantities in a two-column list view and lets the user add, edit and
 * remove them through a context menu and a bottom entry panel. The list rows are the only store:
 * Items reads them back through Document.Convert and writes through AddDocument, which merges by
 * number. Typed or scanned text reaches the list only when OK runs. A scanner, when present, is
 * subscribed in the constructor and released through RemoveHandlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZenroLin.Mobile.Devices.Scanners;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// This control is used to simply capture documents
    /// </summary>
    public partial class CollectDocumentsControl : UserControl, IDirty, IRemoveHandlers
    {
        public bool IsDirty { get; set; }
        public class Document
        {
            public string DocumentNumber { get; set; }
            public int Quantity { get; set; }

            /// <summary>
            /// Text is the number and the second sub-item the quantity, which parses back because
            /// AddDocument writes it with int.ToString.
            /// </summary>
            public static Document Convert(ListViewItem item)
            {
                var ret = new Document();
                ret.DocumentNumber = item.Text;
                ret.Quantity = System.Convert.ToInt32(item.SubItems[1].Text);

                return ret;
            }
        }

        public CollectDocumentsControl()
        {
            try
            {
                // Setup errors, including scanner creation, are caught and handed to the shared
                // exception handler.
                InitializeComponent();
                colDocumentNo.Text = AppConfig.DocumentName + " Number";
                txtDocumentNumber.Focus();
                if (ScannerFactory.HasScanner)
                {
                    scanner = ScannerFactory.GetScannerProvider().GetBarcodeScanner();
                    scanner.ScannerEnable = true;
                    scanner.BarcodeRead += new EventHandler<BarcodeReadEventArgs>(scanner_BarcodeRead);

                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

              
        void scanner_BarcodeRead(object sender, BarcodeReadEventArgs e)
        {
            // A scan only fills the number box; nothing is added until OK runs.
            txtDocumentNumber.Text = e.Text;
        }

        public void LoadTest()
        {
            this.Items = new List<Document> { 
                new Document { DocumentNumber = "Consignment123", Quantity = 3},
                new Document { DocumentNumber = "Consignment456", Quantity = 6},
            };
        }

        public List<Document> Items
        {
            get
            {
                var ret = new List<Document>();

                lstDocuments.Items.ForEach(p =>
                {
                    ret.Add(Document.Convert(p));
                });
                return ret;
            }
            set
            {
                // Goes through AddDocument, so existing rows stay and a matching number only gets
                // its quantity replaced.
                value.ForEach(p => AddDocument(p));
                txtDocumentNumber.Focus();
            }
        }

        public void AddDocument(Document con)
        {
            // Rows match on exact number text: adding A with 3, then A with 5, leaves one row A
            // with 5.
            var fI = lstDocuments.Items.FirstOrDefault(p => p.Text == con.DocumentNumber);
            if (fI == null)
            {
                fI = new ListViewItem { Text = con.DocumentNumber };
                fI.SubItems.Add(con.Quantity.ToString());
                lstDocuments.Items.Add(fI);
            }
            else
                fI.SubItems[1].Text = con.Quantity.ToString();
        }
        
        #region Events
        private void btnCancel_Click(object sender, EventArgs e)
        {
            txtDocumentNumber.Text = "";
            this.pnlAdd.Visible = false;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            OK();
        }

        public bool OK()
        {
            // Empty input adds nothing and leaves IsDirty unchanged, though true is still
            // returned.
            if (!string.IsNullOrEmpty(txtDocumentNumber.Text))
            {
                this.IsDirty = true;
                AddDocument(new Document { DocumentNumber = txtDocumentNumber.Text, Quantity = (int)txtQuantity.Value });
                txtDocumentNumber.Text = "";
                txtDocumentNumber.Focus();
            }
            
            return true;
        }

        private void contextMenu1_Popup(object sender, EventArgs e)
        {
            mnuRemove.Enabled = mnuEdit.Enabled = lstDocuments.SelectedIndices.Count >= 1;
        }

        private void mnuEdit_Click(object sender, EventArgs e)
        {
            // Only the first selected row is loaded, and the number box is disabled, so OK updates
            // that row's quantity instead of adding a row.
            foreach (int id in lstDocuments.SelectedIndices)
            {
                var i = Document.Convert(lstDocuments.Items[id]);
                txtQuantity.Value = i.Quantity;
                txtDocumentNumber.Text = i.DocumentNumber;
                txtDocumentNumber.Enabled = false;
                pnlAdd.Visible = true;
                txtQuantity.Focus();
                break;
            }
        }

        private void mnuAdd_Click(object sender, EventArgs e)
        {
            txtDocumentNumber.Text = "";
            // Resets to the minimum of 1 and re-enables the number box that Edit disables.
            txtQuantity.Value = 1;
            this.txtDocumentNumber.Enabled = pnlAdd.Visible = true;
            txtDocumentNumber.Focus();
        }

        private void mnuRemove_Click(object sender, EventArgs e)
        {
            // Indices are copied and removed highest first so each removal leaves the rest in
            // place: with 1 and 3 selected, 3 goes first.
            foreach (int id in lstDocuments.SelectedIndices.Cast<int>().OrderByDescending(i => i).ToList())
            {
                this.IsDirty = true;
                lstDocuments.Items.RemoveAt(id);
            }
        }
        #endregion


        public void RemoveHandlers()
        {
            // A new delegate to the same method and target still matches the constructor's
            // subscription.
            if (scanner != null)
                scanner.BarcodeRead -= new EventHandler<BarcodeReadEventArgs>(scanner_BarcodeRead);
        }
    }
}
