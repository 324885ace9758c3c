using System;

namespace ZenroLin.Mobile.Controller
{
    /// <summary>
    /// Raised when a work item list has been loaded: how many rows it holds and under which parent
    /// (Guid.Empty for the root list).
    /// </summary>
    public class WorkItemsDataLoadedEventArgs : EventArgs
    {
        public WorkItemsDataLoadedEventArgs(int count, Guid parentWorkItemGuid)
        {
            this.Count = count;
            this.ParentWorkItemGuid = parentWorkItemGuid;
        }

        public int Count
        {
            get;
            private set;
        }

        public Guid ParentWorkItemGuid
        {
            get;
            private set;
        }

        /// <summary>
        /// True only for the root list (no parent) when it came back empty.
        /// </summary>
        public bool IsRootWorkListEmpty
        {
            get { return ParentWorkItemGuid == Guid.Empty && Count == 0; }
        }
    }
}
