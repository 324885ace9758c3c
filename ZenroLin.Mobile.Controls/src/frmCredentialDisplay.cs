/*
 * A full-screen form, shared through a lazily created static Instance, that lists the fields of a
 * decoded credential as key/value rows. DisplayModel and DisplayModelDialog record whether the
 * scan key is already held, fill the rows through PopulateData, and then show the form without or
 * with a modal loop. First and last name rows come first, then the other displayable fields with
 * values, then a facial image for person credentials. Pressing either hardware key value cancels
 * the form, unless the key was held when it was shown.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;

// ZenroLin
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.DecoderService.Types;
using FieldInformation = ZenroLin.Mobile.DecoderService.Types.DecodedPayloadExtension.FieldInformation;

namespace ZenroLin.Mobile.Controls
{
    public class frmCredentialDisplay : Form
    {
        private const int APP_KEY = 42;
        private const int SLED_KEY = 32;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem mnuClose;
        public KeyValueDisplay keyValueDisplay;
        /// <summary>
        /// Set from the caller at display time; while true, the held scan key does not close the
        /// form until it is released once.
        /// </summary>
        private bool keyIsDown;

        #region Singleton

        public frmCredentialDisplay()
        {
            InitializeComponent();
            this.Text = "";

            // When the start file name contains "devenv", InitDisplay is skipped, leaving the font
            // defaults and no key handlers.
            if (Process.GetCurrentProcess().StartInfo.FileName.ToLower().Contains("devenv"))
            {
                // don't call InitDisplay()
            }
            else
            {
                InitDisplay();
            }
        }

        private static volatile object lockObject = new object();
        private static volatile frmCredentialDisplay instance = null;

        /// <summary>
        /// Double-checked locking: the unlocked check is the fast path, and the second check inside
        /// the lock stops two threads from each creating a form.
        /// </summary>
        public static frmCredentialDisplay Instance
        {
            get
            {
                if (instance != null)
                {
                    return instance;
                }
                lock (lockObject)
                {
                    if (instance != null)
                    {
                        return instance;
                    }
                    instance = new frmCredentialDisplay();
                    return instance;
                }
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.mnuClose = new System.Windows.Forms.MenuItem();
            this.keyValueDisplay = new KeyValueDisplay();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.mnuClose);
            // 
            // mnuClose
            // 
            this.mnuClose.Text = "Close";
            this.mnuClose.Click += new System.EventHandler(this.mnuClose_Click);
            // 
            // keyValueDisplay
            // 
            this.keyValueDisplay.BackColor = System.Drawing.Color.Gainsboro;
            this.keyValueDisplay.BackColorOdd = System.Drawing.Color.White;
            this.keyValueDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.keyValueDisplay.Location = new System.Drawing.Point(0, 0);
            this.keyValueDisplay.Name = "keyValueDisplay";
            this.keyValueDisplay.Size = new System.Drawing.Size(240, 268);
            this.keyValueDisplay.TabIndex = 0;
            // 
            // frmCredentialDisplay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.keyValueDisplay);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.Name = "frmCredentialDisplay";
            this.Text = "frmCredentialDisplay";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Setting DialogResult ends a ShowDialog call with Cancel; a press that belongs to a key
        /// held since display is ignored.
        /// </summary>
        private void frmCredentialDisplay_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == APP_KEY || e.KeyValue == SLED_KEY)
            {
                if (keyIsDown)
                {
                    return;
                }
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Only clears the held flag set at display time, so the next full press can close the
        /// form.
        /// </summary>
        private void frmCredentialDisplay_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == APP_KEY || e.KeyValue == SLED_KEY)
            {
                if (!keyIsDown)
                {
                    return;
                }
                keyIsDown = false;  // reset counter on key up
            }
        }

        public void DisplayModel(OICredBase payload, Dictionary<string,object> binaryPayload, bool scanKeyIsDown)
        {
            keyIsDown = scanKeyIsDown;
            PopulateData(payload, binaryPayload);
            this.Show();
        }

        /// <summary>
        /// Blocks until the form is closed by a hardware key or the Close menu, both of which
        /// return Cancel.
        /// </summary>
        public DialogResult DisplayModelDialog(OICredBase payload, Dictionary<string,object> binaryPayload, bool scanKeyIsDown)
        {
            keyIsDown = scanKeyIsDown;
            PopulateData(payload, binaryPayload);
            return this.ShowDialog();
        }

        private void mnuClose_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // Hides rather than disposes, so the shared Instance can be shown again.
            this.Hide();
        }

        private void InitDisplay()
        {
            this.keyValueDisplay.ValueFont = new Font(this.Font.Name, this.Font.Size, FontStyle.Bold);
            this.keyValueDisplay.ShowEmptyFields = false;
            this.keyValueDisplay.DisplayPosition = KeyValueDisplay.KeyDisplayPosition.Auto;

            // KeyPreview lets the form's key handlers see presses even while the display control
            // has focus.
            this.KeyPreview = true;

            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCredentialDisplay_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmCredentialDisplay_KeyUp);
        }

        private void PopulateData(OICredBase payload, Dictionary<string,object> binaryPayload)
        {
            OICredPerson credAsPerson = null;

            // A null payload leaves the earlier title and rows in place, and the callers still
            // show the form.
            if (payload == null)
            {
                return;
            }

            this.Text = payload.DocumentType;
            // Rows are cleared because the shared instance is reused across credentials.
            this.keyValueDisplay.Items.Clear();

            List<FieldInformation> fields = payload.GetFields();
            // Matches names without regard to case, so "FirstName" or "FIRSTNAME" qualifies;
            // unlike the loop below, these two rows are added without checking CanDisplay or a
            // null value.
            FieldInformation fieldToAdd = fields.FirstOrDefault(x => string.Compare(x.FieldName, "firstname", StringComparison.OrdinalIgnoreCase) == 0);
            if (fieldToAdd != null)
            {
                this.keyValueDisplay.Items.Add(
                    new KeyValueDisplay.KeyValueRow
                    {
                        Key = fieldToAdd.FieldName,
                        KeyDisplay = fieldToAdd.FieldDisplayLabel,
                        Value = fieldToAdd.FieldValue
                    }
                    );
            }

            fieldToAdd = fields.FirstOrDefault(x => string.Compare(x.FieldName, "lastname", StringComparison.OrdinalIgnoreCase) == 0);
            if (fieldToAdd != null)
            {
                this.keyValueDisplay.Items.Add(
                    new KeyValueDisplay.KeyValueRow
                    {
                        Key = fieldToAdd.FieldName,
                        KeyDisplay = fieldToAdd.FieldDisplayLabel,
                        Value = fieldToAdd.FieldValue
                    }
                    );
            }

            // ContainsKey skips the first and last name already added and any repeated name, so
            // the first occurrence wins.
            foreach (var field in fields)
            {
                if (!field.CanDisplay)
                {
                    continue;
                }
                if (field.FieldValue == null)
                {
                    continue;
                }
                if (this.keyValueDisplay.ContainsKey(field.FieldName))
                {
                    continue;
                }
                this.keyValueDisplay.Items.Add(
                    new KeyValueDisplay.KeyValueRow
                    {
                        Key = field.FieldName,
                        KeyDisplay = field.FieldDisplayLabel,
                        Value = field.FieldValue
                    }
                );
            }

            // Only person credentials get an image row, built from binaryPayload and placed last
            // under the key "facialimage".
            credAsPerson = payload as OICredPerson;
            if (credAsPerson != null)
            {
                Image faceImage = credAsPerson.GetFacialImage(binaryPayload);
                if (faceImage != null)
                {
                    this.keyValueDisplay.Items.Add(
                        new KeyValueDisplay.KeyValueRow
                        {
                            Key = "facialimage",
                            KeyDisplay = "Facial Image",
                            Value = faceImage
                        }
                    );
                }
            }
            previousFormSize = new Size(0, 0);
            this.keyValueDisplay.Refresh();
        }

        private volatile object sizeLock = new object();
        private Size previousFormSize = new Size(0,0);
        private readonly System.Drawing.Bitmap measureBmp = new System.Drawing.Bitmap(1,1);
    }
}
