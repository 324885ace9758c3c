/*
 * Captures a still photo or a video through the Windows Mobile camera dialog and shows stills in a
 * picture box. The current image is exposed through Text as a Base64 PNG and can be saved to a PNG
 * file. Text is kept in a cache that is cleared whenever a new image is loaded, so the next read
 * encodes the new picture. On the emulator a bundled or sample picture is loaded instead of
 * opening the camera.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.WinApi;
using ZenroLin.Mobile.Devices;
using Microsoft.WindowsMobile.Forms;
using System.Drawing.Imaging;
using Convert = System.Convert;

namespace ZenroLin.Mobile.Controls.WorkItemControls {

    public class CameraControl : UserControl, ICameraControl, IDirty {
        private IContainer components;
        private PictureBox pcbPhoto;
        private StatusBar stbStatus;
        private Button btnTakePhoto;
        /// <summary>
        /// Set once a capture is confirmed with OK; no member resets it.
        /// </summary>
        private bool isDirty = false;
        /// <summary>
        /// Cached Base64 PNG of the picture; null means the next Text read must encode it again.
        /// </summary>
        private string text;
        /// <summary>
        /// Holds the chosen Mode only; each capture opens a fresh dialog and copies this Mode into
        /// it.
        /// </summary>
        private CameraCaptureDialog cameraCaptureDialog;

        protected override void Dispose(bool disposing) {
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// pcbPhoto is added first, so in WinForms docking it is laid out last and its Fill takes
        /// only the space left above the bottom-docked button.
        /// </summary>
        private void InitializeComponent() {
            pcbPhoto = new PictureBox();
            stbStatus = new StatusBar();
            btnTakePhoto = new Button();
            SuspendLayout();
            //
            // pcbPhoto
            //
            pcbPhoto.BackColor = Color.White;
            pcbPhoto.Dock = DockStyle.Fill;
            pcbPhoto.Location = new Point(0, 0);
            pcbPhoto.Name = "pcbPhoto";
            pcbPhoto.Size = new Size(265, 253);
            pcbPhoto.SizeMode = PictureBoxSizeMode.StretchImage;
            //
            // stbStatus
            //
            stbStatus.Location = new Point(0, 273);
            stbStatus.Name = "stbStatus";
            stbStatus.Size = new Size(265, 22);
            //
            // btnTakePhoto
            //
            btnTakePhoto.BackColor = SystemColors.ControlDark;
            btnTakePhoto.Dock = DockStyle.Bottom;
            btnTakePhoto.Location = new Point(0, 253);
            btnTakePhoto.Name = "btnTakePhoto";
            btnTakePhoto.Size = new Size(265, 20);
            btnTakePhoto.TabIndex = 2;
            btnTakePhoto.Text = "Retake Photo";
            btnTakePhoto.Click += new EventHandler(btnTakePhoto_Click);
            //
            // CameraControl
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.White;
            Controls.Add(pcbPhoto);
            Controls.Add(btnTakePhoto);
            Controls.Add(stbStatus);
            Name = "CameraControl";
            Size = new Size(265, 295);
            ResumeLayout(false);
        }

        public bool IsDirty { get { return isDirty; } }

        /// <summary>
        /// When true, a still capture is encoded at once; otherwise the Text getter encodes it on
        /// first read.
        /// </summary>
        public bool Base64EncodeToText { get; set; }

        /// <summary>
        /// The casts rely on CaptureMode and CameraCaptureMode sharing values. After
        /// DisconnectCamera the dialog is null, so reading or setting Mode throws
        /// NullReferenceException.
        /// </summary>
        public CaptureMode Mode {
            get { return (CaptureMode)cameraCaptureDialog.Mode; }
            set {
                cameraCaptureDialog.Mode = (CameraCaptureMode)value;
                btnTakePhoto.Text = string.Format("Take {0}", value == CaptureMode.Still ? "Photo" : "Video");
            }
        }

        public CameraControl() {
            cameraCaptureDialog = new CameraCaptureDialog();
            InitializeComponent();
            // Replaces the designer's "Retake Photo" label.
            btnTakePhoto.Text = "Take Photo";
            pcbPhoto.SizeMode = PictureBoxSizeMode.StretchImage;
        }

        public void StartPreview() {
        }

        private void btnTakePhoto_Click(object sender, EventArgs e) {
            TakePhoto();
        }

        /// <summary>
        /// The emulator branch tries .\1.jpg first and then the sample picture; FileName ends up as
        /// the resolved file only when one is found.
        /// </summary>
        private void TakePhoto() {
            try {
                if(WinHelper.IsEmulator()) {
                    string resource = @".\1.jpg";
                    string file = StyleManager.GetFile(resource);
                    if(string.IsNullOrEmpty(file)) {
                        FileName = resource = @"\My Documents\My Pictures\grass.jpg";
                        file = StyleManager.GetFile(resource);
                    }
                    if(!string.IsNullOrEmpty(file)) {
                        text = null;
                        LoadImage(StyleManager.GetFileStream(resource));
                        FileName = file;
                    }
                }
                else {
                    stbStatus.Text = string.Format("Take {0}", Mode == CaptureMode.Still ? "Photo" : "Video");
                    // Forms stop being topmost so the capture dialog can appear over them; the
                    // finally restores this even if the capture fails.
                    StyledForm.SetTopMostAll(false);

                    try {
                        using(CameraCaptureDialog cameraCaptureDialog = new CameraCaptureDialog()) {
                            cameraCaptureDialog.Title = string.Format("Take {0}", Mode == CaptureMode.Still ? "Photo" : "Video");
                            cameraCaptureDialog.Mode = (CameraCaptureMode)Mode;
                            cameraCaptureDialog.Resolution = new Size(640, 480);

                            if(cameraCaptureDialog.ShowDialog() == DialogResult.OK) {
                                isDirty = true;
                                if(Mode == CaptureMode.Still) {
                                    if(cameraCaptureDialog.FileName!=null) {
                                        // text is cleared after loading so the cache follows the
                                        // new photo.
                                        pcbPhoto.Image = new Bitmap(cameraCaptureDialog.FileName);
                                        text = null;
                                        FileName = cameraCaptureDialog.FileName;
                                        if(Base64EncodeToText) {
                                            MemoryStream ms = new MemoryStream();
                                            using(ms) {
                                                pcbPhoto.Image.Save(ms, ImageFormat.Png);
                                                ms.Flush();
                                                text = Convert.ToBase64String(ms.ToArray());
                                                ms.Close();
                                            }
                                        }
                                        stbStatus.Text = "Done - Still Photo";
                                    }
                                }
                                else {
                                    // A video loads no picture; only the status line changes.
                                    stbStatus.Text = "Done - Video";
                                }
                            }
                            else {
                                stbStatus.Text = "Canceled";
                            }
                        }
                    }
                    catch(Exception ex) {
                        ExceptionHandling.HandleException(ex);
                    }
                    finally {
                        StyledForm.SetTopMostAll(true);
                    }
                }
            }
            catch(Exception e) {
                ExceptionHandling.HandleException(e);
            }
        }

        /// <summary>
        /// A missing directory is created, an existing file is deleted, and then the picture is
        /// written as PNG. With no picture loaded, the save throws and the error goes to
        /// HandleException.
        /// </summary>
        public void SaveToFile(string localFile) {
            try {
                FileInfo fi = new FileInfo(localFile);
                if(!fi.Directory.Exists) {
                    fi.Directory.Create();
                }
                else {
                    if(fi.Exists) {
                        fi.Delete();
                    }
                }
                FileStream fs = fi.Create();
                using(fs) {
                    pcbPhoto.Image.Save(fs, ImageFormat.Png);
                    fs.Flush();
                    fs.Close();
                }
            }
            catch(Exception e) {
                ExceptionHandling.HandleException(e);
            }
        }

        public string FileName { get; set; }

        /// <summary>
        /// The getter caches the Base64 PNG of the current image. The setter decodes Base64 into
        /// the picture. Invalid Base64 throws FormatException out of the setter, and assigning null
        /// while text is set throws too.
        /// </summary>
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

        public override string Text {
            get {
                // Encodes lazily and returns null while no picture is loaded. If encoding fails,
                // the error is handled and text stays null, so the next read tries again.
                if(text == null && pcbPhoto.Image != null) {
                    try {
                        MemoryStream ms = new MemoryStream();
                        using(ms) {
                            pcbPhoto.Image.Save(ms, ImageFormat.Png);
                            ms.Flush();
                            text = Convert.ToBase64String(ms.ToArray());
                            ms.Close();
                        }
                    }
                    catch(Exception e){
                        ExceptionHandling.HandleException(e);
                    }
                }

                return text;
            }
            set {
                // An equal value is ignored, so assigning the current text does not decode again.
                if(text != value) {
                    text = value;
                    LoadImage(text);
                }
            }
        }

        private void LoadImage(Stream ms) {
            using(ms) {
                // Rewinds the stream so the bitmap reads from its first byte; the stream is
                // disposed afterwards.
                ms.Position = 0;
                pcbPhoto.Image = new Bitmap(ms);
                ms.Close();
            }
        }

        private void LoadImage(string b64) {
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(b64));
            LoadImage(ms);
        }

        /// <summary>
        /// Disposes the mode-holding dialog. A second call throws NullReferenceException on the
        /// null field, which the empty catch swallows.
        /// </summary>
        public void DisconnectCamera() {

            try {
                cameraCaptureDialog.Dispose();
                cameraCaptureDialog = null;
            }
            catch(Exception) {
            }
        }
    }
}
