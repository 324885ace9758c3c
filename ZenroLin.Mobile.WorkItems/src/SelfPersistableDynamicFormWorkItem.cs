/*
 * A dynamic form work item that starts with SelfPersist on, so its data is stored under its own
 * guid.
 */
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(ZenroLin.Shared.Enums.enumWorkItemTypes.SelfPersistableDynamicForm)]
    public class SelfPersistableDynamicFormWorkItem : DynamicFormWorkItem
    {
        public SelfPersistableDynamicFormWorkItem()
        {
            this.SelfPersist = true;
        }
    }
}
