/*
 * Runs a delivery step over a list of documents shown on three tabs: the list on tab 0, metadata
 * on tab 1 and a signature on tab 2. A row is opened from the context menu or by scanning a
 * barcode that matches its document ID. Its saved signature and metadata are loaded, and DoNext
 * then walks the tabs until a valid signature marks the row accepted. Each row's icon carries its
 * state: 0 accepted, 3 declined with a reason code, 2 still open. When no open row remains on tab
 * 0, DoNext saves the parent work item and closes WorkItemForm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Devices.Scanners;
using ZenroLin.Mobile.Core.Defaults;
namespace ZenroLin.Mobile.Controls
{
    public class DeliverDocumentsControl : UserControl, IWorkItemMainControl, IRemoveHandlers
    {
        /// <summary>
        /// Status text written into the second column when a row is signed. AddDocument compares it
        /// ignoring case, so a loaded status of "YES" also gets accepted icon 0.
        /// </summary>
        public const string AcceptedDocumentStatusCode = "yes";
        /// <summary>
        /// Row payload stored in each ListViewItem's Tag. The list column, not this object, holds
        /// the current status until Convert copies it back.
        /// </summary>
        public class Document
        {
            public Guid WorkItemGuid { get; set; }

            public string DocumentID { get; set; }
            public string DocumentStatus { get; set; }
            public enum enumStatus { Signed, Incomplete, None, Rejected }
            public string SignatureBy { get; set; }
            public string SignatureData { get; set; }

            /// <summary>
            /// Reads a row back as a Document. A tagged row returns that same object with
            /// DocumentStatus refreshed from the second column, so declines and signatures show up
            /// in it. An untagged row yields a new Document carrying only the ID and status.
            /// </summary>
            public static Document Convert(ListViewItem item)
            {
                if (item.Tag == null)
                {
                    return new Document
                    {
                        DocumentID = item.Text,
                        DocumentStatus = item.SubItems[1].Text,
                    };
                }
                else
                {
                    var ret = (Document)item.Tag;
                    ret.DocumentStatus = item.SubItems[1].Text;
                    return ret;
                }

            }


            public System.Collections.Generic.Dictionary<string, object> DocumentMetaData { get; set; }
        }

        /// <summary>
        /// Set only in Load when a scanner exists. Null means there is no barcode input, and each
        /// use below checks for it.
        /// </summary>
        ZenroLin.Mobile.Devices.Scanners.IBarcodeScanner scanner = null;

        MainMenu formMainMenu = null;
        public IWorkItem ParentWorkItem { get; private set; }



        private System.ComponentModel.IContainer components;

      
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem mnuDecline;
        private System.Windows.Forms.MenuItem mnuAccept;
        private System.Windows.Forms.MenuItem mnuPrint;
        private System.Windows.Forms.ImageList imgListOKWarning;
        private System.Windows.Forms.TabControl tabs;
        private System.Windows.Forms.TabPage tabDocuments;
        private System.Windows.Forms.Panel pnlDecline;
        private System.Windows.Forms.Button btnDeclineCancel;
        private System.Windows.Forms.Button btnDeclineOK;
        public System.Windows.Forms.ComboBox cboDeclineReason;
        private System.Windows.Forms.ListView lstDocuments;
        private System.Windows.Forms.ColumnHeader colDocument;
        private System.Windows.Forms.ColumnHeader colStatus;
        public System.Windows.Forms.TabPage tabPayment;
        private System.Windows.Forms.TabPage tabSignature;
        private SignatureControl signatureControl1;
        public Xml.XmlRenderControl xmlDocumentMetaData;

        public Color DeclinedColor { get; set; }
        public Color SelectedColor { get; set; }
        public bool ShowQuantities { get; set; }
        /// <summary>
        /// DoNext calls Save on this work item when the list completes, so a control that can
        /// finish needs a non-null one.
        /// </summary>
        public DeliverDocumentsControl(IWorkItem parentWorkItem)
        {

            ParentWorkItem = parentWorkItem;
            InitializeComponent();
        }

        public DeliverDocumentsControl() : this(null) {

        }

        /// <summary>
        /// The owning form can change after Load, so the scanner's EventsForm is pointed at the
        /// current owner whenever the parent changes.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (scanner != null)
            {
                var frm = this.OwnerForm();
                scanner.EventsForm = frm;
            }
        }
        /// <summary>
        /// Call once after construction. It sets the default row colors, takes the document column
        /// title from configuration, wires the scanner and prepares the signature control.
        /// </summary>
        public void Load()
        {
            DeclinedColor = Color.Pink;
            SelectedColor = Color.LightGreen;
            colDocument.Text = Configuration.AppConfig.DocumentName;

            if (ZenroLin.Mobile.Devices.Scanners.ScannerFactory.HasScanner)
            {
                scanner = ZenroLin.Mobile.Devices.Scanners.ScannerFactory.GetScannerProvider().GetBarcodeScanner();
                var frm = this.OwnerForm();
                // The scanner asks scannerMayScan before scanning, which allows it only while the
                // Documents tab is showing.
                scanner.ScannerMayScan = scannerMayScan;

                scanner.EventsForm = frm;

                scanner.BarcodeRead += new EventHandler<BarcodeReadEventArgs>(scanner_BarcodeRead);

            }


            // Without a configured printer provider, the Print entry is taken off the context
            // menu.
            if (Configuration.AppConfig.PrinterProviderType == null)
                this.contextMenu1.MenuItems.Remove(this.mnuPrint);


            signatureControl1.Load();

        }

        /// <summary>
        /// Handles a scan. It decodes the bytes as ASCII, finds the Document whose ID matches
        /// ignoring case, selects its row and opens it. Example: a read of "doc123" matches the row
        /// "DOC123".
        /// </summary>
        void scanner_BarcodeRead(object sender, BarcodeReadEventArgs e)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    // Scanner events may arrive off the UI thread, so the handler re-enters itself
                    // through Invoke and touches the list only on the control's thread.
                    this.Invoke(new Action<object, BarcodeReadEventArgs>(scanner_BarcodeRead), new object[] { sender, e });

                }
                else
                {
                    // Empty or missing reads are ignored without a message.
                    if (e.DataBuffer == null || e.DataBuffer.Length < 1)
                        return;



                    var barCode = Encoding.ASCII.GetString(e.DataBuffer, 0, e.DataBuffer.Length);

                    {

                        Document doc = null;
                        if (this.Items != null)
                        {
                            // Items returns each row's Tag object itself, so doc can be compared
                            // by reference to the row Tags below.
                            doc = (from x in Items
                                   where x.DocumentID.Equals(barCode, StringComparison.OrdinalIgnoreCase)
                                   select x).FirstOrDefault();
                            // Clearing first leaves only the scanned row selected when
                            // mnuAccept_Click walks SelectedIndices.
                            lstDocuments.ClearSelection();


                            var item = lstDocuments.Items.Where(x => x.Tag == doc).FirstOrDefault();

                            if (item != null)
                            {
                                item.Selected = true;
                                item.Focused = true;
                                lstDocuments.EnsureVisible(item.Index);
                                this.lstDocuments.Refresh();

                                // Accepting switches to tab 1. tabs_SelectedIndexChanged allows
                                // this because a row is now selected.
                                mnuAccept_Click(null, null);
                            }
                            else
                            {
                                Core.MessageBox.Show((Form)null, "The scanned document was not found.", "Not Found", MessageBoxHeader.Warning);
                            }

                        }
                        if (doc == null)
                        {

                            Core.MessageBox.Show((Form)null, "The scanned document was not found.", "Not Found", MessageBoxHeader.Warning);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Exceptions.ExceptionHandling.HandleException(ex, true);

            }
        }

        /// <summary>
        /// Runs on the UI thread, through Invoke when needed, and answers true only when the
        /// Documents tab is selected. An exception is reported and counts as false.
        /// </summary>
        private bool scannerMayScan()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    return (bool)this.Invoke(new Func<bool>(scannerMayScan));
                }
                else
                    return tabs.TabPages[tabs.SelectedIndex] == tabDocuments;
            }
            catch (Exception ex)
            {
                Exceptions.ExceptionHandling.HandleException(ex, true);

            }
            return false;
        }

        /// <summary>
        /// Fills the control with sample data: two reason entries (101 and 102) and two documents.
        /// The second starts with status 101, so AddDocument gives it icon 3 and only the first
        /// counts as open.
        /// </summary>
        public void LoadTest()
        {
            Load();
            cboDeclineReason.ValueMember = "Value";
            cboDeclineReason.DisplayMember = "Text";
            cboDeclineReason.Items.AddRange(new Core.ComboBoxItem[] { new Core.ComboBoxItem { Value = "101", Text = "Missing" }, new Core.ComboBoxItem { Text = "Declined", Value = "102" } });

            this.Items = new List<Document>(new Document[]{new Document(){DocumentID="DOC123"},
                                                           new Document(){DocumentID="DOC321", DocumentStatus = "101"}});

        }
        /// <summary>
        /// The getter builds a new list from the rows, in list order, on each call. The setter
        /// appends each Document through AddDocument without clearing, so setting it twice doubles
        /// the rows.
        /// </summary>
        public List<Document> Items
        {
            get
            {
                List<Document> ret = new List<Document>();
                lstDocuments.Items.ForEach(p => ret.Add(Document.Convert(p)));


                return ret;

            }
            set
            {
                value.ForEach(p => AddDocument(p));
            }
        }

        /// <summary>
        /// Adds one row tagged with the Document itself. The status goes into the second column and
        /// picks the icon that IsCompleted reads.
        /// </summary>
        public void AddDocument(Document document)
        {

            ListViewItem item = new ListViewItem
            {

                Text = document.DocumentID.ToString(),
                Tag = document
            };

            item.SubItems.Add(document.DocumentStatus);

            // Accepted code gives icon 0. Any other non-empty status, such as the reason code
            // "101", gives 3. An empty or null status gives 2, which marks the row as still open.
            if (DeliverDocumentsControl.AcceptedDocumentStatusCode.Equals(document.DocumentStatus, StringComparison.InvariantCultureIgnoreCase))
                item.ImageIndex = 0;
            else if (!string.IsNullOrEmpty(document.DocumentStatus))
                item.ImageIndex = 3;
            else
                item.ImageIndex = 2;


            lstDocuments.Items.Add(item);


        }

        /// <summary>
        /// Applies the chosen reason to the first selected row only. Its status column takes the
        /// combo item's Value and its icon becomes 3, so IsCompleted stops counting it as open.
        /// Without a chosen reason the panel stays up and a prompt is shown.
        /// </summary>
        private void btnDeclineOK_Click(object sender, EventArgs e)
        {

            if (cboDeclineReason.IsSelected())
            {
                foreach (int i in lstDocuments.SelectedIndices)
                {
                    // Only the column changes here. The tagged Document gets this code when Items
                    // reads the row through Convert.
                    lstDocuments.Items[i].SubItems[1].Text = cboDeclineReason.SelectedComboBoxItem().Value;
                    lstDocuments.Items[i].ImageIndex = 3;
                    lstDocuments.Items[i].Selected = false;
                    pnlDecline.Visible = true;
                    break;
                }
                // Also reached when no row is selected, in which case it only closes the panel.
                pnlDecline.Visible = false;
            }
            else
                Core.MessageBox.Show("Please specify a reason");
        }

        private void btnDeclineCancel_Click(object sender, EventArgs e)
        {
            pnlDecline.Visible = false;
        }

        /// <summary>
        /// Loads the row's saved signature and metadata into the later tabs and moves to Payment.
        /// The row stays open until it is signed.
        /// </summary>
        private void mnuAccept_Click(object sender, EventArgs e)
        {
            // Each selected row is loaded in turn, so with several selected the later tabs end up
            // showing the last one.
            foreach (int i in lstDocuments.SelectedIndices)
            {
                var item = lstDocuments.Items[i];

                Document doc = (Document)item.Tag;

                signatureControl1.SignatureBy = doc.SignatureBy;
                signatureControl1.SignatureByControl.TryFocus();
                signatureControl1.SignatureData = doc.SignatureData;
                xmlDocumentMetaData.Values = doc.DocumentMetaData;
                tabs.SelectedIndex = 1;
            }


        }

        /// <summary>
        /// Opens the decline panel for the first selected row, passing its current status to
        /// SelectByValue. Nothing happens when no row is selected.
        /// </summary>
        private void mnuDecline_Click(object sender, EventArgs e)
        {
            foreach (int i in lstDocuments.SelectedIndices)
            {
                cboDeclineReason.SelectByValue(lstDocuments.Items[i].SubItems[1].Text);

                pnlDecline.Visible = true;
                break;
            }

        }

        private void mnuPrint_Click(object sender, EventArgs e)
        {

            Core.MessageBox.Show("Alex to implement");

        }

        /// <summary>
        /// Clears the selection before moving to tab 1. With nothing selected,
        /// tabs_SelectedIndexChanged sends the view on to tab 0, so Cancel ends on the Documents
        /// list.
        /// </summary>
        private void btnSignatureCancel_Click(object sender, EventArgs e)
        {
            lstDocuments.ClearSelection();

            tabs.SelectedIndex = 1;
        }

        /// <summary>
        /// Only the first selected row is signed. The row's status becomes the accepted code, its
        /// icon stops showing it open, and DoNext then runs on tab 0 to check whether the work item
        /// can close.
        /// </summary>
        private void btnSignatureOK_Click(object sender, EventArgs e)
        {

            foreach (int i in lstDocuments.SelectedIndices)
            {

                var item = lstDocuments.Items[i];

                Document doc = (Document)item.Tag;
                doc.SignatureBy = signatureControl1.SignatureBy;
                doc.SignatureData = signatureControl1.SignatureData;
                item.BackColor = SelectedColor;
                item.SubItems[1].Text = AcceptedDocumentStatusCode;
                item.ImageIndex = 0;
                item.Selected = false;
                tabs.SelectedIndex = 0;

                // Metadata is stored after the tab switch but before DoNext, which on tab 0 may
                // save the work item with it.
                doc.DocumentMetaData = this.xmlDocumentMetaData.Values;
                DoNext();


                break;
            }


        }

        /// <summary>
        /// Open means icon 2. Accepted (0) and declined (3) rows both count as finished, and an
        /// empty list counts as completed.
        /// </summary>
        public bool IsCompleted()
        {
            return lstDocuments.Items.Where(p => p.ImageIndex == 2).Count() == 0;
        }

        /// <summary>
        /// Moves the flow one step and reports it. On tab 0 it finishes only when no row is open.
        /// On tab 1 it moves to the signature tab and marks the step handled. On tab 2 an invalid
        /// signature keeps the user there and a valid one signs the row.
        /// </summary>
        public Core.NextResult DoNext()
        {
            Core.NextResult ret = new Core.NextResult();

            try
            {
                if (tabs.SelectedIndex == 0)
                {
                    if (IsCompleted())
                    {
                        ret.Done = true;
                        ParentWorkItem.Save();
                        WorkItemForm.Close();
                    }
                }
                else if (tabs.SelectedIndex == 1)
                {

                    tabs.SelectedIndex = 2;
                    ret.Handled = true;
                }
                else if (tabs.SelectedIndex == 2)
                {

                    // btnSignatureOK_Click switches to tab 0 and calls DoNext itself, so the
                    // completion check also runs in that nested call.
                    if (signatureControl1.IsValid())
                    {
                        btnSignatureOK_Click(this, new EventArgs());
                        if (IsCompleted())
                        {
                            ret.Done = true;
                            ParentWorkItem.Save();
                            WorkItemForm.Close();
                        }
                    }
                    else
                        ret.Handled = true;


                }

            }
            catch (Exception ex)
            {
                // Errors are reported against the owning form, and the NextResult built so far is
                // returned.
                Exceptions.ExceptionHandling.HandleExceptionWithOwnerForm(ex, this.OwnerForm());
            }
            return ret;
        }

        /// <summary>
        /// Print, Deliver and Decline are enabled only while at least one row is selected.
        /// </summary>
        private void contextMenu1_Popup(object sender, EventArgs e)
        {
            mnuPrint.Enabled = mnuAccept.Enabled = mnuDecline.Enabled = (lstDocuments.SelectedIndices.Count >= 1);
        }

        public MainMenu FormMainMenu
        {
            get
            {
                return formMainMenu;
            }
            set
            {
                formMainMenu = value;
            }
        }


        #region IWorkItemMainControl Members


        public Form WorkItemForm { get; set; }
        public bool NoDelay { get; set; }


        #endregion

        private void tabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps tabs 1 and 2 unreachable without a selected row by snapping back to tab 0.
            if (lstDocuments.SelectedIndices.Count <= 0 && tabs.SelectedIndex != 0)
                tabs.SelectedIndex = 0;

            // Turns the scanner off on any tab but Documents. Nothing here turns it back on.
            if (!scannerMayScan() && scanner != null)
                scanner.ScannerEnable = false;
        }


        /// <summary>
        /// Detaches the barcode handler so scans stop reaching this control.
        /// </summary>
        public void RemoveHandlers()
        {

            if (scanner != null)
                scanner.BarcodeRead -= scanner_BarcodeRead;
        }
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Clearing the image list may throw during teardown, so errors are swallowed to
                // let component disposal still run.
                imgListOKWarning.Images.Clear();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeliverDocumentsControl));
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.mnuPrint = new System.Windows.Forms.MenuItem();
            this.mnuAccept = new System.Windows.Forms.MenuItem();
            this.mnuDecline = new System.Windows.Forms.MenuItem();
            this.imgListOKWarning = new System.Windows.Forms.ImageList();
            this.tabs = new System.Windows.Forms.TabControl();
            this.tabDocuments = new System.Windows.Forms.TabPage();
            this.pnlDecline = new System.Windows.Forms.Panel();
            this.btnDeclineCancel = new System.Windows.Forms.Button();
            this.btnDeclineOK = new System.Windows.Forms.Button();
            this.cboDeclineReason = new System.Windows.Forms.ComboBox();
            this.lstDocuments = new System.Windows.Forms.ListView();
            this.colDocument = new System.Windows.Forms.ColumnHeader();
            this.colStatus = new System.Windows.Forms.ColumnHeader();
            this.tabPayment = new System.Windows.Forms.TabPage();
            this.tabSignature = new System.Windows.Forms.TabPage();
            this.xmlDocumentMetaData = new ZenroLin.Mobile.Controls.Xml.XmlRenderControl();
            this.signatureControl1 = new SignatureControl();
            this.tabs.SuspendLayout();
            this.tabDocuments.SuspendLayout();
            this.pnlDecline.SuspendLayout();
            this.tabPayment.SuspendLayout();
            this.tabSignature.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.Add(this.mnuPrint);
            this.contextMenu1.MenuItems.Add(this.mnuAccept);
            this.contextMenu1.MenuItems.Add(this.mnuDecline);
            this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
            // 
            // mnuPrint
            // 
            this.mnuPrint.Text = "Print";
            this.mnuPrint.Click += new System.EventHandler(this.mnuPrint_Click);
            // 
            // mnuAccept
            // 
            this.mnuAccept.Text = "Deliver";
            this.mnuAccept.Click += new System.EventHandler(this.mnuAccept_Click);
            // 
            // mnuDecline
            // 
            this.mnuDecline.Text = "Decline";
            this.mnuDecline.Click += new System.EventHandler(this.mnuDecline_Click);
            // 
            // imgListOKWarning
            // 
            this.imgListOKWarning.Images.Clear();
            this.imgListOKWarning.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imgListOKWarning.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imgListOKWarning.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imgListOKWarning.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.tabDocuments);
            this.tabs.Controls.Add(this.tabPayment);
            this.tabs.Controls.Add(this.tabSignature);
            this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabs.Location = new System.Drawing.Point(0, 0);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(240, 297);
            this.tabs.TabIndex = 0;

            this.tabs.SelectedIndexChanged += new System.EventHandler(this.tabs_SelectedIndexChanged);
            // 
            // tabDocuments
            // 
            this.tabDocuments.Controls.Add(this.pnlDecline);
            this.tabDocuments.Controls.Add(this.lstDocuments);
            this.tabDocuments.Location = new System.Drawing.Point(0, 0);
            this.tabDocuments.Name = "tabDocuments";
            this.tabDocuments.Size = new System.Drawing.Size(240, 274);
            this.tabDocuments.Text = "Documents";
            // 
            // pnlDecline
            // 
            this.pnlDecline.Controls.Add(this.btnDeclineCancel);
            this.pnlDecline.Controls.Add(this.btnDeclineOK);
            this.pnlDecline.Controls.Add(this.cboDeclineReason);
            this.pnlDecline.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlDecline.Location = new System.Drawing.Point(0, 224);
            this.pnlDecline.Name = "pnlDecline";
            this.pnlDecline.Size = new System.Drawing.Size(240, 50);
            this.pnlDecline.Visible = false;
            // 
            // btnDeclineCancel
            // 
            this.btnDeclineCancel.Location = new System.Drawing.Point(102, 27);
            this.btnDeclineCancel.Name = "btnDeclineCancel";
            this.btnDeclineCancel.Size = new System.Drawing.Size(63, 20);
            this.btnDeclineCancel.TabIndex = 6;
            this.btnDeclineCancel.Text = "Cancel";
            this.btnDeclineCancel.Click += new System.EventHandler(this.btnDeclineCancel_Click);
            // 
            // btnDeclineOK
            // 
            this.btnDeclineOK.Location = new System.Drawing.Point(171, 27);
            this.btnDeclineOK.Name = "btnDeclineOK";
            this.btnDeclineOK.Size = new System.Drawing.Size(63, 20);
            this.btnDeclineOK.TabIndex = 5;
            this.btnDeclineOK.Text = "OK";
            this.btnDeclineOK.Click += new System.EventHandler(this.btnDeclineOK_Click);
            // 
            // cboDeclineReason
            // 
            this.cboDeclineReason.Location = new System.Drawing.Point(3, 3);
            this.cboDeclineReason.Name = "cboDeclineReason";
            this.cboDeclineReason.Size = new System.Drawing.Size(234, 22);
            this.cboDeclineReason.TabIndex = 3;
            // 
            // lstDocuments
            // 
            this.lstDocuments.Columns.Add(this.colDocument);
            this.lstDocuments.Columns.Add(this.colStatus);
            this.lstDocuments.ContextMenu = this.contextMenu1;
            this.lstDocuments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstDocuments.FullRowSelect = true;
            this.lstDocuments.Location = new System.Drawing.Point(0, 0);
            this.lstDocuments.Name = "lstDocuments";
            this.lstDocuments.Size = new System.Drawing.Size(240, 274);
            this.lstDocuments.SmallImageList = this.imgListOKWarning;
            this.lstDocuments.TabIndex = 6;
            this.lstDocuments.View = System.Windows.Forms.View.Details;
            // 
            // colDocument
            // 
            this.colDocument.Text = "Document";
            this.colDocument.Width = 177;
            // 
            // colStatus
            // 
            this.colStatus.Text = "S";
            this.colStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.colStatus.Width = 60;
            // 
            // tabPayment
            // 
            this.tabPayment.Controls.Add(this.xmlDocumentMetaData);
            this.tabPayment.Location = new System.Drawing.Point(0, 0);
            this.tabPayment.Name = "tabPayment";
            this.tabPayment.Size = new System.Drawing.Size(240, 274);
            this.tabPayment.Text = "Payment";
            // 
            // tabSignature
            // 
            this.tabSignature.Controls.Add(this.signatureControl1);
            this.tabSignature.Location = new System.Drawing.Point(0, 0);
            this.tabSignature.Name = "tabSignature";
            this.tabSignature.Size = new System.Drawing.Size(240, 274);
            this.tabSignature.Text = "Signature";
            // 
            // xmlDocumentMetaData
            // 
            this.xmlDocumentMetaData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xmlDocumentMetaData.Location = new System.Drawing.Point(0, 0);
            this.xmlDocumentMetaData.Name = "xmlDocumentMetaData";
            this.xmlDocumentMetaData.Size = new System.Drawing.Size(240, 274);
            this.xmlDocumentMetaData.TabIndex = 0;
            // 
            // signatureControl1
            // 
            this.signatureControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.signatureControl1.Location = new System.Drawing.Point(0, 0);
            this.signatureControl1.Name = "signatureControl1";
            this.signatureControl1.Size = new System.Drawing.Size(240, 274);
            this.signatureControl1.TabIndex = 0;
            this.signatureControl1.CancelClicked += new System.EventHandler(this.btnSignatureCancel_Click);
            this.signatureControl1.OKClicked += new System.EventHandler(this.btnSignatureOK_Click);
            // 
            // DeliverDocumentsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabs);
            this.Name = "DeliverDocumentsControl";
            this.Size = new System.Drawing.Size(240, 297);
            this.tabs.ResumeLayout(false);
            this.tabDocuments.ResumeLayout(false);
            this.pnlDecline.ResumeLayout(false);
            this.tabPayment.ResumeLayout(false);
            this.tabSignature.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
