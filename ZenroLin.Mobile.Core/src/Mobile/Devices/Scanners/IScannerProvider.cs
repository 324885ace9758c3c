/*
 * Factory for scanner devices: two barcode scanner getters, a mag tape scanner, a document scanner
 * and its imaging control, and a call to power off the barcode scanner.
 */
namespace ZenroLin.Mobile.Devices.Scanners
{
    public interface IScannerProvider
    {
        IBarcodeScanner GetDecoderBarcodeScanner();

        IBarcodeScanner GetBarcodeScanner();
        IMagTapeScanner GetMagTapeScanner();

        IDocumentScanner GetImageScanner();
        IDocumentImagingControl GetImageScannerControl();

        void PowerOffBarcodeScanner();
    }
}
