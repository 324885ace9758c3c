using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.Core
{
    /// <summary>
    /// Implemented by custom flow libraries that sit on top of FenririaCore
    /// </summary>
    public interface IWorkItemBusinessLogic
    {
        /// <summary>
        /// Called with the new state whenever a step's status changes. This lets flow libraries
        /// react without changing the step types.
        /// </summary>
        void OnWorkItemStatusChange(IWorkItem item, enumWorkItemStatusses state);
    }
}
