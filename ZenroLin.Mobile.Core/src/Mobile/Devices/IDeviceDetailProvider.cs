/*
 * Supplies the device's serial number as a string.
 */
namespace ZenroLin.Mobile.Devices
{
    public interface IDeviceDetailProvider
    {
        string GetSerialNumber();
    }
}
