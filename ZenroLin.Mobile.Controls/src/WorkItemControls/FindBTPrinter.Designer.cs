namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    partial class FindBTPrinter
    {
        /// Required designer variable.
        private System.ComponentModel.IContainer components = null; 
        private System.Windows.Forms.Panel pnlMakePrinterDiscoverable;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pcbTower;
        private System.Windows.Forms.Panel pnlSearch;
        private System.Windows.Forms.PictureBox pcbSearch;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.PictureBox pcbPrint;
        private System.Windows.Forms.Button btnRetry;
        private System.Windows.Forms.Panel pnlAdmin;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ListBox lstDevices;

        /// Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindBTPrinter));
            this.pnlMakePrinterDiscoverable = new System.Windows.Forms.Panel();
            this.btnRetry = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.pcbTower = new System.Windows.Forms.PictureBox();
            this.pnlSearch = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.pcbSearch = new System.Windows.Forms.PictureBox();
            this.pcbPrint = new System.Windows.Forms.PictureBox();
            this.pnlAdmin = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lstDevices = new System.Windows.Forms.ListBox();
            this.pnlMakePrinterDiscoverable.SuspendLayout();
            this.pnlSearch.SuspendLayout();
            this.pnlAdmin.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMakePrinterDiscoverable
            // 
            this.pnlMakePrinterDiscoverable.Controls.Add(this.btnRetry);
            this.pnlMakePrinterDiscoverable.Controls.Add(this.label1);
            this.pnlMakePrinterDiscoverable.Controls.Add(this.pcbTower);
            this.pnlMakePrinterDiscoverable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMakePrinterDiscoverable.Location = new System.Drawing.Point(0, 0);
            this.pnlMakePrinterDiscoverable.Name = "pnlMakePrinterDiscoverable";
            this.pnlMakePrinterDiscoverable.Size = new System.Drawing.Size(240, 297);
            this.pnlMakePrinterDiscoverable.Visible = false;
            // 
            // btnRetry
            // 
            this.btnRetry.Location = new System.Drawing.Point(73, 187);
            this.btnRetry.Name = "btnRetry";
            this.btnRetry.Size = new System.Drawing.Size(100, 20);
            this.btnRetry.TabIndex = 4;
            this.btnRetry.Text = "Rescan";
            this.btnRetry.Click += new System.EventHandler(this.btnRetry_Click);
            // 
            // label1
            // 
            this.label1.ForeColor = System.Drawing.Color.DarkRed;
            this.label1.Location = new System.Drawing.Point(18, 92);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(209, 63);
            this.label1.Text = "Make sure your printer is powered up and in range. Press the bluetooth button on or inside the printer. Do this until the blue light flashes. ";
            // 
            // pcbTower
            // 
            this.pcbTower.Image = ((System.Drawing.Image)(resources.GetObject("pcbTower.Image")));
            this.pcbTower.Location = new System.Drawing.Point(112, 44);
            this.pcbTower.Name = "pcbTower";
            this.pcbTower.Size = new System.Drawing.Size(27, 33);
            this.pcbTower.DoubleClick += new System.EventHandler(this.pcbTower_DoubleClick);
            // 
            // pnlSearch
            // 
            this.pnlSearch.Controls.Add(this.lblStatus);
            this.pnlSearch.Controls.Add(this.pcbSearch);
            this.pnlSearch.Controls.Add(this.pcbPrint);
            this.pnlSearch.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSearch.Location = new System.Drawing.Point(0, 0);
            this.pnlSearch.Name = "pnlSearch";
            this.pnlSearch.Size = new System.Drawing.Size(240, 297);
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblStatus.Location = new System.Drawing.Point(0, 277);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(240, 20);
            this.lblStatus.Text = "Searching for Printer ...";
            // 
            // pcbSearch
            // 
            this.pcbSearch.Image = ((System.Drawing.Image)(resources.GetObject("pcbSearch.Image")));
            this.pcbSearch.Location = new System.Drawing.Point(136, 138);
            this.pcbSearch.Name = "pcbSearch";
            this.pcbSearch.Size = new System.Drawing.Size(70, 69);
            // 
            // pcbPrint
            // 
            this.pcbPrint.Image = ((System.Drawing.Image)(resources.GetObject("pcbPrint.Image")));
            this.pcbPrint.Location = new System.Drawing.Point(47, 44);
            this.pcbPrint.Name = "pcbPrint";
            this.pcbPrint.Size = new System.Drawing.Size(126, 132);
            // 
            // pnlAdmin
            // 
            this.pnlAdmin.Controls.Add(this.btnCancel);
            this.pnlAdmin.Controls.Add(this.lstDevices);
            this.pnlAdmin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAdmin.Location = new System.Drawing.Point(0, 0);
            this.pnlAdmin.Name = "pnlAdmin";
            this.pnlAdmin.Size = new System.Drawing.Size(240, 297);
            this.pnlAdmin.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(84, 263);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 20);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lstDevices
            // 
            this.lstDevices.Location = new System.Drawing.Point(3, 3);
            this.lstDevices.Name = "lstDevices";
            this.lstDevices.Size = new System.Drawing.Size(234, 254);
            this.lstDevices.TabIndex = 0;
            // 
            // FindBTPrinter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlSearch);
            this.Controls.Add(this.pnlAdmin);
            this.Controls.Add(this.pnlMakePrinterDiscoverable);
            this.Name = "FindBTPrinter";
            this.Size = new System.Drawing.Size(240, 297);
            this.Click += new System.EventHandler(this.FindBTPrinter_Click);
            this.pnlMakePrinterDiscoverable.ResumeLayout(false);
            this.pnlSearch.ResumeLayout(false);
            this.pnlAdmin.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
