/*
 * Makes a dynamic form persist its data against the controller's current root work item instead of
 * against itself. The root guid is read on first access and kept for the object's lifetime.
 */
using System;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Controller;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.RootPersistableDynamicForm)]
    public class RootPersistableDynamicFormWorkItem : DynamicFormWorkItem
    {
        protected Guid? persistanceWorkItemGuid;
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                if(!persistanceWorkItemGuid.HasValue)
                    persistanceWorkItemGuid = WIController.Current.RootWorkItemGuid;

                return persistanceWorkItemGuid.Value;
            }
        }
    }
}
