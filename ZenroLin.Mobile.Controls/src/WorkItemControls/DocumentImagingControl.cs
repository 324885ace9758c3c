/*
 * Connects a document imager to an on-screen preview and holds the captured image as base64 text.
 * The constructor gets an image scanner from ScannerFactory, enables it and subscribes to its
 * Feedback and ImageRead events. Feedback messages go to the status bar. A successful read that
 * carries bytes is shown in the picture box, kept in the text field that Text returns, and marks
 * the control dirty. Setting Text from outside decodes base64 back into the picture, and disposing
 * disables the scanner through EndScanning.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using System.IO;
using ZenroLin.Mobile.Devices.Scanners;
using ZenroLin.Mobile.DecoderService.Types;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Exceptions;

namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    public class DocumentImagingControl : UserControl, IDocumentImagingControl, IDirty
    {
        public bool ANPR
        {
            get;
            set;
        }

        private bool init_ANPR = false;
        private bool isDirty = false;
        /// <summary>
        /// Becomes true only when an image arrives in scanner_ImageRead. Nothing in this class sets
        /// it back, not even the Clear button.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return isDirty;
            }
        }

        private string text = null;
        public string photoFileName
        {
            get;
            set;
        }

        public string Metadata
        {
            get;
            set;
        }

        public string OCRText
        {
            get;
            set;
        }

        public string CountryCode
        {
            get;
            set;
        }

        public int ConfidenceLevel
        {
            get;
            set;
        }

        public int RecognitionTime
        {
            get;
            set;
        }

        public IDocumentScanner scanner
        {
            get;
            set;
        }

        public DocumentImagingControl()
        {
            InitializeComponent();
            this.Dock = DockStyle.Fill;
            // Any failure while getting or configuring the scanner ends here with a status
            // message. When the factory call itself throws, scanner stays null, which EndScanning
            // allows for.
            try
            {
                scanner = ScannerFactory.GetScannerProvider().GetImageScanner();
                scanner.ScannerEnable = true;
                scanner.Feedback += new EventHandler<FeedbackArgs>(scanner_Feedback);
                scanner.ImageRead += new EventHandler<DocumentReadEventArgs>(scanner_ImageRead);
                // Reading the flag back after setting it reveals an imager that did not enable.
                if (!scanner.ScannerEnable)
                {
                    SetStatus("Imager not enabled");
                }
            }
            catch
            {
                SetStatus("No imager found");
            }
        }

        public void StartPreview()
        {
        }

        private void SetStatus(string value)
        {
            // Skips the update once disposed, so a late scanner callback does not touch the status
            // bar of a disposed control.
            if (!this.IsDisposed)
            {
                this.stbStatus.Text = value;
            }
        }

        private void scanner_ImageRead(object sender, DocumentReadEventArgs e)
        {
            try
            {
                if (e.Success)
                {
                    // A reported success that carries no bytes is still treated as an error.
                    if (e.Image != null && e.Image.Length > 0)
                    {
                        isDirty = true;
                        StyleConfig.PlaySound("DoneScanningAlert", true);
                        photoFileName = e.FileName;
                        LoadImage(e.Image);
                        // Assigned to the field rather than through Text, so the image just shown
                        // is not decoded again.
                        this.text = Convert.ToBase64String(e.Image);
                        SetStatus("Done.");
                    }
                    else
                    {
                        StyleConfig.PlaySound("ScannerError", true);
                        SetStatus("Application Error");
                    }
                }
                else
                {
                    StyleConfig.PlaySound("ScannerError", true);
                    SetStatus(e.ErrorMessage);
                }
            }
            catch (Exception ex)
            {

                // The Parent cast yields null when the control is not placed directly on a Form.
                ExceptionHandling.HandleExceptionWithOwnerForm(ex, this.Parent as Form);
            }
        }

        private void scanner_Feedback(object sender, FeedbackArgs e)
        {
            SetStatus(e.FeedbackMessage);
        }
        /// <summary>
        /// Text is null until a picture is taken; Mono's X11 driver cannot give a window a null
        /// caption, so the window is created with an empty one.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Caption = cp.Caption ?? string.Empty;
                return cp;
            }
        }

        public override string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                // Only a changed value is applied. Null or empty clears the picture; anything else
                // must be valid base64, or Convert.FromBase64String throws to the caller.
                if (this.text != value)
                {
                    this.text = value;
                    if (string.IsNullOrEmpty(this.text))
                        pcbDocumentImage.Image = null;
                    else
                        this.LoadImage(this.text);
                }
            }
        }

        private void LoadImage(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                stream.Position = 0;
                // Switches from the designer's CenterImage so the captured image is stretched to
                // fill the box.
                pcbDocumentImage.SizeMode = PictureBoxSizeMode.StretchImage;
                pcbDocumentImage.Image = new Bitmap(stream);
                stream.Close();
            }
        }

        private void LoadImage(string b64)
        {
            this.LoadImage(Convert.FromBase64String(b64));
        }

        private void ProcessFile(string filename)
        {
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            // Text then reads as an empty string rather than null, and isDirty is left as it was.
            this.text = string.Empty;
            pcbDocumentImage.Image = null;
            SetStatus("Cleared.");
        }

        public void EndScanning()
        {
            if (this.scanner != null)
            {
                this.scanner.ScannerEnable = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Errors while disabling the scanner are swallowed so the rest of disposal still runs,
            // whatever the disposing flag.
            try
            {
                EndScanning();
            }
            catch
            {
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        private PictureBox pcbDocumentImage;
        private StatusBar stbStatus;
        private Label label2;
        private Panel panel1;
        private Label label1;
        private Button btnClear;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentImagingControl));
            this.pcbDocumentImage = new System.Windows.Forms.PictureBox();
            this.stbStatus = new System.Windows.Forms.StatusBar();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnClear = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.pcbDocumentImage.BackColor = System.Drawing.Color.White;
            this.pcbDocumentImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pcbDocumentImage.Image = ((System.Drawing.Image)(resources.GetObject("pcbDocumentImage.Image")));
            this.pcbDocumentImage.Location = new System.Drawing.Point(0, 20);
            this.pcbDocumentImage.Name = "pcbDocumentImage";
            this.pcbDocumentImage.Size = new System.Drawing.Size(265, 222);
            this.pcbDocumentImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.stbStatus.Location = new System.Drawing.Point(0, 273);
            this.stbStatus.Name = "stbStatus";
            this.stbStatus.Size = new System.Drawing.Size(265, 22);
            this.label2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label2.Location = new System.Drawing.Point(0, 242);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(265, 31);
            this.label2.Text = "Point the device at the document, hold the scan button and move the device back slowely.";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.panel1.Controls.Add(this.btnClear);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(265, 20);
            this.btnClear.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnClear.Location = new System.Drawing.Point(240, 0);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(25, 20);
            this.btnClear.TabIndex = 11;
            this.btnClear.Text = "C";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(224, 20);
            this.label1.Text = "Document Imaging";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pcbDocumentImage);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.stbStatus);
            this.Name = "DocumentImagingControl";
            this.Size = new System.Drawing.Size(265, 295);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
