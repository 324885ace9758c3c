/*
 * Runs a delivery on a handheld: documents are listed from Documents, one is opened onto the lines
 * tab, and its lines get delivered quantities and reason codes from scans, typed keys or OK. The
 * open document lives in tabParcels.Tag, which every line handler reads, and
 * tabs_SelectedIndexChanged keeps the lines tab shut while it is null. Every line change ends in
 * EnsureDocumentComplete, which recounts the document and, once all lines are valid, stamps time
 * and position and returns to the documents tab. Initialize must run after Documents is filled;
 * RemoveHandlers detaches the scanner.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Devices.GPS;
using ZenroLin.Mobile.Devices.Scanners;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// The delivery counterpart of CollectDocumentsParcelsControl: the documents of a visit (tab
    /// 0), the product lines of the open document (tab 1) and the signature (tab 2). Scanning or
    /// opening a document shows its lines; scanning a line, or OK with a quantity, delivers it. A
    /// quantity short of the order needs a reason from the product reason group (with
    /// NoReasonCodes the line is accepted as "_OK" instead). A document that is not delivered gets
    /// a reason from the document reason group. A document is complete once every line is valid;
    /// its completion time and position are then taken. SignatureOK puts the signature on the
    /// delivered documents: the selected one, or all that have none yet.
    /// </summary>
    public class DeliverDocumentsParcelsControl : UserControl, IDirty, IRemoveHandlers
    {
        private System.ComponentModel.IContainer components;
        private TabControl tabs;
        private TabPage tabDocuments;
        private TabPage tabParcels;
        private TabPage tabSignature;
        private ListView lstDocuments;
        private ColumnHeader colDocumentNo;
        private ColumnHeader colOrdered;
        private ColumnHeader colCollected;
        private ColumnHeader colDelivered;
        private ColumnHeader colStatus;
        private ContextMenu contextDocuments;
        private MenuItem mnuDeliver;
        private MenuItem mnuNotDelivered;
        private MenuItem mnuSign;
        private Panel pnlDocument;
        private TextBox txtDocumentNumber;
        private ListView lstParcels;
        private ColumnHeader colProduct;
        private ColumnHeader colParcelOrdered;
        private ColumnHeader colParcelCollected;
        private ColumnHeader colParcelDelivered;
        private ColumnHeader colParcelStatus;
        private ContextMenu contextParcels;
        private MenuItem mnuDeliverAll;
        private MenuItem mnuNotDeliveredParcel;
        private Panel pnlParcels;
        private Label lblParcelCount;
        private TextBox txtParcelNumber;
        private NumericUpDown txtParcelQuantity;
        private Button btnOKParcel;
        private Button btnCancelParcel;
        public ComboBox cboEndorseReason;
        private SignatureControl signatureControl;

        private IBarcodeScanner scanner;
        private bool readOnly;
        /// <summary>
        /// Both nullable flags stay null until their property is first read, which loads the app
        /// setting (false when unset); a set call overrides it.
        /// </summary>
        private bool? autoSelectSingleDocument;
        private bool? allowIncreaseProductQuantity;

        public DeliverDocumentsParcelsControl()
        {
            try
            {
                this.Documents = new List<DeliveryDocument>();
                this.DeclinedColor = Color.Pink;
                this.SelectedColor = Color.LightGreen;
                InitializeComponent();

                // IsOneLine later sets the collected columns to 0 and back to these same style
                // widths.
                colOrdered.Width = colCollected.Width = colDelivered.Width = StyleConfig.DocumentWidth;
                colParcelOrdered.Width = colParcelCollected.Width = colParcelDelivered.Width = StyleConfig.ParcelsWidth;
                colDocumentNo.Text = AppConfig.DocumentName;
                colProduct.Text = AppConfig.ProductName;
                tabDocuments.Text = AppConfig.DocumentName + "s";
                // Stays blank until a document is opened, when it shows that document's text.
                tabParcels.Text = "";

                // The scanner stays on for the control's lifetime; RemoveHandlers detaches it.
                if (ScannerFactory.HasScanner)
                {
                    scanner = ScannerFactory.GetScannerProvider().GetBarcodeScanner();
                    scanner.ScannerEnable = true;
                    scanner.BarcodeRead += scanner_BarcodeRead;
                }
            }
            catch (Exception ex)
            {
                // A failure here is handled instead of thrown, so the control can exist without a
                // scanner attached.
                ex.HandleException();
            }
        }

        #region Properties

        public Color DeclinedColor { get; set; }
        public Color SelectedColor { get; set; }
        public bool IsDirty { get; set; }

        /// <summary>
        /// The visit's documents; the work item adds them before Initialize.
        /// </summary>
        public List<DeliveryDocument> Documents { get; private set; }

        public string RemoveDocumentGroupName { get; set; }
        public string RemoveProductGroupName { get; set; }

        /// <summary>
        /// With no reason codes a short line is accepted as it is ("_OK").
        /// </summary>
        public bool NoReasonCodes { get; set; }

        /// <summary>
        /// A signed document can no longer be changed.
        /// </summary>
        public bool PreventEditAfterSignature { get; set; }

        /// <summary>
        /// In one-line mode the ordered quantity stands in for the collected one, so that column
        /// is not shown.
        /// </summary>
        public bool IsOneLine
        {
            // A zero-width collected column is itself the one-line marker, so anything else
            // setting that width to 0 also switches the mode.
            get { return colCollected.Width == 0; }
            set
            {
                colCollected.Width = value ? 0 : StyleConfig.DocumentWidth;
                colParcelCollected.Width = value ? 0 : StyleConfig.ParcelsWidth;
            }
        }

        public bool AutoSelectSingleDocument
        {
            get
            {
                if (!autoSelectSingleDocument.HasValue)
                {
                    autoSelectSingleDocument = AppConfig.IsTrue("AutoSelectSingleDocument") ?? false;
                }
                return autoSelectSingleDocument.Value;
            }
            set
            {
                autoSelectSingleDocument = value;
            }
        }

        /// <summary>
        /// Whether more than ordered may be delivered on a line.
        /// </summary>
        public bool AllowIncreaseProductQuantity
        {
            get
            {
                if (!allowIncreaseProductQuantity.HasValue)
                {
                    allowIncreaseProductQuantity = AppConfig.IsTrue("AllowIncreaseProductQuantity") ?? false;
                }
                return allowIncreaseProductQuantity.Value;
            }
            set
            {
                allowIncreaseProductQuantity = value;
            }
        }

        /// <summary>
        /// ReadOnly shows the documents and lines but takes no entry, scan or signature.
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                // Handlers check ReadOnly themselves as well, since scans reach them without going
                // through these controls.
                txtDocumentNumber.Enabled = txtParcelNumber.Enabled = txtParcelQuantity.Enabled = btnOKParcel.Enabled = !value;
                // mnuDeliver stays enabled so a read-only user can still open a document to view
                // its lines.
                mnuNotDelivered.Enabled = mnuDeliverAll.Enabled = mnuNotDeliveredParcel.Enabled = mnuSign.Enabled = !value;
                signatureControl.Enabled = !value;
            }
        }

        public DeliveryDocument SelectedDocument
        {
            get { return lstDocuments.GetSelectedListViewItem<DeliveryDocument>(); }
        }

        public DeliveryProduct SelectedParcel
        {
            get { return lstParcels.GetSelectedListViewItem<DeliveryProduct>(); }
        }

        /// <summary>
        /// The open document may not be changed: the control is read-only, or the document is
        /// signed and PreventEditAfterSignature holds.
        /// </summary>
        private bool Locked
        {
            get
            {
                var doc = this.tabParcels.Tag as DeliveryDocument;
                // A document with any SignatureBy counts as signed.
                return ReadOnly || (doc != null && PreventEditAfterSignature && !string.IsNullOrEmpty(doc.SignatureBy));
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Lists the documents, fills the reason list and loads the signature form. With
        /// AutoSelectSingleDocument and a single document, that document is opened.
        /// </summary>
        public void Initialize(string removeDocumentGroupName, string removeProductGroupName, string signatureXmlFile)
        {
            this.RemoveDocumentGroupName = removeDocumentGroupName;
            this.RemoveProductGroupName = removeProductGroupName;

            lstDocuments.Items.Clear();
            foreach (var doc in Documents)
            {
                lstDocuments.Items.Add(doc);
                // Colors are set on load so documents already declined or completed show that
                // state at once.
                doc.BackColor = DocumentColor(doc);
            }

            // The product reason group fills this list; the document reason group is only read
            // when Not Delivered is chosen.
            cboEndorseReason.Items.Clear();
            cboEndorseReason.PopulateFromLookupItems(removeProductGroupName);
            signatureControl.Load(signatureXmlFile);

            if (AutoSelectSingleDocument && Documents.Count == 1)
            {
                OpenDocument(Documents[0]);
            }
        }

        public bool IsOnSignatureTab()
        {
            // Index 2 is the Signature tab, because the tabs are added as Documents, Parcels,
            // Signature.
            return tabs.SelectedIndex == 2;
        }

        /// <summary>
        /// Puts a valid signature on the delivered documents: the selected document, or every
        /// delivered one not yet signed. Documents with a status code (not delivered) are not
        /// signed. The Documents tab shows next.
        /// </summary>
        public void SignatureOK()
        {
            if (ReadOnly)
                return;

            if (!signatureControl.Validate())
            {
                // When validation fails with no message, the signature tab simply stays open.
                if (!string.IsNullOrEmpty(signatureControl.ValidationError))
                    ZenroLin.Mobile.Core.MessageBox.Show(signatureControl.ValidationError);
                return;
            }

            // A selected document is signed even if it already had a signature; with no selection,
            // as after a document completes and clears it, all unsigned documents are signed at
            // once.
            IEnumerable<DeliveryDocument> toSign = SelectedDocument != null
                ? new[] { SelectedDocument }
                : Documents.Where(d => string.IsNullOrEmpty(d.SignatureBy));

            // ToList takes the set up front, before any SignatureBy is changed in the loop.
            foreach (var doc in toSign.Where(d => string.IsNullOrEmpty(d.DocumentStatusCode)).ToList())
            {
                doc.SignatureBy = signatureControl.SignatureBy;
                doc.SignatureData = signatureControl.SignatureData;
                doc.EmployeeNumber = signatureControl.EmployeeNumber;
                doc.Designation = signatureControl.Designation;
                doc.BackColor = DocumentColor(doc);
            }

            IsDirty = true;
            // Clearing the pad and the selection means the next signature falls back to the
            // unsigned-documents rule unless a row is picked.
            signatureControl.Clear();
            lstDocuments.ClearSelection();
            tabs.SelectedIndex = 0;
        }

        public void RemoveHandlers()
        {
            if (scanner != null)
                scanner.BarcodeRead -= scanner_BarcodeRead;
        }

        #endregion

        #region Documents

        private Color DocumentColor(DeliveryDocument doc)
        {
            // Checked first, so a status code marks the document declined whatever its lines say.
            if (!string.IsNullOrEmpty(doc.DocumentStatusCode))
                return DeclinedColor;
            // Green needs both valid lines and a completion time; if lines later become invalid
            // the green is lost even though DateCompleted stays set.
            if (doc.ProductsValid() && doc.DateCompleted != DateTime.MinValue)
                return SelectedColor;
            return lstDocuments.BackColor;
        }

        /// <summary>
        /// Shows the document's lines on the Parcels tab.
        /// </summary>
        private void OpenDocument(DeliveryDocument doc)
        {
            lstDocuments.ClearSelection();
            // Documents are list items themselves, so after the clear this highlights only the
            // opened row.
            doc.Selected = true;

            lstParcels.Items.Clear();
            foreach (var product in doc.Products.AllProductLines())
            {
                lstParcels.Items.Add(product);
            }

            // Tag must be set before the tab switch below, or the tab guard would send the view
            // straight back to the documents tab.
            tabParcels.Tag = doc;
            tabParcels.Text = doc.Text;
            // Drops any reason prompt left over from a previous document.
            ShowReason(false);
            UpdateCount(doc);
            tabs.SelectedIndex = 1;
            txtParcelNumber.Text = "";
            txtParcelNumber.TryFocus();
        }

        private void UpdateCount(DeliveryDocument doc)
        {
            // Delivered is recomputed from the lines each time, e.g. lines delivering 3 and 2 out
            // of 4 and 2 ordered give "5 of 6".
            doc.Delivered = doc.Products.AllProductLines().Sum(p => p.QuantityDelivered);
            lblParcelCount.Text = string.Format("{0} of {1}", doc.Delivered, doc.Products.AllProductLines().Sum(p => p.QuantityOrdered));
        }

        /// <summary>
        /// Once every line of the open document is valid, the document is complete: its time and,
        /// with a valid fix, its position are taken and the Documents tab shows again.
        /// </summary>
        private void EnsureDocumentComplete(DeliveryDocument doc)
        {
            UpdateCount(doc);
            // An incomplete document stays open on the lines tab for more entries.
            if (!doc.ProductsValid())
                return;

            StyleConfig.PlaySound("DoneScanningAlert", true);
            Thread.Sleep(50);
            // Stored as UTC; any value other than MinValue is what DocumentColor treats as
            // completed.
            doc.DateCompleted = DateTime.Now.ToUniversalTime();
            GPSUtil.Current.Ensure();
            // Without a valid fix the stored position is left as it was.
            if (GPSUtil.Current.LocationValid)
            {
                doc.Longitude = GPSUtil.Current.Longitude;
                doc.Latitude = GPSUtil.Current.Latitude;
            }

            doc.BackColor = DocumentColor(doc);
            lstParcels.Items.Clear();
            // Clearing Tag closes the document, so the lines tab stays shut until another is
            // opened.
            tabParcels.Tag = null;
            tabParcels.Text = "";
            lstDocuments.ClearSelection();
            tabs.SelectedIndex = 0;
            txtDocumentNumber.Text = "";
            txtDocumentNumber.TryFocus();
        }

        /// <summary>
        /// A number matches a document by its barcode or ID; otherwise a product key inside a
        /// document, which is opened with that line delivered.
        /// </summary>
        private bool SelectDocument(string number)
        {
            if (string.IsNullOrEmpty(number))
                return false;

            // Document matches come first, so a number that is both a document key and a line key
            // opens the document without delivering a line.
            var doc = Documents.FirstOrDefault(d => string.Equals(d.Key, number, StringComparison.OrdinalIgnoreCase) || string.Equals(d.DocumentID, number, StringComparison.OrdinalIgnoreCase));
            if (doc != null)
            {
                OpenDocument(doc);
                return true;
            }

            // If several documents hold the key, the first in Documents wins.
            doc = Documents.FirstOrDefault(d => d.Products.ContainsKey(number));
            if (doc != null)
            {
                OpenDocument(doc);
                // OpenDocument has already set Tag, which SelectParcel reads to find the line.
                SelectParcel(number);
                return true;
            }

            return false;
        }

        private void mnuDeliver_Click(object sender, EventArgs e)
        {
            if (SelectedDocument != null)
                OpenDocument(SelectedDocument);
        }

        /// <summary>
        /// Marks the selected document as not delivered with a reason from the document reason
        /// group; its lines go back to nothing delivered.
        /// </summary>
        private void mnuNotDelivered_Click(object sender, EventArgs e)
        {
            var doc = SelectedDocument;
            if (doc == null || ReadOnly)
                return;

            // A signed document is left unchanged when edits after signature are prevented.
            if (PreventEditAfterSignature && !string.IsNullOrEmpty(doc.SignatureBy))
                return;

            // The dialog only shows when the document reason group has lookup items; with none,
            // the menu does nothing. Single quotes in the group name are doubled before it goes
            // into the query text.
            if (DataAccess.ExecuteScalar<int>(string.Format(QueryHelper.LookupItems_Select_Count, (RemoveDocumentGroupName ?? string.Empty).Replace("'", "''"))) > 0)
            {
                var fm = new WorkItemRejectLookupItems();
                fm.GroupName = RemoveDocumentGroupName;
                fm.Text = string.Format("Not Delivered {0}", doc.Text);
                if (fm.ShowDialog() == DialogResult.OK)
                {
                    // Lines are zeroed and Delivered reset so the counts match the declined state;
                    // DateCompleted is not touched.
                    foreach (var product in doc.Products.AllProductLines())
                        product.QuantityDelivered = 0;
                    doc.DocumentStatusCode = fm.RejectCode;
                    doc.Delivered = 0;
                    doc.BackColor = DocumentColor(doc);
                    IsDirty = true;
                }
            }
        }

        private void mnuSign_Click(object sender, EventArgs e)
        {
            tabs.SelectedIndex = 2;
        }

        private void contextDocuments_Popup(object sender, EventArgs e)
        {
            mnuDeliver.Enabled = lstDocuments.SelectedIndices.Count >= 1;
            // Not Delivered needs both a selected row and a writable control.
            mnuNotDelivered.Enabled = !ReadOnly && mnuDeliver.Enabled;
        }

        private void lstDocuments_ItemActivate(object sender, EventArgs e)
        {
            if (SelectedDocument != null)
                OpenDocument(SelectedDocument);
        }

        private void txtDocumentNumber_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter tries documents first, then line keys inside them; a miss plays the error
            // sound.
            if (e.KeyCode == Keys.Enter && !ReadOnly)
            {
                if (!SelectDocument(txtDocumentNumber.Text))
                    StyleConfig.PlaySound("ScannerError", true);
            }
        }

        #endregion

        #region Parcels

        /// <summary>
        /// A scanned or typed line key delivers that line in full.
        /// </summary>
        private bool SelectParcel(string number)
        {
            var doc = tabParcels.Tag as DeliveryDocument;
            if (doc == null || string.IsNullOrEmpty(number) || !doc.Products.ContainsKey(number))
                return false;

            // A locked document still reports the key as found, so no error sound plays, but
            // nothing changes.
            if (Locked)
                return true;

            // With several lines under one key, the first one not yet valid is delivered, e.g. the
            // second scan of a two-line key fills the second line; once all are valid the first is
            // set again.
            var line = doc.Products[number].FirstOrDefault(l => !l.LineValid) ?? doc.Products[number].First();
            line.QuantityDelivered = line.QuantityOrdered;
            // An empty status code clears any earlier short reason on this line.
            line.StatusCode = string.Empty;
            IsDirty = true;
            lstParcels.ClearSelection();
            txtParcelNumber.Text = "";
            EnsureDocumentComplete(doc);
            return true;
        }

        private void ShowReason(bool visible)
        {
            cboEndorseReason.Visible = btnCancelParcel.Visible = visible;
            txtParcelNumber.Visible = !visible;
            // The list is disabled while a reason is pending so the selected line cannot change
            // underneath it.
            lstParcels.Enabled = !visible;
            if (!visible)
                cboEndorseReason.SelectedIndex = -1;
        }

        private void lstParcels_SelectedIndexChanged(object sender, EventArgs e)
        {
            var par = SelectedParcel;
            if (par == null)
                return;

            // Without over-delivery the spinner stops at the larger of ordered and delivered, so
            // an existing over-delivery still shows, e.g. ordered 4 and delivered 6 allow up to 6.
            txtParcelQuantity.Maximum = AllowIncreaseProductQuantity ? 100000 : Math.Max(par.QuantityOrdered, par.QuantityDelivered);
            // A line with nothing delivered starts at its ordered amount, so OK alone delivers it
            // in full.
            txtParcelQuantity.SetValue(par.QuantityDelivered > 0 ? par.QuantityDelivered : par.QuantityOrdered, 0);
        }

        /// <summary>
        /// OK with a line selected delivers the quantity entered; short of the order, a reason is
        /// asked first. With a typed key and no selection, that line is delivered in full.
        /// </summary>
        private void btnOKParcel_Click(object sender, EventArgs e)
        {
            if (Locked)
                return;

            var doc = tabParcels.Tag as DeliveryDocument;
            if (doc == null)
                return;

            var par = SelectedParcel;
            // With no line selected, the typed key is delivered in full; a miss turns the box pink
            // and plays the error sound.
            if (par == null)
            {
                if (!SelectParcel(txtParcelNumber.Text))
                {
                    txtParcelNumber.BackColor = Color.Pink;
                    StyleConfig.PlaySound("ScannerError", true);
                }
                return;
            }

            txtParcelNumber.BackColor = Color.White;
            int quantity = (int)txtParcelQuantity.Value;

            // A short line takes two OKs: the first only reveals the reason list, the second saves
            // with the chosen reason. E.g. ordered 5, entered 3: first OK shows the list; pick a
            // reason, OK again, and StatusCode and QuantityDelivered 3 are stored.
            if (quantity < par.QuantityOrdered && !NoReasonCodes)
            {
                if (!cboEndorseReason.Visible)
                {
                    ShowReason(true);
                    return;
                }

                // With no reason picked the combo turns pink and nothing is saved.
                if (cboEndorseReason.SelectedComboBoxItem() == null)
                {
                    cboEndorseReason.BackColor = Color.Pink;
                    return;
                }

                cboEndorseReason.BackColor = Color.White;
                par.StatusCode = cboEndorseReason.SelectedComboBoxItem().Value;
            }
            else if (quantity < par.QuantityOrdered)
            {
                // "_OK" marks a short line as accepted without a reason.
                par.StatusCode = "_OK";
            }
            else
            {
                // A full or larger quantity clears any status.
                par.StatusCode = string.Empty;
            }

            // The quantity is only written once one of the status branches above has completed.
            par.QuantityDelivered = quantity;
            IsDirty = true;
            ShowReason(false);
            lstParcels.ClearSelection();
            EnsureDocumentComplete(doc);
        }

        private void btnCancelParcel_Click(object sender, EventArgs e)
        {
            ShowReason(false);
            lstParcels.ClearSelection();
        }

        /// <summary>
        /// Delivers every line of the open document in full.
        /// </summary>
        private void mnuDeliverAll_Click(object sender, EventArgs e)
        {
            var doc = tabParcels.Tag as DeliveryDocument;
            if (doc == null || Locked)
                return;

            foreach (var product in doc.Products.AllProductLines())
            {
                product.QuantityDelivered = product.QuantityOrdered;
                product.StatusCode = string.Empty;
            }

            IsDirty = true;
            EnsureDocumentComplete(doc);
        }

        /// <summary>
        /// The selected line is not delivered: nothing delivered, with a reason.
        /// </summary>
        private void mnuNotDeliveredParcel_Click(object sender, EventArgs e)
        {
            if (SelectedParcel == null || Locked)
                return;

            // Putting 0 in the spinner makes the OK path treat the line as short, unless it
            // ordered 0, in which case OK clears its status instead.
            txtParcelQuantity.Value = 0;
            if (NoReasonCodes)
                btnOKParcel_Click(sender, e);
            else
                ShowReason(true);
        }

        private void contextParcels_Popup(object sender, EventArgs e)
        {
            mnuDeliverAll.Enabled = !Locked;
            // Deliver All needs only an unlocked document; Not Delivered also needs a selected
            // line.
            mnuNotDeliveredParcel.Enabled = !Locked && lstParcels.SelectedIndices.Count >= 1;
        }

        private void txtParcelNumber_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the OK path, so it delivers the selected line's quantity if one is
            // selected, otherwise the typed key.
            if (e.KeyCode == Keys.Enter)
                btnOKParcel_Click(sender, e);
        }

        #endregion

        #region Scanner and tabs

        /// <summary>
        /// Scans go by tab: documents on tab 0, lines on tab 1; other tabs ignore them.
        /// </summary>
        private void scanner_BarcodeRead(object sender, BarcodeReadEventArgs e)
        {
            // Scanner events can arrive off the UI thread, so the handler re-runs itself through
            // Invoke before touching any control.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<object, BarcodeReadEventArgs>(scanner_BarcodeRead), new object[] { sender, e });
                return;
            }

            if (!ReadOnly)
            {
                bool found = false;
                if (tabs.SelectedIndex == 0)
                    found = SelectDocument(e.Text);
                else if (tabs.SelectedIndex == 1 && txtParcelNumber.Visible)
                    found = SelectParcel(e.Text) || SelectDocument(e.Text);
                else
                    found = true;

                if (!found)
                    StyleConfig.PlaySound("ScannerError", true);
            }
            // Runs after every scan, read-only or not.
            Alert.StopActiveAlert();
        }

        /// <summary>
        /// The Parcels tab cannot be entered without an open document.
        /// </summary>
        private void tabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabs.SelectedIndex == 1 && tabParcels.Tag == null)
                tabs.SelectedIndex = 0;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// All control event handlers are hooked up only here, so renaming a handler also means
        /// changing its hookup below.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabs = new System.Windows.Forms.TabControl();
            this.tabDocuments = new System.Windows.Forms.TabPage();
            this.tabParcels = new System.Windows.Forms.TabPage();
            this.tabSignature = new System.Windows.Forms.TabPage();
            this.lstDocuments = new System.Windows.Forms.ListView();
            this.colDocumentNo = new System.Windows.Forms.ColumnHeader();
            this.colOrdered = new System.Windows.Forms.ColumnHeader();
            this.colCollected = new System.Windows.Forms.ColumnHeader();
            this.colDelivered = new System.Windows.Forms.ColumnHeader();
            this.colStatus = new System.Windows.Forms.ColumnHeader();
            this.contextDocuments = new System.Windows.Forms.ContextMenu();
            this.mnuDeliver = new System.Windows.Forms.MenuItem();
            this.mnuNotDelivered = new System.Windows.Forms.MenuItem();
            this.mnuSign = new System.Windows.Forms.MenuItem();
            this.pnlDocument = new System.Windows.Forms.Panel();
            this.txtDocumentNumber = new System.Windows.Forms.TextBox();
            this.lstParcels = new System.Windows.Forms.ListView();
            this.colProduct = new System.Windows.Forms.ColumnHeader();
            this.colParcelOrdered = new System.Windows.Forms.ColumnHeader();
            this.colParcelCollected = new System.Windows.Forms.ColumnHeader();
            this.colParcelDelivered = new System.Windows.Forms.ColumnHeader();
            this.colParcelStatus = new System.Windows.Forms.ColumnHeader();
            this.contextParcels = new System.Windows.Forms.ContextMenu();
            this.mnuDeliverAll = new System.Windows.Forms.MenuItem();
            this.mnuNotDeliveredParcel = new System.Windows.Forms.MenuItem();
            this.pnlParcels = new System.Windows.Forms.Panel();
            this.lblParcelCount = new System.Windows.Forms.Label();
            this.txtParcelNumber = new System.Windows.Forms.TextBox();
            this.txtParcelQuantity = new System.Windows.Forms.NumericUpDown();
            this.btnOKParcel = new System.Windows.Forms.Button();
            this.btnCancelParcel = new System.Windows.Forms.Button();
            this.cboEndorseReason = new System.Windows.Forms.ComboBox();
            this.signatureControl = new ZenroLin.Mobile.Controls.SignatureControl(false);
            this.tabs.SuspendLayout();
            this.tabDocuments.SuspendLayout();
            this.tabParcels.SuspendLayout();
            this.tabSignature.SuspendLayout();
            this.pnlDocument.SuspendLayout();
            this.pnlParcels.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.tabDocuments);
            this.tabs.Controls.Add(this.tabParcels);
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
            this.tabDocuments.Controls.Add(this.lstDocuments);
            this.tabDocuments.Controls.Add(this.pnlDocument);
            this.tabDocuments.Location = new System.Drawing.Point(0, 0);
            this.tabDocuments.Name = "tabDocuments";
            this.tabDocuments.Size = new System.Drawing.Size(240, 274);
            this.tabDocuments.Text = "Documents";
            // 
            // pnlDocument
            // 
            this.pnlDocument.Controls.Add(this.txtDocumentNumber);
            this.pnlDocument.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlDocument.Location = new System.Drawing.Point(0, 0);
            this.pnlDocument.Name = "pnlDocument";
            this.pnlDocument.Size = new System.Drawing.Size(240, 28);
            // 
            // txtDocumentNumber
            // 
            this.txtDocumentNumber.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtDocumentNumber.Location = new System.Drawing.Point(3, 3);
            this.txtDocumentNumber.Name = "txtDocumentNumber";
            this.txtDocumentNumber.Size = new System.Drawing.Size(234, 21);
            this.txtDocumentNumber.TabIndex = 0;
            this.txtDocumentNumber.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtDocumentNumber_KeyDown);
            // 
            // lstDocuments
            // 
            this.lstDocuments.Columns.Add(this.colDocumentNo);
            this.lstDocuments.Columns.Add(this.colOrdered);
            this.lstDocuments.Columns.Add(this.colCollected);
            this.lstDocuments.Columns.Add(this.colDelivered);
            this.lstDocuments.Columns.Add(this.colStatus);
            this.lstDocuments.ContextMenu = this.contextDocuments;
            this.lstDocuments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstDocuments.FullRowSelect = true;
            this.lstDocuments.Location = new System.Drawing.Point(0, 28);
            this.lstDocuments.Name = "lstDocuments";
            this.lstDocuments.Size = new System.Drawing.Size(240, 246);
            this.lstDocuments.TabIndex = 1;
            this.lstDocuments.View = System.Windows.Forms.View.Details;
            this.lstDocuments.ItemActivate += new System.EventHandler(this.lstDocuments_ItemActivate);
            // 
            // colDocumentNo
            // 
            this.colDocumentNo.Text = "Document";
            this.colDocumentNo.Width = 100;
            // 
            // colOrdered
            // 
            this.colOrdered.Text = "O";
            this.colOrdered.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // colCollected
            // 
            this.colCollected.Text = "C";
            this.colCollected.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // colDelivered
            // 
            this.colDelivered.Text = "D";
            this.colDelivered.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // colStatus
            // 
            this.colStatus.Text = "Reason";
            this.colStatus.Width = 45;
            // 
            // contextDocuments
            // 
            this.contextDocuments.MenuItems.Add(this.mnuDeliver);
            this.contextDocuments.MenuItems.Add(this.mnuNotDelivered);
            this.contextDocuments.MenuItems.Add(this.mnuSign);
            this.contextDocuments.Popup += new System.EventHandler(this.contextDocuments_Popup);
            // 
            // mnuDeliver
            // 
            this.mnuDeliver.Text = "Deliver";
            this.mnuDeliver.Click += new System.EventHandler(this.mnuDeliver_Click);
            // 
            // mnuNotDelivered
            // 
            this.mnuNotDelivered.Text = "Not Delivered";
            this.mnuNotDelivered.Click += new System.EventHandler(this.mnuNotDelivered_Click);
            // 
            // mnuSign
            // 
            this.mnuSign.Text = "Sign";
            this.mnuSign.Click += new System.EventHandler(this.mnuSign_Click);
            // 
            // tabParcels
            // 
            this.tabParcels.Controls.Add(this.lstParcels);
            this.tabParcels.Controls.Add(this.pnlParcels);
            this.tabParcels.Location = new System.Drawing.Point(0, 0);
            this.tabParcels.Name = "tabParcels";
            this.tabParcels.Size = new System.Drawing.Size(240, 274);
            // 
            // pnlParcels
            // 
            this.pnlParcels.Controls.Add(this.lblParcelCount);
            this.pnlParcels.Controls.Add(this.txtParcelNumber);
            this.pnlParcels.Controls.Add(this.cboEndorseReason);
            this.pnlParcels.Controls.Add(this.txtParcelQuantity);
            this.pnlParcels.Controls.Add(this.btnCancelParcel);
            this.pnlParcels.Controls.Add(this.btnOKParcel);
            this.pnlParcels.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlParcels.Location = new System.Drawing.Point(0, 0);
            this.pnlParcels.Name = "pnlParcels";
            this.pnlParcels.Size = new System.Drawing.Size(240, 52);
            // 
            // lblParcelCount
            // 
            this.lblParcelCount.Location = new System.Drawing.Point(3, 2);
            this.lblParcelCount.Name = "lblParcelCount";
            this.lblParcelCount.Size = new System.Drawing.Size(234, 20);
            // 
            // txtParcelNumber
            // 
            this.txtParcelNumber.Location = new System.Drawing.Point(3, 26);
            this.txtParcelNumber.Name = "txtParcelNumber";
            this.txtParcelNumber.Size = new System.Drawing.Size(100, 21);
            this.txtParcelNumber.TabIndex = 0;
            this.txtParcelNumber.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtParcelNumber_KeyDown);
            // 
            // cboEndorseReason
            // 
            this.cboEndorseReason.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboEndorseReason.Location = new System.Drawing.Point(3, 26);
            this.cboEndorseReason.Name = "cboEndorseReason";
            this.cboEndorseReason.Size = new System.Drawing.Size(100, 22);
            this.cboEndorseReason.TabIndex = 1;
            this.cboEndorseReason.Visible = false;
            // 
            // txtParcelQuantity
            // 
            this.txtParcelQuantity.Location = new System.Drawing.Point(106, 26);
            this.txtParcelQuantity.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.txtParcelQuantity.Name = "txtParcelQuantity";
            this.txtParcelQuantity.Size = new System.Drawing.Size(50, 22);
            this.txtParcelQuantity.TabIndex = 2;
            // 
            // btnCancelParcel
            // 
            this.btnCancelParcel.Location = new System.Drawing.Point(159, 26);
            this.btnCancelParcel.Name = "btnCancelParcel";
            this.btnCancelParcel.Size = new System.Drawing.Size(38, 21);
            this.btnCancelParcel.TabIndex = 3;
            this.btnCancelParcel.Text = "X";
            this.btnCancelParcel.Visible = false;
            this.btnCancelParcel.Click += new System.EventHandler(this.btnCancelParcel_Click);
            // 
            // btnOKParcel
            // 
            this.btnOKParcel.Location = new System.Drawing.Point(200, 26);
            this.btnOKParcel.Name = "btnOKParcel";
            this.btnOKParcel.Size = new System.Drawing.Size(37, 21);
            this.btnOKParcel.TabIndex = 4;
            this.btnOKParcel.Text = "OK";
            this.btnOKParcel.Click += new System.EventHandler(this.btnOKParcel_Click);
            // 
            // lstParcels
            // 
            this.lstParcels.Columns.Add(this.colProduct);
            this.lstParcels.Columns.Add(this.colParcelOrdered);
            this.lstParcels.Columns.Add(this.colParcelCollected);
            this.lstParcels.Columns.Add(this.colParcelDelivered);
            this.lstParcels.Columns.Add(this.colParcelStatus);
            this.lstParcels.ContextMenu = this.contextParcels;
            this.lstParcels.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstParcels.FullRowSelect = true;
            this.lstParcels.Location = new System.Drawing.Point(0, 52);
            this.lstParcels.Name = "lstParcels";
            this.lstParcels.Size = new System.Drawing.Size(240, 222);
            this.lstParcels.TabIndex = 1;
            this.lstParcels.View = System.Windows.Forms.View.Details;
            this.lstParcels.SelectedIndexChanged += new System.EventHandler(this.lstParcels_SelectedIndexChanged);
            // 
            // colProduct
            // 
            this.colProduct.Text = "Parcel";
            this.colProduct.Width = 100;
            // 
            // colParcelOrdered
            // 
            this.colParcelOrdered.Text = "O";
            this.colParcelOrdered.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // colParcelCollected
            // 
            this.colParcelCollected.Text = "C";
            this.colParcelCollected.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // colParcelDelivered
            // 
            this.colParcelDelivered.Text = "D";
            this.colParcelDelivered.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // colParcelStatus
            // 
            this.colParcelStatus.Text = "Reason";
            this.colParcelStatus.Width = 45;
            // 
            // contextParcels
            // 
            this.contextParcels.MenuItems.Add(this.mnuDeliverAll);
            this.contextParcels.MenuItems.Add(this.mnuNotDeliveredParcel);
            this.contextParcels.Popup += new System.EventHandler(this.contextParcels_Popup);
            // 
            // mnuDeliverAll
            // 
            this.mnuDeliverAll.Text = "Deliver All";
            this.mnuDeliverAll.Click += new System.EventHandler(this.mnuDeliverAll_Click);
            // 
            // mnuNotDeliveredParcel
            // 
            this.mnuNotDeliveredParcel.Text = "Not Delivered";
            this.mnuNotDeliveredParcel.Click += new System.EventHandler(this.mnuNotDeliveredParcel_Click);
            // 
            // tabSignature
            // 
            this.tabSignature.Controls.Add(this.signatureControl);
            this.tabSignature.Location = new System.Drawing.Point(0, 0);
            this.tabSignature.Name = "tabSignature";
            this.tabSignature.Size = new System.Drawing.Size(240, 274);
            this.tabSignature.Text = "Signature";
            // 
            // signatureControl
            // 
            this.signatureControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.signatureControl.Location = new System.Drawing.Point(0, 0);
            this.signatureControl.Name = "signatureControl";
            this.signatureControl.Size = new System.Drawing.Size(240, 274);
            this.signatureControl.TabIndex = 0;
            // 
            // DeliverDocumentsParcelsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabs);
            this.Name = "DeliverDocumentsParcelsControl";
            this.Size = new System.Drawing.Size(240, 297);
            this.tabs.ResumeLayout(false);
            this.tabDocuments.ResumeLayout(false);
            this.tabParcels.ResumeLayout(false);
            this.tabSignature.ResumeLayout(false);
            this.pnlDocument.ResumeLayout(false);
            this.pnlDocument.PerformLayout();
            this.pnlParcels.ResumeLayout(false);
            this.pnlParcels.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
