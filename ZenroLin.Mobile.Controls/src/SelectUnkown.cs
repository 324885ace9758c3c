/*
 * The caller fills Products and cboEndorseReason, shows the form modally and, after OK, reads
 * SelectedProduct and Quantity. Choosing a line sets the quantity to that line's ordered amount.
 * mnuOK_Click checks the choices, marks a missing one pink and leaves the form open until it is
 * given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// Asked when a scanned code matches no product line: the user picks the line it belongs to
    /// and the quantity scanned. A quantity below the line's order also needs a reason from
    /// cboEndorseReason, which the caller fills; OK is refused until it is given.
    /// </summary>
    public class SelectUnkown : StyledForm
    {
        /// <summary>
        /// The list as given, kept so the getter can return it. The combo box holds these same
        /// objects, so SelectedProduct is one of them.
        /// </summary>
        private List<CollectionProduct> products;

        public SelectUnkown()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The lines offered, listed by product code.
        /// </summary>
        public List<CollectionProduct> Products
        {
            get { return this.products; }
            set
            {
                this.products = value;
                // Setting null leaves the list empty.
                this.cboProducts.Items.Clear();
                if (value != null)
                {
                    foreach (CollectionProduct product in value)
                    {
                        this.cboProducts.Items.Add(product);
                    }
                }
            }
        }

        public CollectionProduct SelectedProduct
        {
            // Null while nothing is chosen, which mnuOK_Click refuses.
            get { return this.cboProducts.SelectedItem as CollectionProduct; }
        }

        public int Quantity
        {
            // NumericUpDown holds a decimal, and the cast drops any fraction. The designer allows
            // values from 0 to 100000.
            get { return (int)this.txtQuantity.Value; }
        }

        private void cboProducts_Format(object sender, ListControlConvertEventArgs e)
        {
            CollectionProduct product = e.ListItem as CollectionProduct;
            if (product != null)
            {
                // Each item shows as its code, followed by a space and its description when it has
                // one.
                e.Value = string.IsNullOrEmpty(product.ProductDescription) ? product.ProductCode : product.ProductCode + " " + product.ProductDescription;
            }
        }

        private void cboProducts_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.SelectedProduct != null)
            {
                // Prefills the quantity with the line's ordered amount, so a quantity left
                // untouched never counts as short.
                this.txtQuantity.SetValue(this.SelectedProduct.QuantityOrdered, 0);
            }
        }

        private void mnuOK_Click(object sender, EventArgs e)
        {
            if (this.SelectedProduct == null)
            {
                this.cboProducts.BackColor = Color.Pink;
                return;
            }

            // Clears a pink mark left by an earlier refused OK.
            this.cboProducts.BackColor = Color.White;

            // A reason is asked for only when the quantity is short. For example, 3 against 5
            // ordered needs one, while 5 or more does not.
            if (this.Quantity < this.SelectedProduct.QuantityOrdered && this.cboEndorseReason.SelectedComboBoxItem() == null)
            {
                this.cboEndorseReason.BackColor = Color.Pink;
                return;
            }

            // Setting DialogResult closes the modal form.
            this.DialogResult = DialogResult.OK;
        }

        private void mnuCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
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
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.mnuCancel = new System.Windows.Forms.MenuItem();
            this.mnuOK = new System.Windows.Forms.MenuItem();
            this.lblProduct = new System.Windows.Forms.Label();
            this.cboProducts = new System.Windows.Forms.ComboBox();
            this.lblQuantity = new System.Windows.Forms.Label();
            this.txtQuantity = new System.Windows.Forms.NumericUpDown();
            this.lblReason = new System.Windows.Forms.Label();
            this.cboEndorseReason = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.mnuCancel);
            this.mainMenu1.MenuItems.Add(this.mnuOK);
            // 
            // mnuCancel
            // 
            this.mnuCancel.Text = "Cancel";
            this.mnuCancel.Click += new System.EventHandler(this.mnuCancel_Click);
            // 
            // mnuOK
            // 
            this.mnuOK.Text = "OK";
            this.mnuOK.Click += new System.EventHandler(this.mnuOK_Click);
            // 
            // lblProduct
            // 
            this.lblProduct.Location = new System.Drawing.Point(3, 8);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size(234, 20);
            this.lblProduct.Text = "Scanned item is:";
            // 
            // cboProducts
            // 
            this.cboProducts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboProducts.Location = new System.Drawing.Point(3, 30);
            this.cboProducts.Name = "cboProducts";
            this.cboProducts.Size = new System.Drawing.Size(234, 22);
            this.cboProducts.TabIndex = 0;
            this.cboProducts.FormattingEnabled = true;
            this.cboProducts.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.cboProducts_Format);
            this.cboProducts.SelectedIndexChanged += new System.EventHandler(this.cboProducts_SelectedIndexChanged);
            // 
            // lblQuantity
            // 
            this.lblQuantity.Location = new System.Drawing.Point(3, 62);
            this.lblQuantity.Name = "lblQuantity";
            this.lblQuantity.Size = new System.Drawing.Size(234, 20);
            this.lblQuantity.Text = "Quantity:";
            // 
            // txtQuantity
            // 
            this.txtQuantity.Location = new System.Drawing.Point(3, 84);
            this.txtQuantity.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.txtQuantity.Name = "txtQuantity";
            this.txtQuantity.Size = new System.Drawing.Size(100, 22);
            this.txtQuantity.TabIndex = 1;
            // 
            // lblReason
            // 
            this.lblReason.Location = new System.Drawing.Point(3, 116);
            this.lblReason.Name = "lblReason";
            this.lblReason.Size = new System.Drawing.Size(234, 20);
            this.lblReason.Text = "Reason (when short):";
            // 
            // cboEndorseReason
            // 
            this.cboEndorseReason.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboEndorseReason.Location = new System.Drawing.Point(3, 138);
            this.cboEndorseReason.Name = "cboEndorseReason";
            this.cboEndorseReason.Size = new System.Drawing.Size(234, 22);
            this.cboEndorseReason.TabIndex = 2;
            // 
            // SelectUnkown
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.cboEndorseReason);
            this.Controls.Add(this.lblReason);
            this.Controls.Add(this.txtQuantity);
            this.Controls.Add(this.lblQuantity);
            this.Controls.Add(this.cboProducts);
            this.Controls.Add(this.lblProduct);
            this.Menu = this.mainMenu1;
            this.Name = "SelectUnkown";
            this.Text = "Unknown Item";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem mnuCancel;
        private System.Windows.Forms.MenuItem mnuOK;
        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.ComboBox cboProducts;
        private System.Windows.Forms.Label lblQuantity;
        private System.Windows.Forms.NumericUpDown txtQuantity;
        private System.Windows.Forms.Label lblReason;
        public System.Windows.Forms.ComboBox cboEndorseReason;

        #endregion
    }
}
