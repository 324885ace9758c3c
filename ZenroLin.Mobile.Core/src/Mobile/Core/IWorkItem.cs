/*
 * Defines what every work item exposes: its status and system type, its own Guid and a parent Guid
 * that links it to a parent item, flags that steer navigation and rejection, table and persistence
 * names, a string Data payload, validation results and the Save, Delete, Reject and Complete
 * actions. UIOwner points at the hosting IWorkItemForm, and that form's WorkItem property points
 * back, so each side can reach the other.
 */
using System;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.Core
{
    public interface IWorkItem
    {
        #region Work Item Properties

        bool WorkItemStatusChanged { get; set; }
        enumWorkItemStatusses WorkItemStatus { get; set; }
        enumWorkItemSystemTypes WorkItemSystemType { get; set; }
        bool CanDoWorkItem();
        String CanDoWorkItemSQL { get; set; }
        String WorkItemStartConfirmation { get; set; }
        String PersistanceKeyName { get; set; }
        String TableName { get; set; }
        bool RejectParentWorkItem { get; set; }
        bool CascadeRejectWorkItems { get; set; }
        Guid ParentWorkItemGuid { get; set; }
        bool AllowBrowseChildren { get; set; }
        bool AllowEditOnCompleted { get; set; }
        Guid WorkItemGuid { get; set; }
        bool GoBack { get; set; }
        bool Cancel { get; set; }
        bool CanReject { get; set; }
        String RejectReason { get; set; }
        bool ReadOnly { get; set; }
        bool NotifyOnStatusChanged { get; set; }

        #endregion Work Item Properties
        #region Basic Information

        string Name { get; set; }
        String Description { get; set; }

        #endregion Basic Information
        #region Properties

        String Data { get; set; }
        IWorkItemForm UIOwner { get; set; }

        #endregion Properties
        #region Methods

        void DoWorkItem();
        bool IsValid();
        bool MinimumHourOfDayIsValid();
        void Save();
        void Delete();
        /// <summary>
        /// Same signature as IWorkItemCustomControl.Reject, so an item can pass the confirm flag
        /// straight on to a custom control and return its result.
        /// </summary>
        bool Reject(bool confirm);
        void Complete();
        String ValidationError { get; set; }
        bool ValidationConfirm { get; set; }
        bool CanSave { get; }
        #endregion Methods

    }

}
