/*
 * Shows a small prompt that asks for a supervisor pin and, unless validation is skipped, checks
 * the pin against the local database. The constructor reduces the window to a bordered popup with
 * a caption and no Done button, then centres it. OnResize keeps forcing a DPI-scaled frame into
 * the middle of the primary screen's working area. On OK a matching pin fills UserGuid, UserName
 * and Code, and the form closes with DialogResult.OK so callers can read those properties
 * afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Data.SqlServerCe;

using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Configuration;


namespace ZenroLin.Mobile.Controls
{
	public class SupervisorAuthorization : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
 
		private System.Windows.Forms.Label lblLabel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		
		// for general form size and position on screen
		private bool centered = true;
		/// <summary>
		/// Native Windows CE calls. WS_CAPTION already holds the WS_BORDER and WS_DLGFRAME bits, so
		/// OR-ing it with WS_BORDER adds nothing more.
		/// </summary>
		[DllImport("coredll.dll")]
		private static extern uint SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
		readonly int GWL_STYLE = -16;
		readonly uint WS_CAPTION = 0x00C00000;
		readonly uint WS_BORDER  = 0x00800000;
		readonly uint WS_POPUP = 0x80000000;
		readonly uint WS_DLGFRAME = 0x00400000;
		
		[DllImport("coredll.dll")]
		public static extern int SetWindowPos(
			IntPtr hwnd,    // window handle
			int hwndInsertAfter,    // placement-order handle
			int x,  // horizontal position
			int y,  // vertical position
			int cx, // width
			int cy, // height
			uint flags);    // window-positioning options
		readonly uint SWP_NOZORDER = 0x0004;

		[DllImport("aygshell.dll")]
		private static extern int SHDoneButton(IntPtr hwndRequester,  uint dwState);
		readonly uint SHDB_SHOW = 0x0001;
		readonly uint SHDB_HIDE = 0x0002;

		private BarcodeScannerTextBox txtPin;

		public const float DefaultDPI = 96F;

		public SupervisorAuthorization()
		{
            // Set before the native calls below, which depend on it: with false the Done button is
            // hidden and OnKeyDown ignores every key.
            ControlBox = false;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Set the title and buttons
			//
			uint flags = WS_BORDER | WS_CAPTION | WS_POPUP;
			
			// Replaces the whole style word instead of adding bits, so any style the designer
			// produced gives way to border, caption and popup.
			SetWindowLong(this.Handle, GWL_STYLE, flags);
			SHDoneButton(this.Handle, (ControlBox) ? SHDB_SHOW : SHDB_HIDE);
			
			if (centered) 
			{
				CenterWithinScreen();
			}

			this.BringToFront();

			// Any size change raises OnResize, which replaces these numbers with its own 225 by 97
			// frame scaled for DPI.
			this.Height = 78;
		    this.Width = 120;

            if (AppConfig.HideSupervisorPin)
            {
                this.txtPin.PasswordChar = '*';
            }

			System.Windows.Forms.Cursor.Current = Cursors.Default;
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblLabel = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.txtPin = new ZenroLin.Mobile.Controls.BarcodeScannerTextBox();
            this.SuspendLayout();
            // 
            // lblLabel
            // 
            this.lblLabel.Location = new System.Drawing.Point(13, 9);
            this.lblLabel.Name = "lblReason";
            this.lblLabel.Size = new System.Drawing.Size(103, 20);
            this.lblLabel.Text = "Code:";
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
            // txtPin
            // 
            this.txtPin.Location = new System.Drawing.Point(53, 7);
            this.txtPin.Name = "txtPin";
            this.txtPin.Size = new System.Drawing.Size(155, 21);
            this.txtPin.TabIndex = 6;
            // 
            // SupervisorAuthorization
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.ClientSize = new System.Drawing.Size(225, 78);
            this.Controls.Add(this.txtPin);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblLabel);
            this.MinimizeBox = false;
            this.Name = "SupervisorAuthorization";
            this.Text = "Enter Supervisor Pin";
            this.TopMost = true;
            this.ResumeLayout(false);

		}
		#endregion


		public System.Guid UserGuid
		{
			get 
			{
				return userGuid;
			}			
			set 
			{
				userGuid = value;
			}			
		}
		/// <summary>
		/// Public field, so callers can also write it directly; it stays Guid.Empty until a pin
		/// validates.
		/// </summary>
		public System.Guid userGuid = System.Guid.Empty;

		public string UserName
		{
			get 
			{
				return userName;
			}			
			set 
			{
				userName = value;
			}			
		}
		public string userName;

		public string Label
		{
			get 
			{
				return this.lblLabel.Text;
			}			
			set
			{
				lblLabel.Text = value;
			}			
		}

        /// <summary>
        /// When true, OK accepts any non-empty pin without a lookup and sets only Code; UserGuid
        /// and UserName keep their earlier values.
        /// </summary>
        public bool SkipValidation { get; set; }

        public string Code { get; set; }

		public bool CenterFormOnScreen
		{
			get 
			{
				return centered;
			}
			set
			{
				centered = value;

				// put in center of screen
				if (centered) 
				{
					CenterWithinScreen();
				}
			}
		}

		/// <summary>
		/// Example: at 192 DPI both scales are 2.0, so the frame becomes 450 by 194, and on a
		/// 480-pixel-wide working area x = (480 - 450) / 2 = 15. An uncentred form is pinned to the
		/// top-left corner. SWP_NOZORDER keeps the stacking order, so the 0 insert-after handle is
		/// not used.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			SizeF datumFrame = this.CurrentAutoScaleDimensions;
			double widthScale = datumFrame.Width / DefaultDPI;
			double heightScale = this.CurrentAutoScaleDimensions.Height / DefaultDPI;

			int frameWidth = 225; 
			frameWidth = Convert.ToInt32(frameWidth * widthScale);
				
			int frameHeight = 97;
			frameHeight = Convert.ToInt32(frameHeight * heightScale);

		    var screenDimensions = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;

			int x = (screenDimensions.Width - frameWidth) / 2;
			int y = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - frameHeight) / 2;

			if (!centered) 
			{
				x = 0;
				y = 0;
			}
				
			SetWindowPos(this.Handle, 0, x, y, frameWidth, frameHeight, SWP_NOZORDER);
		}

		/// <summary>
		/// Uses the form's current Width and Height, so the result depends on the size at the
		/// moment of the call.
		/// </summary>
		private void CenterWithinScreen()
		{
            var screenDimensions = Screen.PrimaryScreen.WorkingArea;
			// get center of screen
			int x = (screenDimensions.Width - this.Width) / 2 ;
			int y = (Screen.PrimaryScreen.WorkingArea.Height - this.Height) / 2;
			
			// move the main form to this location
			this.Location = new Point(x,y);
		}

		/// <summary>
		/// Keys are handled only while ControlBox is true, and then Enter and Escape both close
		/// with DialogResult.OK.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);

		    if (!ControlBox) return;

		    switch (e.KeyCode)
		    {
                case Keys.Enter:
                case Keys.Escape:
                    this.DialogResult = DialogResult.OK;
                    break;
		    }
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		protected override void OnClosed(EventArgs e)
		{
            txtPin.RemoveHandlers();
			base.OnClosed(e);
		}

        private void btnOk_Click(object sender, EventArgs e)
        {
            // An empty pin only shows a message and leaves the form open.
            if (!String.IsNullOrEmpty(txtPin.Text))
			{
                if (!SkipValidation)
                {
                    // validate pin - this will set user & guid
                    object[] result = DataAccess.ExecuteObjectArray(QueryHelper.SupervisorLogin, new SqlCeParameter("Password", txtPin.Text));

                    // The pin is passed as the Password parameter. A null row means no match, and
                    // the form stays open for another try. Otherwise the first column must be a
                    // Guid and the second is read as the name.
                    if (result == null)
                    {
                        ZenroLin.Mobile.Core.MessageBox.Show("Invalid pin code provided!");
                        return;
                    }

                    this.UserGuid = (Guid)result[0];
                    this.UserName = Convert.ToString(result[1]);
                    this.Code = txtPin.Text;
                }
                else
                {
                    this.Code = txtPin.Text;
                }

				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			else 
			{
				ZenroLin.Mobile.Core.MessageBox.Show("Please specify a pin code!");
			}
        }
	}
}
