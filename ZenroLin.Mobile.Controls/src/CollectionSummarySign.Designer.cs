using System;

namespace ZenroLin.Mobile.Controls
{
    public class CollectionSummarySign : System.Windows.Forms.UserControl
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
            this.tabs = new System.Windows.Forms.TabControl();
            this.tabSummary = new System.Windows.Forms.TabPage();
            this.tabSignature = new System.Windows.Forms.TabPage();
            this.pnlDocumentSummary = new System.Windows.Forms.Panel();
            this.lstDocuments = new System.Windows.Forms.ListView();
            this.colDocumentNo = new System.Windows.Forms.ColumnHeader();
            this.colType = new System.Windows.Forms.ColumnHeader();
            this.colQuantity = new System.Windows.Forms.ColumnHeader();
            this.colScanned = new System.Windows.Forms.ColumnHeader();
            this.clmDestination = new System.Windows.Forms.ColumnHeader();
            this.signatureControl = new ZenroLin.Mobile.Controls.SignatureControl();
            this.tabs.SuspendLayout();
            this.tabSummary.SuspendLayout();
            this.tabSignature.SuspendLayout();
            this.pnlDocumentSummary.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.tabSummary);
            this.tabs.Controls.Add(this.tabSignature);
            this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabs.Location = new System.Drawing.Point(0, 0);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(259, 330);
            this.tabs.TabIndex = 15;
            // 
            // tabSummary
            //
            this.tabSummary.Controls.Add(pnlDocumentSummary);
            this.tabSummary.Location = new System.Drawing.Point(0, 0);
            this.tabSummary.Name = "tabSummary";
            this.tabSummary.Size = new System.Drawing.Size(259, 307);
            this.tabSummary.Text = "Summary";
            // 
            // tabSignature
            // 
            this.tabSignature.Controls.Add(this.signatureControl);
            this.tabSignature.Location = new System.Drawing.Point(0, 0);
            this.tabSignature.Name = "tabSignature";
            this.tabSignature.Size = new System.Drawing.Size(259, 307);
            this.tabSignature.Text = "Signature";

            // 
            // pnlDocumentSummary
            //
            this.pnlDocumentSummary.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(153)))));
            this.pnlDocumentSummary.Controls.Add(this.lstDocuments);
            this.pnlDocumentSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDocumentSummary.Location = new System.Drawing.Point(0, 0);
            this.pnlDocumentSummary.Name = "pnlDocumentSummary";
            this.pnlDocumentSummary.Size = new System.Drawing.Size(259, 307);
            // 
            // lstDocuments
            // 
            this.lstDocuments.Columns.Add(this.colDocumentNo);
            this.lstDocuments.Columns.Add(this.colType);
            this.lstDocuments.Columns.Add(this.colQuantity);
            this.lstDocuments.Columns.Add(this.colScanned);
            this.lstDocuments.Columns.Add(this.clmDestination);
            this.lstDocuments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstDocuments.FullRowSelect = true;
            this.lstDocuments.Location = new System.Drawing.Point(0, 0);
            this.lstDocuments.Name = "lstDocuments";
            this.lstDocuments.Size = new System.Drawing.Size(259, 307);
            this.lstDocuments.TabIndex = 7;
            this.lstDocuments.View = System.Windows.Forms.View.Details;
            // 
            // colDocumentNo
            // 
            this.colDocumentNo.Text = "Document";
            this.colDocumentNo.Width = 132;
            // 
            // colType
            // 
            this.colType.Text = "T";
            this.colType.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colType.Width = 0;
            // 
            // colQuantity
            // 
            this.colQuantity.Text = "Q";
            this.colQuantity.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colQuantity.Width = 30;
            // 
            // colScanned
            // 
            this.colScanned.Text = "A";
            this.colScanned.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colScanned.Width = 30;
            // 
            // clmDestination
            // 
            this.clmDestination.Text = "Dest";
            this.clmDestination.Width = 45;
            // 
            // signatureControl
            //
            this.signatureControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.signatureControl.Location = new System.Drawing.Point(0, 0);
            this.signatureControl.Name = "signatureControl";
            this.signatureControl.Size = new System.Drawing.Size(259, 307);
            this.signatureControl.TabIndex = 14;
            //
            // CollectionSummarySign
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabs);
            this.Name = "CollectionSummarySign";
            this.Size = new System.Drawing.Size(259, 330);
            this.tabs.ResumeLayout(false);
            this.tabSummary.ResumeLayout(false);
            this.tabSignature.ResumeLayout(false);
            this.pnlDocumentSummary.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabPage tabSummary;
        private System.Windows.Forms.Panel pnlDocumentSummary;
        private System.Windows.Forms.ListView lstDocuments;
        private System.Windows.Forms.ColumnHeader colDocumentNo;
        private System.Windows.Forms.ColumnHeader colType;
        private System.Windows.Forms.ColumnHeader colQuantity;
        private System.Windows.Forms.ColumnHeader colScanned;
        private System.Windows.Forms.ColumnHeader clmDestination;
        private System.Windows.Forms.TabPage tabSignature;
        public SignatureControl signatureControl;
        public System.Windows.Forms.TabControl tabs;

        public System.Windows.Forms.ListView.ListViewItemCollection Documents
        {
            get
            {
                return this.lstDocuments.Items;
            }
        }

        public string SignatureBy { get; set; }
        public string SignatureData { get; set; }

        public CollectionSummarySign()
        {
            InitializeComponent();
            this.signatureControl.pnlButtons.Visible = false;
        }

        public void SaveSignatureToDocuments()
        {
            foreach (CollectionDocument con in this.Documents)
            {
                con.SignatureBy = this.signatureControl.SignatureBy;
                con.SignatureData = this.signatureControl.SignatureData;
                con.DateCompleted = DateTime.Now.ToUniversalTime();
                Devices.GPS.GPSUtil.Current.Ensure();
                if (Devices.GPS.GPSUtil.Current.LocationValid)
                {
                    con.Longitude = Devices.GPS.GPSUtil.Current.Longitude;
                    con.Latitude = Devices.GPS.GPSUtil.Current.Latitude;
                }
            }
        }
    }
}
