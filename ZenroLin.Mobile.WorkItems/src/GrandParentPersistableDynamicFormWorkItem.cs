/*
 * Persists a dynamic form against the grandparent of the current work item. The controller's
 * grandparent GUID is read on the first request and cached for every later call.
 */
using System;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(Shared.Enums.enumWorkItemTypes.GrandParentPersistableDynamicForm)]
    public class GrandParentPersistableDynamicFormWorkItem : DynamicFormWorkItem
    {
        protected Guid? persistanceWorkItemGuid;

        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                // The null check means the controller is asked only once. A derived class can
                // preset the field so that the lookup is skipped.
                if (persistanceWorkItemGuid == null)
                    persistanceWorkItemGuid = WIController.Current.GrandParentWorkItemGuid;

                return (Guid)persistanceWorkItemGuid;
            }
        }
    }
}
