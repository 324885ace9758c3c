// Stand-in for the Windows Mobile SDK's Microsoft.WindowsMobile.Status.SystemProperty: the state
// values that the project reads or watches through SystemState.
namespace Microsoft.WindowsMobile.Status
{
    public enum SystemProperty
    {
        PowerBatteryStrength,
        PowerSource,
        ConnectionsCount,
        GsmNetworkStatus
    }
}
