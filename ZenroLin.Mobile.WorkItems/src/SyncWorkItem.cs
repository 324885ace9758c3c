/*
 * Runs synchronization as a work item by showing a SynchronizeControl inside a modal work item
 * form that is disposed afterwards. An OK result clears Cancel and any other result sets it, while
 * Save and Delete do nothing.
 */
using System;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;
using ZenroLin.Exceptions;


namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.Synchronize)]
    public class SyncWorkItem : WorkItemBase
    {
        private SynchronizeControl control;

        protected override void DoWork()
        {
            try
            {
                control = new SynchronizeControl();
                using (var f = WorkItemForm.GetWIForm(this, control))
                {                   
                    // If an exception is thrown before a result is read, it is logged and Cancel
                    // keeps its previous value.
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        Cancel = false;
                    }
                    else
                    {
                        Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        public override void Save()
        {

        }

        public override void Delete()
        {

        }
    }
}
