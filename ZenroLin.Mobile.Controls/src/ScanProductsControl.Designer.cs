namespace ZenroLin.Mobile.Controls
{
    partial class ScanProductsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.txtBarcode = new System.Windows.Forms.TextBox();
            this.lstProducts = new System.Windows.Forms.ListView();
            this.colProduct = new System.Windows.Forms.ColumnHeader();
            this.colReason = new System.Windows.Forms.ColumnHeader();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.mnuEdit = new System.Windows.Forms.MenuItem();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.pnlEdit = new System.Windows.Forms.Panel();
            this.btnEditCancel = new System.Windows.Forms.Button();
            this.btnEditOK = new System.Windows.Forms.Button();
            this.cboEndorseReason = new System.Windows.Forms.ComboBox();
            this.panel1.SuspendLayout();
            this.pnlEdit.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.txtBarcode);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 32);
            // 
            // txtBarcode
            // 
            this.txtBarcode.Location = new System.Drawing.Point(4, 4);
            this.txtBarcode.Name = "txtBarcode";
            this.txtBarcode.Size = new System.Drawing.Size(233, 21);
            this.txtBarcode.TabIndex = 0;
            this.txtBarcode.TextChanged += new System.EventHandler(this.txtBarcode_TextChanged);
            // 
            // lstProducts
            // 
            this.lstProducts.CheckBoxes = true;
            this.lstProducts.Columns.Add(this.colProduct);
            this.lstProducts.Columns.Add(this.colReason);
            this.lstProducts.ContextMenu = this.contextMenu1;
            this.lstProducts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstProducts.FullRowSelect = true;
            this.lstProducts.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstProducts.Location = new System.Drawing.Point(0, 32);
            this.lstProducts.Name = "lstProducts";
            this.lstProducts.Size = new System.Drawing.Size(240, 190);
            this.lstProducts.TabIndex = 6;
            this.lstProducts.View = System.Windows.Forms.View.Details;
            this.lstProducts.ItemActivate += new System.EventHandler(this.lstProducts_ItemActivate);
            this.lstProducts.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(lstProducts_ItemCheck);
            this.lstProducts.GotFocus += new System.EventHandler(this.lstProducts_GotFocus);
            this.lstProducts.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstProducts_KeyDown);
            // 
            // colProduct
            // 
            this.colProduct.Text = "Product";
            this.colProduct.Width = 140;
            // 
            // colReason
            // 
            this.colReason.Text = "Reason";
            this.colReason.Width = 95;
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.Add(this.mnuEdit);
            this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
            // 
            // mnuEdit
            // 
            this.mnuEdit.Text = "Supply Reason";
            this.mnuEdit.Click += new System.EventHandler(this.mnuEdit_Click);
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 272);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(240, 22);
            this.statusBar.Text = "Scanner Ready";
            // 
            // pnlEdit
            // 
            this.pnlEdit.Controls.Add(this.btnEditCancel);
            this.pnlEdit.Controls.Add(this.btnEditOK);
            this.pnlEdit.Controls.Add(this.cboEndorseReason);
            this.pnlEdit.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlEdit.Location = new System.Drawing.Point(0, 222);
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
            // cboEndorseReason
            // 
            this.cboEndorseReason.Location = new System.Drawing.Point(3, 3);
            this.cboEndorseReason.Name = "cboEndorseReason";
            this.cboEndorseReason.Size = new System.Drawing.Size(234, 22);
            this.cboEndorseReason.TabIndex = 3;
            // 
            // ScanProductsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lstProducts);
            this.Controls.Add(this.pnlEdit);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.panel1);
            this.Name = "ScanProductsControl";
            this.Size = new System.Drawing.Size(240, 294);
            this.panel1.ResumeLayout(false);
            this.pnlEdit.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ListView lstProducts;
        private System.Windows.Forms.ColumnHeader colProduct;
        private System.Windows.Forms.TextBox txtBarcode;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.ColumnHeader colReason;
        private System.Windows.Forms.Panel pnlEdit;
        private System.Windows.Forms.Button btnEditCancel;
        private System.Windows.Forms.Button btnEditOK;
        public System.Windows.Forms.ComboBox cboEndorseReason;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem mnuEdit;

    }
}
