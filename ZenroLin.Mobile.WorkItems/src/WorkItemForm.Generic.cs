/*
 * Typed form: TypedMainControl returns the first control of MainPanel cast to T, and the cast
 * throws if that control is not a T.
 */
using ZenroLin.Mobile.Core;
using System.Windows.Forms;

namespace ZenroLin.Mobile.WorkItems
{
    public class WorkItemForm<T> : WorkItemForm
        where T : Control
    {
        public T TypedMainControl
        {
            get
            {
                return (T)this.MainPanel.Controls[0];
            }
        }

        public WorkItemForm(IWorkItem workItem, T control)
            : base(workItem, control)
        {
        }
    }
}
