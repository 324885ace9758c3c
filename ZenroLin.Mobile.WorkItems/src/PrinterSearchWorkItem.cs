/*
 * Shows a printer-search screen as one work-item step. DoWork builds a FindBTPrinter control,
 * points it back at this work item and opens it in a modal work-item form, marking the step
 * cancelled unless the dialog returns OK. Save, Delete and Print are empty.
 */
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.WorkItems
{
    using Shared.Enums;

    [WorkItemType(enumWorkItemTypes.PrintAndOrSearch)]
    public class PrinterSearchWorkItem : WorkItemBase, IPrintWorkItem
    {
        FindBTPrinter control;

        public PrinterSearchWorkItem()
        {
        }

        protected override void DoWork()
        {
            control = new FindBTPrinter();
            control.WorkItem = this;

            using (var wiform = WorkItemForm.GetWIForm(this, control))
            {
                if (wiform.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    this.Cancel = true;
            }
        }

        public override void Save()
        {
        }

        public override void Delete()
        {
        }

        public virtual void Print()
        {
        }
    }
}
