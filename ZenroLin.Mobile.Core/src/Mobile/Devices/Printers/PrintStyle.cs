/*
 * Sequential values Bold=0 to Underline=5, not bit flags; each style is switched separately with
 * IPrinter.SetStyleOn and SetStyleOff.
 */
namespace ZenroLin.Mobile.Devices.Printers
{
    public enum PrintStyle
    {
        Bold,
        Italic,
        Compress,
        DblWide,
        StrikeOut,
        Underline
    }
}
