/*
 * A user control that lists product lines with ordered and delivered quantities, lets the user
 * change a line's delivered quantity with a reason, and then captures a signature. Each list row
 * holds the description, the ordered quantity, the delivered quantity and a status code in that
 * subitem order, and every read and write here depends on that layout. Edit or Decline loads the
 * selected row into the edit panel, and OK writes it back, marks the control dirty and colours the
 * row. CaptureSignature swaps the list for the signature control, whose OK and Cancel return to
 * the list, and a valid signature saves the hosting work item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls
{
    public partial class ProductsControl : UserControl, IDirty
    {
        /// <summary>
        /// Set to true by Decline and by a confirmed edit; nothing here resets it.
        /// </summary>
        public bool IsDirty { get; set; }
        /// <summary>
        /// Null unless the top-level control implements IWorkItemForm; btnOK_Click saves through
        /// it, so the control must be hosted in such a form by the time a signature is accepted.
        /// </summary>
        public IWorkItemForm WorkItemForm { get { return this.TopLevelControl as IWorkItemForm; } }
        public StyledForm StyledForm { get { return this.TopLevelControl as StyledForm; } }

        /// <summary>
        /// Designer heights scaled by the form's Y scale factor: with a factor of 2, the expanded
        /// height is 214 and the collapsed height is 36, which leaves room for the arrow row only.
        /// </summary>
        protected int ExpandedHeight { get { return Convert.ToInt32(107 * StyledForm.GetYScaleFactor()); } }
        protected int CollapsedHeight { get { return Convert.ToInt32(18 * StyledForm.GetYScaleFactor()); } }
        protected int DeclineHeight { get { return Convert.ToInt32(160 * StyledForm.GetYScaleFactor()); } }
        /// <summary>
        /// Background for rows that carry a status code, applied when a row is added or edited;
        /// changing it later does not recolour existing rows.
        /// </summary>
        public Color EndorsedColor { get; set; }
        public Color DeclinedColor { get; set; }
        public Color DisabledForeColor { get; set; }

        public string InvoiceNumber { get { return lblInvoiceNumber.Text; } set { lblInvoiceNumber.Text = value; } }
        public string OrderNumber { get { return lblOrderNumber.Text; } set { lblOrderNumber.Text = value; } }
        public string Principle { get { return lblPrinciple.Text; } set { lblPrinciple.Text = value; } }
        public string NumberOfPages { get { return lblPages.Text; } set { lblPages.Text = value; } }

        /// <summary>
        /// Write-only: the value is a resource name handed to StyleManager.GetImage, and the result
        /// is shown as the principal's logo.
        /// </summary>
        public string Logo
        {
            set
            {
                imgPrincipleLogo.Image = StyleManager.GetImage(value, false);
            }
        }
        public string PrincipalName { get; set; }
        public string VatNumber { get; set; }
        public string RegistrationNumber { get; set; }
        public string Address { get; set; }
        public string AccountNumber { get; set; }
        public string CustomerName { get; set; }
        public string Website { get; set; }
        public string ContactNumber { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string Address5 { get; set; }

        /// <summary>
        /// The signature control is created and added before InitializeComponent and stays hidden
        /// until CaptureSignature; its OK and Cancel events route to btnOK_Click and
        /// btnCancel_Click.
        /// </summary>
        public ProductsControl()
        {
            SignatureControl = new SignatureControl();
            SignatureControl.Visible = false;
            SignatureControl.Dock = DockStyle.Fill;
            SignatureControl.OKClicked += btnOK_Click;
            SignatureControl.CancelClicked += btnCancel_Click;
            Controls.Add(SignatureControl);

            InitializeComponent();

            this.EndorsedColor = Color.Pink;
            this.DeclinedColor = Color.Red;
            this.DisabledForeColor = Color.Gray;
        }

        /// <summary>
        /// Sample data: the third line has ordered 6, delivered 4 and status "102", so it shows 4
        /// and the endorsed colour. The reason values match status codes so that SelectByValue can
        /// find them.
        /// </summary>
        public void LoadTest()
        {
            var items = new List<Product>();
            items.Add(new Product { LineNumber = 1, OrderedQuantity = 3 });
            items.Add(new Product { LineNumber = 2, OrderedQuantity = 2 });
            items.Add(new Product { LineNumber = 3, OrderedQuantity = 6, DeliveredQuantity = 4, StatusCode = "102" });
            this.Items = items;

            cboEndorseReason.ValueMember = "Value";
            cboEndorseReason.DisplayMember = "Text";
            cboEndorseReason.Items.AddRange(new ComboBoxItem[] 
                { 
                    new ComboBoxItem
                        {
                            Value = "101",
                            Text = "Quality - Leaker/Rusted product is leaking or rusted"
                        },
                        new ComboBoxItem
                        {
                            Text = "Quality - Other product was off-spec",
                            Value ="102"
                        }
                });

            this.Logo = "ZenroLin.Mobile.ZenmeZa.1001.png";
        }

        /// <summary>
        /// Only greys the list text when the control is disabled, so call it after Enabled has been
        /// set.
        /// </summary>
        public void Load()
        {
            if (!this.Enabled)
            {
                lstProducts.ForeColor = DisabledForeColor;
            }
        }

        /// <summary>
        /// The getter rebuilds a Product from every row through Product.Convert. The setter appends
        /// each product to any rows already present rather than replacing them.
        /// </summary>
        public List<Product> Items
        {
            get
            {
                var ret = new List<Product>();
                lstProducts.Items.ForEach(p =>
                {
                    ret.Add(Product.Convert(p));
                });

                return ret;
            }
            set
            {
                value.ForEach(p =>
                {
                    AddProduct(p);
                });
            }
        }

        public void AddProduct(Product product)
        {
            // Tag keeps the line number so that Product.Convert can read it back.
            var item = new ListViewItem { Text = product.ProductDescription, Tag = product.LineNumber };
            item.SubItems.Add(product.OrderedQuantity.ToString());
            // Delivered falls back to ordered when no delivered quantity is given: ordered 3 with
            // none shows "3"; ordered 6 with delivered 4 shows "4".
            item.SubItems.Add((!product.DeliveredQuantity.HasValue ? product.OrderedQuantity : product.DeliveredQuantity).ToString());
            // The status code is a fourth subitem with no column header, so it is kept with the
            // row but not shown under a column.
            item.SubItems.Add(product.StatusCode);
            if (!String.IsNullOrEmpty(product.StatusCode))
            {
                item.BackColor = this.EndorsedColor;
            }
            lstProducts.Items.Add(item);
        }

        public class Product
        {
            public decimal LineNumber { get; set; }
            public string ProductDescription { get; set; }
            public int OrderedQuantity { get; set; }
            public int? DeliveredQuantity { get; set; }
            public string StatusCode { get; set; }

            /// <summary>
            /// Reverses AddProduct using the same subitem indices; DeliveredQuantity always comes
            /// back with a value because the delivered column is always filled.
            /// </summary>
            public static Product Convert(ListViewItem item)
            {
                return new Product
                {
                    LineNumber = System.Convert.ToInt32(item.Tag),
                    ProductDescription = item.Text,
                    OrderedQuantity = System.Convert.ToInt32(item.SubItems[1].Text),
                    DeliveredQuantity = System.Convert.ToInt32(item.SubItems[2].Text),
                    StatusCode = item.SubItems[3].Text
                };
            }
        }

        /// <summary>
        /// Collapses the detail panel to its arrow row and swaps which arrow is visible, so only
        /// one of the two arrows shows at a time.
        /// </summary>
        private void imgUp_Click(object sender, EventArgs e)
        {
            pndDocumentDetail.Height = CollapsedHeight;
            imgDown.Visible = true;
            imgUp.Visible = false;
        }

        private void imgDown_Click(object sender, EventArgs e)
        {
            pndDocumentDetail.Height = ExpandedHeight;
            imgDown.Visible = false;
            imgUp.Visible = true;
        }

        /// <summary>
        /// Each selected row is loaded into the one edit panel, so with several rows selected the
        /// last one wins. Maximum is set to the ordered quantity before Value, which keeps the
        /// delivered quantity from exceeding what was ordered.
        /// </summary>
        private void mnuEdit_Click(object sender, EventArgs e)
        {
            foreach (int index in lstProducts.SelectedIndices)
            {
                cboEndorseReason.SelectByValue(lstProducts.Items[index].SubItems[3].Text);
                txtQuantity.Maximum = Convert.ToInt32(lstProducts.Items[index].SubItems[1].Text);
                txtQuantity.Value = Convert.ToInt32(lstProducts.Items[index].SubItems[2].Text);
                pnlEdit.Visible = true;
            }
        }

        private void btnEditOK_Click(object sender, EventArgs e)
        {
            OK();
        }

        private void btnEditCancel_Click(object sender, EventArgs e)
        {
            pnlEdit.Visible = false;
        }

        /// <summary>
        /// Edit and Decline are usable only while at least one row is selected.
        /// </summary>
        private void contextMenu1_Popup(object sender, EventArgs e)
        {
            mnuRemove.Enabled = mnuEdit.Enabled = lstProducts.SelectedIndices.Count >= 1;
        }

        /// <summary>
        /// Works like Edit but presets the quantity to 0 and marks the control dirty before the
        /// user confirms.
        /// </summary>
        private void mnuRemove_Click(object sender, EventArgs e)
        {
            foreach (int index in lstProducts.SelectedIndices)
            {
                cboEndorseReason.SelectByValue(lstProducts.Items[index].SubItems[3].Text);
                txtQuantity.Maximum = Convert.ToInt32(lstProducts.Items[index].SubItems[1].Text);
                txtQuantity.Value = 0;
                pnlEdit.Visible = true;
                IsDirty = true;
            }
        }

        /// <summary>
        /// A pending edit is committed first; if no reason is chosen, OK only shows a message, and
        /// the edit panel is hidden anyway along with the list and the details.
        /// </summary>
        public void CaptureSignature()
        {
            if (pnlEdit.Visible)
            {
                OK();
            }
            SignatureControl.Visible = true;
            SignatureControl.SignatureByControl.Focus();
            SignatureControl.BringToFront();
            lstProducts.Visible = pnlEdit.Visible = pndDocumentDetail.Visible = false;
        }

        /// <summary>
        /// Restores the list and the details but not the edit panel.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            SignatureControl.Visible = false;
            lstProducts.Visible = pndDocumentDetail.Visible = true;
        }

        /// <summary>
        /// Requires signature data first and then a signee name, returning after each message. On
        /// success the list is disabled so no further edits can be made, and the work item is
        /// saved.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(SignatureControl.SignatureData) == true)
            {
                ZenroLin.Mobile.Core.MessageBox.Show("The Signature is required.");
                return;
            }
            if (String.IsNullOrEmpty(SignatureControl.SignatureBy) == true)
            {
                SignatureControl.SignatureByControl.TryFocus();
                ZenroLin.Mobile.Core.MessageBox.Show("The Signee Name is required.");
                return;
            }

            SignatureControl.Visible = false;
            lstProducts.Visible = pndDocumentDetail.Visible = true;
            lstProducts.Enabled = false;
            WorkItemForm.WorkItem.Save();
        }


        /// <summary>
        /// Needs a reason; otherwise it shows a message and leaves the panel open. For each
        /// selected row, a quantity equal to the ordered text (ordered "6", value 6) counts as full
        /// delivery, so the status is cleared and the row turns white. Any other value (4) stores
        /// the reason's value as the status and uses the endorsed colour. The panel is hidden and
        /// the dirty flag set only inside the loop, so with no rows selected nothing changes.
        /// </summary>
        private void OK()
        {
            if (cboEndorseReason.IsSelected())
            {
                foreach (int index in lstProducts.SelectedIndices)
                {
                    if (lstProducts.Items[index].SubItems[1].Text == txtQuantity.Value.ToString())
                    {
                        lstProducts.Items[index].BackColor = Color.White;
                        lstProducts.Items[index].SubItems[3].Text = "";
                    }
                    else
                    {
                        lstProducts.Items[index].SubItems[3].Text = cboEndorseReason.SelectedComboBoxItem().Value;
                        lstProducts.Items[index].BackColor = EndorsedColor;

                    }
                    lstProducts.Items[index].SubItems[2].Text = txtQuantity.Value.ToString();
                    pnlEdit.Visible = false;
                    IsDirty = true;
                }
            }
            else
            {
                ZenroLin.Mobile.Core.MessageBox.Show("Please select a reason for endorsement.");
            }
        }
    }
}
