/*
 * A work item whose DoWork, Save and Delete do nothing, so only WorkItemBase's shared behaviour
 * applies.
 */
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.Core
{
    public class EmptyWorkItem : WorkItemBase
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
