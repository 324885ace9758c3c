/*
 * Exposes the main menu and the form a work item uses, plus a NoDelay flag.
 */
using System.Windows.Forms;

namespace ZenroLin.Mobile.Core
{
    public interface IWorkItemMainControl
    {
        MainMenu FormMainMenu { get; set; }
        Form WorkItemForm { get; set; }
        bool NoDelay { get; set; }
    }
}
