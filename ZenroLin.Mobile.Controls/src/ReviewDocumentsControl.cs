/*
 * A Windows Forms user control that lists document lines with ordered and delivered quantities and
 * a status, lets the user record a shortfall with a reason or accept a line in full, and captures
 * a signature for an accepted line. Documents enter through AddDocument or the Items setter, which
 * keep each Document in its row's Tag. Edits are written to the row cells, signatures to the Tag,
 * and the Items getter reads both back through Document.Convert. The context menu drives the flow:
 * Edit and Accept call Select to load the first selected row into the quantity box, reason list
 * and signature control, and Accept then moves to the signature tab. The signature tab's text
 * works as a lock: Select fills it, CloseEdit or a confirmed signature empties it, and
 * tabs_SelectedIndexChanged refuses tab 1 while it is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using System.Drawing;
using ZenroLin.Mobile.Style;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// A generic usercontrol that can be used to review items or documents in a list with an optional signature and comment functionality
    /// Relies on a context menu attached to the list
    /// </summary>
    public class ReviewDocumentsControl : UserControl
    {
        /// <summary>
        /// Row data for one list line. AddDocument keeps the instance in the row's Tag.
        /// </summary>
        public class Document
        {
            public Guid WorkItemGuid { get; set; }
            public string DocumentID { get; set; }
            public int Ordered { get; set; }
            public int Delivered { get; set; }
            public string DocumentStatus { get; set; }
            /// <summary>
            /// SignatureBy and SignatureData are written only by btnSignatureOK_Click, and Select
            /// loads them back into the signature control when the row is opened again.
            /// </summary>
            public string SignatureBy { get; set; }
            public string SignatureData { get; set; }
			/// <summary>
			/// Sub-items 1 to 3 must hold ordered, delivered and status; non-numeric quantities
			/// throw FormatException. With a Tag, that same Document is updated in place and
			/// returned.
			/// </summary>
			public static Document Convert(ListViewItem item)
			{
				if (item.Tag != null)
				{
					var doc = (Document)item.Tag;
					// Quantities and status are read from the row cells, so a shortfall saved by
					// btnEditOK_Click reaches the caller through Items even though that handler
					// never touches the Tag.
					doc.Ordered = System.Convert.ToInt32(item.SubItems[1].Text);
					doc.Delivered = System.Convert.ToInt32(item.SubItems[2].Text);
					doc.DocumentStatus = item.SubItems[3].Text;
					return doc;
				}
				// A row without a Tag gives a new Document with no signature and an empty
				// WorkItemGuid.
				return new Document()
				{
					DocumentID = item.Text,
					Ordered = System.Convert.ToInt32(item.SubItems[1].Text),
					Delivered = System.Convert.ToInt32(item.SubItems[2].Text),
					DocumentStatus = item.SubItems[3].Text
				};
			}
        }

        /// <summary>
        /// AddDocument compares against this code ignoring case, and btnSignatureOK_Click writes it
        /// into the status cell once a signature is confirmed.
        /// </summary>
        public const string AcceptedDocumentStatusCode = "OK";

        private IContainer components;
        private MenuItem mnuPrint;
        private ContextMenu contextMenu1;
        private MenuItem mnuAccept;
        private MenuItem mnuEdit;
        private ImageList imgListOKWarning;
        private ColumnHeader colQuantity;
        private ColumnHeader colDocument;
        private TabControl tabs;
        private TabPage tabDocuments;
        private ListView lstDocuments;
        private ColumnHeader colDoc;
        private Panel pnlEdit;
        private NumericUpDown txtQuantity;
        private Button btnEditCancel;
        private Button btnEditOk;
        /// <summary>
        /// btnEditOK_Click stores the selected item's Value as the row status, so the entries are
        /// ComboBoxItems like the ones LoadTest adds.
        /// </summary>
        public ComboBox cboEditReasons;
        private TabPage tabSignature;
        public SignatureControl ctrlSignature;
        private ColumnHeader colQ;
        private ColumnHeader colD;
        private ColumnHeader colStatus;

        /// <summary>
        /// Create a new instance of the control
        /// </summary>
        public ReviewDocumentsControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates the signature control.
            ctrlSignature.Load();
        }

        /// <summary>
        /// Each call adds the two reasons and the two documents again, because both the reason list
        /// and the Items setter append.
        /// </summary>
        public void LoadTest()
        {
            cboEditReasons.ValueMember = "Value";
            cboEditReasons.DisplayMember = "Text";
            cboEditReasons.Items.AddRange(new ComboBoxItem[] { 
                new ComboBoxItem {  Value = "101", Text = "Missing" }, 
                new ComboBoxItem {  Text = "Declined", Value = "102" }
            });
            // The first sample has no status, so it gets icon 2. The second has status "101", so
            // it gets icon 1.
            this.Items = new List<Document>(new Document[] { 
                new Document{ DocumentID = "DOC123", Ordered = 4, Delivered = 0 },
                new Document{ DocumentID = "DOC321", Ordered = 5, Delivered = 4, DocumentStatus = "101" },
            });          
        }

        /// <summary>
        /// The getter rebuilds from the rows on each call. The setter appends, so assigning twice
        /// lists every document twice.
        /// </summary>
        public List<Document> Items
        {
            get
            {
                List<Document> ret = new List<Document>();
                // Every row goes through Document.Convert, so a quantity cell that is not a number
                // makes the getter throw.
                lstDocuments.Items.ForEach(p =>
                {
                    ret.Add(Document.Convert(p));
                });
                return ret;
            }
            set
            {
                value.ForEach(p =>
                    {
                        AddDocument(p);
                    }
                );
            }
        }

        /// <summary>
        /// Add a document line item to be reviewed, edited, accepted etc
        /// </summary>
        /// <param name="document">The document line item to add to the list</param>
        public void AddDocument(Document document)
        {
            // DocumentID must not be null. Icon 0 is accepted, 1 has another status, 2 has none;
            // these follow the image order in imgListOKWarning.
            ListViewItem item = new ListViewItem()
            {
                Text = document.DocumentID.ToString(),
				Tag = document
            };
            item.SubItems.Add(document.Ordered.ToString());
            item.SubItems.Add(document.Delivered.ToString());
            item.SubItems.Add(document.DocumentStatus);
            // For example, "ok" and "OK" both give icon 0, "101" gives icon 1, and a null or empty
            // status gives icon 2.
            if (ReviewDocumentsControl.AcceptedDocumentStatusCode.Equals(document.DocumentStatus, StringComparison.InvariantCultureIgnoreCase))
            {
                item.ImageIndex = 0;
            }
            else if (!string.IsNullOrEmpty(document.DocumentStatus))
            {
                item.ImageIndex = 1;
            }
            else
            {
                item.ImageIndex = 2;
            }
            lstDocuments.Items.Add(item);
        }

        /// <summary>
        /// A full, non-zero quantity goes through Accept and the signature instead. A shortfall
        /// needs a reason: ordered 5, delivered 4, reason "101" shows 4 and "101" with icon 1. With
        /// no reason the list turns pink and the panel stays open.
        /// </summary>
        private void btnEditOK_Click(object sender, EventArgs e)
        {
            // Example: with ordered 5 and the box at 5, this takes the Accept path. With ordered
            // 0, Maximum and Value are both 0, so the line falls through to the reason check.
            if (txtQuantity.Value == txtQuantity.Maximum && txtQuantity.Value > 0)
            {
                // Accept reloads the row through Select. The edit panel stays open until a
                // confirmed signature calls CloseEdit.
                Accept();
            }
            else if (cboEditReasons.IsSelected())
            {
                // Only the first selected row is written.
                foreach (int i in lstDocuments.SelectedIndices)
                {
                    ListViewItem item = lstDocuments.Items[i];
                    // Example: ordered 5, box at 3 and reason "102" make the row show 3 and "102".
                    // The Document in Tag keeps its old values until Convert reads these cells.
                    item.SubItems[2].Text = txtQuantity.Value.ToString();
                    item.SubItems[3].Text = cboEditReasons.SelectedComboBoxItem().Value;
                    item.ImageIndex = 1;
                    item.Selected = false;
                    break;
                }
                // CloseEdit also empties the signature tab text, so the signature tab stays locked
                // until a row is opened again.
                CloseEdit();
            }
            else
            {
                // Only CloseEdit turns the list white again. Cancelling the panel leaves it pink
                // for the next edit.
                this.cboEditReasons.BackColor = Color.Pink;
                return;
            }
        }

        private void ctrlSignature_CancelClicked(object sender, EventArgs e)
        {
            // The tab text and the row selection are kept, so the user can return to the signature
            // tab for the same row.
            tabs.SelectedIndex = 0;
        }

        /// <summary>
        /// Clearing the signature tab text locks that tab until a row is opened again.
        /// </summary>
        private void CloseEdit()
        {
            this.tabSignature.Text = "";
            pnlEdit.Visible = false;
            cboEditReasons.BackColor = Color.White;
        }

        private void btnEditCancel_Click(object sender, EventArgs e)
        {
            // Unlike CloseEdit, this leaves the signature tab text set, so the signature tab stays
            // reachable for the last row opened.
            pnlEdit.Visible = false;
        }

        private void mnuAccept_Click(object sender, EventArgs e)
        {
            Accept();
        }

        /// <summary>
        /// Delivered is set to the ordered count before signing; status and icon change only after
        /// the signature is confirmed.
        /// </summary>
        private void Accept()
        {
            // Select loads only the first selected row, but the loop below copies the ordered
            // count into delivered on every selected row. btnSignatureOK_Click then signs only the
            // first of them.
            Select();
            foreach (int i in lstDocuments.SelectedIndices)
            {
                ListViewItem item = lstDocuments.Items[i];
                // Example: ordered "5" and delivered "4" become "5" and "5". Cancelling the
                // signature does not restore the 4.
                item.SubItems[2].Text = item.SubItems[1].Text;
                ShowSignature();
            }
        }

        /// <summary>
        /// Loads the first selected row, which must carry a Document in Tag. Its ID in the tab text
        /// unlocks the signature tab.
        /// </summary>
        private void Select()
        {
            foreach (int i in lstDocuments.SelectedIndices)
            {
                ListViewItem item = lstDocuments.Items[i];
                var doc = (Document)item.Tag;
                // Maximum is set before Value, because NumericUpDown throws when Value exceeds
                // Maximum.
                txtQuantity.Maximum = CoreConvert.ToInt32(item.SubItems[1].Text);
                // Changing Value raises ValueChanged, which runs EnsureReason. The explicit call
                // below also covers the case where Value is unchanged.
                txtQuantity.Value = CoreConvert.ToInt32(item.SubItems[2].Text);
                cboEditReasons.SelectByValue(item.SubItems[3].Text);
                ctrlSignature.SignatureBy = doc.SignatureBy;
                ctrlSignature.SignatureData = doc.SignatureData;
                tabSignature.Text = doc.DocumentID;
                EnsureReason();
                break;
            }
        }

        private void ShowSignature()
        {
            // Setting index 1 raises tabs_SelectedIndexChanged. It lets the switch through because
            // Select has filled the tab text, and it focuses the signee field.
            tabs.SelectedIndex = 1;
            ctrlSignature.SignatureByControl.TryFocus();
        }

        private void mnuEdit_Click(object sender, EventArgs e)
        {
            Select();
            pnlEdit.Visible = true;
        }

        private void txtQuantity_ValueChanged(object sender, EventArgs e)
        {
            EnsureReason();
        }

        private void EnsureReason()
        {
            // The reason list shows only for a shortfall: ordered 5 shows it at 4 and hides it at
            // 5.
            cboEditReasons.Visible = txtQuantity.Value < txtQuantity.Maximum;
        }

        private void mnuPrint_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Jordan to implement");
        }
                
        private void btnSignatureCancel_Click(object sender, EventArgs e)
        {
            lstDocuments.ClearSelection();
            ctrlSignature.Visible = false;
        }

        /// <summary>
        /// Both the signature and the signee name are required; only the first selected row
        /// receives them.
        /// </summary>
        private void btnSignatureOK_Click(object sender, EventArgs e)
        {
            // The checks run in this order, so a missing signature is reported before a missing
            // name, and nothing changes on the row until both are present.
            if (string.IsNullOrEmpty(ctrlSignature.SignatureData))
            {
                MessageBox.Show("The Signature is required.");
                return;
            }
            if (string.IsNullOrEmpty(ctrlSignature.SignatureBy))
            {
                ctrlSignature.SignatureByControl.Focus();
                MessageBox.Show("The Signee Name is required.");
                return;
            }
            foreach (int i in lstDocuments.SelectedIndices)
            {
                ListViewItem item = lstDocuments.Items[i];
                // The Tag's Document is changed in place, so Items later returns the signature
                // with the document.
                var doc = (Document)item.Tag;
                doc.SignatureBy = ctrlSignature.SignatureBy;
                doc.SignatureData = ctrlSignature.SignatureData;
                item.ImageIndex = 0;
                // With status "OK" in the cell, Convert reports the row as accepted. A Document
                // re-added with that status gets icon 0.
                item.SubItems[3].Text = ReviewDocumentsControl.AcceptedDocumentStatusCode;
                tabs.SelectedIndex = 0;
                tabSignature.Text = "";
                item.Selected = false;
                CloseEdit();
                break;
            }
        }

        private void contextMenu1_Popup(object sender, EventArgs e)
        {
            // Every menu action needs at least one selected row.
            mnuPrint.Enabled = mnuAccept.Enabled = mnuEdit.Enabled = lstDocuments.SelectedIndices.Count >= 1;
        }

        private void tabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Blocks the signature tab until a row has been opened. Resetting the index raises
            // this event again with index 0, which passes through.
            if (tabSignature.Text == "" && tabs.SelectedIndex == 1)
            {
                tabs.SelectedIndex = 0;
                return;
            }
            // An index of 0, including the bounce back from the lock above, needs no further
            // action.
            if (tabs.SelectedIndex == 1)
            {
                ctrlSignature.SignatureByControl.TryFocus();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Any failure clearing the images is ignored so the rest of disposal still runs.
            try
            {
                imgListOKWarning.Images.Clear();
            }
            catch
            {
            }
            // components is never assigned in InitializeComponent, so only base.Dispose runs here
            // unless that changes.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Columns are added in the order Document, Q, D and Reason, which matches sub-items 0 to 3
        /// read by Convert, Select and the edit handlers. The three images are added in the order
        /// of icons 0 to 2 that AddDocument sets.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReviewDocumentsControl));
            this.mnuPrint = new MenuItem();
            this.contextMenu1 = new ContextMenu();
            this.mnuAccept = new MenuItem();
            this.colQuantity = new ColumnHeader();
            this.mnuEdit = new MenuItem();
            this.colDocument = new ColumnHeader();
            this.imgListOKWarning = new ImageList();
            this.tabs = new TabControl();
            this.tabDocuments = new TabPage();
            this.tabSignature = new TabPage();
            this.lstDocuments = new ListView();
            this.colDoc = new ColumnHeader();
            this.pnlEdit = new Panel();
            this.txtQuantity = new NumericUpDown();
            this.btnEditCancel = new Button();
            this.btnEditOk = new Button();
            this.cboEditReasons = new ComboBox();
            this.colQ = new ColumnHeader();
            this.colD = new ColumnHeader();
            this.colStatus = new ColumnHeader();
            this.ctrlSignature = new SignatureControl();
            this.tabs.SuspendLayout();
            this.tabDocuments.SuspendLayout();
            this.tabSignature.SuspendLayout();
            this.pnlEdit.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuPrint
            // 
            this.mnuPrint.Text = "Print";
            this.mnuPrint.Click += new EventHandler(this.mnuPrint_Click);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.Add(this.mnuPrint);
            this.contextMenu1.MenuItems.Add(this.mnuAccept);
            this.contextMenu1.MenuItems.Add(this.mnuEdit);
            this.contextMenu1.Popup += new EventHandler(this.contextMenu1_Popup);
            // 
            // mnuAccept
            // 
            this.mnuAccept.Text = "Accept";
            this.mnuAccept.Click += new EventHandler(this.mnuAccept_Click);
            // 
            // colQuantity
            // 
            this.colQuantity.Text = "Ordered";
            this.colQuantity.TextAlign = HorizontalAlignment.Center;
            this.colQuantity.Width = 60;
            // 
            // mnuEdit
            // 
            this.mnuEdit.Text = "Edit";
            this.mnuEdit.Click += new EventHandler(this.mnuEdit_Click);
            // 
            // colDocument
            // 
            this.colDocument.Text = "Document";
            this.colDocument.Width = 117;
            // 
            // imgListOKWarning
            // 
            this.imgListOKWarning.Images.Clear();
            this.imgListOKWarning.Images.Add((Image)resources.GetObject("resource"));
            this.imgListOKWarning.Images.Add((Image)resources.GetObject("resource1"));
            this.imgListOKWarning.Images.Add((Image)resources.GetObject("resource2"));
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.tabDocuments);
            this.tabs.Controls.Add(this.tabSignature);
            this.tabs.Dock = DockStyle.Fill;
            this.tabs.Location = new Point(0, 0);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new Size(240, 297);
            this.tabs.TabIndex = 8;
            this.tabs.SelectedIndexChanged += new EventHandler(this.tabs_SelectedIndexChanged);
            // 
            // tabDocuments
            // 
            this.tabDocuments.Controls.Add(this.lstDocuments);
            this.tabDocuments.Controls.Add(this.pnlEdit);
            this.tabDocuments.Location = new Point(0, 0);
            this.tabDocuments.Name = "tabDocuments";
            this.tabDocuments.Size = new Size(240, 274);
            this.tabDocuments.Text = "Documents";
            // 
            // tabSignature
            // 
            this.tabSignature.Controls.Add(this.ctrlSignature);
            this.tabSignature.Location = new Point(0, 0);
            this.tabSignature.Name = "tabSignature";
            this.tabSignature.Size = new Size(240, 274);
            // 
            // lstDocuments
            // 
            this.lstDocuments.Columns.Add(this.colDoc);
            this.lstDocuments.Columns.Add(this.colQ);
            this.lstDocuments.Columns.Add(this.colD);
            this.lstDocuments.Columns.Add(this.colStatus);
            this.lstDocuments.ContextMenu = this.contextMenu1;
            this.lstDocuments.Dock = DockStyle.Fill;
            this.lstDocuments.FullRowSelect = true;
            this.lstDocuments.Location = new Point(0, 0);
            this.lstDocuments.Name = "lstDocuments";
            this.lstDocuments.Size = new Size(240, 224);
            this.lstDocuments.SmallImageList = this.imgListOKWarning;
            this.lstDocuments.TabIndex = 6;
            this.lstDocuments.View = View.Details;
            // 
            // colDoc
            // 
            this.colDoc.Text = "Document";
            this.colDoc.Width = 117;
            // 
            // pnlEdit
            // 
            this.pnlEdit.Controls.Add(this.txtQuantity);
            this.pnlEdit.Controls.Add(this.btnEditCancel);
            this.pnlEdit.Controls.Add(this.btnEditOk);
            this.pnlEdit.Controls.Add(this.cboEditReasons);
            this.pnlEdit.Dock = DockStyle.Bottom;
            this.pnlEdit.Location = new Point(0, 224);
            this.pnlEdit.Name = "pnlEdit";
            this.pnlEdit.Size = new Size(240, 50);
            this.pnlEdit.Visible = false;
            // 
            // txtQuantity
            // 
            this.txtQuantity.Location = new Point(169, 3);
            this.txtQuantity.Name = "txtQuantity";
            this.txtQuantity.Size = new Size(65, 22);
            this.txtQuantity.TabIndex = 7;
            this.txtQuantity.ValueChanged += new EventHandler(this.txtQuantity_ValueChanged);
            // 
            // btnEditCancel
            // 
            this.btnEditCancel.Location = new Point(102, 27);
            this.btnEditCancel.Name = "btnEditCancel";
            this.btnEditCancel.Size = new Size(63, 20);
            this.btnEditCancel.TabIndex = 6;
            this.btnEditCancel.Text = "Cancel";
            this.btnEditCancel.Click += new EventHandler(this.btnEditCancel_Click);
            // 
            // btnEditOk
            // 
            this.btnEditOk.Location = new Point(171, 27);
            this.btnEditOk.Name = "btnEditOk";
            this.btnEditOk.Size = new Size(63, 20);
            this.btnEditOk.TabIndex = 5;
            this.btnEditOk.Text = "OK";
            this.btnEditOk.Click += new EventHandler(this.btnEditOK_Click);
            // 
            // cboEditReasons
            // 
            this.cboEditReasons.Location = new Point(3, 3);
            this.cboEditReasons.Name = "cboEditReasons";
            this.cboEditReasons.Size = new Size(160, 22);
            this.cboEditReasons.TabIndex = 3;
            // 
            // colQ
            // 
            this.colQ.Text = "Q";
            this.colQ.TextAlign = HorizontalAlignment.Center;
            this.colQ.Width = 30;
            // 
            // colD
            // 
            this.colD.Text = "D";
            this.colD.TextAlign = HorizontalAlignment.Center;
            this.colD.Width = 30;
            // 
            // colStatus
            // 
            this.colStatus.Text = "Reason";
            this.colStatus.Width = 60;
            // 
            // ctrlSignature
            // 
            this.ctrlSignature.Dock = DockStyle.Fill;
            this.ctrlSignature.Location = new Point(0, 0);
            this.ctrlSignature.Name = "ctrlSignature";
            this.ctrlSignature.Size = new Size(240, 274);
            this.ctrlSignature.TabIndex = 1;
            this.ctrlSignature.CancelClicked += new EventHandler(this.ctrlSignature_CancelClicked);
            this.ctrlSignature.OKClicked += new EventHandler(this.btnSignatureOK_Click);
            // 
            // ReviewDocumentsControl
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabs);
            this.Name = "ReviewDocumentsControl";
            this.Size = new Size(240, 297);
            this.tabs.ResumeLayout(false);
            this.tabDocuments.ResumeLayout(false);
            this.tabSignature.ResumeLayout(false);
            this.pnlEdit.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
