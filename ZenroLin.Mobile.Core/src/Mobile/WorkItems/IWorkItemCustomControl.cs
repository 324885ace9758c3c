/*
 * Contract for a custom control inside a work item: it holds the current item and takes part in
 * its validate, save, delete and reject steps.
 */
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.WorkItems
{
    public interface IWorkItemCustomControl
    {
        IWorkItem CurrentWorkItem { get; set; }
        bool IsValid();
        void Save();
        void Delete();
        bool Reject(bool confirm);
    }
}
