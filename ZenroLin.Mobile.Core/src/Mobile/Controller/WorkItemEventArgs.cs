/*
 * Event data that carries one IWorkItem, fixed when constructed and readable by any handler.
 */
using System;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.Controller
{ 
    public class WorkItemEventArgs : EventArgs
    {
        public WorkItemEventArgs(IWorkItem workItem)
        {
            this.WorkItem = workItem;  
        }
        
        public IWorkItem WorkItem
        {
            get;
            private set;
        }
    }
}
