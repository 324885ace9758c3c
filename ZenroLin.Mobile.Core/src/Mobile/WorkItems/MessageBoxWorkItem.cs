/*
 * Shows Message in a message box when run. When TargetWorkItemStatus is Rejected, it rejects
 * itself after the box closes and Complete does nothing. Otherwise Complete defers to the base.
 * Delete and Save are empty.
 */
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    /// <summary>
    /// No type is given, so WorkItemTypeID is int.MinValue.
    /// </summary>
    [WorkItemTypeAttribute]
    public class MessageBoxWorkItem : WorkItemBase
    {
        public MessageBoxWorkItem()
        {
        }

        #region Properties
        public string Message { get; set; }

        public enumWorkItemStatusses TargetWorkItemStatus { get; set; }
        #endregion

        #region Override methods
        protected override void DoWork()
        {
            MessageBox.Show(this.Message);
            if (TargetWorkItemStatus == enumWorkItemStatusses.Rejected)
                Reject(false);
        }

        public override void Delete()
        {
        }

        public override void Save()
        {
        }

        public override void Complete()
        {
            if (TargetWorkItemStatus != enumWorkItemStatusses.Rejected)
                base.Complete();
        }
        #endregion

    }
}
