/*
 * Lets a control hold a settable reference to its MainMenuForm.
 */
namespace ZenroLin.Mobile.Controls
{
    public interface IMenuControl
    {
        MainMenuForm ParentMainMenuForm { get; set; }
    }
}
