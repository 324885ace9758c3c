/*
 * Shows a modal alert dialog on Windows CE from a form whose constructor is private, so callers go
 * through the static Show overloads. Each Show overload creates the form and sets the message,
 * which may grow the form. It then picks a button set, which rebuilds the soft-key menu and
 * reveals one of six button panels, sets the caption and, in some overloads, arms a one-second
 * countdown; it returns ShowDialog's result and disposes the form. Every button, menu item and
 * finished countdown sets DialogResult and closes. Native calls restyle the window and centre and
 * size it from the measured message height scaled by the current DPI. When AppConfig.KioskMode is
 * on, they also keep the taskbar hidden and phone buttons captured as activation and focus change.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZenroLin.Mobile.WinApi;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.Core {
    /// <summary>
    /// Message box replacement for Windows CE.
    /// </summary>
    public class MessageBox : Form {
        /// <summary>
        /// Reference DPI. XScale and YScale divide the current auto-scale dimensions by it, so that
        /// design-time pixel sizes such as 120, 118 and 225 can be multiplied up for denser
        /// screens.
        /// </summary>
        public const float DefaultDPI = 96.0F;
        private System.ComponentModel.IContainer components;
        private Panel pnlButtons;
        private Label lblMessage;
        private Panel pnlBOK;
        private Button btnOk;
        private Panel pnlOKCancel;
        private Button btnOK2;
        private Button btnCancel;
        private Panel pnlRetryCancel;
        private Button btnCancel2;
        private Button btnRetry;
        private Panel pnlYesNo;
        private Button btnNo;
        private Button btnYes;
        private Panel pnlYesNoCancel;
        private Button btnNo2;
        private Button btnYes2;
        private Button btnCancel3;
        private Panel pnlAbortRetryIgnore;
        private Button btnIgnore;
        private Button btnRetry2;
        private Button btnAbort;
        /// <summary>
        /// Caption saved on the first countdown tick, so that each later tick appends the remaining
        /// seconds to the same base text rather than to the previous countdown text.
        /// </summary>
        private string originalTitle;
        /// <summary>
        /// Number of one-second ticks counted so far. It is compared with DismissAfterSeconds to
        /// decide when to close.
        /// </summary>
        private int dismissAfterSecondsCounter;
        /// <summary>
        /// Stays 0 unless DismissAfterSeconds is given a positive value. At 0 no timer exists and
        /// nothing counts down.
        /// </summary>
        private int dismissAfterSeconds = 0;
        /// <summary>
        /// Created lazily by the DismissAfterSeconds setter, and disabled, unhooked, disposed and
        /// nulled in MessageBox_Closing.
        /// </summary>
        private Timer dismissAfterSecondsTimer;
        private readonly int GWL_STYLE = -16; //hex constant for style changing
        private readonly uint WS_CAPTION = 0x00c00000; //hex constant for WS_CAPTION style
        private readonly uint WS_BORDER = 0x00800000; //hex constant for WS_BORDER style
        private readonly uint WS_POPUP = 0x80000000; //hex constant for WS_POPUP style
        private readonly uint WS_DLGFRAME = 0x00400000; //hex constant for WS_DLGFRAME style
        private readonly uint SWP_NOZORDER = 0x4;//do not change the z-order
        /// <summary>
        /// Flags for SHDoneButton. The done button is shown only while ControlBox is true, which
        /// SetMessageButtons allows only for OK and OKCancel.
        /// </summary>
        private readonly uint SHDB_SHOW = 0x0001;
        private readonly uint SHDB_HIDE = 0x0002;
        /// <summary>
        /// Pixel height between the screen bounds and the working area. It is set once by the
        /// static constructor and used by UnhideTaskbar to restore the bar at that height.
        /// </summary>
        private static int taskbarHeight;
        /// <summary>
        /// Backing field of the MessageBoxButtons property. Assigning the field directly skips
        /// SetMessageButtons, so the menu and panels would not follow the new value.
        /// </summary>
        public MessageBoxButtons messageBoxButtons = MessageBoxButtons.OK;
        /// <summary>
        /// Set only once a close is going ahead (not cancelled). OnDeactivate reads it to skip the
        /// full-screen call while the dialog shuts down.
        /// </summary>
        private bool closing = false;
        /// <summary>
        /// Hidden message window whose handle is registered with RegisterHardwareKeys. The field
        /// keeps it alive as long as the form.
        /// </summary>
        private internalMessageWindow messageWindow;

        /// <summary>
        /// Native imports: SetWindowLong replaces the window style, SetWindowPos moves and sizes
        /// the window, and SHDoneButton shows or hides the shell's done button.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("coredll.dll")]
        static extern uint SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
        [System.Runtime.InteropServices.DllImport("coredll.dll")]
        public static extern int SetWindowPos(IntPtr hwnd, int hwndInsertAfter, int x, int y, int cx, int cy, uint flags);
        [System.Runtime.InteropServices.DllImport("aygshell.dll")]
        static extern int SHDoneButton(IntPtr hwndRequester, uint dwState);

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>

        private void InitializeComponent() {
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.pnlAbortRetryIgnore = new System.Windows.Forms.Panel();
            this.btnIgnore = new System.Windows.Forms.Button();
            this.btnRetry2 = new System.Windows.Forms.Button();
            this.btnAbort = new System.Windows.Forms.Button();
            this.pnlYesNoCancel = new System.Windows.Forms.Panel();
            this.btnCancel3 = new System.Windows.Forms.Button();
            this.btnNo2 = new System.Windows.Forms.Button();
            this.btnYes2 = new System.Windows.Forms.Button();
            this.pnlYesNo = new System.Windows.Forms.Panel();
            this.btnNo = new System.Windows.Forms.Button();
            this.btnYes = new System.Windows.Forms.Button();
            this.pnlRetryCancel = new System.Windows.Forms.Panel();
            this.btnCancel2 = new System.Windows.Forms.Button();
            this.btnRetry = new System.Windows.Forms.Button();
            this.pnlOKCancel = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK2 = new System.Windows.Forms.Button();
            this.pnlBOK = new System.Windows.Forms.Panel();
            this.btnOk = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.Label();
            this.pnlButtons.SuspendLayout();
            this.pnlAbortRetryIgnore.SuspendLayout();
            this.pnlYesNoCancel.SuspendLayout();
            this.pnlYesNo.SuspendLayout();
            this.pnlRetryCancel.SuspendLayout();
            this.pnlOKCancel.SuspendLayout();
            this.pnlBOK.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.pnlAbortRetryIgnore);
            this.pnlButtons.Controls.Add(this.pnlYesNoCancel);
            this.pnlButtons.Controls.Add(this.pnlYesNo);
            this.pnlButtons.Controls.Add(this.pnlRetryCancel);
            this.pnlButtons.Controls.Add(this.pnlOKCancel);
            this.pnlButtons.Controls.Add(this.pnlBOK);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 56);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(225, 33);
            // 
            // pnlAbortRetryIgnore
            // 
            this.pnlAbortRetryIgnore.Controls.Add(this.btnIgnore);
            this.pnlAbortRetryIgnore.Controls.Add(this.btnRetry2);
            this.pnlAbortRetryIgnore.Controls.Add(this.btnAbort);
            this.pnlAbortRetryIgnore.Location = new System.Drawing.Point(14, 0);
            this.pnlAbortRetryIgnore.Name = "pnlAbortRetryIgnore";
            this.pnlAbortRetryIgnore.Size = new System.Drawing.Size(195, 33);
            // 
            // btnIgnore
            // 
            this.btnIgnore.Location = new System.Drawing.Point(138, 3);
            this.btnIgnore.Name = "btnIgnore";
            this.btnIgnore.Size = new System.Drawing.Size(54, 25);
            this.btnIgnore.TabIndex = 6;
            this.btnIgnore.Text = "Ignore";
            this.btnIgnore.Click += new System.EventHandler(this.itemIgnore_Click);
            // 
            // btnRetry2
            // 
            this.btnRetry2.Location = new System.Drawing.Point(72, 3);
            this.btnRetry2.Name = "btnRetry2";
            this.btnRetry2.Size = new System.Drawing.Size(50, 25);
            this.btnRetry2.TabIndex = 6;
            this.btnRetry2.Text = "Retry";
            this.btnRetry2.Click += new System.EventHandler(this.retryItem_Click);
            // 
            // btnAbort
            // 
            this.btnAbort.Location = new System.Drawing.Point(3, 3);
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.Size = new System.Drawing.Size(53, 25);
            this.btnAbort.TabIndex = 6;
            this.btnAbort.Text = "Abort";
            this.btnAbort.Click += new System.EventHandler(this.itemAbort_Click);
            // 
            // pnlYesNoCancel
            // 
            this.pnlYesNoCancel.Controls.Add(this.btnCancel3);
            this.pnlYesNoCancel.Controls.Add(this.btnNo2);
            this.pnlYesNoCancel.Controls.Add(this.btnYes2);
            this.pnlYesNoCancel.Location = new System.Drawing.Point(14, 0);
            this.pnlYesNoCancel.Name = "pnlYesNoCancel";
            this.pnlYesNoCancel.Size = new System.Drawing.Size(195, 33);
            // 
            // btnCancel3
            // 
            this.btnCancel3.Location = new System.Drawing.Point(138, 3);
            this.btnCancel3.Name = "btnCancel3";
            this.btnCancel3.Size = new System.Drawing.Size(54, 25);
            this.btnCancel3.TabIndex = 6;
            this.btnCancel3.Text = "Cancel";
            this.btnCancel3.Click += new System.EventHandler(this.itemCancel_Click);
            // 
            // btnNo2
            // 
            this.btnNo2.Location = new System.Drawing.Point(72, 3);
            this.btnNo2.Name = "btnNo2";
            this.btnNo2.Size = new System.Drawing.Size(50, 25);
            this.btnNo2.TabIndex = 6;
            this.btnNo2.Text = "No";
            this.btnNo2.Click += new System.EventHandler(this.itemNo_Click);
            // 
            // btnYes2
            // 
            this.btnYes2.Location = new System.Drawing.Point(3, 3);
            this.btnYes2.Name = "btnYes2";
            this.btnYes2.Size = new System.Drawing.Size(53, 25);
            this.btnYes2.TabIndex = 6;
            this.btnYes2.Text = "Yes";
            this.btnYes2.Click += new System.EventHandler(this.itemYes_Click);
            // 
            // pnlYesNo
            // 
            this.pnlYesNo.Controls.Add(this.btnNo);
            this.pnlYesNo.Controls.Add(this.btnYes);
            this.pnlYesNo.Location = new System.Drawing.Point(14, 0);
            this.pnlYesNo.Name = "pnlYesNo";
            this.pnlYesNo.Size = new System.Drawing.Size(195, 33);
            // 
            // btnNo
            // 
            this.btnNo.Location = new System.Drawing.Point(102, 4);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(72, 25);
            this.btnNo.TabIndex = 6;
            this.btnNo.Text = "No";
            this.btnNo.Click += new System.EventHandler(this.itemNo_Click);
            // 
            // btnYes
            // 
            this.btnYes.Location = new System.Drawing.Point(20, 4);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(72, 25);
            this.btnYes.TabIndex = 6;
            this.btnYes.Text = "Yes";
            this.btnYes.Click += new System.EventHandler(this.itemYes_Click);
            // 
            // pnlRetryCancel
            // 
            this.pnlRetryCancel.Controls.Add(this.btnCancel2);
            this.pnlRetryCancel.Controls.Add(this.btnRetry);
            this.pnlRetryCancel.Location = new System.Drawing.Point(14, 0);
            this.pnlRetryCancel.Name = "pnlRetryCancel";
            this.pnlRetryCancel.Size = new System.Drawing.Size(195, 33);
            // 
            // btnCancel2
            // 
            this.btnCancel2.Location = new System.Drawing.Point(100, 4);
            this.btnCancel2.Name = "btnCancel2";
            this.btnCancel2.Size = new System.Drawing.Size(72, 25);
            this.btnCancel2.TabIndex = 6;
            this.btnCancel2.Text = "Cancel";
            this.btnCancel2.Click += new System.EventHandler(this.itemCancel_Click);
            // 
            // btnRetry
            // 
            this.btnRetry.Location = new System.Drawing.Point(22, 4);
            this.btnRetry.Name = "btnRetry";
            this.btnRetry.Size = new System.Drawing.Size(72, 25);
            this.btnRetry.TabIndex = 6;
            this.btnRetry.Text = "Retry";
            this.btnRetry.Click += new System.EventHandler(this.retryItem_Click);
            // 
            // pnlOKCancel
            // 
            this.pnlOKCancel.Controls.Add(this.btnCancel);
            this.pnlOKCancel.Controls.Add(this.btnOK2);
            this.pnlOKCancel.Location = new System.Drawing.Point(14, 0);
            this.pnlOKCancel.Name = "pnlOKCancel";
            this.pnlOKCancel.Size = new System.Drawing.Size(195, 33);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(100, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 25);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.itemCancel_Click);
            // 
            // btnOK2
            // 
            this.btnOK2.Location = new System.Drawing.Point(22, 4);
            this.btnOK2.Name = "btnOK2";
            this.btnOK2.Size = new System.Drawing.Size(72, 25);
            this.btnOK2.TabIndex = 6;
            this.btnOK2.Text = "OK";
            this.btnOK2.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // pnlBOK
            // 
            this.pnlBOK.Controls.Add(this.btnOk);
            this.pnlBOK.Location = new System.Drawing.Point(14, 0);
            this.pnlBOK.Name = "pnlBOK";
            this.pnlBOK.Size = new System.Drawing.Size(195, 33);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(62, 4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(72, 25);
            this.btnOk.TabIndex = 6;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lblMessage
            // 
            this.lblMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMessage.Location = new System.Drawing.Point(0, 0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(225, 56);
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // MessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.ClientSize = new System.Drawing.Size(225, 89);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.pnlButtons);
            this.MinimizeBox = false;
            this.Name = "MessageBox";
            this.Text = "Alert";
            this.TopMost = true;
            this.pnlButtons.ResumeLayout(false);
            this.pnlAbortRetryIgnore.ResumeLayout(false);
            this.pnlYesNoCancel.ResumeLayout(false);
            this.pnlYesNo.ResumeLayout(false);
            this.pnlRetryCancel.ResumeLayout(false);
            this.pnlOKCancel.ResumeLayout(false);
            this.pnlBOK.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #region MessageBox Replacement for CE
        /// <summary>
        /// Dismiss the message form after the specified number of seconds, if no button has been clicked.
        /// </summary>
        public int DismissAfterSeconds {
            get { return this.dismissAfterSeconds; }
            // Zero and negative values are ignored, so the Show overloads that pass -1 or 0 never
            // start a countdown. The timer is built only once and enabled at once, so a second
            // positive value only changes the limit. The Closing handler is hooked at the same
            // time, which ties the timer's teardown to the form's close.
            set {
                if (value > 0) {
                    this.dismissAfterSeconds = value;
                    if (this.dismissAfterSecondsTimer == null) {
                        this.dismissAfterSecondsTimer = new Timer();
                        this.dismissAfterSecondsTimer.Interval = 1000;
                        this.dismissAfterSecondsTimer.Tick += new EventHandler(dismissAfterSecondsTimer_Tick);
                        this.dismissAfterSecondsTimer.Enabled = true;
                        this.Closing += new CancelEventHandler(MessageBox_Closing);
                    }
                }
            }
        }

        /// <summary>
        /// When this form closes, ensure that the dismissAfterSeconds timer is disposed of.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MessageBox_Closing(object sender, CancelEventArgs e) {
            // The timer is stopped first so no tick fires while it is unhooked and disposed.
            // Nulling it lets DismissAfterSeconds build a fresh one if set again. Any exception is
            // swallowed so that cleanup never blocks the close.
            try {
                if (this.dismissAfterSecondsTimer != null) {
                    this.dismissAfterSecondsTimer.Enabled = false;
                    this.dismissAfterSecondsTimer.Tick -= new EventHandler(dismissAfterSecondsTimer_Tick);
                    this.dismissAfterSecondsTimer.Dispose();
                    this.dismissAfterSecondsTimer = null;
                }
            } catch (Exception) {
                //ignore
            }
        }

        /// <summary>
        /// A timer to tick every second, and automatically dismiss the messagebox as a selection made,
        /// if the DismissAfterSeconds value is set.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dismissAfterSecondsTimer_Tick(object sender, EventArgs e) {
            // The pre-increment counts this tick before the test. With DismissAfterSeconds 5 and
            // caption "Alert", ticks 1 to 4 set the title to "Alert - (4)" down to "Alert - (1)".
            // Tick 5 gives 5 >= 5, so it sets OK and closes.
            if (++this.dismissAfterSecondsCounter >= this.DismissAfterSeconds) {
                // Automatically dismiss the form, as if the OK button was clicked
                this.DialogResult = DialogResult.OK;
                this.Close();
            } else {
                // The first tick captures the caption that the Show overload assigned, before any
                // countdown suffix exists.
                if (originalTitle == null) { originalTitle = this.Title; }
                this.Title = String.Format("{0} - ({1})", originalTitle, this.DismissAfterSeconds - this.dismissAfterSecondsCounter);
            }
        }

        public string Messsage {
            get {
                return this.lblMessage.Text;
            }
            set {
                // Text longer than 300 characters is cut to its first 300. Null is handed to the
                // label unchanged.
                if (value == null || value.Length < 300)
                    this.lblMessage.Text = value;
                else
                    this.lblMessage.Text = value.Substring(0, 300);
                // The stored text is measured against the label's client rectangle. If the label
                // is shorter than the scaled measured height, the form height becomes (78 +
                // measured + 4 - label height) times YScale. Example at YScale 1, label 56,
                // measured 80: 56 < 80, so Height = 78 + 80 + 4 - 56 = 106.
                System.Drawing.Graphics formGraphics = this.CreateGraphics();
                Size size = WinHelper.MeasureString(formGraphics, this.lblMessage.Text, this.lblMessage.ClientRectangle, false);
                if (this.lblMessage.Height < size.Height * this.YScale) {
                    this.Height = Convert.ToInt32((78 + size.Height + 4 - this.lblMessage.Height) * this.YScale);
                }
            }
        }

        /// <summary>
        /// The caption is the form's own Text. The countdown rewrites it on every tick.
        /// </summary>
        public string Title {
            get {
                return this.Text;
            }
            set {
                this.Text = value;
            }
        }

        #region MessageBoxButtons Property
        /// <summary>
        /// Gets or sets a MessageBoxButtons to indentify the buttons to display
        /// </summary>
        public MessageBoxButtons MessageBoxButtons {
            get {
                return this.messageBoxButtons;
            }
            // Setting this rebuilds the menu and the panel visibility immediately through
            // SetMessageButtons, which works on the window handle. It can be set again to switch
            // to another button set.
            set {
                this.messageBoxButtons = value;
                this.SetMessageButtons();
            }
        }
        #endregion

        #region MessageBoxIcon Property
        /// <summary>
        /// Gets or sets a MessageBoxIcon value that identifies the MessageBoxIcon to display.
        /// </summary>
        public MessageBoxIcon MessageBoxIcon {
            get;
            set;
        }
        #endregion

        #region MessageBoxDefaultButton Property
        /// <summary>
        /// Gets or sets a MessageBoxDefaultButton value that identifies the default button
        /// to use by default.
        /// </summary>
        public MessageBoxDefaultButton MessageBoxDefaultButton {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Get the X scale of the screen relative to the default DPI.
        /// </summary>
        private double XScale {
            // Example: at 192 DPI the auto-scale width is 192, giving 2.0, so the 225-pixel design
            // width becomes 450.
            get {
                return this.CurrentAutoScaleDimensions.Width / DefaultDPI;
            }
        }

        /// <summary>
        /// Get the Y scale of the screen relative to the default DPI.
        /// </summary>
        private double YScale {
            get {
                return this.CurrentAutoScaleDimensions.Height / DefaultDPI;
            }
        }

        /// <summary>
        /// Instances come only from the Show overloads. InitializeComponent must run first, because
        /// the resize that messageBox() raises reads lblMessage.
        /// </summary>
        private MessageBox() {
            this.InitializeComponent();
            this.messageBox();
        }

        /// <summary>
        /// Invisible message window that receives the hotkeys registered against its handle in
        /// messageBox(). WM_HOTKEY is consumed here, and every other message goes to the default
        /// handler.
        /// </summary>
        public class internalMessageWindow : Microsoft.WindowsCE.Forms.MessageWindow {
            public const int WM_HOTKEY = 0x0312;
            private System.Windows.Forms.Form referedForm;
            public internalMessageWindow(System.Windows.Forms.Form referedForm) {
                this.referedForm = referedForm;
            }
            protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message msg) {
                int msgCode = msg.Msg;
                // Returning without calling base drops the hotkey, so it gets no further default
                // processing.
                if (msgCode == WM_HOTKEY) {
                    return;
                }
                base.WndProc(ref msg);
            }
        }
        /// <summary>
        /// The style is replaced outright, not ORed in, so the window keeps only the border,
        /// caption and popup bits. Centering runs with the designer size. Height and Width are then
        /// set to 120 scaled pixels, and the resize this raises is handled by OnResize, which
        /// computes its own centred bounds. The hotkey window is created last, once the form handle
        /// exists.
        /// </summary>
        private void messageBox() {
            uint style = WS_BORDER | WS_CAPTION | WS_POPUP;
            SetWindowLong(this.Handle, GWL_STYLE, style);
            SHDoneButton(this.Handle, (this.ControlBox) ? SHDB_SHOW : SHDB_HIDE);
            CenterWithinScreen();
            this.BringToFront();
            this.TopMost = true;
            this.Height = Convert.ToInt32(120 * this.YScale);
            this.Width = Convert.ToInt32(120 * this.XScale);
            messageWindow = new internalMessageWindow(this);
            RegisterHardwareKeys.RegisterRecordKeys(messageWindow.Hwnd);
        }

        /// <summary>
        /// Resize is handled without calling base, and the requested size is replaced. Width is 225
        /// times XScale. Height is (78 + measured text height + 4) times YScale minus the label's
        /// current height, with a floor of 118 scaled pixels. Example at scale 1, measured 40,
        /// label 56: 122 - 56 = 66, which is below 118, so 118 is used.
        /// </summary>
        protected override void OnResize(EventArgs e) {
            // Resize can arrive before InitializeComponent has created lblMessage, and there is
            // nothing to measure until it exists.
            if (this.lblMessage != null) {
                int width = 225;
                int minHeight = Convert.ToInt32(118 * this.YScale);
                width = Convert.ToInt32((width * this.XScale));
                System.Drawing.Graphics formGraphics = this.CreateGraphics();
                Size size = WinHelper.MeasureString(formGraphics, this.lblMessage.Text, this.lblMessage.ClientRectangle, false);
                int height = Convert.ToInt32((78 + size.Height + 4) * this.YScale - this.lblMessage.Height);                //initial original height of the lblMessage control + slack for border of dialog
                if (height < minHeight)//what really matters is the height of the lblMessage
                {
                    height = minHeight;
                }

                int screenWidth = Screen.PrimaryScreen.WorkingArea.Width;
                int screenHeight = Screen.PrimaryScreen.WorkingArea.Height;
                // Example with a working area 240 wide and 294 high, width 225 and height 118: x =
                // (240 - 225) / 2 = 7 and y = (294 - 118) / 2 = 88.
                int x = (screenWidth - width) / 2, y = (screenHeight - height) / 2;
                SetWindowPos(this.Handle, 0, x, y, width, height, SWP_NOZORDER);//width + slack for border of dialog
            }
        }

        /// <summary>
        /// Escape and Enter count as OK only while ControlBox is on, which means the OK and
        /// OKCancel sets; otherwise the keys get only base handling. Setting DialogResult on a form
        /// shown with ShowDialog ends the dialog with that value.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);
            if (this.ControlBox) {
                if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Enter) {
                    this.DialogResult = DialogResult.OK;
                }
            }
        }
        /// <summary>
        /// Places the form so that its current size sits in the middle of the working area. A form
        /// wider or taller than the area gets a negative coordinate.
        /// </summary>
        private void CenterWithinScreen() {
            int x, y;
            x = (Screen.PrimaryScreen.WorkingArea.Width - this.Width) / 2;
            y = (Screen.PrimaryScreen.WorkingArea.Height - this.Height) / 2;
            this.Location = new System.Drawing.Point(x, y);
        }

        /// <summary>
        /// Each call starts from a new MainMenu, so earlier items are dropped. Items are added in
        /// the order OK, Abort, then Retry or Yes/No, then Cancel or Ignore. For example,
        /// AbortRetryIgnore yields Abort, Retry, Ignore and YesNoCancel yields Yes, No, Cancel.
        /// Each item shares the click handler of the matching panel button.
        /// </summary>
        private void SetMessageButtons() {
            this.Menu = new MainMenu();
            MenuItem itemOK = null;
            if (this.messageBoxButtons == MessageBoxButtons.OK || this.messageBoxButtons == MessageBoxButtons.OKCancel) {
                // ControlBox decides both the done button and whether Escape or Enter answers OK.
                this.ControlBox = true;
                itemOK = new MenuItem();
                itemOK.Text = "OK";
                itemOK.Click += new EventHandler(btnOk_Click);
                this.Menu.MenuItems.Add(itemOK);
            } else {
                this.ControlBox = false;
            }
            // The style is reapplied after ControlBox changes, and then the done button is shown
            // or hidden to match.
            uint style = WS_BORDER | WS_CAPTION | WS_POPUP;
            SetWindowLong(this.Handle, GWL_STYLE, style);
            SHDoneButton(this.Handle, (this.ControlBox) ? SHDB_SHOW : SHDB_HIDE);
            if (this.messageBoxButtons == MessageBoxButtons.AbortRetryIgnore) {
                itemOK = new MenuItem();
                itemOK.Text = "Abort";
                itemOK.Click += new EventHandler(itemAbort_Click);
                this.Menu.MenuItems.Add(itemOK);
            }

            if (this.messageBoxButtons == MessageBoxButtons.RetryCancel || this.messageBoxButtons == MessageBoxButtons.AbortRetryIgnore) {
                itemOK = new MenuItem();
                itemOK.Text = "Retry";
                itemOK.Click += new EventHandler(retryItem_Click);
                this.Menu.MenuItems.Add(itemOK);
            } else if (this.messageBoxButtons == MessageBoxButtons.YesNo || this.messageBoxButtons == MessageBoxButtons.YesNoCancel) {
                itemOK = new MenuItem();
                itemOK.Text = "Yes";
                itemOK.Click += new EventHandler(itemYes_Click);
                this.Menu.MenuItems.Add(itemOK);

                itemOK = new MenuItem();
                itemOK.Text = "No";
                itemOK.Click += new EventHandler(itemNo_Click);
                this.Menu.MenuItems.Add(itemOK);
            }
            if (this.messageBoxButtons == MessageBoxButtons.OKCancel || this.messageBoxButtons == MessageBoxButtons.RetryCancel || this.messageBoxButtons == MessageBoxButtons.YesNoCancel) {
                itemOK = new MenuItem();
                itemOK.Text = "Cancel";
                itemOK.Click += new EventHandler(itemCancel_Click);
                this.Menu.MenuItems.Add(itemOK);
            } else if (this.messageBoxButtons == MessageBoxButtons.AbortRetryIgnore) {
                itemOK = new MenuItem();
                itemOK.Text = "Ignore";
                itemOK.Click += new EventHandler(this.itemIgnore_Click);
                this.Menu.MenuItems.Add(itemOK);
            }

            // One panel is made visible for each of the six handled values. All six panels sit at
            // (14, 0) inside pnlButtons, so they overlap and the hidden ones take no visible
            // space. Any other value leaves panel visibility unchanged.
            if (messageBoxButtons == MessageBoxButtons.OK) {
                this.pnlBOK.Visible = true;
                this.pnlOKCancel.Visible = false;
                this.pnlRetryCancel.Visible = false;
                this.pnlAbortRetryIgnore.Visible = false;
                this.pnlYesNo.Visible = false;
                this.pnlYesNoCancel.Visible = false;
            } else if (messageBoxButtons == MessageBoxButtons.OKCancel) {
                this.pnlBOK.Visible = false;
                this.pnlOKCancel.Visible = true;
                this.pnlRetryCancel.Visible = false;
                this.pnlAbortRetryIgnore.Visible = false;
                this.pnlYesNo.Visible = false;
                this.pnlYesNoCancel.Visible = false;
            } else if (messageBoxButtons == MessageBoxButtons.RetryCancel) {
                this.pnlBOK.Visible = false;
                this.pnlOKCancel.Visible = false;
                this.pnlRetryCancel.Visible = true;
                this.pnlAbortRetryIgnore.Visible = false;
                this.pnlYesNo.Visible = false;
                this.pnlYesNoCancel.Visible = false;
            } else if (messageBoxButtons == MessageBoxButtons.YesNo) {
                this.pnlBOK.Visible = false;
                this.pnlOKCancel.Visible = false;
                this.pnlRetryCancel.Visible = false;
                this.pnlAbortRetryIgnore.Visible = false;
                this.pnlYesNo.Visible = true;
                this.pnlYesNoCancel.Visible = false;
            } else if (messageBoxButtons == MessageBoxButtons.YesNoCancel) {
                this.pnlBOK.Visible = false;
                this.pnlOKCancel.Visible = false;
                this.pnlRetryCancel.Visible = false;
                this.pnlAbortRetryIgnore.Visible = false;
                this.pnlYesNo.Visible = false;
                this.pnlYesNoCancel.Visible = true;
            } else if (messageBoxButtons == MessageBoxButtons.AbortRetryIgnore) {
                this.pnlBOK.Visible = false;
                this.pnlOKCancel.Visible = false;
                this.pnlRetryCancel.Visible = false;
                this.pnlAbortRetryIgnore.Visible = true;
                this.pnlYesNo.Visible = false;
                this.pnlYesNoCancel.Visible = false;
            }

        }
        #endregion
        /// <summary>
        /// Every click handler sets its DialogResult and then closes, which ends ShowDialog with
        /// that value. Buttons and menu items with the same meaning share one handler.
        /// </summary>
        private void itemIgnore_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Ignore;
            this.Close();
        }

        private void itemYes_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }

        private void itemNo_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.No;
            this.Close();
        }

        private void itemCancel_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void itemAbort_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Abort;
            this.Close();
        }

        private void retryItem_Click(object sender, EventArgs e) {

            this.DialogResult = DialogResult.Retry;
            this.Close();
        }

        private void btnOk_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// These convenience overloads forward with a null owner, OK buttons, or both.
        /// </summary>
        public static DialogResult Show(string text) {
            return MessageBox.Show(null, text, MessageBoxButtons.OK);
        }
        public static DialogResult Show(Form ownerForm, string text) {
            return MessageBox.Show(ownerForm, text, MessageBoxButtons.OK);
        }
        public static DialogResult Show(string text, MessageBoxButtons messageBoxButtons) {
            return MessageBox.Show(null, text, messageBoxButtons);
        }
        public static DialogResult Show(Form ownerForm, string text, MessageBoxButtons messageBoxButtons) {
            // DismissAfterSeconds ignores -1, so this path has no countdown.
            return Show(ownerForm, text, messageBoxButtons, -1);
        }
        /// <summary>
        /// The message is set before the buttons, so sizing happens first, and the caption is fixed
        /// to "Alert". The using block disposes the form after ShowDialog returns or throws.
        /// </summary>
        public static DialogResult Show(Form ownerForm, string text, MessageBoxButtons messageBoxButtons, int dismissAfterSeconds) {

            MessageBox messageBox = new MessageBox();
            DialogResult returnDialogResult = DialogResult.No;
            using (messageBox) {
                if (ownerForm != null) {
                    messageBox.Owner = ownerForm;
                }

                messageBox.Messsage = text;

                messageBox.MessageBoxIcon = System.Windows.Forms.MessageBoxIcon.None;
                messageBox.MessageBoxButtons = messageBoxButtons;
                messageBox.MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1;
                messageBox.Title = "Alert";
                messageBox.DismissAfterSeconds = dismissAfterSeconds;
                returnDialogResult = messageBox.ShowDialog();
            }
            return returnDialogResult;
        }

        /// <summary>
        /// Variant with a caller-given caption, OK buttons, no owner and no countdown.
        /// </summary>
        public static DialogResult Show(string text, string caption) {
            MessageBox messageBox = new MessageBox();
            DialogResult returnDialogResult;
            using (messageBox) {
                messageBox.Messsage = text;

                messageBox.MessageBoxIcon = System.Windows.Forms.MessageBoxIcon.None;
                messageBox.MessageBoxButtons = System.Windows.Forms.MessageBoxButtons.OK;
                messageBox.MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1;
                messageBox.Title = caption;
                returnDialogResult = messageBox.ShowDialog();
            }
            return returnDialogResult;
        }

        public static DialogResult Show(Form ownerForm, string text, string caption) {
            // DismissAfterSeconds ignores 0, so this path has no countdown.
            return Show(ownerForm, text, caption, 0);
        }

        public static DialogResult Show(Form ownerForm, string text, string caption, int dismissAfterSeconds) {
            MessageBox messageBox = new MessageBox();
            DialogResult returnDialogResult;
            using (messageBox) {
                // A disposed owner is skipped, and the dialog opens without one.
                if (ownerForm != null && !ownerForm.IsDisposed) {
                    messageBox.Owner = ownerForm;
                }

                messageBox.Messsage = text;

                messageBox.MessageBoxIcon = System.Windows.Forms.MessageBoxIcon.None;
                messageBox.MessageBoxButtons = System.Windows.Forms.MessageBoxButtons.OK;
                messageBox.MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1;
                messageBox.Title = caption;
                messageBox.DismissAfterSeconds = dismissAfterSeconds;
                returnDialogResult = messageBox.ShowDialog();
            }
            return returnDialogResult;
        }


        /// <summary>
        /// Full-option variant. The icon and default button are stored on the form exactly as
        /// given.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, Form ownerForm) {
            MessageBox messageBox = new MessageBox();
            DialogResult returnDialogResult;
            using (messageBox) {
                if (ownerForm != null && !ownerForm.IsDisposed) {
                    messageBox.Owner = ownerForm;
                }

                messageBox.Messsage = text;

                messageBox.MessageBoxIcon = icon;
                messageBox.MessageBoxButtons = buttons;
                messageBox.MessageBoxDefaultButton = defaultButton;
                messageBox.Title = caption;
                returnDialogResult = messageBox.ShowDialog();
            }
            return returnDialogResult;
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, Form ownerForm, int dismissAfterSeconds) {
            MessageBox messageBox = new MessageBox();
            DialogResult returnDialogResult;
            using (messageBox) {
                if (ownerForm != null && !ownerForm.IsDisposed) {
                    messageBox.Owner = ownerForm;
                }

                messageBox.Messsage = text;
                // The countdown is armed before the caption is set. Timer ticks arrive through the
                // message loop, so the first tick, which saves the caption, runs during ShowDialog
                // after Title has been assigned.
                messageBox.DismissAfterSeconds = dismissAfterSeconds;
                messageBox.MessageBoxIcon = icon;
                messageBox.MessageBoxButtons = buttons;
                messageBox.MessageBoxDefaultButton = defaultButton;
                messageBox.Title = caption;
                returnDialogResult = messageBox.ShowDialog();
            }
            return returnDialogResult;
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) {
            MessageBox messageBox = new MessageBox();
            DialogResult returnDialogResult;
            using (messageBox) {
                messageBox.Messsage = text;

                messageBox.MessageBoxIcon = icon;
                messageBox.MessageBoxButtons = buttons;
                messageBox.MessageBoxDefaultButton = defaultButton;
                messageBox.Title = caption;
                returnDialogResult = messageBox.ShowDialog();
            }
            return returnDialogResult;
        }

        public static DialogResult Show(Form ownerForm, string text, string caption, MessageBoxIcon icon) {
            return Show(text, caption, MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1, ownerForm);
        }

        /// <summary>
        /// Only the Warning header chooses an icon. Every other header value maps to
        /// MessageBoxIcon.None.
        /// </summary>
        public static DialogResult Show(Form ownerForm, string text, string caption, Defaults.MessageBoxHeader header) {
            // Each header shows with its matching icon.
            return Show(ownerForm, text, caption, header == Defaults.MessageBoxHeader.Warning ? MessageBoxIcon.Warning : MessageBoxIcon.None);
        }

        /// <summary>
        /// When the dialog loses activation and is not closing, kiosk mode applies full-screen
        /// flags to whichever window is now in front, hiding the start icon, input-panel button and
        /// taskbar. Phone buttons are captured after base handling, whether or not a close is under
        /// way.
        /// </summary>
        protected override void OnDeactivate(EventArgs e) {
            if (!this.closing) {
                if (AppConfig.KioskMode) {
                    IntPtr currentWindow = Functions.GetForegroundWindow();

                    Functions.SHFullScreen(currentWindow, SHFS.SHFS_HIDESTARTICON | SHFS.SHFS_HIDESIPBUTTON | SHFS.SHFS_HIDETASKBAR);
                }
            }
            base.OnDeactivate(e);
            if (AppConfig.KioskMode) {
                RegisterHardwareKeys.CapturePhoneButtons(this.Handle);
            }
        }

        /// <summary>
        /// base.OnClosing raises the Closing handlers first, including the timer cleanup. The
        /// closing flag is set only if none of them cancelled.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            base.OnClosing(e);
            if (!e.Cancel) {
                this.closing = true;
            }
        }

        /// <summary>
        /// In kiosk mode the dialog forces itself to the foreground, goes full screen with the
        /// input-panel button shown, and hides the taskbar window, all before base activation.
        /// Phone buttons are captured afterwards. The cursor is reset to the default on every
        /// activation, kiosk or not.
        /// </summary>
        protected override void OnActivated(EventArgs e) {
            if (AppConfig.KioskMode) {
                Functions.SetForegroundWindow(this.Handle);
                Functions.SHFullScreen(this.Handle, SHFS.SHFS_SHOWSIPBUTTON | SHFS.SHFS_HIDESTARTICON | SHFS.SHFS_HIDETASKBAR);
                MessageBox.HideTaskbar();
            }
            base.OnActivated(e);
            if (AppConfig.KioskMode) {
                RegisterHardwareKeys.CapturePhoneButtons(this.Handle);
            }
            Cursor.Current = Cursors.Default;
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
        }

        /// <summary>
        /// Phone buttons are captured again on focus, so the kiosk capture holds when focus returns
        /// without a full activation.
        /// </summary>
        protected override void OnGotFocus(EventArgs e) {
            base.OnGotFocus(e);
            if (AppConfig.KioskMode) {
                RegisterHardwareKeys.CapturePhoneButtons(this.Handle);
            }
        }
        /// <summary>
        /// Runs once, before first use of the class. Example: a screen 320 high with a 294-high
        /// working area gives taskbarHeight 26.
        /// </summary>
        static MessageBox() {
            Rectangle rectScreen = Screen.PrimaryScreen.Bounds;
            MessageBox.taskbarHeight = rectScreen.Height - Screen.PrimaryScreen.WorkingArea.Height;
        }

        /// <summary>
        /// Hide the taskbar (start menu) which appears by default as sitting on top of .NET windows.  Call on start and restore.
        /// </summary>
        public static void HideTaskbar() {
            // Finds the shell taskbar by window class name and hides it with zero size. A missing
            // window is raised as an exception; that exception and any other are caught and passed
            // to ExceptionHandling.HandleException, so nothing reaches the caller.
            try {
                IntPtr hWndStart = Functions.FindWindow("HHTaskBar", null);
                if (hWndStart != IntPtr.Zero) {
                    Functions.SetWindowPos(hWndStart, 0, 0, 0, 0, 0, SWP.SWP_HIDEWINDOW);
                } else {
                    throw new Exception("Could not find start menu by API class name - HIDE");
                }
            } catch (Exception ex) {
                ZenroLin.Exceptions.ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Unhide the taskbar, typically called on exit or close of a window (e.g. messagebox)
        /// </summary>
        public static void UnhideTaskbar() {
            // Shows the taskbar again at the top-left, full screen width, with the height measured
            // in the static constructor. Failures go to HandleException, as in HideTaskbar.
            try {
                IntPtr hWndStart = Functions.FindWindow("HHTaskBar", null);
                if (hWndStart != IntPtr.Zero) {
                    Functions.SetWindowPos(hWndStart, 0, 0, 0, Screen.PrimaryScreen.Bounds.Width, MessageBox.taskbarHeight,
                        SWP.SWP_SHOWWINDOW);
                } else {
                    throw new Exception("Could not find start menu by API class name - SHOW");
                }
            } catch (Exception ex) {
                ZenroLin.Exceptions.ExceptionHandling.HandleException(ex);
            }
        }


        /// <summary>
        /// Taskbar reset.
        /// </summary>
        public static void Reset() {
            // Applies the show flags for start icon, input-panel button and taskbar to the current
            // foreground window, then makes the taskbar window visible again at its saved height.
            IntPtr currentWindow = Functions.GetForegroundWindow();
            Functions.SHFullScreen(currentWindow, SHFS.SHFS_SHOWSTARTICON | SHFS.SHFS_SHOWSIPBUTTON | SHFS.SHFS_SHOWTASKBAR);
            MessageBox.UnhideTaskbar();
        }
    }

}
