using System;

namespace ZenroLin.Mobile.Controller
{
    /// <summary>
    /// Carries the current work item index of a WorkItemsData list when it is about to change or
    /// has changed.
    /// </summary>
    public class WorkItemsDataIndexEventArgs : EventArgs
    {
        public WorkItemsDataIndexEventArgs(int index)
        {
            this.Index = index;
        }

        public int Index
        {
            get;
            private set;
        }
    }
}
