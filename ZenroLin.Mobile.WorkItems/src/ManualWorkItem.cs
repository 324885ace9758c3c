/*
 * Manual work item type whose work, save and delete steps do nothing, so it adds no behaviour;
 * rejection defers to the base class with the same confirm flag.
 */
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using Fenriria.Shared.Core;
using System.Drawing.Printing;
using ZenroLin.Mobile.Controls;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.Manual)]
    public class ManualWorkItem : WorkItemBase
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

        public override bool Reject(bool confirm)
        {
            return base.Reject(confirm);
        }
    }
}
