/*
 * Provides a dialog that asks the user to pick a reject reason from a combo box filled from the
 * lookup items of GroupName. Setting GroupName loads the list. Ok stores the chosen item's value
 * in RejectCode and closes with DialogResult.OK; Cancel closes with DialogResult.Cancel and leaves
 * RejectCode unset. The constructor hides the close box through native window calls and centres
 * the form. OnResize takes over every resize, scaling a fixed 225 by 97 size by the current DPI
 * and placing the window with SetWindowPos.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Enums;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.Controls
{
    public class WorkItemRejectLookupItems : Form
    {
        /// <summary>
        /// Baseline DPI that OnResize divides the current scaling by to get its scale factor.
        /// </summary>
        public const float DefaultDPI = 96.0F;
        private System.ComponentModel.IContainer components;
        private Label lblReason;
        private ComboBox cmbReasonCode;
        private Button btnOk;
        private Button btnCancel;
        #region API functions
        [DllImport("coredll.dll")]
        static extern uint SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
        [DllImport("coredll.dll")]
        public static extern int SetWindowPos(
            IntPtr hwnd,
            int hwndInsertAfter,
            int x,
            int y,
            int cx,
            int cy,
            uint flags);
        [DllImport("aygshell.dll")]
        static extern int SHDoneButton(IntPtr hwndRequester, uint dwState);
        #endregion
        #region private constant and variable
        /// <summary>
        /// Decides whether the form is placed in the middle of the primary screen's working area or
        /// at 0,0, both in the constructor and in OnResize.
        /// </summary>
        private bool centered = true;
        //Field values
        private readonly int GWL_STYLE = -16;
        private readonly uint WS_CAPTION = 0x00C00000;
        private readonly uint WS_BORDER = 0x00800000;
        private readonly uint WS_POPUP = 0x80000000;
        private readonly uint WS_DLGFRAME = 0x00400000;
        private readonly uint SWP_NOZORDER = 0x00000004;
        private readonly uint SHDB_SHOW = 0x0001;
        private readonly uint SHDB_HIDE = 0x0002;
        #endregion

        #region Constructor
        /// <summary>
        /// The order of steps matters. ControlBox is cleared first so that SHDoneButton below
        /// receives the hide state. The window style is then replaced outright with border, caption
        /// and popup bits, which drops any other style bits the form had.
        /// </summary>
        public WorkItemRejectLookupItems()
        {
            // Hide the ControlBox. This prevents the user from closing the form.
            this.ControlBox = false;

            InitializeComponent();
            uint pWS_Style = WS_BORDER | WS_CAPTION | WS_POPUP;
            SetWindowLong(this.Handle, GWL_STYLE, pWS_Style);
            SHDoneButton(this.Handle, (ControlBox) ? SHDB_SHOW : SHDB_HIDE);
            if (centered)
                CenterWithinScreen();
            this.BringToFront();
            // This size change passes through OnResize, which applies its own DPI-scaled size and
            // position.
            this.Height = 78;
            this.Width = 120;
        }
        #endregion
        #region Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblReason = new System.Windows.Forms.Label();
            this.cmbReasonCode = new System.Windows.Forms.ComboBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblReason
            // 
            this.lblReason.Location = new System.Drawing.Point(4, 4);
            this.lblReason.Name = "lblReason";
            this.lblReason.Size = new System.Drawing.Size(46, 20);
            this.lblReason.Text = "Reason";
            // 
            // cmbReasonCode
            // 
            this.cmbReasonCode.Location = new System.Drawing.Point(56, 4);
            this.cmbReasonCode.Name = "cmbReasonCode";
            this.cmbReasonCode.Size = new System.Drawing.Size(161, 22);
            this.cmbReasonCode.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(35, 42);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(72, 25);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "Ok";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(113, 42);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 25);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // WorkItemRejectLookupItems
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.ClientSize = new System.Drawing.Size(225, 78);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.cmbReasonCode);
            this.Controls.Add(this.lblReason);
            this.MinimizeBox = false;
            this.Name = "WorkItemRejectLookupItems";
            this.Text = "Reject";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion
        #region Override Mehtod
        /// <summary>
        /// Sets the window size and position from fixed values rather than from the requested size.
        /// For example, at 192 DPI the factor is 2, so the width becomes 450. On a 480-pixel-wide
        /// working area, x is then (480 - 450) / 2 = 15. Base OnResize is not called.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Double hDpi;
            Double vDpi;
            int width;
            int height;
            int x;
            int y;

            hDpi = base.CurrentAutoScaleDimensions.Width / DefaultDPI;
            vDpi = base.CurrentAutoScaleDimensions.Height / DefaultDPI;

            width = 225;
            width = Convert.ToInt32(width * hDpi);

            height = 97;
            height = Convert.ToInt32(height * vDpi);

            // Centers the form within Screen
            x = (Screen.PrimaryScreen.WorkingArea.Width - width) / 2;
            y = (Screen.PrimaryScreen.WorkingArea.Height - height) / 2;

            if (!centered)
            {
                x = 0;
                y = 0;
            }
            SetWindowPos(Handle, 0, x, y, width, height, SWP_NOZORDER);
        }

        /// <summary>
        /// Enter or Escape confirms with DialogResult.OK only while ControlBox is true, which the
        /// constructor turns off. Closing this way does not set RejectCode.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (ControlBox)
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
                    DialogResult = DialogResult.OK;
            }
        }
        #endregion

        /// <summary>
        /// Uses the form's current Width and Height, so its result depends on the size at the time
        /// of the call.
        /// </summary>
        private void CenterWithinScreen()
        {
            int x;
            int y;

            // Use the Width and Height of the current Form
            x = (Screen.PrimaryScreen.WorkingArea.Width - this.Width) / 2;
            y = (Screen.PrimaryScreen.WorkingArea.Height - this.Height) / 2;

            this.Location = new Point(x, y);
        }

        public bool CenterFormOnScreen
        {
            get
            {
                return centered;
            }
            // Switching centring on re-centres at once. Switching it off leaves the form where it
            // is until the next OnResize moves it to 0,0.
            set
            {
                centered = value;
                if (centered)
                    CenterWithinScreen();
            }
        }

        #region Properties
        public string groupName;
        public string GroupName
        {
            get { return groupName; }
            // Reloads the combo box when the stored name is empty or the new value differs, so
            // setting the same non-empty name again keeps the current list and selection.
            set
            {
                if ((string.IsNullOrEmpty(groupName)) || (groupName != value))
                {
                    groupName = value;
                    cmbReasonCode.Items.Clear();

                    cmbReasonCode.PopulateFromLookupItems(GroupName);
                }
            }
        }
        /// <summary>
        /// Set only by btnOk_Click; it stays null after Cancel or a keyboard close.
        /// </summary>
        public string RejectCode { get; private set; }
        #endregion

        #region Control events
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Requires a selected item whose Value is not empty. Otherwise the dialog stays open
            // and prompts for a reason.
            if (cmbReasonCode.SelectedComboBoxItem() != null && (!string.IsNullOrEmpty(cmbReasonCode.SelectedComboBoxItem().Value)))
            {
                this.RejectCode = cmbReasonCode.SelectedComboBoxItem().Value;
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                ZenroLin.Mobile.Core.MessageBox.Show("Please select a reason!");
            }
        }
        #endregion
    }
}
