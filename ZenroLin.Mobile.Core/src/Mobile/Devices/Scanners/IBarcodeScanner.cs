/*
 * Barcode scanner contract: BarcodeRead and StatusChanged events, enable and power flags, Read
 * with an optional timeout, a form for events and a ScannerMayScan callback returning bool.
 */
using System;
using System.Windows.Forms;

namespace ZenroLin.Mobile.Devices.Scanners
{
    public interface IBarcodeScanner
    {
        event EventHandler<BarcodeReadEventArgs> BarcodeRead;
        event EventHandler<EventArgs<string>> StatusChanged;
        bool ScannerEnable { get; set; }
        bool ScannerOn { get; set; }
        bool HasScanner { get; }
        void Read();
        void Read(int timeout);
        Form EventsForm { get; set; }
        Func<bool> ScannerMayScan { get; set; }
    }
}
