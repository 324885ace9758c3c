using System;
using System.Collections.Generic;

namespace ZenroLin.Mobile.Core
{
    /// <summary>
    /// Raised by DataAccess after work items were created from a template; WorkItemGuids are the
    /// new top-level work items.
    /// </summary>
    public class TemplateCreatedEventArgs : EventArgs
    {
        public List<Guid> WorkItemGuids
        {
            get;
            set;
        }
    }
}
