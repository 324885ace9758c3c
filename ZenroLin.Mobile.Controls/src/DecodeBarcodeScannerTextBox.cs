/*
 * A BarcodeScannerTextBox whose scanner comes from the provider's decoder scanner rather than the
 * standard barcode scanner.
 */
using System.ComponentModel;
using System.Windows.Forms;

// ZenroLin
using ZenroLin.Mobile.Devices.Scanners;

namespace ZenroLin.Mobile.Controls
{
    [DesignTimeVisible(true)]
    public class DecodeBarcodeScannerTextBox : BarcodeScannerTextBox
    {
        protected override IBarcodeScanner GetBarcodeScanner()
        {
            return ScannerFactory.GetScannerProvider().GetDecoderBarcodeScanner();
        }
    }
}
