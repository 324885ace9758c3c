/*
 * Battery levels Full=0 through Blank=5, each tagged with an icon resource path through
 * DefaultStyleConfigIcon. Full, ThreeQuaters, Quater and Empty carry the same path, so the icon
 * alone cannot tell those four apart; Charge and Blank each carry their own.
 */
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.Enums
{
    /// <summary>
    /// Defines the level of the battery
    /// </summary>
    public enum enumBatteryLevel
    {
        [DefaultStyleConfigIcon("ZenroLin.Mobile.Style.Icons.BateryEmpty.png")]
        Full,
        [DefaultStyleConfigIcon("ZenroLin.Mobile.Style.Icons.BateryEmpty.png")]
        ThreeQuaters,
        [DefaultStyleConfigIcon("ZenroLin.Mobile.Style.Icons.BateryEmpty.png")]
        Quater,
        [DefaultStyleConfigIcon("ZenroLin.Mobile.Style.Icons.BateryEmpty.png")]
        Empty,
        [DefaultStyleConfigIcon("ZenroLin.Mobile.Style.Icons.BateryCharge.png")]
        Charge,
        [DefaultStyleConfigIcon("ZenroLin.Mobile.Style.Icons.BatteryBlank.png")]
        Blank
    }
}
