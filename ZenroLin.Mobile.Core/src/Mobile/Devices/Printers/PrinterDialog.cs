using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared;

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace ZenroLin.Mobile.Devices.Printers
{
    /// <summary>
    /// Defines an ZenroLin PrintForm
    /// </summary>

    public class PrinterDialog : Form
    {
        public const float DefaultDPI = 96.0F;

        # region User Interface
        /// <summary>
        /// Designer Components Container
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Designer Dipsose Method
        /// </summary>
        /// <param name="disposing"> Indicates if Dispose is called from Dispose() or finalizer. </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Label lblReason;
        private System.Windows.Forms.ComboBox cmbPrinter;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        /// <summary>
        /// Designer Layout
        /// </summary>
        private void InitializeComponent()
        {
            this.lblReason = new System.Windows.Forms.Label();
            this.cmbPrinter = new System.Windows.Forms.ComboBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblReason
            // 
            this.lblReason.Location = new System.Drawing.Point(4, 4);
            this.lblReason.Name = "lblReason";
            this.lblReason.Size = new System.Drawing.Size(46, 20);
            this.lblReason.Text = "Printer";
            this.lblReason.TextAlign = ContentAlignment.MiddleRight;
            // 
            // cmbPrinter
            // 
            this.cmbPrinter.Location = new System.Drawing.Point(56, 4);
            this.cmbPrinter.Name = "cmbPrinter";
            this.cmbPrinter.Size = new System.Drawing.Size(161, 22);
            this.cmbPrinter.TabIndex = 0x01;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(35, 42);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(72, 25);
            this.btnOk.TabIndex = 0x02;
            this.btnOk.Text = "Ok";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(113, 42);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 25);
            this.btnCancel.TabIndex = 0x04;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // PrinterDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(PrinterDialog.DefaultDPI, PrinterDialog.DefaultDPI);
            this.AutoScaleMode = AutoScaleMode.Dpi; 
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable; 
            this.ClientSize = new System.Drawing.Size(225, 78);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.cmbPrinter);
            this.Controls.Add(this.lblReason);
            this.MinimizeBox = false; 
            this.Name = "PrinterDialog";
            this.Text = "Printer Dialog";
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        #endregion;

        #region Hide Title Bar
        /// <summary>
        /// Centered constrols the centering of the form against the center of the physical screen size.
        /// Uncentering allows the sizing of the screen to allows to coedre in the physical screen area.
        /// Note: This is useful when we resize forms dynamically to control screens and deal with the Navigation bar etc.
        /// </summary>
        private bool centered = true;

        /// <summary>
        /// SHDB_HIDE Constant for ShDoneButton
        /// </summary>
        const uint SHDB_HIDE = 0x00000002;
        /// <summary>
        /// SHDB_SHOW Constant for ShDoneButton
        /// </summary>
        const uint SHDB_SHOW = 0x00000001;

        /// <summary>
        /// SWP_NOZORDER Constant for SetWindowPos 
        /// </summary>
        const uint SWP_NOZORDER = 0x0004;

        /// <summary>
        /// WS_CAPTION Constant for WindowsStyles
        /// </summary>
        const uint WS_CAPTION = 0x00C00000; 
        /// <summary>
        /// WS_BORDER Constant for WindowsStyles
        /// </summary>
        const uint WS_BORDER = 0x00800000;
        /// <summary>
        /// WS_POPUP Constant for WindowsStyles
        /// </summary>
        const uint WS_POPUP = 0x80000000;
        /// <summary>
        /// WS_DLGFRAME Constant for WindowsStyles
        /// </summary>
        const uint WS_DLGFRAME = 0x00400000;
        /// <summary>
        /// GWL_STYLE Constant for SetWindowLong 
        /// </summary>
        private readonly int GWL_STYLE = -16;

        #endregion;

        #region Properties
        public PrinterDetail SelectedPrinter { get; private set; }
        #endregion;

        #region DLL Imports
        [DllImport("coredll.dll")]
        public static extern int SetWindowPos(IntPtr hwnd, int hwndInsertAfter, int x, int y, int cx, int cy, uint flags);
        [DllImport("coredll.dll")]
        private static extern uint SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
        [DllImport("aygshell.dll")]
        private static extern int SHDoneButton(IntPtr hwndRequester, uint dwState);

        #endregion;

        #region Instance Methods
        public PrinterDialog()
        {
            InitializeComponent();
         
            // Set the popup window style with caption and border
            const uint flags = WS_BORDER | WS_CAPTION | WS_POPUP;
            // Replaces the whole window style with popup, caption and border, discarding the
            // form's designer styles.
            SetWindowLong(this.Handle, GWL_STYLE, flags);

            // Show or hide the done button according to ControlBox
            SHDoneButton(this.Handle, ((this.ControlBox) ? SHDB_SHOW : SHDB_HIDE));

            // Center on screen
            if (this.centered)
            {
                CenterWithinScreen();
            }

            //keep the form in front of the other apps
            this.BringToFront();

            // reset windows size
            this.Height = 78;
            // These sizes are overridden by OnResize, which sets the scaled size directly.
            this.Width = 120;

            this.cmbPrinter.DisplayMember = "Name";
            this.cmbPrinter.ValueMember = "ID";

            // A copy of the provider's printers is bound, so later provider changes do not reach
            // the list.
            List<PrinterDetail> printers = new List<PrinterDetail>(PrinterFactory.GetPrinterProvider().GetPrinters());

            this.cmbPrinter.DataSource = printers;
        }
        protected override void OnResize(EventArgs e)
        {
            SizeF scaleFactors = base.CurrentAutoScaleDimensions;
            double scaleFactorX = scaleFactors.Width / DefaultDPI;
            double scaleFactorY = base.CurrentAutoScaleDimensions.Height / DefaultDPI;

            // Because of scalin autoscale we need to set the correct size for the form to accomdate the dpi's of the device.
            int width = 225;
            // Base size 225 by 97 is scaled by device DPI, e.g. at 192 DPI it becomes 450 by 194.
            width = Convert.ToInt32(width * scaleFactorX);
            int height = 97;
            height = Convert.ToInt32(height * scaleFactorY);
            ////recalculate the center according to new size
            int x;
            int y;
                Rectangle screen = Screen.PrimaryScreen.WorkingArea;
                x = (screen.Width - width) / 2;
                y = (Screen.PrimaryScreen.WorkingArea.Height - height) / 2;

                //// when we are not centered we need to place our form at the top left of the screeen.
                if (!centered)
                {
                    // When not centred the form is pinned to the top left of the screen.
                    x = 0;
                    y = 0;
                }
                SetWindowPos(this.Handle, 0, x, y, width, height, SWP_NOZORDER);
            
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (this.ControlBox)
            {
                // Escape cancels as the Cancel button does; Enter confirms as OK does.
                if (e.KeyCode == Keys.Escape) btnCancel_Click(this, e);
                else if (e.KeyCode == Keys.Enter) btnOk_Click(this, e);
            }
        }

        /// <summary>
        /// Centres a form within a physical screen..
        /// </summary>
        private void CenterWithinScreen()
        {
            int x, y;
            // re-calculate the center according to the form size
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            x = (screen.Width - this.Width) / 2;
            y = (Screen.PrimaryScreen.WorkingArea.Height - this.Height) / 2;
            this.Location = new Point(x, y);
        }
        public bool CenterFormOnScreen
        {
            get { return centered; }
            set
            {
                centered = value;
                if (centered) 
                {
                    CenterWithinScreen();
                }
            }
        }

        #endregion;


        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        private void btnOk_Click(object sender, EventArgs e)
        {
            // Closing with OK is refused until a printer is selected.
            if (this.cmbPrinter.SelectedValue != null)
            {
                SelectedPrinter = (PrinterDetail)this.cmbPrinter.SelectedItem;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                ZenroLin.Mobile.Core.MessageBox.Show(this, "Please select a printer", "Printer Unselected");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // With exactly one printer the dialog picks it and closes without being shown for
            // input.
            if (this.cmbPrinter.Items.Count == 1)
            {
                this.SelectedPrinter = (PrinterDetail)this.cmbPrinter.Items[0];
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
    }
}
