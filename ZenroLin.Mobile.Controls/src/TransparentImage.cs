/*
 * Paints an image through the COM imaging interfaces in ZenroLin.Mobile.WinApi instead of through
 * Graphics drawing calls. Each LoadImage overload creates an imaging factory from a class id and
 * replaces alphaImage with the new image. OnPaintBackground then draws that image onto the paint
 * device context at the origin. Neither paint override calls its base, so the control draws
 * nothing besides the image.
 */
using System;

namespace ZenroLin.Mobile.Controls
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using ZenroLin.Mobile.WinApi;

    // see http://msdn.microsoft.com/en-us/library/ms893668.aspx
    // http://msdn.microsoft.com/en-us/library/ms858638.aspx


    // uses unmanaged code

    public class TransparentImage : Control
    {

        /// <summary>
        /// Null until a LoadImage call fills it; while it is null, painting draws nothing.
        /// </summary>
        private IImage alphaImage = null;


        public IImage AlphaImage
        {
            get
            {
                return alphaImage;
            }
        }

        public void LoadImage(String path)
        {
            ZenroLin.Mobile.WinApi.IImagingFactory imagingFactory =
                (ZenroLin.Mobile.WinApi.IImagingFactory)Activator.CreateInstance(
                Type.GetTypeFromCLSID(new Guid("327ABDA8-072B-11D3-9D7B-0000F81EF32E")));
            imagingFactory.CreateImageFromFile(path, out alphaImage);
        }

        /// <summary>
        /// The stream must report its Length. A seekable stream is rewound before the read and
        /// again after it, so the caller gets it back at its start.
        /// </summary>
        public void LoadImage(Stream stream)
        {

            if (stream.CanSeek == true)
            {
                stream.Position = 0;
            }

            byte[] memoryBuffer = new byte[stream.Length];

            stream.Read(memoryBuffer, 0, memoryBuffer.Length);
            if (stream.CanSeek == true)
            {
                stream.Position = 0;
            }
            ZenroLin.Mobile.WinApi.IImagingFactory imagingFactory =
                (ZenroLin.Mobile.WinApi.IImagingFactory)Activator.CreateInstance(
                Type.GetTypeFromCLSID(new Guid("327ABDA8-072B-11D3-9D7B-0000F81EF32E")));

            imagingFactory.CreateImageFromBuffer(memoryBuffer, (uint)memoryBuffer.Length,
            ZenroLin.Mobile.WinApi.BufferDisposalFlag.BufferDisposalFlagNone,
            out alphaImage);



        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (alphaImage != null)
            {
                // The Graphics object must not be used between GetHdc and ReleaseHdc.
                IntPtr hdc = e.Graphics.GetHdc();
                Size imageSize = new Size();
                alphaImage.GetPhysicalDimension(out imageSize);
                // The rectangle starts at 0,0 with the size GetPhysicalDimension reports; it is
                // not fitted to the control's bounds.
                Rectangle imageBounds = new Rectangle(0, 0, imageSize.Width, imageSize.Height);
                Rect srcBounds = new Rect(imageBounds);

                alphaImage.Draw(hdc, ref srcBounds, IntPtr.Zero);

                e.Graphics.ReleaseHdc(hdc);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Do not call base.OnPaint! Causes flickering.
        }
    }
}
