/*
 * A menu item that also carries the Guid of a work item template.
 */
using System.Windows.Forms;

namespace ZenroLin.Mobile.Core
{
    public class TemplateMenuItem : MenuItem
    {
        public System.Guid WorkItemTemplateGuid { get; set; }
    }
}
