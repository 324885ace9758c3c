/*
 * Hands out one static barcode scanner and one static document scanner, each created on first
 * request and shared by all providers. Requesting the barcode scanner switches an existing
 * document scanner's capture off. Requesting the document scanner leaves the barcode scanner as it
 * is.
 */
using ZenroLin.Mobile.Devices.Scanners;
using System;


namespace ZenroLin.Mobile.Devices.Intermec
{
    /// <summary>
    /// Intermec Scanner implementation
    /// </summary>
    public class ScannerProvider : IScannerProvider
    {
        private static BarcodeScanner scanner = null;
        private static DocumentScanner imageScanner = null;

        public IBarcodeScanner GetDecoderBarcodeScanner()
        {
            return this.GetBarcodeScanner();
        }
        
        /// <summary>
        /// The decoder variant also ends up here, so both calls return the same instance.
        /// </summary>
        public IBarcodeScanner GetBarcodeScanner()
        {
            if (imageScanner != null)
            {
                // Setting ScannerEnable to false sets the document engine's EnableDocumentCapture
                // to Off.
                imageScanner.ScannerEnable = false;
            }
            if (scanner == null)
            {
                scanner = new BarcodeScanner();
            }
            return scanner;
        }

        public IMagTapeScanner GetMagTapeScanner()
        {
            throw new NotImplementedException();
        }

        public IDocumentScanner GetImageScanner()
        {
            if (imageScanner == null)
	        {
                imageScanner = new DocumentScanner();
	        }
	        return imageScanner;
        }

        /// <summary>
        /// No imaging control is offered, so callers always receive null.
        /// </summary>
        public IDocumentImagingControl GetImageScannerControl()
        {
            return null;
        }

        public void PowerOffBarcodeScanner() { }
    }
}
