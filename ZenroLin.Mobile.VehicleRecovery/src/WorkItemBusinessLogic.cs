/*
 * Handles work item status notifications through the interface and takes no action on them.
 */
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.VehicleRecovery
{
    public class WorkItemBusinessLogic : IWorkItemBusinessLogic
    {
        #region IWorkItemBusinessLogic Members

        /// <summary>
        /// The item and status are accepted but left unread and unchanged.
        /// </summary>
        public void OnWorkItemStatusChange(IWorkItem item, enumWorkItemStatusses state)
        {
        }

        #endregion
    }
}
