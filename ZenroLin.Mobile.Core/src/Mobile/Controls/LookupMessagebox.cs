/*
 * A small popup dialog that lets the user pick one row of a database table from a combo box.
 * Setting ValueField, DisplayField, LookupTable or Filter reloads the list, but only once the
 * first three are all non-empty; the load builds a SELECT from those strings and fills the combo
 * with value/text pairs. The constructor restyles and centers the native window, and OnResize then
 * forces a DPI-scaled fixed size. OK stores the chosen value in SelectedItemValue and closes with
 * DialogResult.OK.
 */
using System;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using Fenriria.Shared.Core;

namespace ZenroLin.Mobile.Controls
{
    public partial class LookupMessagebox : Form
    {
        /// <summary>
        /// coredll.dll and aygshell.dll are Windows CE system libraries, so these calls tie the
        /// form to that platform.
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern uint SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        [DllImport("coredll.dll")]
        public static extern int SetWindowPos(IntPtr hwnd, int hwndInsertAfter, int x, int y, int cx, int cy, uint flags);

        [DllImport("aygshell.dll")]
        private static extern int SHDoneButton(IntPtr hwndRequester, uint dwState);

        /// <summary>
        /// Current autoscale dimensions divided by this give the scale factor, e.g. 192 / 96 = 2.
        /// </summary>
        public const float DefaultDPI = 96.0F;

        #region Private and Internal FIelds

        private readonly int GWL_STYLE = -16;

        private readonly UInt32 WS_CAPTION = 0x00C00000;
        private readonly UInt32 WS_BORDER = 0x00800000;
        private readonly UInt32 WS_POPUP = 0x80000000;
        private readonly UInt32 WS_DLGFRAME = 0x00400000;

        private readonly UInt32 SWP_NOZORDER = 0x0004;
        private readonly UInt32 SHDB_SHOW = 0x0001;
        private readonly UInt32 SHDB_HIDE = 0x0002;
        /// <summary>
        /// These fields are public, so assigning them directly skips the property setters and does
        /// not reload the list.
        /// </summary>
        public string valueField = string.Empty;        //suggest blank
        public string displayField = string.Empty;
        public string lookupTable = string.Empty;

        public string filter;
        private bool centered = true;

        #endregion

        #region ctor
        public LookupMessagebox()
        {
            InitializeComponent();

            // Replaces the whole style word, dropping any other style bits the designer setup
            // produced.
            UInt32 desiredWindowStyle = WS_BORDER | WS_CAPTION | WS_POPUP;
            SetWindowLong(this.Handle, GWL_STYLE, desiredWindowStyle);
            SHDoneButton(this.Handle, ControlBox ? SHDB_SHOW : SHDB_HIDE);
            if (centered)
            {
                CenterWithinScreen();
            }
            BringToFront();
            // Changing the size raises a resize, and OnResize then replaces this size with its own
            // scaled size and position.
            Height = 78;
            Width = 120;
        }
        #endregion

        /// <summary>
        /// Ignores the requested size and always applies 225×97 scaled by DPI. At 192 DPI that
        /// gives 450×194, and with a 480-pixel-wide working area x = (480 − 450) / 2 = 15.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            double xDPI, yDPI;
            SizeF dem = this.CurrentAutoScaleDimensions;
            xDPI = dem.Width / DefaultDPI;
            yDPI = this.CurrentAutoScaleDimensions.Height / DefaultDPI;

            int scaledWidth = 225;
            scaledWidth = Convert.ToInt32(scaledWidth * xDPI);

            int scaledHeight = 97;
            scaledHeight = Convert.ToInt32(scaledHeight * yDPI);

            Rectangle bounds = Screen.PrimaryScreen.WorkingArea;
            int x, y;
            x = (bounds.Width - scaledWidth) / 2;
            y = (Screen.PrimaryScreen.WorkingArea.Height - scaledHeight) / 2;
            // With CenterFormOnScreen off, the form is pinned to the top-left corner.
            if (!centered)
            {
                x = 0; y = 0;   //to disable centering
            }
            // SWP_NOZORDER makes SetWindowPos ignore the insert-after argument, so only position
            // and size change.
            SetWindowPos(this.Handle, 0, x, y, scaledWidth, scaledHeight, SWP_NOZORDER);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Enter and Escape both give Cancel only when ControlBox is on, and neither sets
            // SelectedItemValue.
            if (ControlBox == true)
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
                {
                    this.DialogResult = DialogResult.Cancel;
                }
            }
        }

        #region container-method
        /// <summary>
        /// Uses the form's current Width and Height. If the form is wider or taller than the
        /// working area, the coordinate goes negative.
        /// </summary>
        private void CenterWithinScreen()
        {
            int x, y;
            Rectangle bounds = Screen.PrimaryScreen.WorkingArea;
            x = (bounds.Width - this.Width) / 2;
            y = (Screen.PrimaryScreen.WorkingArea.Height - this.Height) / 2;
            this.Location = new Point(x, y);
        }
        public bool CenterFormOnScreen
        {
            get
            {
                return centered;
            }
            // Setting this to true recenters at once; setting it to false only takes effect on the
            // next resize.
            set
            {
                centered = value;
                if (centered)
                {
                    CenterWithinScreen();
                }
            }
        }

        #endregion

        #region Properties for Editing
        public string Title
        {
            get { return this.lblTitle.Text; }
            set { this.lblTitle.Text = value; }
        }
        public string ValueField
        {
            get { return valueField; }
            // Reloads only on an actual change. Setting the three required properties in turn
            // triggers the first real load on the last of them.
            set
            {
                if (valueField != value)
                {
                    valueField = value;
                    LoadItems();
                }
            }
        }
        public string DisplayField
        {
            get { return displayField; }
            set
            {
                if (displayField != value)
                {
                    displayField = value;
                    LoadItems();
                }
            }
        }
        public string LookupTable
        {
            get { return lookupTable; }
            set
            {
                if (lookupTable != value)
                {
                    lookupTable = value;
                    LoadItems();
                }
            }
        }

        public string Filter
        {
            get { return filter; }
            set
            {
                if (filter != value)
                {
                    filter = value;
                    LoadItems();
                }
            }
        }

        public string SelectedItemValue { get; private set; }

        public ComboBox.ObjectCollection Items
        {
            get
            {
                // This is null only before InitializeComponent has created the combo box.
                if (this.cboItems != null)
                    return this.cboItems.Items;
                return null;
            }
        }
        private void LoadItems()
        {
            // If any of the three is empty, the method returns and leaves the old items in place.
            if (string.IsNullOrEmpty(ValueField)
                || string.IsNullOrEmpty(DisplayField)
                || string.IsNullOrEmpty(LookupTable))
                return;

            this.cboItems.ValueMember = "Value";
            this.cboItems.DisplayMember = "Text";
            this.cboItems.Items.Clear();

            string query;
            if (string.IsNullOrEmpty(Filter))
            {
                // Only the value column and table are bracketed; the display field goes in raw and
                // is also used for ORDER BY. ValueField "ID", DisplayField "Name", LookupTable
                // "Types" yields: SELECT [ID] as ValueField, Name as DisplayField FROM [Types]
                // ORDER BY Name.
                query = string.Format("SELECT [{0}] as ValueField, {1} as DisplayField FROM [{2}] ORDER BY {3}",
                    this.ValueField, this.DisplayField, this.LookupTable, DisplayField);
            }
            else
            {
                // Writes to the backing field so the Filter setter does not run again. From then
                // on, Filter returns the processed text.
                filter = GlobalData.CurrentUser.ExtractAndReplace(this.Filter);
                
                query = string.Format("SELECT [{0}] as ValueField, {1} as DisplayField FROM [{2}] WHERE {3} ORDER BY {4}",
                    this.ValueField, this.DisplayField, this.LookupTable, Filter, DisplayField);
            }
            // UserTypeID is supplied on every query, whether or not the filter refers to it.
            // Column 0 becomes the item value and column 1 its text.
            DataAccess.ExecuteObjectArrayList(query
                , new SqlCeParameter("UserTypeID",GlobalData.CurrentUser.UserTypeID))
                .ForEach(p =>
                   {
                       this.cboItems.Items.Add(new ComboBoxItem
                       {
                           Value = p[0].ToString(),
                           Text = p[1].ToString()
                       });
                   });
            // Auto-selection happens only when exactly one row comes back.
            if (cboItems.Items.Count == 1)
            {
                this.cboItems.SelectedIndex = 0;    //default select
            }
        }
        #endregion

        /// <summary>
        /// SelectedItemValue keeps whatever value it held before.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Without a selection the form stays open and only shows a message.
            if (this.cboItems.SelectedComboBoxItem() != null)
            {
                SelectedItemValue = this.cboItems.SelectedComboBoxItem().Value;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
                Core.MessageBox.Show("Please select a record!");
        }
    }
}
