/*
 * Unknown is pinned to -1, so Off is 0, the default value, and Uninitialized is 5.
 */
namespace ZenroLin.Mobile.Devices.GPS
{
    public enum GPSState
    {
        Unknown = -1,
        Off,
        On,
        StartingUp,
        ShuttingDown,
        Unloading,
        Uninitialized

    }
}
