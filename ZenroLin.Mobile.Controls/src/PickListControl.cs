/*
 * Shows products in a two-column details list of name and quantity. Assigning Products appends one
 * row per product.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZenroLin.Mobile.Controls
{
    public class PickListControl : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ColumnHeader colProduct;
        private System.Windows.Forms.ColumnHeader colQuantity;
        /// <summary>
        /// Public, so callers can read or change the rows directly.
        /// </summary>
        public System.Windows.Forms.ListView lstProducts;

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
            this.lstProducts = new System.Windows.Forms.ListView();
            this.colProduct = new System.Windows.Forms.ColumnHeader();
            this.colQuantity = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lstProducts
            // 
            this.lstProducts.Columns.Add(this.colProduct);
            this.lstProducts.Columns.Add(this.colQuantity);
            this.lstProducts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstProducts.Location = new System.Drawing.Point(0, 0);
            this.lstProducts.Name = "lstProducts";
            this.lstProducts.Size = new System.Drawing.Size(240, 297);
            this.lstProducts.TabIndex = 0;
            this.lstProducts.View = System.Windows.Forms.View.Details;
            // 
            // colProduct
            // 
            this.colProduct.Text = "Product";
            this.colProduct.Width = 176;
            // 
            // colQuantity
            // 
            this.colQuantity.Text = "Quantity";
            this.colQuantity.Width = 60;
            // 
            // PickListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lstProducts);
            this.Name = "PickListControl";
            this.Size = new System.Drawing.Size(240, 297);
            this.ResumeLayout(false);
        }

        #region Constructor
        public PickListControl()
        {
            InitializeComponent();
        }
        #endregion

        public class Product
        {
            public string Name { get; set; }
            public int Quantity { get; set; }
        }


        /// <summary>
        /// Write-only; each assignment appends without clearing earlier rows, and a null list
        /// throws.
        /// </summary>
        public List<Product> Products
        {
            set
            {
                value.ForEach(p => AddProducts(p.Name, p.Quantity));
            }
        }

        protected void AddProducts(string Name, int quantity)
        {
            // The name fills the first column and the quantity, as text, fills the second.
            ListViewItem i = new ListViewItem() { Text = Name };

            i.SubItems.Add(new ListViewItem.ListViewSubItem() { Text = quantity.ToString() });
            this.lstProducts.Items.Add(i);
        }

    }
}
