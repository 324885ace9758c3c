/*
 * Document scanner contract raising ImageRead and Feedback events, with an enable flag, a
 * HasScanner check and the ImageFormat to use.
 */
using System;
using System.Drawing.Imaging;

namespace ZenroLin.Mobile.Devices.Scanners
{
    public interface IDocumentScanner
    {
        event EventHandler<DocumentReadEventArgs> ImageRead;
        event EventHandler<FeedbackArgs> Feedback;
        bool ScannerEnable { get; set; }
        bool HasScanner { get; }
        ImageFormat ImageFormat { get; set; }
    }
}
