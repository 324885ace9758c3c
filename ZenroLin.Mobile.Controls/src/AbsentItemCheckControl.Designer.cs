namespace ZenroLin.Mobile.Controls
{
    partial class AbsentItemCheckControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                
                imgStates.Images.Clear();
            }
            catch { }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AbsentItemCheckControl));
            this.imgStates = new System.Windows.Forms.ImageList();
            this.mnuSelectItem = new System.Windows.Forms.MenuItem();
            this.mnuRemoveItem = new System.Windows.Forms.MenuItem();
            this.contextItems = new System.Windows.Forms.ContextMenu();
            this.mnuUsedItem = new System.Windows.Forms.MenuItem();
            this.pnlRemove = new System.Windows.Forms.Panel();
            this.txtQuantityAbsent = new System.Windows.Forms.TextBox();
            this.cboRemoveCode = new System.Windows.Forms.ComboBox();
            this.btnRemoveCancel = new System.Windows.Forms.Button();
            this.btnRemoveOK = new System.Windows.Forms.Button();
            this.colItem = new System.Windows.Forms.ColumnHeader();
            this.colQuantityAllocated = new System.Windows.Forms.ColumnHeader();
            this.colQuantityAvailable = new System.Windows.Forms.ColumnHeader();
            this.colQuantityUsed = new System.Windows.Forms.ColumnHeader();
            this.colReason = new System.Windows.Forms.ColumnHeader();
            this.lstItems = new System.Windows.Forms.ListView();
            this.pnlUsed = new System.Windows.Forms.Panel();
            this.txtQuantityUsed = new System.Windows.Forms.TextBox();
            this.cboUseCode = new System.Windows.Forms.ComboBox();
            this.btnUsedCancel = new System.Windows.Forms.Button();
            this.btnUsedOk = new System.Windows.Forms.Button();
            this.pnlRemove.SuspendLayout();
            this.pnlUsed.SuspendLayout();
            this.SuspendLayout();
            // 
            // imgStates
            // 
            this.imgStates.Images.Clear();
            this.imgStates.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imgStates.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imgStates.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imgStates.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            // 
            // mnuSelectItem
            // 
            this.mnuSelectItem.Text = "Select";
            this.mnuSelectItem.Click += new System.EventHandler(this.mnuSelectItem_Click);
            // 
            // mnuRemoveItem
            // 
            this.mnuRemoveItem.Text = "Remove";
            this.mnuRemoveItem.Click += new System.EventHandler(this.mnuRemoveItem_Click);
            // 
            // contextItems
            // 
            this.contextItems.MenuItems.Add(this.mnuSelectItem);
            this.contextItems.MenuItems.Add(this.mnuRemoveItem);
            this.contextItems.MenuItems.Add(this.mnuUsedItem);
            // 
            // mnuUsedItem
            // 
            this.mnuUsedItem.Text = "Use";
            this.mnuUsedItem.Click += new System.EventHandler(this.mnuUsedItem_Click);
            // 
            // pnlRemove
            // 
            this.pnlRemove.Controls.Add(this.txtQuantityAbsent);
            this.pnlRemove.Controls.Add(this.cboRemoveCode);
            this.pnlRemove.Controls.Add(this.btnRemoveCancel);
            this.pnlRemove.Controls.Add(this.btnRemoveOK);
            this.pnlRemove.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlRemove.Location = new System.Drawing.Point(0, 269);
            this.pnlRemove.Name = "pnlRemove";
            this.pnlRemove.Size = new System.Drawing.Size(240, 28);
            this.pnlRemove.Visible = false;
            // 
            // txtQuantityAbsent
            // 
            this.txtQuantityAbsent.Location = new System.Drawing.Point(107, 5);
            this.txtQuantityAbsent.Name = "txtQuantityAbsent";
            this.txtQuantityAbsent.Size = new System.Drawing.Size(28, 21);
            this.txtQuantityAbsent.TabIndex = 12;
            // 
            // cboRemoveCode
            // 
            this.cboRemoveCode.Location = new System.Drawing.Point(3, 5);
            this.cboRemoveCode.Name = "cboRemoveCode";
            this.cboRemoveCode.Size = new System.Drawing.Size(98, 22);
            this.cboRemoveCode.TabIndex = 10;
            // 
            // btnRemoveCancel
            // 
            this.btnRemoveCancel.Location = new System.Drawing.Point(141, 5);
            this.btnRemoveCancel.Name = "btnRemoveCancel";
            this.btnRemoveCancel.Size = new System.Drawing.Size(49, 20);
            this.btnRemoveCancel.TabIndex = 11;
            this.btnRemoveCancel.Text = "Cancel";
            this.btnRemoveCancel.Click += new System.EventHandler(this.btnRemoveCancel_Click);
            // 
            // btnRemoveOK
            // 
            this.btnRemoveOK.Location = new System.Drawing.Point(196, 5);
            this.btnRemoveOK.Name = "btnRemoveOK";
            this.btnRemoveOK.Size = new System.Drawing.Size(41, 20);
            this.btnRemoveOK.TabIndex = 1;
            this.btnRemoveOK.Text = "OK";
            this.btnRemoveOK.Click += new System.EventHandler(this.btnRemoveOK_Click);
            // 
            // colItem
            // 
            this.colItem.Text = "Item";
            this.colItem.Width = 137;
            // 
            // colQuantityAllocated
            // 
            this.colQuantityAllocated.Text = "Q";
            this.colQuantityAllocated.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colQuantityAllocated.Width = 25;
            // 
            // colQuantityAvailable
            // 
            this.colQuantityAvailable.Text = "A";
            this.colQuantityAvailable.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colQuantityAvailable.Width = 25;
            // 
            // colQuantityUsed
            // 
            this.colQuantityUsed.Text = "U";
            this.colQuantityUsed.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colQuantityUsed.Width = 25;
            // 
            // colReason
            // 
            this.colReason.Text = "?";
            this.colReason.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colReason.Width = 25;
            // 
            // lstItems
            // 
            this.lstItems.Columns.Add(this.colItem);
            this.lstItems.Columns.Add(this.colQuantityAllocated);
            this.lstItems.Columns.Add(this.colQuantityAvailable);
            this.lstItems.Columns.Add(this.colQuantityUsed);
            this.lstItems.Columns.Add(this.colReason);
            this.lstItems.ContextMenu = this.contextItems;
            this.lstItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstItems.FullRowSelect = true;
            this.lstItems.Location = new System.Drawing.Point(0, 0);
            this.lstItems.Name = "lstItems";
            this.lstItems.Size = new System.Drawing.Size(240, 269);
            this.lstItems.SmallImageList = this.imgStates;
            this.lstItems.TabIndex = 5;
            this.lstItems.View = System.Windows.Forms.View.Details;
            // 
            // pnlUsed
            // 
            this.pnlUsed.Controls.Add(this.txtQuantityUsed);
            this.pnlUsed.Controls.Add(this.cboUseCode);
            this.pnlUsed.Controls.Add(this.btnUsedCancel);
            this.pnlUsed.Controls.Add(this.btnUsedOk);
            this.pnlUsed.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlUsed.Location = new System.Drawing.Point(0, 241);
            this.pnlUsed.Name = "pnlUsed";
            this.pnlUsed.Size = new System.Drawing.Size(240, 28);
            this.pnlUsed.Visible = false;
            // 
            // txtQuantityUsed
            // 
            this.txtQuantityUsed.Location = new System.Drawing.Point(107, 5);
            this.txtQuantityUsed.Name = "txtQuantityUsed";
            this.txtQuantityUsed.Size = new System.Drawing.Size(28, 21);
            this.txtQuantityUsed.TabIndex = 12;
            // 
            // cboUseCode
            // 
            this.cboUseCode.Location = new System.Drawing.Point(3, 5);
            this.cboUseCode.Name = "cboUseCode";
            this.cboUseCode.Size = new System.Drawing.Size(98, 22);
            this.cboUseCode.TabIndex = 10;
            // 
            // btnUsedCancel
            // 
            this.btnUsedCancel.Location = new System.Drawing.Point(141, 5);
            this.btnUsedCancel.Name = "btnUsedCancel";
            this.btnUsedCancel.Size = new System.Drawing.Size(49, 20);
            this.btnUsedCancel.TabIndex = 11;
            this.btnUsedCancel.Text = "Cancel";
            this.btnUsedCancel.Click += new System.EventHandler(this.btnUsedCancel_Click);
            // 
            // btnUsedOk
            // 
            this.btnUsedOk.Location = new System.Drawing.Point(196, 5);
            this.btnUsedOk.Name = "btnUsedOk";
            this.btnUsedOk.Size = new System.Drawing.Size(41, 20);
            this.btnUsedOk.TabIndex = 1;
            this.btnUsedOk.Text = "OK";
            this.btnUsedOk.Click += new System.EventHandler(this.btnUsedOk_Click);
            // 
            // AbsentItemCheckControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.pnlUsed);
            this.Controls.Add(this.lstItems);
            this.Controls.Add(this.pnlRemove);
            this.Name = "AbsentItemCheckControl";
            this.Size = new System.Drawing.Size(240, 297);
            this.pnlRemove.ResumeLayout(false);
            this.pnlUsed.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ImageList imgStates;
        private System.Windows.Forms.MenuItem mnuSelectItem;
        private System.Windows.Forms.MenuItem mnuRemoveItem;
        private System.Windows.Forms.ContextMenu contextItems;
        private System.Windows.Forms.Panel pnlRemove;
        private System.Windows.Forms.ComboBox cboRemoveCode;
        private System.Windows.Forms.Button btnRemoveCancel;
        private System.Windows.Forms.Button btnRemoveOK;
        private System.Windows.Forms.TextBox txtQuantityAbsent;
        private System.Windows.Forms.MenuItem mnuUsedItem;
        private System.Windows.Forms.ColumnHeader colItem;
        private System.Windows.Forms.ColumnHeader colQuantityAllocated;
        private System.Windows.Forms.ColumnHeader colQuantityAvailable;
        private System.Windows.Forms.ColumnHeader colQuantityUsed;
        private System.Windows.Forms.ColumnHeader colReason;
        private System.Windows.Forms.ListView lstItems;
        private System.Windows.Forms.Panel pnlUsed;
        private System.Windows.Forms.TextBox txtQuantityUsed;
        private System.Windows.Forms.ComboBox cboUseCode;
        private System.Windows.Forms.Button btnUsedCancel;
        private System.Windows.Forms.Button btnUsedOk;
    }
}
