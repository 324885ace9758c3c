using System.Windows.Forms;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.WorkItems
{
    public static class WorkItemExtensionMethods
    {
        /// <summary>
        /// Hosts the control in a new work item form for this work item, as WorkItemForm.GetWIForm.
        /// </summary>
        public static WorkItemForm<T> GetWIForm<T>(this IWorkItem workItem, T control) where T : Control
        {
            return WorkItemForm.GetWIForm(workItem, control);
        }
    }
}
