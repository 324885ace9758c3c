/*
 * Marks a work-item class with its enumWorkItemTypes ID, or int.MinValue when none is given, plus
 * a settable ManualComplete flag.
 */
using System;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.Core
{

    public class WorkItemTypeAttribute : Attribute
    {
        public int WorkItemTypeID { get; private set; }
        public bool ManualComplete { get; set; }

        public WorkItemTypeAttribute()
        {
            this.WorkItemTypeID = int.MinValue;
        }

        public WorkItemTypeAttribute(enumWorkItemTypes workItemType)
        {
            this.WorkItemTypeID = (int)workItemType;
        }
    }
}
