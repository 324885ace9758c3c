/*
 * Lists printers and their page setups, returns an IPrinter for a chosen PrinterDetail, and stores
 * a Bluetooth printer by name and byte-array address; IsBluetoothPrinterConfigured reports whether
 * one is set.
 */
namespace ZenroLin.Mobile.Devices.Printers
{
    public interface IPrinterProvider
    {
        PrinterDetailCollection GetPrinters();
        IPrinter GetPrinter(PrinterDetail printer);
        void SetBluetoothPrinter(string deviceName, byte[] deviceAddress);
        byte[] GetCurrentBluetoothPrinterAddress();
        bool IsBluetoothPrinterConfigured { get; }
        PageSetupCollection GetPages(PrinterDetail printer);
        PageSetupCollection GetPages();
    }
}
