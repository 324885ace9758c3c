namespace ZenroLin.Mobile.Controls
{
    partial class ValidateRemaingParcelsControl
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ImageList imgStates;
        private System.Windows.Forms.ListView lstProducts;
        private System.Windows.Forms.ColumnHeader colProduct;
        private System.Windows.Forms.ColumnHeader colStatusCode;
        private System.Windows.Forms.ColumnHeader colQuantityRemaining;

        protected override void Dispose(bool disposing)
        {
            try
            {
                imgStates.Images.Clear();
            }
            catch
            {
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValidateRemaingParcelsControl));
            this.imgStates = new System.Windows.Forms.ImageList();
            this.lstProducts = new System.Windows.Forms.ListView();
            this.colProduct = new System.Windows.Forms.ColumnHeader();
            this.colQuantityRemaining = new System.Windows.Forms.ColumnHeader();
            this.colStatusCode = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // imgStates
            // 
            this.imgStates.Images.Clear();
            this.imgStates.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imgStates.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imgStates.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imgStates.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            this.imgStates.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
            //
            // lstProducts
            // 
            this.lstProducts.Columns.Add(this.colProduct);
            this.lstProducts.Columns.Add(this.colQuantityRemaining);
            this.lstProducts.Columns.Add(this.colStatusCode);
            this.lstProducts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstProducts.FullRowSelect = true;
            this.lstProducts.Location = new System.Drawing.Point(0, 0);
            this.lstProducts.Name = "lstProducts";
            this.lstProducts.Size = new System.Drawing.Size(240, 297);
            this.lstProducts.SmallImageList = this.imgStates;
            this.lstProducts.TabIndex = 7;
            this.lstProducts.View = System.Windows.Forms.View.Details;
            // 
            // colProduct
            // 
            this.colProduct.Text = "Parcel";
            this.colProduct.Width = 177;
            // 
            // colQuantityRemaining
            // 
            this.colQuantityRemaining.Text = "R";
            this.colQuantityRemaining.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colQuantityRemaining.Width = 30;
            // 
            // colStatusCode
            // 
            this.colStatusCode.Text = "?";
            this.colStatusCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colStatusCode.Width = 30;
            // 
            // ValidateRemaingParcelsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lstProducts);
            this.Name = "ValidateRemaingParcelsControl";
            this.Size = new System.Drawing.Size(240, 297);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
