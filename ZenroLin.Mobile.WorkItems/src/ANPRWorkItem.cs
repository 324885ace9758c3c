/*
 * Marks a document imaging work item for the ANPR work item type, turning on ANPR and required
 * validation.
 */
namespace ZenroLin.Mobile.WorkItems
{
    using ZenroLin.Shared.Enums;
    using ZenroLin.Mobile.Core;

    [WorkItemType(enumWorkItemTypes.ANPRWorkItem)]
    public class ANPRWorkItem : DocumentImagingWorkItem
    {
        public ANPRWorkItem()
        {
            this.ANPR = true;
            this.ValidateRequired = true;
        }
    }
}
