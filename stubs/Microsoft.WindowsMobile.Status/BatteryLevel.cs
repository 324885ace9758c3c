// Stand-in for the Windows Mobile SDK's Microsoft.WindowsMobile.Status.BatteryLevel: the battery
// strength that SystemState.GetValue(SystemProperty.PowerBatteryStrength) reports. Each value is
// the lowest charge percentage it stands for.
namespace Microsoft.WindowsMobile.Status
{
    public enum BatteryLevel
    {
        VeryLow = 0,
        Low = 21,
        Medium = 41,
        High = 61,
        VeryHigh = 81
    }
}
