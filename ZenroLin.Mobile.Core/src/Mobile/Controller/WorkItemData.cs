/*
 * Holds one work item's GUID, reject and automatic flags and a numeric status, which only code
 * inside this assembly can set.
 */
using System;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.Controller
{
    public class WorkItemData
    {
        internal WorkItemData()
        {

        }

        public System.Guid WorkItemGuid { get; internal set; }
        
        public bool CanReject { get; internal set; }

        public int WorkItemStatusID { get; internal set; }
        
        /// <summary>
        /// A plain cast, so an ID with no matching enum member comes back as that raw number, not
        /// an exception.
        /// </summary>
        public enumWorkItemStatusses WorkItemStatus
        {
            get
            {
                return (enumWorkItemStatusses)WorkItemStatusID;
            }
        }

        public bool IsAutomatic { get; internal set; }
    }
}
