/*
 * Runs a four-tab collection screen: a documents list, the parcel lines of the selected document,
 * a destination customer picker for documents added on the device, and a flag form. Documents and
 * product lines are themselves list view rows, so selecting a row is how a document or line
 * becomes current, and SelectedDocument and SelectedParcel read that selection back each time.
 * Scans from the barcode reader, typed text and menu actions all lead into SelectDocument,
 * SelectParcel and OKParcel, which record quantities on the lines. EnsureParcelTab then refreshes
 * the counts, decides whether the document is finished and chooses the next tab. Settings are read
 * lazily from AppConfig, SetConfiguration runs from the constructor, and Initialize must be called
 * after documents are added so that flag forms exist before a flagged document is opened.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Devices.GPS;
using ZenroLin.Mobile.Devices.Scanners;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.WinApi;
using ZenroLin.Shared.Enums;
using System.Threading;

namespace ZenroLin.Mobile.Controls
{
    public class CollectDocumentsParcelsControl : UserControl, IDirty, IRemoveHandlers
    {
        private System.ComponentModel.IContainer components;
        private ContextMenu contextDocuments;
        private MenuItem mnuEdit;
        private MenuItem mnuRemove;
        private MenuItem mnuAdd;
        private TabControl tabs;
        private TabPage tabDocuments;
        private ListView lstDocuments;
        private ColumnHeader colDocumentNo;
        private ColumnHeader colQuantity;
        public Panel pnlAddDocument;
        private NumericUpDown txtQuantity;
        private TextBox txtDocumentNumber;
        private Button btnOK;
        private TabPage tabParcels;
        private Panel panel2;
        private Label lblParcelHeader;
        private Panel pnlParcels;
        private Button btnOKParcel;
        private TextBox txtParcelNumber;
        private PictureBox picStatusComplete;
        private PictureBox picStatusIncomplete;
        private Label lblParcelCount;
        private ImageList imgStates;
        private ContextMenu contextParcels;
        private MenuItem mnuRemoveParcel;
        private ColumnHeader colScanned;
        private ListView lstParcels;
        private NumericUpDown txtParcelQuantity;
        private ColumnHeader colProduct;
        private ColumnHeader colParcelQ;
        private ColumnHeader colParcelA;
        private ColumnHeader colType;
        private ColumnHeader colReason;
        /// <summary>
        /// Public reason list shown for shortfalls and for removals that need a reason. OKParcel
        /// copies the selected item's Value into the line's StatusCode, and turns the box pink when
        /// nothing is picked.
        /// </summary>
        public ComboBox cboEndorseReason;
        private Button btnCancelParcel;
        private MenuItem btnSelectParcel;
        private Button btnClear;
        private Button btnClearParcel;
        private MenuItem mnuSelectAllParcels;
        private TabPage tabFlag;
        private Panel panel3;
        private Button btnFlagOK;
        private MenuItem mnuEditParcel;
        private MenuItem mnuAddNewProduct;
        private Label lblParcel;
        private TabPage tabCustomer;
        private Panel panel4;
        private Button btnOKCustomer;
        /// <summary>
        /// Filled by LoadCustomers. Choosing an entry fills the read-only detail boxes and sets
        /// SelectedCustomer.
        /// </summary>
        private AutoCompleteTextBox autoCompleteTextBox1;
        private Label label1;
        private Panel panel5;
        private TextBox txtTimeTo;
        private TextBox txtContactNum;
        private TextBox txtTimeFrom;
        private TextBox txtContactName;
        private Label label6;
        private TextBox txtName;
        private Label label5;
        private Label label4;
        private Label label3;
        private Label label2;
        private ColumnHeader clmDestination;
        private ImageList imgStates32;

        /// <summary>
        /// Backing fields for the lazily read settings below. Each stays null until its property is
        /// first read or set.
        /// </summary>
        private bool? allowAdhocDocumentAndParcels;
        private bool? specifyCustomerForAdhoc;
        private bool? lookupAddedProducts;
        private bool? onlyLookupProducts;
        private bool? addDefaultDocument;
        private bool? allowAddEditParcels;
        private bool? autoSelectSingleDocument;
        private bool? selectUnknownProducts;
        /// <summary>
        /// Holds one rendered flag form for each distinct flag found on the loaded documents. It is
        /// null until InitializeFlags runs. SelectDocument, ShowFlag and EnsureParcelTab index it
        /// by the document's flag without checking, so every flagged document needs its entry here.
        /// </summary>
        protected Dictionary<enumCustomerVisitDocumentFlag, XmlRenderControl> Flags;
        /// <summary>
        /// Stays null when ScannerFactory reports no scanner; RemoveHandlers checks for that.
        /// </summary>
        private IBarcodeScanner scanner;

        /// <summary>
        /// Clearing the images may throw during shutdown; that is ignored so the rest of disposal
        /// still runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                imgStates.Images.Clear();
            }
            catch
            {
            }
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout. The order in which the pages are added to tabs fixes the indexes
        /// 0 to 3 that OK, AutoFocus, scanner_BarcodeRead and EnsureParcelTab test by number, so
        /// reordering them sends users to the wrong tab. Each image list gets five images, and
        /// mnuSelectAll_Click works by moving rows from image 0 to image 1.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollectDocumentsParcelsControl));
            this.contextDocuments = new ContextMenu();
            this.mnuAdd = new MenuItem();
            this.mnuEdit = new MenuItem();
            this.mnuRemove = new MenuItem();
            this.tabs = new TabControl();
            this.contextParcels = new ContextMenu();
            this.btnSelectParcel = new MenuItem();
            this.mnuRemoveParcel = new MenuItem();
            this.mnuEditParcel = new MenuItem();
            this.mnuAddNewProduct = new MenuItem();
            this.mnuSelectAllParcels = new MenuItem();
            this.tabDocuments = new TabPage();
            this.lstDocuments = new ListView();
            this.colDocumentNo = new ColumnHeader();
            this.colType = new ColumnHeader();
            this.colQuantity = new ColumnHeader();
            this.colScanned = new ColumnHeader();
            this.clmDestination = new ColumnHeader();
            this.imgStates = new ImageList();
            this.pnlAddDocument = new Panel();
            this.txtQuantity = new NumericUpDown();
            this.txtDocumentNumber = new TextBox();
            this.btnClear = new Button();
            this.btnOK = new Button();
            this.tabParcels = new TabPage();
            this.lstParcels = new ListView();
            this.colProduct = new ColumnHeader();
            this.colParcelQ = new ColumnHeader();
            this.colParcelA = new ColumnHeader();
            this.colReason = new ColumnHeader();
            this.panel2 = new Panel();
            this.lblParcelCount = new Label();
            this.picStatusComplete = new PictureBox();
            this.picStatusIncomplete = new PictureBox();
            this.lblParcelHeader = new Label();
            this.pnlParcels = new Panel();
            this.btnCancelParcel = new Button();
            this.txtParcelQuantity = new NumericUpDown();
            this.btnOKParcel = new Button();
            this.btnClearParcel = new Button();
            this.cboEndorseReason = new ComboBox();
            this.lblParcel = new Label();
            this.txtParcelNumber = new TextBox();
            this.tabCustomer = new TabPage();
            this.autoCompleteTextBox1 = new AutoCompleteTextBox();
            this.label1 = new Label();
            this.panel5 = new Panel();
            this.txtTimeTo = new TextBox();
            this.txtContactNum = new TextBox();
            this.txtTimeFrom = new TextBox();
            this.txtContactName = new TextBox();
            this.label6 = new Label();
            this.txtName = new TextBox();
            this.label5 = new Label();
            this.label4 = new Label();
            this.label3 = new Label();
            this.label2 = new Label();
            this.panel4 = new Panel();
            this.btnOKCustomer = new Button();
            this.tabFlag = new TabPage();
            this.panel3 = new Panel();
            this.btnFlagOK = new Button();
            this.imgStates32 = new ImageList();
            this.tabs.SuspendLayout();
            this.tabDocuments.SuspendLayout();
            this.pnlAddDocument.SuspendLayout();
            this.tabParcels.SuspendLayout();
            this.panel2.SuspendLayout();
            this.pnlParcels.SuspendLayout();
            this.tabCustomer.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel4.SuspendLayout();
            this.tabFlag.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextDocuments
            // 
            this.contextDocuments.MenuItems.Add(this.mnuAdd);
            this.contextDocuments.MenuItems.Add(this.mnuEdit);
            this.contextDocuments.MenuItems.Add(this.mnuRemove);
            this.contextDocuments.Popup += new EventHandler(this.contextMenu1_Popup);
            // 
            // mnuAdd
            // 
            this.mnuAdd.Text = "Add New";
            this.mnuAdd.Click += new EventHandler(this.mnuAdd_Click);
            // 
            // mnuEdit
            // 
            this.mnuEdit.Text = "Select";
            this.mnuEdit.Click += new EventHandler(this.mnuEdit_Click);
            // 
            // mnuRemove
            // 
            this.mnuRemove.Text = "Remove";
            this.mnuRemove.Click += new EventHandler(this.mnuRemove_Click);
            // 
            // tabs
            // 
            this.tabs.ContextMenu = this.contextParcels;
            this.tabs.Controls.Add(this.tabDocuments);
            this.tabs.Controls.Add(this.tabParcels);
            this.tabs.Controls.Add(this.tabCustomer);
            this.tabs.Controls.Add(this.tabFlag);
            this.tabs.Dock = DockStyle.Fill;
            this.tabs.Location = new Point(0, 0);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new Size(240, 297);
            this.tabs.TabIndex = 0;
            this.tabs.SelectedIndexChanged += new EventHandler(this.tabs_SelectedIndexChanged);
            // 
            // contextParcels
            // 
            this.contextParcels.MenuItems.Add(this.btnSelectParcel);
            this.contextParcels.MenuItems.Add(this.mnuRemoveParcel);
            this.contextParcels.MenuItems.Add(this.mnuEditParcel);
            this.contextParcels.MenuItems.Add(this.mnuAddNewProduct);
            this.contextParcels.MenuItems.Add(this.mnuSelectAllParcels);
            this.contextParcels.Popup += new EventHandler(this.contextParcels_Popup);
            // 
            // btnSelectParcel
            // 
            this.btnSelectParcel.Text = "Select";
            this.btnSelectParcel.Click += new EventHandler(this.btnSelectParcel_Click);
            // 
            // mnuRemoveParcel
            // 
            this.mnuRemoveParcel.Text = "Remove";
            this.mnuRemoveParcel.Click += new EventHandler(this.mnuRemoveParcel_Click);
            // 
            // mnuEditParcel
            // 
            this.mnuEditParcel.Text = "Edit";
            this.mnuEditParcel.Click += new EventHandler(this.mnuEditParcel_Click);
            // 
            // mnuAddNewProduct
            // 
            this.mnuAddNewProduct.Text = "Add New";
            this.mnuAddNewProduct.Click += new EventHandler(this.mnuAddNewProduct_Click);
            // 
            // mnuSelectAllParcels
            // 
            this.mnuSelectAllParcels.Text = "Select All";
            this.mnuSelectAllParcels.Click += new EventHandler(this.mnuSelectAll_Click);
            // 
            // tabDocuments
            // 
            this.tabDocuments.Controls.Add(this.lstDocuments);
            this.tabDocuments.Controls.Add(this.pnlAddDocument);
            this.tabDocuments.Location = new Point(0, 0);
            this.tabDocuments.Name = "tabDocuments";
            this.tabDocuments.Size = new Size(240, 274);
            this.tabDocuments.Text = "Documents";
            // 
            // lstDocuments
            // 
            this.lstDocuments.Columns.Add(this.colDocumentNo);
            this.lstDocuments.Columns.Add(this.colType);
            this.lstDocuments.Columns.Add(this.colQuantity);
            this.lstDocuments.Columns.Add(this.colScanned);
            this.lstDocuments.Columns.Add(this.clmDestination);
            this.lstDocuments.ContextMenu = this.contextDocuments;
            this.lstDocuments.Dock = DockStyle.Fill;
            this.lstDocuments.FullRowSelect = true;
            this.lstDocuments.Location = new Point(0, 0);
            this.lstDocuments.Name = "lstDocuments";
            this.lstDocuments.Size = new Size(240, 246);
            this.lstDocuments.SmallImageList = this.imgStates;
            this.lstDocuments.TabIndex = 6;
            this.lstDocuments.View = View.Details;
            // 
            // colDocumentNo
            // 
            this.colDocumentNo.Text = "Consignment Number";
            this.colDocumentNo.Width = 132;
            // 
            // colType
            // 
            this.colType.Text = "T";
            this.colType.TextAlign = HorizontalAlignment.Center;
            this.colType.Width = 0;
            // 
            // colQuantity
            // 
            this.colQuantity.Text = "Q";
            this.colQuantity.TextAlign = HorizontalAlignment.Center;
            this.colQuantity.Width = 30;
            // 
            // colScanned
            // 
            this.colScanned.Text = "A";
            this.colScanned.TextAlign = HorizontalAlignment.Center;
            this.colScanned.Width = 30;
            // 
            // clmDestination
            // 
            this.clmDestination.Text = "Dest";
            this.clmDestination.Width = 45;
            // 
            // imgStates
            // 
            this.imgStates.ImageSize = new Size(16, 17);
            this.imgStates.Images.Clear();
            this.imgStates.Images.Add((Image)resources.GetObject("resource"));
            this.imgStates.Images.Add((Image)resources.GetObject("resource1"));
            this.imgStates.Images.Add((Image)resources.GetObject("resource2"));
            this.imgStates.Images.Add((Image)resources.GetObject("resource3"));
            this.imgStates.Images.Add((Image)resources.GetObject("resource4"));
            // 
            // pnlAddDocument
            // 
            this.pnlAddDocument.Controls.Add(this.txtQuantity);
            this.pnlAddDocument.Controls.Add(this.txtDocumentNumber);
            this.pnlAddDocument.Controls.Add(this.btnClear);
            this.pnlAddDocument.Controls.Add(this.btnOK);
            this.pnlAddDocument.Dock = DockStyle.Bottom;
            this.pnlAddDocument.Location = new Point(0, 246);
            this.pnlAddDocument.Name = "pnlAddDocument";
            this.pnlAddDocument.Size = new Size(240, 28);
            // 
            // txtQuantity
            // 
            this.txtQuantity.Location = new Point(121, 3);
            this.txtQuantity.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.txtQuantity.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.txtQuantity.Name = "txtQuantity";
            this.txtQuantity.Size = new Size(47, 22);
            this.txtQuantity.TabIndex = 2;
            this.txtQuantity.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // txtDocumentNumber
            // 
            this.txtDocumentNumber.Location = new Point(4, 3);
            this.txtDocumentNumber.Name = "txtDocumentNumber";
            this.txtDocumentNumber.Size = new Size(111, 21);
            this.txtDocumentNumber.TabIndex = 1;
            this.txtDocumentNumber.TextChanged += new EventHandler(this.txtDocumentNumber_TextChanged);
            // 
            // btnClear
            // 
            this.btnClear.Location = new Point(174, 4);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new Size(23, 20);
            this.btnClear.TabIndex = 5;
            this.btnClear.Text = "C";
            this.btnClear.Click += new EventHandler(this.btnClear_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(203, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(34, 20);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // tabParcels
            // 
            this.tabParcels.Controls.Add(this.lstParcels);
            this.tabParcels.Controls.Add(this.panel2);
            this.tabParcels.Controls.Add(this.pnlParcels);
            this.tabParcels.Location = new Point(0, 0);
            this.tabParcels.Name = "tabParcels";
            this.tabParcels.Size = new Size(232, 271);
            this.tabParcels.Text = "Document Number";
            // 
            // lstParcels
            // 
            this.lstParcels.Columns.Add(this.colProduct);
            this.lstParcels.Columns.Add(this.colParcelQ);
            this.lstParcels.Columns.Add(this.colParcelA);
            this.lstParcels.Columns.Add(this.colReason);
            this.lstParcels.ContextMenu = this.contextParcels;
            this.lstParcels.Dock = DockStyle.Fill;
            this.lstParcels.FullRowSelect = true;
            this.lstParcels.Location = new Point(0, 35);
            this.lstParcels.Name = "lstParcels";
            this.lstParcels.Size = new Size(232, 176);
            this.lstParcels.SmallImageList = this.imgStates;
            this.lstParcels.TabIndex = 3;
            this.lstParcels.View = View.Details;
            this.lstParcels.SelectedIndexChanged += new EventHandler(this.lstParcels_SelectedIndexChanged);
            // 
            // colProduct
            // 
            this.colProduct.Text = "Parcel";
            this.colProduct.Width = 147;
            // 
            // colParcelQ
            // 
            this.colParcelQ.Text = "Q";
            this.colParcelQ.TextAlign = HorizontalAlignment.Center;
            this.colParcelQ.Width = 30;
            // 
            // colParcelA
            // 
            this.colParcelA.Text = "A";
            this.colParcelA.TextAlign = HorizontalAlignment.Center;
            this.colParcelA.Width = 30;
            // 
            // colReason
            // 
            this.colReason.Text = "?";
            this.colReason.TextAlign = HorizontalAlignment.Center;
            this.colReason.Width = 30;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lblParcelCount);
            this.panel2.Controls.Add(this.picStatusComplete);
            this.panel2.Controls.Add(this.picStatusIncomplete);
            this.panel2.Controls.Add(this.lblParcelHeader);
            this.panel2.Dock = DockStyle.Top;
            this.panel2.Location = new Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(232, 35);
            // 
            // lblParcelCount
            // 
            this.lblParcelCount.Location = new Point(168, 4);
            this.lblParcelCount.Name = "lblParcelCount";
            this.lblParcelCount.Size = new Size(69, 20);
            this.lblParcelCount.Text = "1 of 1";
            this.lblParcelCount.TextAlign = ContentAlignment.TopRight;
            // 
            // picStatusComplete
            // 
            this.picStatusComplete.Image = (Image)resources.GetObject("picStatusComplete.Image");
            this.picStatusComplete.Location = new Point(4, 4);
            this.picStatusComplete.Name = "picStatusComplete";
            this.picStatusComplete.Size = new Size(16, 16);
            this.picStatusComplete.Visible = false;
            // 
            // picStatusIncomplete
            // 
            this.picStatusIncomplete.Image = (Image)resources.GetObject("picStatusIncomplete.Image");
            this.picStatusIncomplete.Location = new Point(4, 4);
            this.picStatusIncomplete.Name = "picStatusIncomplete";
            this.picStatusIncomplete.Size = new Size(16, 16);
            // 
            // lblParcelHeader
            // 
            this.lblParcelHeader.Location = new Point(21, 3);
            this.lblParcelHeader.Name = "lblParcelHeader";
            this.lblParcelHeader.Size = new Size(169, 32);
            this.lblParcelHeader.Text = "Scan Parcels";
            // 
            // pnlParcels
            // 
            this.pnlParcels.Controls.Add(this.btnCancelParcel);
            this.pnlParcels.Controls.Add(this.txtParcelQuantity);
            this.pnlParcels.Controls.Add(this.btnOKParcel);
            this.pnlParcels.Controls.Add(this.btnClearParcel);
            this.pnlParcels.Controls.Add(this.cboEndorseReason);
            this.pnlParcels.Controls.Add(this.lblParcel);
            this.pnlParcels.Controls.Add(this.txtParcelNumber);
            this.pnlParcels.Dock = DockStyle.Bottom;
            this.pnlParcels.Location = new Point(0, 211);
            this.pnlParcels.Name = "pnlParcels";
            this.pnlParcels.Size = new Size(232, 60);
            // 
            // btnCancelParcel
            // 
            this.btnCancelParcel.Location = new Point(136, 5);
            this.btnCancelParcel.Name = "btnCancelParcel";
            this.btnCancelParcel.Size = new Size(56, 20);
            this.btnCancelParcel.TabIndex = 11;
            this.btnCancelParcel.Text = "Cancel";
            this.btnCancelParcel.Visible = false;
            this.btnCancelParcel.Click += new EventHandler(this.btnCancelParcel_Click);
            // 
            // txtParcelQuantity
            // 
            this.txtParcelQuantity.Location = new Point(5, 31);
            this.txtParcelQuantity.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.txtParcelQuantity.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.txtParcelQuantity.Name = "txtParcelQuantity";
            this.txtParcelQuantity.Size = new Size(158, 22);
            this.txtParcelQuantity.TabIndex = 3;
            this.txtParcelQuantity.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.txtParcelQuantity.Visible = false;
            // 
            // btnOKParcel
            // 
            this.btnOKParcel.Location = new Point(196, 5);
            this.btnOKParcel.Name = "btnOKParcel";
            this.btnOKParcel.Size = new Size(41, 20);
            this.btnOKParcel.TabIndex = 1;
            this.btnOKParcel.Text = "OK";
            this.btnOKParcel.Click += new EventHandler(this.btnOKParcel_Click);
            // 
            // btnClearParcel
            // 
            this.btnClearParcel.Location = new Point(168, 5);
            this.btnClearParcel.Name = "btnClearParcel";
            this.btnClearParcel.Size = new Size(24, 20);
            this.btnClearParcel.TabIndex = 1;
            this.btnClearParcel.Text = "C";
            this.btnClearParcel.Click += new EventHandler(this.btnClearParcel_Click);
            // 
            // cboEndorseReason
            // 
            this.cboEndorseReason.Location = new Point(5, 5);
            this.cboEndorseReason.Name = "cboEndorseReason";
            this.cboEndorseReason.Size = new Size(125, 22);
            this.cboEndorseReason.TabIndex = 10;
            this.cboEndorseReason.Visible = false;
            // 
            // lblParcel
            // 
            this.lblParcel.Location = new Point(5, 5);
            this.lblParcel.Name = "lblParcel";
            this.lblParcel.Size = new Size(158, 22);
            this.lblParcel.Visible = false;
            // 
            // txtParcelNumber
            // 
            this.txtParcelNumber.Location = new Point(5, 5);
            this.txtParcelNumber.Name = "txtParcelNumber";
            this.txtParcelNumber.Size = new Size(158, 21);
            this.txtParcelNumber.TabIndex = 0;
            this.txtParcelNumber.TextChanged += new EventHandler(this.txtParcelNumber_TextChanged);
            // 
            // tabCustomer
            // 
            this.tabCustomer.Controls.Add(this.autoCompleteTextBox1);
            this.tabCustomer.Controls.Add(this.label1);
            this.tabCustomer.Controls.Add(this.panel5);
            this.tabCustomer.Controls.Add(this.panel4);
            this.tabCustomer.Location = new Point(0, 0);
            this.tabCustomer.Name = "tabCustomer";
            this.tabCustomer.Size = new Size(232, 271);
            // 
            // autoCompleteTextBox1
            // 
            this.autoCompleteTextBox1.Location = new Point(17, 28);
            this.autoCompleteTextBox1.Name = "autoCompleteTextBox1";
            this.autoCompleteTextBox1.Size = new Size(200, 20);
            this.autoCompleteTextBox1.TabIndex = 5;
            this.autoCompleteTextBox1.Selected += new EventHandler(this.autoCompleteTextBox1_Selected);
            // 
            // label1
            // 
            this.label1.Location = new Point(16, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(183, 20);
            this.label1.Text = "Specify Destination Customer:";
            this.label1.ParentChanged += new EventHandler(this.label1_ParentChanged);
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.txtTimeTo);
            this.panel5.Controls.Add(this.txtContactNum);
            this.panel5.Controls.Add(this.txtTimeFrom);
            this.panel5.Controls.Add(this.txtContactName);
            this.panel5.Controls.Add(this.label6);
            this.panel5.Controls.Add(this.txtName);
            this.panel5.Controls.Add(this.label5);
            this.panel5.Controls.Add(this.label4);
            this.panel5.Controls.Add(this.label3);
            this.panel5.Controls.Add(this.label2);
            this.panel5.Location = new Point(17, 52);
            this.panel5.Name = "panel5";
            this.panel5.Size = new Size(200, 147);
            // 
            // txtTimeTo
            // 
            this.txtTimeTo.Location = new Point(79, 120);
            this.txtTimeTo.Name = "txtTimeTo";
            this.txtTimeTo.ReadOnly = true;
            this.txtTimeTo.Size = new Size(103, 21);
            this.txtTimeTo.TabIndex = 2;
            // 
            // txtContactNum
            // 
            this.txtContactNum.Location = new Point(79, 61);
            this.txtContactNum.Name = "txtContactNum";
            this.txtContactNum.ReadOnly = true;
            this.txtContactNum.Size = new Size(103, 21);
            this.txtContactNum.TabIndex = 2;
            // 
            // txtTimeFrom
            // 
            this.txtTimeFrom.Location = new Point(79, 98);
            this.txtTimeFrom.Name = "txtTimeFrom";
            this.txtTimeFrom.ReadOnly = true;
            this.txtTimeFrom.Size = new Size(103, 21);
            this.txtTimeFrom.TabIndex = 2;
            // 
            // txtContactName
            // 
            this.txtContactName.Location = new Point(79, 39);
            this.txtContactName.Name = "txtContactName";
            this.txtContactName.ReadOnly = true;
            this.txtContactName.Size = new Size(103, 21);
            this.txtContactName.TabIndex = 2;
            // 
            // label6
            // 
            this.label6.Location = new Point(12, 122);
            this.label6.Name = "label6";
            this.label6.Size = new Size(70, 20);
            this.label6.Text = "To:";
            // 
            // txtName
            // 
            this.txtName.Location = new Point(79, 7);
            this.txtName.Name = "txtName";
            this.txtName.ReadOnly = true;
            this.txtName.Size = new Size(103, 21);
            this.txtName.TabIndex = 2;
            // 
            // label5
            // 
            this.label5.Location = new Point(12, 100);
            this.label5.Name = "label5";
            this.label5.Size = new Size(70, 20);
            this.label5.Text = "From:";
            // 
            // label4
            // 
            this.label4.Location = new Point(12, 63);
            this.label4.Name = "label4";
            this.label4.Size = new Size(70, 20);
            this.label4.Text = "Tel:";
            // 
            // label3
            // 
            this.label3.Location = new Point(12, 41);
            this.label3.Name = "label3";
            this.label3.Size = new Size(70, 20);
            this.label3.Text = "Contact:";
            // 
            // label2
            // 
            this.label2.Location = new Point(12, 9);
            this.label2.Name = "label2";
            this.label2.Size = new Size(70, 20);
            this.label2.Text = "Customer:";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.btnOKCustomer);
            this.panel4.Dock = DockStyle.Bottom;
            this.panel4.Location = new Point(0, 241);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(232, 30);
            // 
            // btnOKCustomer
            // 
            this.btnOKCustomer.Location = new Point(174, 7);
            this.btnOKCustomer.Name = "btnOKCustomer";
            this.btnOKCustomer.Size = new Size(63, 20);
            this.btnOKCustomer.TabIndex = 0;
            this.btnOKCustomer.Text = "OK";
            this.btnOKCustomer.Click += new EventHandler(this.btnOKCustomer_Click);
            // 
            // tabFlag
            // 
            this.tabFlag.Controls.Add(this.panel3);
            this.tabFlag.Location = new Point(0, 0);
            this.tabFlag.Name = "tabFlag";
            this.tabFlag.Size = new Size(232, 271);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.btnFlagOK);
            this.panel3.Dock = DockStyle.Bottom;
            this.panel3.Location = new Point(0, 241);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(232, 30);
            // 
            // btnFlagOK
            // 
            this.btnFlagOK.Location = new Point(174, 7);
            this.btnFlagOK.Name = "btnFlagOK";
            this.btnFlagOK.Size = new Size(63, 20);
            this.btnFlagOK.TabIndex = 0;
            this.btnFlagOK.Text = "OK";
            this.btnFlagOK.Click += new EventHandler(this.btnFlagOK_Click);
            // 
            // imgStates32
            // 
            this.imgStates32.ImageSize = new Size(32, 32);
            this.imgStates32.Images.Clear();
            this.imgStates32.Images.Add((Image)resources.GetObject("resource5"));
            this.imgStates32.Images.Add((Image)resources.GetObject("resource6"));
            this.imgStates32.Images.Add((Image)resources.GetObject("resource7"));
            this.imgStates32.Images.Add((Image)resources.GetObject("resource8"));
            this.imgStates32.Images.Add((Image)resources.GetObject("resource9"));
            // 
            // CollectDocumentsParcelsControl
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.tabs);
            this.Name = "CollectDocumentsParcelsControl";
            this.Size = new Size(240, 297);
            this.tabs.ResumeLayout(false);
            this.tabDocuments.ResumeLayout(false);
            this.pnlAddDocument.ResumeLayout(false);
            this.tabParcels.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.pnlParcels.ResumeLayout(false);
            this.tabCustomer.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.tabFlag.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The constructor sets these to pink and light green.
        /// </summary>
        public Color DeclinedColor { get; set; }
        public Color SelectedColor { get; set; }
        /// <summary>
        /// Lookup group whose items serve as reject reasons when a planned document is removed.
        /// mnuRemove_Click doubles any single quote before formatting the name into its count
        /// query, and treats a null name as empty.
        /// </summary>
        public string RemoveDocumentGroupName { get; set; }
        /// <summary>
        /// Lookup group that fills the reason list in the form shown for unknown scans when
        /// SelectUnknownProducts is on.
        /// </summary>
        public string RemoveUnknownProductGroupName { get; set; }
        /// <summary>
        /// Use when product drop down is required
        /// </summary>
        public ComboBox cboProductCodes { get; set; }
        /// <summary>
        /// Besides disabling the remove menus, this flag makes the parcel quantity box editable,
        /// because many places set txtParcelQuantity.ReadOnly to its opposite.
        /// </summary>
        public bool PreventRemove { get; set; }
        /// <summary>
        /// When set, EditSelectedParcel caps the quantity at the line's ordered quantity, or at 1
        /// when that is zero.
        /// </summary>
        public bool PreventIncrease { get; set; }

        /// <summary>
        /// Set to true when documents or lines are added or changed, when reason mode starts and
        /// when a removal is authorized. Nothing in this class sets it back to false.
        /// </summary>
        public bool IsDirty { get; set; }
        private bool readOnly;
        /// <summary>
        /// ReadOnly disables entry and removes the parcel context menu. Turning it off restores
        /// remove rights only when PreventRemove is false.
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                // Only the parcel list loses its context menu. The documents list keeps its menu,
                // with Add and Remove disabled.
                if (readOnly)
                {
                    txtParcelQuantity.Enabled = false;
                    btnOKParcel.Enabled = false;
                    btnOK.Enabled = false;
                    txtParcelNumber.Enabled = false;
                    txtDocumentNumber.Enabled = false;
                    mnuAdd.Enabled = mnuRemove.Enabled = mnuRemoveParcel.Enabled = mnuSelectAllParcels.Enabled = false;
                    lstParcels.ContextMenu = null;
                }
                else
                {
                    // Turning read-only off does not re-enable the parcel quantity box or the
                    // parcel OK button. Those follow whichever document is opened next.
                    txtParcelNumber.Enabled = true;
                    txtDocumentNumber.Enabled = true;
                    btnOK.Enabled = true;
                    mnuAdd.Enabled = mnuSelectAllParcels.Enabled = true;
                    mnuRemoveParcel.Enabled = mnuRemove.Enabled = !this.PreventRemove;
                    lstParcels.ContextMenu = contextParcels;
                }
            }
        }
        /// <summary>
        /// When set, Remove on a parcel drops the line by key at once instead of asking for a
        /// reason.
        /// </summary>
        public bool NoReasonOnRemove { get; set; }
        /// <summary>
        /// If the scanned product is not found, the product is added
        /// Lookup the product from the following list
        /// </summary>
        public Dictionary<string, string[]> LookupProducts { get; set; }
        /// <summary>
        /// Use when there is a customers rerference during collection
        /// </summary>
        List<Customer> Customers { get; set; }
        /// <summary>
        /// Set by the autocomplete picker or by DefaultCustomer. OK on the customer tab copies it
        /// onto the current document as its delivery customer.
        /// </summary>
        public Customer SelectedCustomer { get; set; }
        public bool AllowAdhocDocumentAndParcels
        {
            get
            {
                if (!this.allowAdhocDocumentAndParcels.HasValue)
                {
                    // Settings are read from configuration on first use and cached. A setter
                    // overrides configuration for this control only.
                    this.allowAdhocDocumentAndParcels = AppConfig.IsTrue("CollectionAllowAddDocAndParcel") ?? false;

                }
                return this.allowAdhocDocumentAndParcels.Value;
            }
            set
            {
                allowAdhocDocumentAndParcels = value;
            }
        }
        public bool SpecifyCustomerForAdhoc
        {
            get
            {
                if (!this.specifyCustomerForAdhoc.HasValue)
                {
                    // Unlike most settings here, this one defaults to true, so added documents ask
                    // for a customer unless configuration turns it off.
                    this.specifyCustomerForAdhoc = AppConfig.IsTrue("SpecifyCustomerForAdhoc") ?? true;

                }
                return this.specifyCustomerForAdhoc.Value;
            }
            set
            {
                specifyCustomerForAdhoc = value;
            }
        }
        public bool LookupAddedProducts
        {
            get
            {
                if (!this.lookupAddedProducts.HasValue)
                {
                    this.lookupAddedProducts = AppConfig.IsTrue("LookupAddedProducts") ?? false;

                }
                return this.lookupAddedProducts.Value;
            }
            set
            {
                lookupAddedProducts = value;
            }
        }
        public bool OnlyLookupProducts
        {
            get
            {
                if (!this.onlyLookupProducts.HasValue)
                {
                    // Defaults to true. It matters only when LookupAddedProducts is on. In that
                    // case OKParcel drops codes that are found neither in LookupProducts nor among
                    // the current rows.
                    this.onlyLookupProducts = AppConfig.IsTrue("OnlyLookupProducts") ?? true;

                }
                return this.onlyLookupProducts.Value;
            }
            set
            {
                onlyLookupProducts = value;
            }
        }
        public bool AddDefaultDocument
        {
            get
            {
                if (!this.addDefaultDocument.HasValue)
                {
                    // Read by SetConfiguration, which adds a document numbered after
                    // WorkItemDescription when this is true.
                    this.addDefaultDocument = AppConfig.IsTrue("AddDefaultDocument") ?? false;

                }
                return this.addDefaultDocument.Value;
            }
            set
            {
                addDefaultDocument = value;
            }
        }
        /// <summary>
        /// Product info form, null when ProductInfoXml is empty. While it exists, SelectParcel
        /// opens lines for editing instead of collecting them, and OKParcel stores the form's
        /// values on the line as XML.
        /// </summary>
        protected XmlRenderControl productInfo;
        private string productInfoXml;
        public string ProductInfoXml
        {
            get
            {
                // A missing key is cached as an empty string, which means no product info form.
                return productInfoXml ?? (productInfoXml = AppConfig.Config.ContainsKey("ProductInfoXml") ? AppConfig.Config["ProductInfoXml"] : string.Empty);
            }
            set
            {
                productInfoXml = value;
            }
        }
        public bool AllowAddEditParcels
        {
            get
            {
                if (!this.allowAddEditParcels.HasValue)
                {
                    // Defaults to true. When it is false, SetConfiguration removes the Add New and
                    // Edit parcel menus and the entry button keeps the label OK.
                    this.allowAddEditParcels = AppConfig.IsTrue("CollectionAllowAddEditParcels") ?? true;
                }
                return this.allowAddEditParcels.Value;
            }
            set
            {
                allowAddEditParcels = value;
            }
        }
        /// <summary>
        /// Not cached. The shared key wins over the collection-specific one, and the default is
        /// true when neither is set.
        /// </summary>
        public bool AllowDocumentsAndParcelsSelectAll
        {
            get
            {
                var value = AppConfig.IsTrue("AllowDocumentsAndParcelsSelectAll");
                if (value == null)
                {
                    value = AppConfig.IsTrue("AllowCollectDocumentsAndParcelsSelectAll");
                    if (value == null)
                        return true;
                    else
                        return value.Value;
                }
                else
                    return value.Value;
            }
        }
        public bool AutoSelectSingleDocument
        {
            get
            {
                if (!autoSelectSingleDocument.HasValue)
                {
                    // Defaults to false. SetConfiguration forces it on after adding a default
                    // document, and Initialize acts on it.
                    this.autoSelectSingleDocument = AppConfig.IsTrue("AutoSelectSingleDocument") ?? false;
                }
                return this.autoSelectSingleDocument.Value;
            }
            set
            {
                autoSelectSingleDocument = value;
            }
        }
        public bool SelectUnknownProducts
        {
            get
            {
                if (!selectUnknownProducts.HasValue)
                {
                    // When on, an unmatched scan on the parcel tab opens a form for picking a line
                    // without a barcode, instead of only sounding an error.
                    this.selectUnknownProducts = AppConfig.IsTrue("SelectUnknownProducts") ?? false;
                }
                return this.selectUnknownProducts.Value;
            }
            set
            {
                selectUnknownProducts = value;
            }
        }
        /// <summary>
        /// When set, a supervisor dialog must return OK for each of these: adding a manual
        /// document, removing a document, removing a parcel with a reason on a planned document,
        /// and changing the quantity of a single line on a planned document.
        /// </summary>
        public bool SupervisorAuthorization { get; set; }
        /// <summary>
        /// Used as the number and barcode of the default document made by SetConfiguration.
        /// </summary>
        public string WorkItemDescription { get; set; }
        public CollectionDocument SelectedDocument
        {
            // Documents are list rows, so this reads the list selection each time. Clearing the
            // selection changes what every method sees as the current document.
            get { return lstDocuments.GetSelectedListViewItem<CollectionDocument>(); }
        }
        public CollectionProduct SelectedParcel
        {
            get { return lstParcels.GetSelectedListViewItem<CollectionProduct>(); }
        }
        public ListView.ListViewItemCollection Documents
        {
            // The live row collection of the documents list. AddDocument adds to it, and several
            // methods cast its rows back to CollectionDocument.
            get { return lstDocuments.Items; }
        }
        bool AllowScanOnlyAddParcels
        {
            get
            {
                // Scanned codes add lines directly for a selected document that is added, or that
                // had no products but has an order.
                return SelectedDocument != null
                    && (SelectedDocument.HadNoProducts && SelectedDocument.Ordered > 0 || SelectedDocument.Added);
            }
        }
        /// <summary>
        /// Base height of the parcel entry panel in 96-DPI pixels. The constructor and
        /// toggleParcelQuantity scale it by the Y factor, and InitializeFlags adds 30 when a
        /// product info form is shown.
        /// </summary>
        public int pnlParcelsHeightDefault = 30;
        public CollectDocumentsParcelsControl()
        {
            // Any failure below goes to HandleException instead of escaping, so the control can be
            // returned with the later steps skipped.
            try
            {
                this.Customers = new List<Customer>();
                DeclinedColor = Color.Pink;
                SelectedColor = Color.LightGreen;
                // The components must exist before the column widths, panel height and scanner
                // wiring below touch them.
                InitializeComponent();

                // Above 96 DPI the 32-pixel icons are used so rows stay legible.
                if (this.GetXDPI() > 96)
                    lstDocuments.SmallImageList = this.imgStates32;

                // At a Y scale factor of 1.5, the 30-pixel default becomes 45.
                pnlParcels.Height = Convert.ToInt32(Math.Round(pnlParcelsHeightDefault.ToFloat() * this.GetYScaleFactor()));

                // The quantity and collected columns take the style width before the remaining
                // space is shared out.
                colQuantity.Width = colScanned.Width = StyleConfig.DocumentWidth;
                // The document column fills what is left, allowing 1 pixel per other column. For
                // example, on a 240-pixel list with widths 30, 30, 0 and 45, it gets 240 − 109 =
                // 131. This is never less than 50 scaled pixels.
                colDocumentNo.Width = lstDocuments.Width - lstDocuments.Columns.Cast<ColumnHeader>().Where(ch => ch != colDocumentNo).Sum(ch => ch.Width + 1);

                var minWidth = 50;
                // At an X scale factor of 2, the floor becomes 100 pixels.
                minWidth = Convert.ToInt32(Math.Round(minWidth.ToFloat() * this.GetXScaleFactor()));
                if (colDocumentNo.Width < minWidth)
                    colDocumentNo.Width = minWidth;

                this.colParcelQ.Width = this.colParcelA.Width = StyleConfig.ParcelsWidth;
                // The parcel column allows 2 pixels per other column. On a 232-pixel list with
                // three 30-pixel columns it gets 232 − 96 = 136, and it has the same scaled
                // minimum.
                this.colProduct.Width = this.lstParcels.Width - lstParcels.Columns.Cast<ColumnHeader>().Where(ch => ch != this.colProduct).Sum(ch => ch.Width + 2);
                if (this.colProduct.Width < minWidth)
                    this.colProduct.Width = minWidth;
                // Headings follow the configured names. For example, a document name of Order
                // gives the column "Order Number" and the tab "Orders".
                colProduct.Text = AppConfig.ProductName;
                colDocumentNo.Text = AppConfig.DocumentName + " Number";
                tabDocuments.Text = AppConfig.DocumentName + "s";

                // An empty title marks that no document is open. Titles are set when a document is
                // selected.
                this.tabParcels.Text = "";
                // Focusing the tab strip passes focus on to the entry box of the active tab.
                tabs.GotFocus += tabs_GotFocus;

                // The scanner is enabled for the control's lifetime. RemoveHandlers must be called
                // to detach it.
                if (ScannerFactory.HasScanner)
                {
                    scanner = ScannerFactory.GetScannerProvider().GetBarcodeScanner();
                    scanner.ScannerEnable = true;
                    scanner.BarcodeRead += scanner_BarcodeRead;
                }

                // Parcel entry stays off until a document is opened and SelectDocument or
                // EnsureParcelTab turns it on.
                txtParcelQuantity.Enabled = false;
                btnOKParcel.Enabled = false;
                // At this point no caller has assigned cboProductCodes or WorkItemDescription. The
                // combo branch is therefore skipped, and a default document would get a null
                // number. A later public call to SetConfiguration applies them.
                this.SetConfiguration();
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }
        #region Support
        
        /// <summary>
        /// Showing the quantity box adds 30 scaled pixels to the entry panel; hiding it restores
        /// the default height.
        /// </summary>
        public void toggleParcelQuantity(bool visible)
        {
            this.txtParcelQuantity.Visible = visible;
            if (visible)
            {
                var controlHeight = 30;
                // At a factor of 1.5, the panel grows from 45 to 45 + 45 = 90 pixels.
                controlHeight = Convert.ToInt32(Math.Round(controlHeight.ToFloat() * this.GetYScaleFactor()));
                this.pnlParcels.Height = Convert.ToInt32(Math.Round(pnlParcelsHeightDefault.ToFloat() * this.GetYScaleFactor())) + controlHeight;
            }
            else
                this.pnlParcels.Height = Convert.ToInt32(Math.Round(pnlParcelsHeightDefault.ToFloat() * this.GetYScaleFactor()));
        }
        /// <summary>
        /// Menu items are removed rather than disabled, so a later setting change will not bring
        /// them back.
        /// </summary>
        public void SetConfiguration( ){			
            if (!this.AllowDocumentsAndParcelsSelectAll)
                this.contextParcels.MenuItems.Remove(this.mnuSelectAllParcels);
            if (!this.AllowAdhocDocumentAndParcels)
                this.contextDocuments.MenuItems.Remove(this.mnuAdd);
            if (!this.AllowAddEditParcels)
            {
                this.contextParcels.MenuItems.Remove(this.mnuAddNewProduct);
                this.contextParcels.MenuItems.Remove(this.mnuEditParcel);
            }
            if (this.cboProductCodes != null)
            {
                // The combo is laid exactly over the read-only text box. A selection writes the
                // product code into the box, which drives the usual parcel matching.
                this.txtParcelNumber.Parent.Controls.Add(cboProductCodes);
                this.txtParcelNumber.ReadOnly = true;
                this.cboProductCodes.Top = this.txtParcelNumber.Top;
                this.cboProductCodes.Left = this.txtParcelNumber.Left;
                this.cboProductCodes.Anchor = this.txtParcelNumber.Anchor;
                this.cboProductCodes.Width = this.txtParcelNumber.Width;
                // The handler is attached again on each call that finds a combo.
                this.cboProductCodes.SelectedIndexChanged += this.cboProductCodes_SelectedIndexChanged;
            }
            // The default document uses the work item description as its number, the quantity box
            // as its order and type 3. After adding it, single-document auto-selection is forced
            // on.
            if (this.AddDefaultDocument)
            {
                var doc = new CollectionDocument();
                doc.Added = true;
                doc.DocumentID = WorkItemDescription;
                doc.DocumentBarCode = this.WorkItemDescription;
                doc.Ordered = (int)this.txtQuantity.Value;
                doc.DocumentType = 3;
                
                // The new document is itself the list row. AddDocument selects it, and
                // SelectDocument then loads its lines into the parcel tab.
                AddDocument(doc, true);
                SelectDocument();
                // This setter overrides configuration, so a later Initialize opens the default
                // document when it is the only one.
                AutoSelectSingleDocument = true;
            }
        }
        void cboProductCodes_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Writing the text raises txtParcelNumber_TextChanged, which runs SelectParcel
                // unless scan-only add mode is active. An empty selection clears the box.
                if (this.cboProductCodes.SelectedComboBoxItem() == null)
                    this.txtParcelNumber.Text = string.Empty;
                else
                    this.txtParcelNumber.Text = this.cboProductCodes.SelectedComboBoxItem().Value;
            }
            catch(Exception ex)
            {
                ex.HandleException();
            }
        }
        void tabs_GotFocus(object sender, EventArgs e)
        {
            AutoFocus();
        }
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }
        /// <summary>
        /// Needs a selected document. Lines on added documents (type 3) are always marked fully
        /// collected. A line is stored under its Key in a list, so several lines can share one key
        /// without the same instance being added twice.
        /// </summary>
        public void AddParcel(CollectionProduct par, bool select)
        {
            if (par == null)
                return;
            var doc = SelectedDocument;
            
            if (doc.DocumentType == 3)
            {
                par.QuantityCollected = par.QuantityOrdered;
            }
            // The line is the list row itself, so this check is by instance.
            if (!lstParcels.Items.Contains(par))
                lstParcels.Items.Add(par);
            if (!(doc.Products.ContainsKey(par.Key)))
                doc.Products.Add(par.Key, new List<CollectionProduct> { par });
            else if (!doc.Products[par.Key].Contains(par))
                doc.Products[par.Key].Add(par);
            // Selecting the row is how a line becomes SelectedParcel; OKParcel and
            // EditSelectedParcel read it back from there.
            par.Selected = select;
        }
        public void AddDocument(CollectionDocument doc, bool select)
        {
            // A document is ignored when the same instance or the same DocumentID is already
            // listed, so scanning twice never duplicates it. SetStatus runs only on first
            // insertion, but the selection state is applied every time.
            if (!Documents.Contains(doc)
                && lstDocuments.GetListViewItem<CollectionDocument>(doc.DocumentID) == null)
            {
                doc.SetStatus();
                Documents.Add(doc);
            }
            doc.Selected = select;
        }
        /// <summary>
        /// Replaces Customers but appends to the autocomplete entries, so each call adds its
        /// customers to those already offered. Each entry carries its customer, which
        /// autoCompleteTextBox1_Selected reads back from the item's Tag.
        /// </summary>
        public void LoadCustomers(Customer[] customers)
        {
            this.Customers = customers.ToList();

            var autoCompleteItems = new List<AutoCompleteItem>();
            this.Customers.ForEach(f => autoCompleteItems.Add(new AutoCompleteItem(f.Name, f)));
            this.autoCompleteTextBox1.AutoCompleteItems.AddRange(autoCompleteItems);
        }
        #endregion
        #region Events
        #region Documents
        void btnCancel_Click(object sender, EventArgs e)
        {
            txtDocumentNumber.Text = "";
            pnlAddDocument.Visible = false;
        }
        void btnOK_Click(object sender, EventArgs e)
        {
            // Read-only mode ignores the button.
            if (!ReadOnly)
                OK(false);
        }
        public bool OK(bool isvalid)
        {
            // Tab indexes are fixed: 0 documents, 1 parcels, 2 destination customer, 3 flag form.
            // OK on parcels or flag confirms the parcel entry. OK on the customer tab attaches the
            // customer to the document and moves on to scanning.
            if (tabs.SelectedIndex == 1)
                return OKParcel(true, isvalid);
            else if (tabs.SelectedIndex == 3)
                return OKParcel(true,isvalid);
            else if (tabs.SelectedIndex == 2)
            {
                // Reloads the parcel tab for the current document and returns it. With no document
                // selected, no customer is attached.
                var doc = this.SelectDocument();
                if(doc != null)
                {
                    doc.AdhocDeliveryCustomer = this.SelectedCustomer;
                    this.tabs.TabPages[2].Text = "";
                    // The move to scanning happens only while the collected count is below the
                    // quantity box value.
                    if (doc.Products.AllProductLines().CountQuantityCollected() < this.txtQuantity.Value)
                    {
                        // EnsureParcelTab runs with completion handling on. If it closes an
                        // already complete document, it empties the parcel title, so the switch to
                        // tab 1 below is sent back to the documents tab.
                        EnsureParcelTab(doc, true);
                        this.tabs.SelectedIndex = 1;
                        // Entry is reset to a quantity of 1, ready for the first scan. The box is
                        // editable only when PreventRemove is set.
                        this.txtParcelQuantity.ReadOnly = !this.PreventRemove;
                        this.txtParcelQuantity.SetValue(1);
                        AutoFocus();
                        this.txtDocumentNumber.Text = "";
                    }
                }
            }
            else
            {
                #region add manual document
                // A manual document is added only when typing is allowed and text is present. It
                // is created as added (type 3), with its number used as both ID and barcode and
                // the quantity box as its order.
                if (!string.IsNullOrEmpty(txtDocumentNumber.Text)
                    && AllowAdhocDocumentAndParcels)
                {
                    bool mayAdd = false;
                    // With SupervisorAuthorization on, the document is added only if the dialog
                    // returns OK. Cancelling leaves the typed number in the box.
                    if (SupervisorAuthorization)
                    {
                        var fm = new SupervisorAuthorization();
                        if (fm.ShowDialog() == DialogResult.OK)
                        {
                            mayAdd = true;
                        }
                        else
                        {
                            mayAdd = false;
                        }
                    }
                    else
                        mayAdd = true;
                    if (mayAdd)
                    {
                        IsDirty = true;
                        var doc = new CollectionDocument();
                        doc.Added = true;
                        doc.DocumentID = txtDocumentNumber.Text;
                        doc.DocumentBarCode = txtDocumentNumber.Text;
                        doc.Ordered = (int)txtQuantity.Value;
                        doc.DocumentType = 3;
                        // A number whose ID is already listed is not added a second time; see
                        // AddDocument.
                        AddDocument(doc, true);
                        SelectDocument();
                        // A destination customer is required next, so the user is taken to the
                        // customer tab straight away.
                        if (SpecifyCustomerForAdhoc)
                        {
                            this.tabs.TabPages[2].Text = "Dest";
                            this.tabs.SelectedIndex = 2;
                        }
                    }
                }
                #endregion
                
            }
            // The customer and documents tabs report true whatever happened. Only the parcel and
            // flag tabs pass on OKParcel's result.
            return true;
        }
        #endregion
        #region Parcels
        CollectionDocument SelectDocument()
        {

            // Reloads every part of the parcel tab from the current document and returns it. With
            // nothing selected, it changes nothing and returns null.
            CollectionDocument doc = this.SelectedDocument;
            if (doc != null)
            {
                int qa = doc.Products.AllProductLines().CountQuantityCollected();
                tabParcels.Text = doc.Text;
                // With no description the header falls back to "Scan <product>s".
                lblParcelHeader.Text = (String.IsNullOrEmpty(doc.WorkItemDescription)) ? "Scan " + AppConfig.ProductName + "s" : doc.WorkItemDescription;
                // The total shown is the quantity box value. EditSelectedDocument sets that box to
                // the document's order before calling this, and EnsureParcelTab later rewrites the
                // label from the order itself.
                lblParcelCount.Text = string.Format("{0} of {1}", qa, this.txtQuantity.Value);
                // The rows are rebuilt from the document's lines with none selected. AddParcel
                // finds each line already stored, so the document's product map does not grow.
                lstParcels.Items.Clear();
                doc.Products.AllProductLines().ForEach(p => AddParcel(p, false));
                if (doc.Flag != enumCustomerVisitDocumentFlag.None)
                {
                    // Stored form values are loaded back before the flag is shown, so a reopened
                    // document keeps its entries.
                    this.Flags[doc.Flag].Values = doc.WorkItemValues;
                    // Flags must hold this flag. InitializeFlags ensures that for documents loaded
                    // before Initialize.
                    ShowFlag(doc.Flag);
                }
                this.txtParcelQuantity.ReadOnly = !this.PreventRemove;
                // Type 3 documents always allow a quantity to be entered.
                if (doc.DocumentType == 3)
                    this.txtParcelQuantity.Enabled = true;
                if (doc.Added && SpecifyCustomerForAdhoc)
                {
                    this.tabs.TabPages[2].Text = "Dest";
                    // A document that already has a customer stays on the current tab.
                    if (doc.AdhocDeliveryCustomer == null)
                        this.tabs.SelectedIndex = 2;
                }
                // Scan-only add mode needs the button and the quantity box ready, so that each
                // scan can be recorded as a new line.
                if (this.AllowScanOnlyAddParcels)
                {
                    this.btnOKParcel.Enabled = true;
                    this.txtParcelQuantity.Enabled = true;
                }
            }
            return doc;
        }
        /// <summary>
        /// All flag forms share the flag tab. Only the form for the given flag is left visible, and
        /// its description becomes the tab title. None does nothing, and any other flag must be a
        /// key in Flags.
        /// </summary>
        public void ShowFlag (enumCustomerVisitDocumentFlag flag)
        {
            if (flag != enumCustomerVisitDocumentFlag.None)
            {
                //hide all flags
                this.Flags.Where(p => p.Key != flag).ForEach(p => p.Value.Visible = false);
                //show flag
                this.Flags[flag].Visible = true;
                this.tabFlag.Text = EnumHelper.FlagDescriptions[flag];
            }
        }
        #region Public
        public void Initialize()
        {
            // Flag forms must exist before a flagged document is selected below.
            InitializeFlags();
            // With AutoSelectSingleDocument on and exactly one document, it is opened and the user
            // lands on its parcel list.
            if (this.AutoSelectSingleDocument && this.Documents.Count == 1)
            {
                this.Documents[0].Selected = true;
                var doc = this.SelectDocument();
                // EnsureParcelTab runs before and after the tab switch with completion handling
                // off, so a document that is already complete is shown rather than closed.
                this.EnsureParcelTab(doc, false);
                this.tabs.SelectedIndex = 1;
                this.EnsureParcelTab(doc, false);
            }
        }
        protected void InitializeFlags ()
        {
            this.Flags = new Dictionary<enumCustomerVisitDocumentFlag, XmlRenderControl>();
            // Flag forms are built once from the distinct flags on the loaded documents, so this
            // must run after the documents are added. With no flags, the flag tab (index 3) is
            // removed.
            this.Documents.Where<CollectionDocument>(p => p.Flag != enumCustomerVisitDocumentFlag.None).Select(p => p.Flag).Distinct().ForEach(p =>
            {
                // Each form is built from an embedded XML definition whose name puts the flag's
                // enum name inside a fixed prefix and suffix.
                Flags.Add(p, new XmlRenderControl(StyleManager.GetXmlRenderDocument("ZenroLin.Mobile.WorkItems.Flags." + p.ToString() + ".xml"), string.Empty));
            });
            this.Flags.ForEach(p =>
                {
                    // Every form goes on the same tab; ShowFlag decides which one is visible.
                    this.tabFlag.Controls.Add(p.Value);
                });
            if(this.Flags.Count == 0)
            {
                this.tabs.TabPages.RemoveAt(3);
                // The selection is reset to the documents tab once the flag page is gone.
                this.tabs.SelectedIndex = 0;
            }


            #region Xml Definitions
            if (!String.IsNullOrEmpty(this.ProductInfoXml))
            {
                // A product info form takes 30 more scaled pixels at the top of the entry panel,
                // and the quantity box is moved down by the same amount.
                this.pnlParcelsHeightDefault += 30;
                this.txtParcelQuantity.Top += Convert.ToInt32(Math.Round((30f * this.GetYScaleFactor())));
                this.pnlParcels.Height = Convert.ToInt32(Math.Round(pnlParcelsHeightDefault.ToFloat() * this.GetYScaleFactor()));
                // The form starts disabled. It is enabled when a line is opened for editing or a
                // new product is added.
                productInfo = new XmlRenderControl(StyleManager.GetXmlRenderDocument(ProductInfoXml), string.Empty);
                productInfo.Dock = DockStyle.Top;
                productInfo.Enabled = false;
                this.pnlParcels.Controls.Add(productInfo);
            }
            #endregion
        }
        void Clear()
        {
            // Runs after a line is recorded. OKParcel copies the product info values onto the line
            // before this reset.
            this.lstParcels.ClearSelection();
            if (this.productInfo != null)
            {
                this.productInfo.Enabled = false;
                this.productInfo.ResetValues();
            }
        }
        #endregion
        void btnOKParcel_Click(object sender, EventArgs e)
        {
            // The quantity box is hidden first. OKParcel shows it again only after a reason is
            // confirmed.
            toggleParcelQuantity(false);
            if (!ReadOnly)
                OKParcel(false,false);
        }
        void mnuRemoveParcel_Click(object sender, EventArgs e)
        {

            // Added lines, or any line when no reason is needed, are removed by key. This drops
            // every line sharing that key from the document.
            if (SelectedParcel.Added || this.NoReasonOnRemove)
            {
                // The whole key entry goes, so every line sharing that key leaves the document.
                // EnsureParcelTab then refreshes the count without closing the document.
                SelectedDocument.Products.Remove(SelectedParcel.Key);
                lstParcels.Items.Remove(SelectedParcel);
                EnsureParcelTab(null, false);
            }
            else
            {
                // The loop only checks that something is selected. It enters reason mode once and
                // hides entry controls until OK or Cancel.
                foreach (var selectedIndex in lstParcels.SelectedIndices)
                {
                    // OKParcel reads this flag to ask for a supervisor on planned documents and to
                    // zero the collected total. It stays set until EditSelectedParcel clears it.
                    this.removeParcelMode = true;
                    lblParcel.Visible = txtParcelNumber.Visible = false;
                    IsDirty = true;
                    btnOKParcel.Enabled = true;

                    btnOKParcel.Text = "OK";
                    btnCancelParcel.Visible = cboEndorseReason.Visible = true;

                    // Each assignment in the chain yields false. The list is disabled, the number
                    // box and clear button are hidden, and the quantity box is hidden too.
                    this.toggleParcelQuantity(lstParcels.Enabled = txtParcelNumber.Visible = btnClearParcel.Visible = false);
                    break;
                }
            }
        }
        void btnSelectParcel_Click(object sender, EventArgs e)
        {
            // Putting the key into the box triggers SelectParcel through TextChanged. Select
            // therefore collects the matching line just as a scan would, except in scan-only add
            // mode.
            if (!ReadOnly && SelectedParcel != null)
                txtParcelNumber.Text = SelectedParcel.Key;
        }
        void btnCancelParcel_Click(object sender, EventArgs e)
        {
            // Cancel ends a pending shortfall or removal reason: the reason controls go away, and
            // the list and entry controls come back.
            toggleParcelQuantity(false);
            if (!ReadOnly)
            {
                lstParcels.ClearSelection();
                btnCancelParcel.Visible = cboEndorseReason.Visible = false;
                lstParcels.Enabled = txtParcelNumber.Visible = btnClearParcel.Visible = true;
                if (SelectedParcel != null)
                {
                    // The line's product info, collected quantity and reason are cleared, and the
                    // document total is recomputed from every line.
                    SelectedParcel.ProductInfo = null;
                    SelectedParcel.QuantityCollected = 0;
                    SelectedParcel.StatusCode = string.Empty;
                    SelectedDocument.Collected = SelectedDocument.Products.AllProductLines().Sum(p => p.TotalCollected);
                }
            }
        }
        void contextParcels_Popup(object sender, EventArgs e)
        {
            if (!ReadOnly)
            {
                // Remove is offered only with a selection and when PreventRemove is off.
                this.btnSelectParcel.Enabled = this.mnuRemoveParcel.Enabled = lstParcels.SelectedIndices.Count >= 1;
                this.mnuRemoveParcel.Enabled = !this.PreventRemove && this.btnSelectParcel.Enabled;
            }
        }
        /// <summary>
        /// Records the entry on the selected document. With all set, the chosen line is collected
        /// in full, as scan matches do; otherwise the quantity box decides between shortfall and
        /// complete. It returns false when the entry is empty or a reason is missing. It returns
        /// true on early exits, such as a shortfall awaiting its reason, or when no document is
        /// selected. Otherwise it returns whether the document now shows as complete.
        /// </summary>
        bool OKParcel(bool all, bool isvalid)
        {
            // This applies only to the literal test text on one client ID. The user can then
            // replay the typed text through scanner_BarcodeRead as if it had been scanned.
            if (txtParcelNumber.Text == "TestBC" && (ZenroLin.Mobile.Core.GlobalData.ClientID == 17))
            {
                DialogResult choice;
                choice = ZenroLin.Mobile.Core.MessageBox.Show("Would you like to test the barcode scanner?", MessageBoxButtons.YesNo);
                if (choice == DialogResult.Yes)
                {
                    BarcodeReadEventArgs eb = new Devices.Scanners.BarcodeReadEventArgs();
                    eb.Text = txtParcelNumber.Text;
                    scanner_BarcodeRead(null, eb);
                }
            }

            // An empty entry with nothing selected is rejected and the box turns pink, unless the
            // caller passed isvalid. Every other path resets the colour to white first.
            if (!isvalid && txtParcelNumber.Visible && lstParcels.SelectedIndices.Count == 0 && string.IsNullOrEmpty(txtParcelNumber.Text))
            {
                txtParcelNumber.BackColor = Color.Pink;
                return false;
            }
            txtParcelNumber.BackColor = Color.White;
            // With no selected document, nothing is recorded and true is returned at the end.
            CollectionDocument doc = SelectedDocument;
            if (doc != null)
            {

                // The selected row is the line being confirmed. It is null when nothing is
                // selected, as when a new code is typed.
                var par = lstParcels.GetSelectedListViewItem<CollectionProduct>();
               if (par != null && productInfo != null)
                    par.ProductInfo = Convert.ToString(productInfo.GetValuesXml());
                // A visible reason list means the previous OK stopped at a shortfall, or Remove
                // entered reason mode. This OK finishes that line.
                if (cboEndorseReason.Visible)
                {
                    // With no reason picked, the list turns pink and the entry stays open.
                    if (cboEndorseReason.SelectedComboBoxItem() == null)
                    {
                        cboEndorseReason.BackColor = Color.Pink;
                        return false;
                    }
                    else
                    {
                        bool mayProceed = true;
                        // Removing a parcel with a reason asks for a supervisor only on planned
                        // documents. Shortfall reasons never prompt.
                        if (removeParcelMode)
                            if (!SelectedDocument.UnknownOrder && !SelectedDocument.Added)
                                if (this.SupervisorAuthorization)
                                {
                                    var fm = new SupervisorAuthorization();
                                    if (fm.ShowDialog() == DialogResult.OK)
                                    {
                                        mayProceed = true;
                                    }
                                    else
                                    {
                                        mayProceed = false;
                                    }
                                }
                                else
                                    mayProceed = true;
                        if (mayProceed)
                        {
                            cboEndorseReason.BackColor = Color.White;
                            // The reason's value becomes the line's status code. A line added on
                            // the device also takes the quantity box value as its new ordered
                            // quantity.
                            par.StatusCode = cboEndorseReason.SelectedComboBoxItem().Value;
                            if (par.Added)
                                par.QuantityOrdered = Convert.ToInt32(this.txtParcelQuantity.Value);
                            // In remove mode any collected total is zeroed, so the reason alone
                            // describes the line.
                            if (removeParcelMode)
                            {
                                if (par.TotalCollected > 0)
                                    par.TotalCollected = 0;
                            }
                            // The line and document are already stored, so AddParcel and
                            // AddDocument only reselect them before EnsureParcelTab checks for
                            // completion.
                            AddParcel(par, true);
                            btnCancelParcel.Visible = cboEndorseReason.Visible = false;
                            toggleParcelQuantity(lstParcels.Enabled = txtParcelNumber.Visible = true);
                            txtParcelNumber.Text = "";
                            AutoFocus();
                            AddDocument(doc, true);
                            EnsureParcelTab(doc, true);
                        }
                    }
                }
                else
                {
                    bool mayProceed = false;
                        
                    // A supervisor is asked only for a single-line entry on a planned document,
                    // when the quantity typed differs from the ordered quantity. Bulk collection
                    // (all) and added or unknown-order documents never prompt.
                    if (this.SupervisorAuthorization && !all && !SelectedDocument.UnknownOrder && !SelectedDocument.Added && txtParcelQuantity.Value != par.QuantityOrdered)
                    {
                        var fm = new SupervisorAuthorization();
                        if (fm.ShowDialog() == DialogResult.OK)
                        {
                            mayProceed = true;
                        }
                        else
                        {
                            mayProceed = false;
                        }
                    }
                    else
                        mayProceed = true;
                    if (mayProceed)
                    {
                        // A new line is built only for added documents (type 3) or in "Add" mode,
                        // and only from non-empty text. It starts with an ordered quantity equal
                        // to the value entered.
                        if (par == null)
                        {
                            if (doc.DocumentType == 3 || btnOKParcel.Text == "Add")
                            {
                                if (!String.IsNullOrEmpty(txtParcelNumber.Text))
                                {
                                    par = new CollectionProduct();
                                    par.Added = true;
                                    par.ProductCode = txtParcelNumber.Text;
                                    par.ProductBarCode = txtParcelNumber.Text;
                                    par.QuantityOrdered = (int)txtParcelQuantity.Value;

                                }
                            }
                        }
                        // Nothing was selected and nothing could be built from the typed text, so
                        // there is no line to record.
                        if (par == null)
                            return true;
                        //if parcel has just been added this will lookup attributes from the product list and should override the added product settings
                        if (LookupAddedProducts && LookupProducts != null && LookupProducts.ContainsKey(txtParcelNumber.Text))
                        {
                            // The lookup entry is keyed by the typed text. Its first value
                            // replaces the code and its second value becomes the description.
                            var item = LookupProducts[txtParcelNumber.Text];
                            par.ProductCode = item[0];
                            par.ProductDescription = item[1];
                        }
                        else if (LookupAddedProducts && OnlyLookupProducts
                            && (LookupProducts != null
                                && !LookupProducts.ContainsKey(txtParcelNumber.Text)
                                && !lstParcels.HasListViewItem<CollectionProduct>(txtParcelNumber.Text)
                                ))
                        {
                            // The code is in neither the lookup list nor the current rows, so
                            // nothing is recorded. The entry controls are left as they were.
                            par = null;
                            return true;
                        }
                        if (all)
                        {
                            // Bulk or matched collection takes the full ordered quantity and
                            // clears any earlier reason.
                            par.QuantityCollected = par.QuantityOrdered;
                            par.StatusCode = string.Empty;
                        }
                        else
                        {
                            // A quantity below the ordered one is a shortfall. It is stored as
                            // AdditionalCollected with QuantityCollected at 0, and the reason
                            // combo is shown. For example, ordered 5 and entered 3 gives collected
                            // 0 and additional 3. The line is finished on the next OK, once a
                            // reason is picked.
                            if (txtParcelQuantity.Value < par.QuantityOrdered)
                            {
                                par.QuantityCollected = 0;
                                par.AdditionalCollected = (int)txtParcelQuantity.Value;
                                btnCancelParcel.Visible = cboEndorseReason.Visible = true;

                                // The chain yields false, so the label, number box, clear button
                                // and quantity box are hidden. Only the reason list and the
                                // buttons remain.
                                toggleParcelQuantity(lblParcel.Visible = txtParcelNumber.Visible = btnClearParcel.Visible = false);

                                btnOKParcel.Enabled = btnCancelParcel.Enabled = true;
                                // The list is disabled so that the selection, and with it the line
                                // awaiting a reason, cannot change.
                                lstParcels.Enabled = false;
                                return true;

                            }
                            //Complete
                            par.QuantityCollected = par.QuantityOrdered;
                            // A full or larger quantity marks the line complete and keeps any
                            // surplus apart. For example, ordered 5 and entered 7 gives collected
                            // 5 and additional 2.
                            par.AdditionalCollected = (int)txtParcelQuantity.Value - par.QuantityCollected;
                        }
                        AddParcel(par, true);
                        // Product info is copied here, before Clear below resets the form.
                        if (par != null && productInfo != null)
                            par.ProductInfo = Convert.ToString(productInfo.GetValuesXml());
                        txtParcelNumber.Text = "";
                        this.Clear();
                        AutoFocus();
                        AddDocument(doc, true);
                        // The label now counts against the document's order rather than the
                        // quantity box.
                        int qo = SelectedDocument.Ordered;
                        int qa = SelectedDocument.Products.AllProductLines().CountQuantityCollected();
                        this.lblParcelCount.Text = string.Format("{0} of {1}", qa, qo);
                        EnsureParcelTab(doc, true);
                        
                        // After a new line is added, the quantity returns to 1 for the next entry.
                        if (par.Added)
                        {
                            this.txtParcelQuantity.ReadOnly = !this.PreventRemove;
                            this.txtParcelQuantity.SetValue(1);
                            
                            
                        }

                    }
                }
                // Every path that reaches this point puts the number box back and disables the
                // quantity box, unless add/edit is allowed. That includes a reason step that the
                // supervisor refused.
                lblParcel.Text = "";
                lblParcel.Visible = false;
                txtParcelNumber.Visible = true;
                txtParcelQuantity.Enabled = false;
                btnClearParcel.Visible = true;
                IsDirty = true;
                // With add/edit allowed, the button becomes Add, so OKParcel may build a new line
                // from the next typed code on any document type.
                if (this.AllowAddEditParcels)
                {
                    btnOKParcel.Text = "Add";
                    btnOKParcel.Enabled = true;
                    txtParcelQuantity.Enabled = true;
                }
                else
                {
                    btnOKParcel.Text = "OK";
                    btnOKParcel.Enabled = false;
                }
                
                this.txtParcelQuantity.ReadOnly = !this.PreventRemove;
                // Collected is always recomputed from every product line, never incremented, so
                // repeated OKs cannot count twice.
                doc.Collected = doc.Products.AllProductLines().Sum(p => p.TotalCollected);
                if (par != null)
                {
                    // Lines that are complete or carry a reason are removed and added again. This
                    // moves them to the end of the list, so open lines stay at the top.
                    if (par.QuantityCollected == par.QuantityOrdered || !string.IsNullOrEmpty(par.StatusCode))
                    {
                        this.lstParcels.Items.Remove(par);
                        this.lstParcels.Items.Add(par);
                    }
                }
                // The combo is put behind the text box again. mnuAddNewProduct_Click brings it
                // forward for the next pick.
                if (cboProductCodes != null)
                {
                    cboProductCodes.SendToBack();
                }
                // The return value tells the caller whether the document now counts as complete,
                // as shown by the status icon that EnsureParcelTab set.
                return picStatusComplete.Visible;
            }
            return true;
        }
        private bool removeParcelMode;
        /// <summary>
        /// Brings the parcel tab in line with a document and decides where the user goes next. A
        /// null doc falls back to the selected document. If there is still none, the parcel tab is
        /// cleared and the documents tab is shown. It returns false when it has sent the user to
        /// the customer or flag tab, or has handled a flagged document that is complete. Callers
        /// such as EditSelectedDocument only switch to the parcel tab when it returns true.
        /// </summary>
        bool EnsureParcelTab(CollectionDocument doc, bool selectDocumentsWhenComplete)
        {
            if (doc == null)
                doc = SelectedDocument;
            lblParcel.Visible = false;
            // The entry controls are reset to their idle state before the document is examined.
            if (!this.AllowAddEditParcels)
                btnOKParcel.Text = "OK";
            else
            {
                btnOKParcel.Text = "Add";
                this.txtParcelQuantity.Enabled = true;
            }
            this.txtParcelQuantity.ReadOnly = !this.PreventRemove;
            cboEndorseReason.Visible = false;
            btnClearParcel.Visible = true;
            if (doc == null)
            {
                // Emptying the title keeps the parcel tab closed until another document is opened.
                tabParcels.Text = txtDocumentNumber.Text = "";
                lstDocuments.ClearSelection();
                tabs.SelectedIndex = 0;
                return true;
            }
            int qo = SelectedDocument.Ordered;
            int qa = SelectedDocument.Products.AllProductLines().CountQuantityCollected();

            // In scan-only add mode, the Add New parcel menu is removed because scans add lines
            // themselves. Outside that mode, the item is put back when add/edit is allowed.
            if(this.AllowScanOnlyAddParcels)
                this.contextParcels.MenuItems.Remove(this.mnuAddNewProduct);
            else if(this.AllowAddEditParcels && !this.contextParcels.MenuItems.Contains(this.mnuAddNewProduct))
                this.contextParcels.MenuItems.Add(this.mnuAddNewProduct);

            lblParcelCount.Text = string.Format("{0} of {1}", qa, qo);
            // Restores the full range that EditSelectedParcel may have lowered under
            // PreventIncrease.
            this.txtParcelQuantity.Maximum = 100000;
            // ProductsValid decides completeness, and the two status icons always show opposite
            // states.
            picStatusComplete.Visible = doc.ProductsValid();
            picStatusIncomplete.Visible = !picStatusComplete.Visible;
            #region Complete document
            if (doc.Flag == enumCustomerVisitDocumentFlag.None)
            {
                // An added document with no delivery customer is blocked here while
                // SpecifyCustomerForAdhoc is on. The user is sent to the customer tab, index 2,
                // and false is returned before any completion logic runs.
                if (doc.Added && doc.AdhocDeliveryCustomer == null && this.SpecifyCustomerForAdhoc)
                {
                    ZenroLin.Mobile.Core.MessageBox.Show(string.Format("Please select a delivery customer for document '{0}' and click OK.", doc.Text));
                    this.tabs.TabPages[2].Text = "Dest";
                    this.tabs.SelectedIndex = 2;
                    return false;
                }
                // Only an unflagged document that is complete and not an unknown order is closed
                // here, and only when the caller asked for it. Closing stamps the completion time
                // in UTC. The GPS position is kept only when the fix is valid, so an invalid fix
                // leaves Longitude and Latitude untouched.
                if (picStatusComplete.Visible
                        && selectDocumentsWhenComplete && !doc.UnknownOrder)
                {
                    StyleConfig.PlaySound("DoneScanningAlert", true);
                    Thread.Sleep(50);
                    // The parcel tab is emptied and its title cleared, so it cannot be reopened
                    // until another document is selected.
                    this.lstParcels.Items.Clear();
                    this.picStatusComplete.Visible = false;
                    this.picStatusIncomplete.Visible = true;
                    this.tabParcels.Text = "";
                    txtParcelQuantity.SetValue(1);
                    doc.DateCompleted = DateTime.Now.ToUniversalTime();
                    GPSUtil.Current.Ensure();
                    if (GPSUtil.Current.LocationValid)
                    {
                        doc.Longitude = GPSUtil.Current.Longitude;
                        doc.Latitude = GPSUtil.Current.Latitude;
                    }
                    lstDocuments.ClearSelection();
                    this.txtDocumentNumber.Text = "";
                    tabs.SelectedIndex = 0;
                    AutoFocus();
                    return true;
                }
            }
            #endregion
            #region Flag
            else
            {
                // A flagged document completes only once its flag form passes IsValid. Then the
                // form values, the UTC time and the GPS position, when valid, are copied onto the
                // document. Otherwise the user is kept on the flag tab, index 3. Both paths return
                // false, so the caller does not move to the parcel tab.
                if (picStatusComplete.Visible
                            && selectDocumentsWhenComplete)
                {
                    // Flags must contain the document's flag. The IsValid result of its form
                    // decides whether the document can close.
                    if (Flags[doc.Flag].IsValid())
                    {
                        doc.WorkItemValues = this.Flags[doc.Flag].Values;
                        doc.DateCompleted = DateTime.Now.ToUniversalTime();
                        GPSUtil.Current.Ensure();
                        if (GPSUtil.Current.LocationValid)
                        {
                            doc.Longitude = GPSUtil.Current.Longitude;
                            doc.Latitude = GPSUtil.Current.Latitude;
                        }
                        tabs.SelectedIndex = 0;
                    }
                    else
                        tabs.SelectedIndex = 3;
                    AutoFocus();
                    return false;


                }
            }
            #endregion
            return true;
        }
        void tabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The parcel tab cannot be entered without an open document; its empty title marks
            // that state.
            if (tabParcels.Text == "" && tabs.SelectedIndex == 1)
                tabs.SelectedIndex = 0;
        }
        void AutoFocus()
        {
            // The flag tab has no entry box, so focus is left where it is.
            if (tabs.SelectedIndex == 0)
                txtDocumentNumber.TryFocus();
            else if (tabs.SelectedIndex == 1)
                txtParcelNumber.TryFocus();
            else if (tabs.SelectedIndex == 2)
                autoCompleteTextBox1.TryFocus();
        }
        void contextMenu1_Popup(object sender, EventArgs e)
        {
            if (!ReadOnly)
            {
                // Select needs a selected document, and Remove also needs PreventRemove to be off.
                mnuEdit.Enabled = lstDocuments.SelectedIndices.Count >= 1;
                this.mnuRemove.Enabled = !this.PreventRemove && this.mnuEdit.Enabled;
            }
        }
        #region KeyDown
        /// <summary>
        /// Scans are routed by the active tab. Tab 0 matches documents. Tab 1 matches parcels, but
        /// only while the parcel text box is visible, so scans made during reason or edit entry are
        /// ignored. Other tabs ignore scans. A read-only control ignores every scan, but the active
        /// alert is still stopped.
        /// </summary>
        void scanner_BarcodeRead(object sender, BarcodeReadEventArgs e)
        {
            // The reader raises this on its own thread; the tabs and lists are the UI's.
            if (this.InvokeRequired)
            {
                // The same handler is queued on the UI thread with the original arguments, and
                // this call ends.
                this.BeginInvoke(new Action<object, BarcodeReadEventArgs>(scanner_BarcodeRead), new object[] { sender, e });
                return;
            }
            if (!ReadOnly)
            {
                if (tabs.SelectedIndex == 0)
                {
                    // A scan that matches neither a document nor a product inside one plays the
                    // error sound.
                    if (!SelectDocument(e.Text))
                        StyleConfig.PlaySound("ScannerError", true);
                }
                else if (tabs.SelectedIndex == 1 && this.txtParcelNumber.Visible)
                {
                    // True when the scan matched a line or was taken as a scan-only addition.
                    bool b = SelectParcel(e.Text);
                    // On an added document (type 3) that allows add/edit, an unknown code is put
                    // into the text box so the user can confirm it as a new line, unless
                    // SelectUnknownProducts is on.
                    if (!b && this.SelectedDocument.DocumentType == 3 && this.AllowAddEditParcels && !this.SelectUnknownProducts)
                    {
                        txtParcelNumber.Text = e.Text;
                    }
                    else if (!b && this.SelectUnknownProducts && SelectedDocument != null)
                    {
                        StyleConfig.PlaySound("MessageAlert", true);
                        var fm = new SelectUnkown();
                        // Only lines with no barcode, or with the "$scan$" barcode, are offered as
                        // matches for an unknown scan, sorted by product code.
                        var products = SelectedDocument.Products.AllProductLines().Where(p => string.IsNullOrEmpty(p.ProductBarCode) || p.ProductBarCode == "$scan$").OrderBy(p => p.ProductCode);
                        fm.Products = new List<CollectionProduct>(products);
                        // Reasons come from the lookup group named by
                        // RemoveUnknownProductGroupName.
                        fm.cboEndorseReason.PopulateFromLookupItems(this.RemoveUnknownProductGroupName);
                        // Cancelling the form records nothing.
                        if (fm.ShowDialog() == DialogResult.OK)
                        {
                            // This uses the same shortfall and surplus split as manual entry. Less
                            // than ordered stores the amount as additional with the chosen reason.
                            // Otherwise the line is complete and the surplus is stored as
                            // additional.
                            if (fm.Quantity < fm.SelectedProduct.QuantityOrdered)
                            {
                                fm.SelectedProduct.QuantityCollected = 0;
                                fm.SelectedProduct.AdditionalCollected = fm.Quantity;
                                fm.SelectedProduct.StatusCode = fm.cboEndorseReason.SelectedComboBoxItem().Value;
                            }
                            else
                            {
                                fm.SelectedProduct.QuantityCollected = fm.SelectedProduct.QuantityOrdered;
                                fm.SelectedProduct.AdditionalCollected = fm.Quantity - fm.SelectedProduct.QuantityCollected;
                            }
                            StyleConfig.PlaySound("NewDataAlert", true);
                        }
                    }
                    else if (!b)
                    {
                        // Any other unmatched scan only plays the error sound.
                        StyleConfig.PlaySound("ScannerError", true);
                    }
                }
            }
            // Runs for every scan, whether or not it was used.
            Alert.StopActiveAlert();
        }
        void txtDocumentNumber_TextChanged(object sender, EventArgs e)
        {
            // Each change is matched at once, so typing a full document number opens that document
            // without pressing OK.
            SelectDocument(txtDocumentNumber.Text);
            Alert.StopActiveAlert();
        }
        void txtParcelNumber_TextChanged(object sender, EventArgs e)
        {
            // In scan-only add mode every keystroke would otherwise add a line, so per-keystroke
            // matching is skipped there.
            if(!this.AllowScanOnlyAddParcels)
                SelectParcel(txtParcelNumber.Text);
            Alert.StopActiveAlert();
        }
        /// <summary>
        /// Returns true when a scan or typed code resolved to a line, or when it was taken as a
        /// scan-only addition. While a product info form exists, it only opens the selected line
        /// for editing and returns false, even when the code matches a line.
        /// </summary>
        bool SelectParcel(string number)
        {
            try
            {
                #region Select line
                var par = lstParcels.GetListViewItem<CollectionProduct>(number);
                if (this.productInfo != null)
                {
                    if (lstParcels.SelectedIndices.Count > 0 && productInfo != null)
                    {
                        productInfo.Enabled = true;
                        // Saved product info is XML text and is parsed back into the form. A line
                        // with none resets the form instead of keeping the previous line's values.
                        if(!string.IsNullOrEmpty(SelectedParcel.ProductInfo))
                            productInfo.SetValuesXml(XElement.Parse(SelectedParcel.ProductInfo));
                        else
                            productInfo.ResetValues();
                    }
                    // EditSelectedParcel does nothing when no row is selected.
                    this.EditSelectedParcel();
                    return false;
                }
                // A matching line is collected in full straight away, the same path as "Select
                // All" for one line.
                if (par != null)
                {
                    par.Selected = true;
                    // With all set, OKParcel takes the ordered quantity, with no supervisor prompt
                    // and no shortfall.
                    OKParcel(true, false);
                    return true;
                }
                else if(AllowScanOnlyAddParcels)
                {
                    // Setting the text raises TextChanged, but per-keystroke matching is off in
                    // this mode. Only the OKParcel call below records the line.
                    txtParcelNumber.Text = number;
                    OKParcel(false, false);
                    return true;
                }
                #endregion
                return false;
            }
            catch (Exception ex)
            {
                ex.HandleException();
                return false;
            }
        }
        /// <summary>
        /// A number is matched first as a document. Otherwise it is matched as a product key inside
        /// any document. The first such document is opened, and its first line that is not yet
        /// valid is collected in full. Returns false only when neither matches.
        /// </summary>
        bool SelectDocument(string number)
        {
            try
            {
                #region Select Document
                var doc = lstDocuments.GetListViewItem<CollectionDocument>(number);
                if (doc != null)
                {
                    #region found document now select
                    doc.Selected = true;
                    // EditSelectedDocument loads the document and decides which tab to show.
                    EditSelectedDocument();
                    #endregion
                    return true;
                }
                else
                {
                    #region not found find part
                    // Documents are searched in list order, and the first whose product map has
                    // the number as a key is used.
                    var p = this.Documents.Cast<CollectionDocument>().Where(d => d.Products.ContainsKey(number)).FirstOrDefault();
                    if (p != null)
                    {
                        p.Selected = true;
                        this.EditSelectedDocument();
                        // Only the first line that is not yet valid is collected. When all are
                        // valid, the document is still opened and true is returned.
                        var line = p.Products[number].Where(l => !l.LineValid).FirstOrDefault();
                        if (line != null)
                        {
                            line.Selected = true;
                            this.OKParcel(true, false);
                        }
                        return true;
                    }
                    return false;
                    #endregion
                }
                #endregion
            }
            catch (Exception ex)
            {
                ex.HandleException();
                return false;
            }
        }
        #endregion
        void mnuEdit_Click(object sender, EventArgs e)
        {
            EditSelectedDocument();
        }
        void EditSelectedDocument()
        {
            if (SelectedDocument != null)
            {
                try
                {
                    // Minimum and Maximum are widened before Value is set, because NumericUpDown
                    // throws when Value is outside its range. An order of 0 lowers the minimum to
                    // 0.
                    if (SelectedDocument.Ordered == 0)
                        this.txtQuantity.Minimum = 0;
                    else
                        this.txtQuantity.Minimum = 1;
                    if (SelectedDocument.Ordered > this.txtQuantity.Maximum)
                        this.txtQuantity.Maximum = SelectedDocument.Ordered;
                    if (SelectedDocument.Ordered < this.txtQuantity.Minimum)
                        this.txtQuantity.Minimum = SelectedDocument.Ordered;
                    this.txtQuantity.Value = SelectedDocument.Ordered;
                    // The parcel title and header follow the document. The header fallback here is
                    // "Scan" plus the product name, without the plural s that SelectDocument adds.
                    tabParcels.Text = SelectedDocument.Text;
                    lblParcelHeader.Text = (String.IsNullOrEmpty(SelectedDocument.WorkItemDescription)) ? "Scan " + AppConfig.ProductName : SelectedDocument.WorkItemDescription;
                    pnlAddDocument.Visible = true;
                    // The parcel tab opens only when EnsureParcelTab did not divert to the
                    // customer or flag tab.
                    if (EnsureParcelTab(SelectDocument(), false))
                    {
                        tabs.SelectedIndex = 1;
                        this.txtParcelNumber.Text = "";
                        this.AutoFocus();
                    }
                    // An added document without a customer ends on the customer tab, even when the
                    // parcel tab was just opened.
                    if (SelectedDocument.Added && SpecifyCustomerForAdhoc)
                    {
                        this.tabs.TabPages[2].Text = "Dest";
                        if (SelectedDocument.AdhocDeliveryCustomer == null)
                            this.tabs.SelectedIndex = 2;
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleException();
                }
            }
        }
        void mnuAdd_Click(object sender, EventArgs e)
        {
            // Leaves any open document: the title is emptied and the selection cleared. The parcel
            // tab is therefore closed, and the entry panel is ready for a new number with quantity
            // 1.
            tabParcels.Text = "";
            lstDocuments.ClearSelection();
            txtDocumentNumber.Text = "";
            txtQuantity.Value = 1;
            txtDocumentNumber.Enabled = pnlAddDocument.Visible = true;
            if (productInfo != null)
            {
                productInfo.Enabled = true;
                productInfo.ResetValues();
            }
            AutoFocus();
        }
        void mnuRemove_Click(object sender, EventArgs e)
        {
            if (SelectedDocument != null)
            {
                // A supervisor OK is needed only when SupervisorAuthorization is set.
                bool mayRemove = false;
                if (this.SupervisorAuthorization)
                {
                    var fm = new SupervisorAuthorization();
                    if (fm.ShowDialog() == DialogResult.OK)
                    {
                        mayRemove = true;
                    }
                    else
                    {
                        mayRemove = false;
                    }
                }
                else
                    mayRemove = true;
                if (mayRemove)
                {
                    // A document added on the device is removed outright, because there is nothing
                    // to report against it.
                    if (SelectedDocument.Added)
                    {
                        Documents.Remove(SelectedDocument);
                        lstDocuments.ClearSelection();
                        EnsureParcelTab(null, false);
                    }
                    else if (DataAccess.ExecuteScalar<int>(string.Format(QueryHelper.LookupItems_Select_Count, (RemoveDocumentGroupName ?? string.Empty).Replace("'", "''"))) > 0)
                    {
                        var fm = new WorkItemRejectLookupItems();
                        fm.GroupName = RemoveDocumentGroupName;
                        fm.Text = string.Format("Remove {0}", SelectedDocument.Text);
                        if (fm.ShowDialog() == DialogResult.OK)
                        {
                            // The document stays in the list with the reject code as its status.
                            // Every line's collected quantity is zeroed, and the total is
                            // recomputed.
                            SelectedDocument.DocumentStatus = fm.RejectCode;
                            foreach (var product in SelectedDocument.Products.AllProductLines())
                                product.QuantityCollected = 0;
                            AddDocument(SelectedDocument, true);
                            tabParcels.Text = txtDocumentNumber.Text = "";
                            tabs.SelectedIndex = 0;
                            SelectedDocument.Collected = SelectedDocument.Products.AllProductLines().Sum(p => p.TotalCollected);
                        }
                    }
                    // Set once removal is authorized, even if no reason was then chosen.
                    IsDirty = true;
                }
            }
        }
        #endregion
        void btnClear_Click(object sender, EventArgs e)
        {
            // Clearing raises TextChanged, so the empty text is matched like any other number.
            txtDocumentNumber.Text = "";
        }
        void btnClearParcel_Click(object sender, EventArgs e)
        {
            // Hides the quantity box that an edit opened, then clears the code.
            this.toggleParcelQuantity(false);
            txtParcelNumber.Text = "";
        }
        public void RemoveHandlers()
        {
            // Only the event is detached; ScannerEnable is left as the constructor set it.
            if (scanner != null)
                scanner.BarcodeRead -= scanner_BarcodeRead;
        }
        /// <summary>
        /// When set, Select All on parcels needs a supervisor OK first.
        /// </summary>
        public bool SupervisorAuthorizationSelectAll { get; set; }
        private void mnuSelectAll_Click(object sender, System.EventArgs e)
        {
            if (SupervisorAuthorizationSelectAll)
            {
                var fm = new SupervisorAuthorization();
                if (fm.ShowDialog() != DialogResult.OK)
                    return;
            }
            // Only rows showing image 0 are touched. Each one is switched to image 1 and marked
            // fully collected.
            lstParcels.Items.Where(p => p.ImageIndex == 0).Cast<CollectionProduct>().ForEach(p =>
            {
                p.ImageIndex = 1;
                p.QuantityCollected = p.QuantityOrdered;
            });
            // After the lines are marked, the selection and product info form are reset and the
            // total is recomputed from every line. EnsureParcelTab may then close the now complete
            // document.
            this.Clear();
            var doc = SelectedDocument;
            doc.Collected = doc.Products.AllProductLines().Sum(p => p.TotalCollected);
            EnsureParcelTab(doc, true);
        }
        private void lstParcels_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Applies only with ShowProductDescriptionAsHeader on. The header shows the selected
            // line's description, or "Scan" and the product name when nothing is selected.
            if (AppConfig.ShowProductDescriptionAsHeader)
            {
                lblParcelHeader.Text = lstParcels.SelectedIndices.Count > 0 ?
                    this.SelectedParcel.ProductDescription :
                    "Scan " + AppConfig.ProductName;
            }
        }

        private void btnFlagOK_Click(object sender, EventArgs e)
        {
            // On the flag tab, OK leads to OKParcel with all set, the same as OK on the parcel
            // tab.
            if (!ReadOnly)
                OK(false);
        }
        private void mnuEditParcel_Click(object sender, EventArgs e)
        {
            EditSelectedParcel();
        }
        void EditSelectedParcel()
        {
            // Opens the selected line for a quantity change. The label shows the line in place of
            // the number box, and the next OK goes through the single-line path of OKParcel, where
            // a lower quantity asks for a reason. Nothing happens when no line is selected.
            if (SelectedParcel != null)
            {

                this.toggleParcelQuantity(true);
                this.removeParcelMode = false;
                this.txtParcelQuantity.Enabled = true;
                lblParcel.Text = SelectedParcel.Text;
                lblParcel.Visible = true;
                txtParcelNumber.Visible = false;
                txtQuantity.Enabled = true;
                btnOKParcel.Visible = true;
                btnOKParcel.Text = "OK";
                btnOKParcel.Enabled = true;
                txtParcelQuantity.ReadOnly = !this.PreventRemove;
                
                // Edits start at the ordered quantity, or 1 if none. With PreventIncrease set,
                // that is also the maximum.
                if (this.PreventIncrease)
                    txtParcelQuantity.Maximum = this.SelectedParcel.QuantityOrdered > 0 ? this.SelectedParcel.QuantityOrdered : 1;
                else
                    txtParcelQuantity.Maximum = 100000;
                // For example, a line ordered 4 starts at 4, and with PreventIncrease the maximum
                // is also 4. A line ordered 0 starts at 1.
                txtParcelQuantity.Value = this.SelectedParcel.QuantityOrdered > 0 ? this.SelectedParcel.QuantityOrdered : 1;
                if (this.productInfo != null)
                    productInfo.Enabled = true;
            }
        }
        private void mnuAddNewProduct_Click(object sender, EventArgs e)
        {
            txtParcelQuantity.Enabled = true;
            txtParcelNumber.Visible = true;
            txtParcelNumber.Text = "";
            lblParcel.Visible = false;
            btnOKParcel.Visible = true;
            txtQuantity.Enabled = true;
            // The Add label lets OKParcel build a new line from the typed code, even on documents
            // that are not type 3.
            btnOKParcel.Text = "Add";
            btnOKParcel.Enabled = true;
            // When a product code combo is in use, it is brought over the read-only text box so
            // that a code can be picked.
            if (cboProductCodes != null)
                cboProductCodes.BringToFront();
            if (productInfo != null)
            {
                productInfo.Enabled = true;
                productInfo.ResetValues();
            }
            // Adding a product resets the maximum that an earlier edit may have lowered.
            txtParcelQuantity.Maximum = 100000;
            txtParcelQuantity.Value = 1;
            // No row may stay selected, or OKParcel would treat the entry as that existing line.
            lstParcels.ClearSelection();
        }

        private void btnOKCustomer_Click(object sender, EventArgs e)
        {
            if (!this.ReadOnly)
            {
                // Without a chosen customer, the user is told to pick one and nothing changes.
                if (this.SelectedCustomer == null)
                {
                    ZenroLin.Mobile.Core.MessageBox.Show("Please select a customer.");
                    return;
                }
                // OK is reached only after a customer is chosen, so the document never gets a null
                // destination from here.
                this.OK(true);
            }
        }
        private void autoCompleteTextBox1_Selected(object sender, EventArgs e)
        {
            // The selected item's Tag carries the Customer that LoadCustomers supplied, and its
            // details fill the read-only boxes.
            Customer customer = (Customer)autoCompleteTextBox1.SelectedItem.Tag;
            this.txtName.Text = customer.Name;
            this.txtContactName.Text = customer.ContactName;
            this.txtContactNum.Text = customer.ContactNumber;
            // A customer with no time window shows 08:00 to 17:00.
            if (customer.TimeFrom != null)
                this.txtTimeFrom.Text = customer.TimeFrom.Value.ToString("HH:mm");
            else
                this.txtTimeFrom.Text = "08:00";
            if (customer.TimeTo != null)
                this.txtTimeTo.Text = customer.TimeTo.Value.ToString("HH:mm");
            else
                this.txtTimeTo.Text = "17:00";
            this.SelectedCustomer = customer;
        }
        /// <summary>
        /// Shows and selects a customer without going through the picker, with the same 08:00 to
        /// 17:00 fallback. A later OK on the customer tab attaches that customer to the current
        /// document.
        /// </summary>
        public void DefaultCustomer(Customer customer)
        {
            this.txtName.Text = customer.Name;
            this.txtContactName.Text = customer.ContactName;
            this.txtContactNum.Text = customer.ContactNumber;
            if (customer.TimeFrom != null)
                this.txtTimeFrom.Text = customer.TimeFrom.Value.ToString("HH:mm");
            else
                this.txtTimeFrom.Text = "08:00";
            if (customer.TimeTo != null)
                this.txtTimeTo.Text = customer.TimeTo.Value.ToString("HH:mm");
            else
                this.txtTimeTo.Text = "17:00";
            this.SelectedCustomer = customer;
        }

        private void label1_ParentChanged(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
