/*
 * Registers a work item type for automatic items, with ManualComplete false, whose DoWork, Save
 * and Delete all do nothing, so running it shows no form and changes no data.
 */
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Controls.Xml;
using System.Windows.Forms;
using ZenroLin.Mobile.WorkItems;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.Automatic, ManualComplete = false)]
    public class AutomaticPlaceHolderWorkItem : WorkItemBase
    {
        protected override void DoWork()
        {
            
        }

        public override void Save()
        {

        }

        public override void Delete()
        {

        }
    }
}
