using System;

namespace ZenroLin.Mobile.Core
{
    /// <summary>
    /// A work item type (full type name or type ID) that no work item assembly provides.
    /// </summary>
    public class WorkItemTypeNotFoundException : Exception
    {
        public WorkItemTypeNotFoundException(string typeKey)
            : base(String.Format("Work item type '{0}' was not found in the work item assemblies.", typeKey))
        {
        }
    }
}
