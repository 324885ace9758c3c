/*
 * Main menu entries, each tagged with a main-menu image path through DefaultStyleConfig and an
 * icon path through DefaultStyleConfigIcon. The order of attributes on a member does not matter,
 * as Templates shows with its pair listed the other way round.
 */
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.Enums
{
    public enum enumMainMenuItem
    {
        /// <summary>
        /// NotSpecified is -1, so WorkList is 0, the default value; the two carry identical image
        /// and icon paths.
        /// </summary>
        [DefaultStyleConfig("ZenroLin.Mobile.Style.Images.MainMenuItem.WorkList.png")]
        [DefaultStyleConfigIcon("ZenroLin.Mobile.Style.Images.WorkList.png")]
        NotSpecified = -1,
        [DefaultStyleConfig("ZenroLin.Mobile.Style.Images.MainMenuItem.WorkList.png")]
        [DefaultStyleConfigIcon("ZenroLin.Mobile.Style.Images.WorkList.png")]
        WorkList,
        [DefaultStyleConfigIcon("ZenroLin.Mobile.Style.Images.Templates.png")]
        [DefaultStyleConfig("ZenroLin.Mobile.Style.Images.MainMenuItem.Templates.png")]
        Templates,
        [DefaultStyleConfig("ZenroLin.Mobile.Style.Images.MainMenuItem.Sync.png")]
        [DefaultStyleConfigIcon("ZenroLin.Mobile.Style.Images.Sync.png")]
        Sync,
        [DefaultStyleConfig("ZenroLin.Mobile.Style.Images.MainMenuItem.Messages.png")]
        [DefaultStyleConfigIcon("ZenroLin.Mobile.Style.Images.Messages.png")]
        Messages
    }
}
