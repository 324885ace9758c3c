/*
 * Handles work-item status changes with an empty method, so a status change has no effect here.
 */
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.AA
{
    public class WorkItemBusinessLogic : IWorkItemBusinessLogic
    {
        public void OnWorkItemStatusChange(IWorkItem item, enumWorkItemStatusses state)
        {

        }
    }
}
