namespace ZenroLin.Mobile.Controls
{
    partial class ProductsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZenroLin.Mobile.Controls.ProductsControl));
            this.lstProducts = new System.Windows.Forms.ListView();
            this.colProduct = new System.Windows.Forms.ColumnHeader();
            this.colQuantity = new System.Windows.Forms.ColumnHeader();
            this.colDQ = new System.Windows.Forms.ColumnHeader();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.mnuRemove = new System.Windows.Forms.MenuItem();
            this.mnuEdit = new System.Windows.Forms.MenuItem();
            this.pnlEdit = new System.Windows.Forms.Panel();
            this.btnEditCancel = new System.Windows.Forms.Button();
            this.btnEditOK = new System.Windows.Forms.Button();
            this.txtQuantity = new System.Windows.Forms.NumericUpDown();
            this.cboEndorseReason = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pndDocumentDetail = new System.Windows.Forms.Panel();
            this.imgDown = new System.Windows.Forms.PictureBox();
            this.lblPages = new System.Windows.Forms.Label();
            this.lblOrderNumber = new System.Windows.Forms.Label();
            this.lblPrinciple = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.imgUp = new System.Windows.Forms.PictureBox();
            this.imgPrincipleLogo = new System.Windows.Forms.PictureBox();
            this.lblInvoiceNumber = new System.Windows.Forms.Label();
            this.pnlEdit.SuspendLayout();
            this.pndDocumentDetail.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstProducts
            // 
            this.lstProducts.Columns.Add(this.colProduct);
            this.lstProducts.Columns.Add(this.colQuantity);
            this.lstProducts.Columns.Add(this.colDQ);
            this.lstProducts.ContextMenu = this.contextMenu1;
            this.lstProducts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstProducts.FullRowSelect = true;
            this.lstProducts.Location = new System.Drawing.Point(0, 107);
            this.lstProducts.Name = "lstProducts";
            this.lstProducts.Size = new System.Drawing.Size(240, 137);
            this.lstProducts.TabIndex = 3;
            this.lstProducts.View = System.Windows.Forms.View.Details;
            // 
            // colProduct
            // 
            this.colProduct.Text = "Product";
            this.colProduct.Width = 117;
            // 
            // colQuantity
            // 
            this.colQuantity.Text = "Ordered";
            this.colQuantity.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colQuantity.Width = 60;
            // 
            // colDQ
            // 
            this.colDQ.Text = "Delivered";
            this.colDQ.Width = 60;
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.Add(this.mnuRemove);
            this.contextMenu1.MenuItems.Add(this.mnuEdit);
            this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
            // 
            // mnuRemove
            // 
            this.mnuRemove.Text = "Decline";
            this.mnuRemove.Click += new System.EventHandler(this.mnuRemove_Click);
            // 
            // mnuEdit
            // 
            this.mnuEdit.Text = "Edit";
            this.mnuEdit.Click += new System.EventHandler(this.mnuEdit_Click);
            // 
            // pnlEdit
            // 
            this.pnlEdit.Controls.Add(this.btnEditCancel);
            this.pnlEdit.Controls.Add(this.btnEditOK);
            this.pnlEdit.Controls.Add(this.txtQuantity);
            this.pnlEdit.Controls.Add(this.cboEndorseReason);
            this.pnlEdit.Controls.Add(this.label1);
            this.pnlEdit.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlEdit.Location = new System.Drawing.Point(0, 244);
            this.pnlEdit.Name = "pnlEdit";
            this.pnlEdit.Size = new System.Drawing.Size(240, 50);
            this.pnlEdit.Visible = false;
            // 
            // btnEditCancel
            // 
            this.btnEditCancel.Location = new System.Drawing.Point(102, 27);
            this.btnEditCancel.Name = "btnEditCancel";
            this.btnEditCancel.Size = new System.Drawing.Size(63, 20);
            this.btnEditCancel.TabIndex = 6;
            this.btnEditCancel.Text = "Cancel";
            this.btnEditCancel.Click += new System.EventHandler(this.btnEditCancel_Click);
            // 
            // btnEditOK
            // 
            this.btnEditOK.Location = new System.Drawing.Point(171, 27);
            this.btnEditOK.Name = "btnEditOK";
            this.btnEditOK.Size = new System.Drawing.Size(63, 20);
            this.btnEditOK.TabIndex = 5;
            this.btnEditOK.Text = "OK";
            this.btnEditOK.Click += new System.EventHandler(this.btnEditOK_Click);
            // 
            // txtQuantity
            // 
            this.txtQuantity.Location = new System.Drawing.Point(47, 25);
            this.txtQuantity.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.txtQuantity.Name = "txtQuantity";
            this.txtQuantity.Size = new System.Drawing.Size(47, 22);
            this.txtQuantity.TabIndex = 4;
            this.txtQuantity.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // cboEndorseReason
            // 
            this.cboEndorseReason.Location = new System.Drawing.Point(3, 3);
            this.cboEndorseReason.Name = "cboEndorseReason";
            this.cboEndorseReason.Size = new System.Drawing.Size(234, 22);
            this.cboEndorseReason.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(11, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(24, 20);
            this.label1.Text = "Qty";
            // 
            // pndDocumentDetail
            // 
            this.pndDocumentDetail.Controls.Add(this.imgDown);
            this.pndDocumentDetail.Controls.Add(this.lblPages);
            this.pndDocumentDetail.Controls.Add(this.lblOrderNumber);
            this.pndDocumentDetail.Controls.Add(this.lblPrinciple);
            this.pndDocumentDetail.Controls.Add(this.label4);
            this.pndDocumentDetail.Controls.Add(this.label3);
            this.pndDocumentDetail.Controls.Add(this.label2);
            this.pndDocumentDetail.Controls.Add(this.imgUp);
            this.pndDocumentDetail.Controls.Add(this.imgPrincipleLogo);
            this.pndDocumentDetail.Controls.Add(this.lblInvoiceNumber);
            this.pndDocumentDetail.Dock = System.Windows.Forms.DockStyle.Top;
            this.pndDocumentDetail.Location = new System.Drawing.Point(0, 0);
            this.pndDocumentDetail.Name = "pndDocumentDetail";
            this.pndDocumentDetail.Size = new System.Drawing.Size(240, 107);
            // 
            // imgDown
            // 
            this.imgDown.Image = ((System.Drawing.Image)(resources.GetObject("imgDown.Image")));
            this.imgDown.Location = new System.Drawing.Point(0, 0);
            this.imgDown.Name = "imgDown";
            this.imgDown.Size = new System.Drawing.Size(16, 16);
            this.imgDown.Visible = false;
            this.imgDown.Click += new System.EventHandler(this.imgDown_Click);
            // 
            // lblPages
            // 
            this.lblPages.Location = new System.Drawing.Point(179, 1);
            this.lblPages.Name = "lblPages";
            this.lblPages.Size = new System.Drawing.Size(70, 19);
            this.lblPages.Text = "(1) Pages";
            // 
            // lblOrderNumber
            // 
            this.lblOrderNumber.Location = new System.Drawing.Point(84, 77);
            this.lblOrderNumber.Name = "lblOrderNumber";
            this.lblOrderNumber.Size = new System.Drawing.Size(71, 20);
            // 
            // lblPrinciple
            // 
            this.lblPrinciple.Location = new System.Drawing.Point(84, 40);
            this.lblPrinciple.Name = "lblPrinciple";
            this.lblPrinciple.Size = new System.Drawing.Size(71, 20);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(84, 57);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(114, 20);
            this.label4.Text = "Order Number :";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(84, 20);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(71, 20);
            this.label3.Text = "Principle :";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(15, 1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 19);
            this.label2.Text = "Invoice Number : ";
            // 
            // imgUp
            // 
            this.imgUp.Image = ((System.Drawing.Image)(resources.GetObject("imgUp.Image")));
            this.imgUp.Location = new System.Drawing.Point(0, 0);
            this.imgUp.Name = "imgUp";
            this.imgUp.Size = new System.Drawing.Size(16, 16);
            this.imgUp.Click += new System.EventHandler(this.imgUp_Click);
            // 
            // imgPrincipleLogo
            // 
            this.imgPrincipleLogo.Location = new System.Drawing.Point(2, 19);
            this.imgPrincipleLogo.Name = "imgPrincipleLogo";
            this.imgPrincipleLogo.Size = new System.Drawing.Size(79, 88);
            // 
            // lblInvoiceNumber
            // 
            this.lblInvoiceNumber.Location = new System.Drawing.Point(115, 1);
            this.lblInvoiceNumber.Name = "lblInvoiceNumber";
            this.lblInvoiceNumber.Size = new System.Drawing.Size(92, 19);
            // 
            // ProductsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lstProducts);
            this.Controls.Add(this.pnlEdit);
            this.Controls.Add(this.pndDocumentDetail);
            this.Name = "ProductsControl";
            this.Size = new System.Drawing.Size(240, 294);
            this.pnlEdit.ResumeLayout(false);
            this.pndDocumentDetail.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView lstProducts;
        private System.Windows.Forms.Panel pnlEdit;
        private System.Windows.Forms.Button btnEditCancel;
        private System.Windows.Forms.Button btnEditOK;
        private System.Windows.Forms.NumericUpDown txtQuantity;
        private System.Windows.Forms.ColumnHeader colProduct;
        private System.Windows.Forms.ColumnHeader colQuantity;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem mnuRemove;
        private System.Windows.Forms.MenuItem mnuEdit;
        private System.Windows.Forms.Panel pndDocumentDetail;
        public System.Windows.Forms.PictureBox imgPrincipleLogo;
        private System.Windows.Forms.PictureBox imgUp;
        private System.Windows.Forms.PictureBox imgDown;
        private System.Windows.Forms.Label lblInvoiceNumber;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblOrderNumber;
        private System.Windows.Forms.Label lblPrinciple;
        private System.Windows.Forms.ColumnHeader colDQ;
        public System.Windows.Forms.ComboBox cboEndorseReason;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblPages;
        public SignatureControl SignatureControl;
    }
}
