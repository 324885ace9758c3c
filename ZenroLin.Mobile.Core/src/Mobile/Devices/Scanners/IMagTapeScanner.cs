namespace ZenroLin.Mobile.Devices.Scanners
{
    /// <summary>
    /// A magnetic stripe reader of the device, as an IScannerProvider returns it.
    /// </summary>
    public interface IMagTapeScanner
    {
    }
}
