// Stand-in for the Windows Mobile SDK's Microsoft.WindowsMobile.Forms.CameraCaptureDialog: the
// device's camera dialog. This machine has no camera, so ShowDialog takes a picture file instead:
// the one that the environment variable ZENROLIN_CAMERA_IMAGE names, or, when that is not set or
// names no file, one the user chooses in an OpenFileDialog. The file is copied to a new file in
// the temp folder (as a camera writes a new file for every shot; callers may move it away), whose
// path becomes FileName, and the result is OK; no file chosen: Cancel. Mode and Resolution are
// kept as given; the picture is delivered as it is.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.Forms
{
    public class CameraCaptureDialog : IDisposable
    {
        private const string ImageVariable = "ZENROLIN_CAMERA_IMAGE";

        public string Title { get; set; }
        public CameraCaptureMode Mode { get; set; }
        public Size Resolution { get; set; }
        public string FileName { get; private set; }

        public DialogResult ShowDialog()
        {
            string source = Environment.GetEnvironmentVariable(ImageVariable);
            if (!File.Exists(source))
            {
                using (OpenFileDialog chooser = new OpenFileDialog())
                {
                    chooser.Title = Title;
                    chooser.Filter = "Pictures|*.jpg;*.jpeg;*.png;*.bmp;*.gif|All files|*.*";
                    if (chooser.ShowDialog() != DialogResult.OK)
                        return DialogResult.Cancel;
                    source = chooser.FileName;
                }
            }
            FileName = Path.Combine(Path.GetTempPath(), "camera-" + Guid.NewGuid().ToString("N") + Path.GetExtension(source));
            File.Copy(source, FileName);
            return DialogResult.OK;
        }

        // Nothing is held between calls.
        public void Dispose()
        {
        }
    }
}
