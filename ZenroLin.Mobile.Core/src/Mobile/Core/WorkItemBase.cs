using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Fenriria.Shared.Core;
using System.Data.SqlServerCe;
using ZenroLin.Shared;
using ZenroLin.Exceptions;
using System.Windows.Forms;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Sync;
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.Core
{
    /// <summary>
    /// The Mobile WorkItem Base Class all work items SHOULD inherit from.
    /// </summary>
    public abstract class WorkItemBase: IWorkItem
    {
        #region Instance Methods
        /// <summary>
        /// Should be over rided to do work on a work item such as fetching a job from a job list, load a file etc.
        /// </summary>
        protected abstract void DoWork();
        /// <summary>
        /// Called when controller is saving.
        /// </summary>
        public abstract void Save();
        /// <summary>
        /// Called when controller is deleting.
        /// </summary>
        public abstract void Delete();
        
        #endregion

        #region Instance Properties
        /// <summary>
        /// The default Rejected Template Workitem (created when Rejected)
        /// </summary>
        public string RejectWorkItemTemplateGuid { get; set; }
        /// <summary>
        /// The Minimum Hour of day (24 hour time) this work item can be completed (after 17 = 17:00 to 23:59)
        /// </summary>
        public int MinimumHourOfDay { get; set; }

        /// <summary>
        /// The Repeat template work item to execute (if PromptRepeat is called)
        /// </summary>
        public string PromptRepeatWorkItemTemplateGuid { get; set; }

        /// <summary>
        /// The message discplayed when PromptRepeat is called
        /// </summary>
        public string PromptRepeatMessage { get; set; }

        /// <summary>
        /// Gets the Work Item Persistance Guid to use to store persiustant data in the Workitems Table. 
        /// This is the same as the Workitem Guid by default but can be set to a different source guid
        /// such as a Work procedure. 
        /// </summary>
        public virtual Guid PersistanceWorkItemGuid
        {
            get
            {
                return WorkItemGuid;
            }
        }

        private Nullable<Guid> persistanceGuid;
        /// <summary>
        /// Gets / Sets the Persistance Guid to use to store persistant data in the 
        /// database. The same Guid will be sent to the server and back. This is the 
        /// same as the Work Item Guid by default but can be set to the guid of a 
        /// procedure that IsRepeatable. 
        /// </summary>
        public virtual Guid PersistanceGuid
        {
            get 
            {
                // An explicitly set value wins, even Guid.Empty; otherwise falls back to
                // PersistanceWorkItemGuid, which is WorkItemGuid unless overridden.
                if (persistanceGuid.HasValue) { return persistanceGuid.Value; }
                return PersistanceWorkItemGuid;
            }
            set { persistanceGuid = value; }
        }

        /// <summary>
        /// SQL Select Statement to Select the Persistance Guid from the data contained in Data.
        /// </summary>
        public virtual string PersistanceGuidSelectSQL { get; set; }


        /// <summary>
        /// The name of the column on the database table that will store the persistance guid.
        /// </summary>
        public virtual string PersistanceKeyName { get; set; }

        /// <summary>
        /// if set to true and this workitem status is rejected this workitem parent will also be rejected.
        /// </summary>
        public virtual bool RejectParentWorkItem { get; set; }

        public virtual string TableName { get; set; }

        /// <summary>
        /// Set to true if you dont want this workitem to be synched while it is running on the device.
        /// </summary>
        public virtual bool DisableSync { get; set; }

        public bool Required { get; set; }

        /// <summary>
        /// Specifies whether child work items are browsable once this work item has Completed
        /// </summary>
        public bool AllowBrowseChildren { get; set; }

        private bool allowEditOnCompleted = true;
        /// <summary>
        /// Allow saving when the work item is completed. 
        /// </summary>
        public virtual bool AllowEditOnCompleted 
        { 
            get 
            { 
                return allowEditOnCompleted; 
            }
            set
            {
                allowEditOnCompleted = value;
            }
        }

        /// <summary>
        /// The Parent WorkitemGuid
        /// </summary>
        public Guid ParentWorkItemGuid { get; set; }

        /// <summary>
        /// Guid of the Work Item itself.
        /// </summary>
        public Guid WorkItemGuid { get; set; }

        /// <summary>
        /// Used by Post Screens to construct the Query of Child Workitems
        /// </summary>
        public bool WorkItemStatusChanged { get; set; }

        /// <summary>
        /// Gets/ sets the current status of this workitem
        /// </summary>
        public enumWorkItemStatusses WorkItemStatus { get; set; }

        /// <summary>
        /// Gets/ sets the System Type of this workitem
        /// </summary>
        public enumWorkItemSystemTypes WorkItemSystemType { get; set; }

        /// <summary>
        /// The CanDoWorkItem SQL, should return
        /// if its valid to do the work item or not (result when no rows returned is true)
        /// </summary>
        public string CanDoWorkItemSQL { get; set; }

        /// <summary>
        /// The CanRejectWorkItem SQL, should return
        /// if its valid to Reject the work item or not (result when no rows returned is true)
        /// </summary>
        public string CanRejectWorkItemSQL { get; set; }

        public string WorkItemStartConfirmation { get; set; }
        /// <summary>
        /// True if the User Cancelled while starting the job.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// The Reason why the workitem is rejected.
        /// </summary>
        public String RejectReason { get; set; }

        /// <summary>
        /// True if workitem rejection requires supervisor authorisation
        /// </summary>
        public bool RejectWithAuthorization { get; set; }

        private Nullable<bool> cascadeRejectWorkItems = null;
        /// <summary>
        /// True if workitem rejection casades down to child workitems
        /// </summary>
        public bool CascadeRejectWorkItems
        {
            // Unset means true, so rejection cascades to children unless a caller explicitly sets
            // false.
            get { return !cascadeRejectWorkItems.HasValue || cascadeRejectWorkItems.Value; }
            set { cascadeRejectWorkItems = value; }
        }

        /// <summary>
        /// Gets CanSave is true unless the if AllowEditOnCompleted is false and WorkItemStatus is Completed.
        /// </summary>
        public virtual bool CanSave
        {
            // Equivalent to AllowEditOnCompleted or status not Completed; saving is blocked only
            // when both editing on completion is off and the item is Completed.
            get { return AllowEditOnCompleted || (!AllowEditOnCompleted && WorkItemStatus != enumWorkItemStatusses.Completed); }
        }

        /// <summary>
        /// True to enable the screens reject button
        /// </summary>
        public virtual bool CanReject { get; set; }

        /// <summary>
        /// Determines if the SaveChanges should take notice 
        /// of child items. If true - wont attempt saving of this record
        /// to the db.
        /// </summary>
        public virtual bool ReadOnly { get; set; }

        /// <summary>
        /// True to display workitem status change alerts for this work item
        /// </summary>
        public virtual bool NotifyOnStatusChanged { get; set; }

        /// <summary>
        /// The Error Description used in Validate() method
        /// </summary>
        public virtual string ValidationError { get; set; }

        /// <summary>
        /// When true - will Display the Validation Error using MessageBox.Show 
        /// and wait for the user before proceeding.
        /// </summary>
        public virtual bool ValidationConfirm { get; set; }


        /// <summary>
        /// The data loaded into the current workitem.
        /// </summary>
        public virtual string Data { get; set; }

        /// <summary>
        /// Name / Title of the job item
        /// </summary>
        public virtual string Name { get; set; }

        private string description;
        /// <summary>
        /// The Description of the individual work item
        /// </summary>
        public virtual string Description {
            get { return description; }
            set { description = value;  }
        }

        /// <summary>
        /// The Form that Owns this Workitem
        /// </summary>
        public virtual IWorkItemForm UIOwner { get; set; }

        private bool goBack;
        /// <summary>
        /// Set when you need to cancel and go back up the workitem stack.
        /// </summary>
        public bool GoBack
        {
            get { return goBack; }
            set
            {
                // Going back always implies cancelling, so setting GoBack also sets Cancel to the
                // same value, including clearing it.
                this.Cancel = value;
                goBack = value;
            }
        }
        #endregion;

        #region Instance Virtual Methods
        /// <summary>
        /// Execute the CanDoWork SQL and if present display an error
        /// message if any rows are returned.
        /// </summary>
        public virtual bool CanDoWorkItem()
        {
            // No rule configured means the item can always be started.
            if (String.IsNullOrEmpty(this.CanDoWorkItemSQL))
            {
                return true;
            }

            // The query receives WorkItemGuid, ParentWorkItemGuid and PersistanceWorkItemGuid as
            // named parameters; any returned row blocks the work item.
            object[] results = DataAccess.ExecuteObjectArray(this.CanDoWorkItemSQL, new SqlCeParameter[] { 
                new SqlCeParameter("WorkItemGuid", this.WorkItemGuid),
                new SqlCeParameter("ParentWorkItemGuid", this.ParentWorkItemGuid),
                new SqlCeParameter("PersistanceWorkItemGuid", this.PersistanceWorkItemGuid)});

            if (results == null)
            {
                return true;
            }
            else
            {
                // The first column of the returned row is shown as the message when it has text;
                // otherwise a generic dependency message is shown.
                if (!String.IsNullOrEmpty(CoreConvert.ChangeType<string>(results[0])))
                {
                    MessageBox.Show(CoreConvert.ChangeType<string>(results[0]));
                }
                else
                {
                    MessageBox.Show("Please complete dependent work items first.");
                }
                
                return false;
            }            
        }

        /// <summary>
        /// Called from the WorkItemController to do the work work item doing.
        /// Nofies form of work item status change.
        /// </summary>
        public virtual void DoWorkItem()
        {
            try
            {
                // Only items not yet accepted move to Accepted before the work runs; items already
                // further along keep their status.
                if (WorkItemStatus == enumWorkItemStatusses.Synchronized 
                    || WorkItemStatus == enumWorkItemStatusses.Issued 
                    || WorkItemStatus == enumWorkItemStatusses.InProgress)
                {
                    WorkItemProvider.SetWorkitemStatus(
                        this,
                        enumWorkItemStatusses.Accepted);
                }
                // A logout answered Yes at that status change ends the item here, as cancelled.
                if (WIController.Current.LoggingOut)
                {
                    Cancel = true;
                    return;
                }
                try
                {
                    // Sync is paused for the duration of DoWork so the item's rows are not
                    // synchronised mid-edit.
                    if (this.DisableSync)
                    {
                        ClientSyncAgent.PauseSync = true;
                    }

                    Cursor.Current = Cursors.WaitCursor;

                    DoWork();

                    // Not reached if DoWork throws, so the wait cursor stays until reset
                    // elsewhere.
                    Cursor.Current = Cursors.Default;
                }
                finally
                {
                    // Sync is unpaused in finally so an exception in DoWork cannot leave it
                    // paused. This also clears a pause that was set elsewhere.
                    if (ClientSyncAgent.PauseSync)
                    {
                        ClientSyncAgent.PauseSync = false;
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Rejects this workitem. 
        /// Prompting if confirm = true.
        /// </summary>
        public virtual bool Reject(bool confirm)
        {
            bool result = false;
            bool authorised = false;

            try
            {
                // A row returned by the reject rule aborts the rejection and returns false before
                // any prompt.
                if (!String.IsNullOrEmpty(this.CanRejectWorkItemSQL))
                {
                    object[] results = DataAccess.ExecuteObjectArray(this.CanRejectWorkItemSQL, new SqlCeParameter[] { 
                    new SqlCeParameter("WorkItemGuid", this.WorkItemGuid),
                    new SqlCeParameter("ParentWorkItemGuid", this.ParentWorkItemGuid),
                    new SqlCeParameter("PersistanceWorkItemGuid", this.PersistanceWorkItemGuid)});

                    if (results != null)
                    {
                        if (!String.IsNullOrEmpty(CoreConvert.ChangeType<string>(results[0])))
                        {
                            MessageBox.Show(CoreConvert.ChangeType<string>(results[0]));
                        }
                        else
                        {
                            MessageBox.Show("Please reject all completed dependent work items before rejecting this work item.");
                        }

                        return result;
                    }
                }

                if (confirm)
                {
                    // Load the reason codes for this work item system type

                    String groupName = WorkItemSystemType.ToString() + "ReasonCodes";
                    // Reason codes are looked up by group name, e.g. system type CustomerVisit
                    // gives group "CustomerVisitReasonCodes"; with none, a plain Yes/No
                    // confirmation is used instead.
                    if (DataAccess.ExecuteScalar<int>(string.Format(QueryHelper.LookupItems_Select_Count, groupName)) > 0)
                    {
                        WorkItemRejectLookupItems wirli = new WorkItemRejectLookupItems();
                        wirli.GroupName = groupName;
                        wirli.Text = this.Name;
                        if (wirli.ShowDialog() == DialogResult.OK)
                        {
                            RejectReason = wirli.RejectCode;
                            authorised = !RejectWithAuthorization || SupervisorAuthorised();

                            // A customer visit records the chosen reason code as its status code
                            // on its CustomerVisits row.
                            if (authorised && WorkItemSystemType == enumWorkItemSystemTypes.CustomerVisit)
                            {
                                List<KeyValuePair<string, object>> lkvp = new List<KeyValuePair<string, object>>();
                                lkvp.Add("CustomerVisitStatusCode".ToKeyValuePair(RejectReason));

                                DataAccess.Update(lkvp, "CustomerVisits", "WorkItemGuid".ToKeyValuePair(this.WorkItemGuid));
                            }
                            else if (authorised && WorkItemSystemType == enumWorkItemSystemTypes.Collection)
                            {
                                // For a collection, the linked delivery work item is found through
                                // the vehicle recovery and marked Rejected with the completion
                                // time in UTC.
                                Guid wiDGuid = DataAccess.ExecuteScalarParams<Guid>(
                                    @"SELECT wiD.WorkItemGuid
            FROM WorkItems as wiC
	            INNER JOIN Users 
		            ON wiC.UserGuid = Users.UserGuid
	            INNER JOIN VehicleRecoveries
		            ON wiC.WorkItemGuid = VehicleRecoveries.WorkItemGuid
	            INNER JOIN VehicleRecoveryDeliveries 
		            ON VehicleRecoveries.VehicleRecoveryID = VehicleRecoveryDeliveries.VehicleRecoveryID
	            INNER JOIN WorkItems as wiD
		            ON VehicleRecoveryDeliveries.WorkItemGuid = wiD.WorkItemGuid
            WHERE wiC.WorkItemGuid = @WorkItemGuid", new SqlCeParameter("WorkItemGuid", this.WorkItemGuid));

                                DataAccess.ExecuteNonQueryParams(QueryHelper.WorkItem_Update_WorkItemStatus_DateCompleted,
                                    new SqlCeParameter("WorkItemGuid", wiDGuid),
                                    new SqlCeParameter("DateCompleted", DateTime.UtcNow),
                                    new SqlCeParameter("WorkItemStatusID", (int)enumWorkItemStatusses.Rejected));
                            }

                            result = authorised;

                            // Once authorised, the reject code also replaces Data, overwriting
                            // whatever data the item held.
                            if (authorised)
                                this.Data = wirli.RejectCode;
                        }
                    }
                    else
                    {
                        // No is the default button so an accidental Enter does not reject.
                        if (MessageBox.Show("Are you sure you want to reject:" + this.Name + "?", "Confirm Rejection", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            result = true;
                        }
                    }
                    
                }
                else
                {
                    // Without confirmation the rejection proceeds directly, still subject to
                    // supervisor authorisation below.
                    result = true;
                }

                if (result)
                {
                    if (RejectWithAuthorization && !authorised)
                    {
                        // Cancelling the supervisor dialog turns an accepted rejection back into
                        // false.
                        result = SupervisorAuthorised();
                    }

                    if (result)
                    {
                        WorkItemProvider.SetWorkitemStatus(
                        this,
                        enumWorkItemStatusses.Rejected);

                        if (RejectParentWorkItem)
                        {
                            // The parent rejected is the controller's current parent, not the item
                            // identified by ParentWorkItemGuid.
                            WorkItemProvider.SetWorkitemStatus(
                                WIController.Current.ParentWorkItem, 
                                enumWorkItemStatusses.Rejected);

                            DataAccess.ExecuteNonQueryParams(
                                String.Format(QueryHelper.WorkItem_Update_WorkItems_WorkItemStatusID_DateCompleted,
                                    WIController.Current.CurrentWorkItemsData.ToWorkItemGuids()),
                                    new SqlCeParameter("DateCompleted", DateTime.UtcNow),
                                    new SqlCeParameter("WorkItemStatusID", (int)enumWorkItemStatusses.Rejected));
                        }

                        if (CascadeRejectWorkItems)
                        {
                            // Cascade to all child workitems
                            WorkItemProvider.RejectChildWorkItems(this.WorkItemGuid);                            
                        }

                        // The reject template runs only once the rejection has been authorised.
                        DoRejectWorkItemTemplateGuid();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
            return result;
        }

        private bool SupervisorAuthorised()
        {
            // The supervisor form is created by name through reflection, so renaming that type or
            // assembly breaks this only at run time.
            System.Reflection.Assembly auth = System.Reflection.Assembly.Load("ZenroLin.Mobile.Controls");
            Form frm = (Form)auth.GetType("ZenroLin.Mobile.Controls.SupervisorAuthorization").Assembly.CreateInstance("ZenroLin.Mobile.Controls.SupervisorAuthorization");
            return frm.ShowDialog() == DialogResult.OK;
        }

        protected virtual void DoRejectWorkItemTemplateGuid()
        {
            // handle rejectico templated workitem
            if (!String.IsNullOrEmpty(RejectWorkItemTemplateGuid) && RejectWorkItemTemplateGuid.IsGuid())
            {
                Guid rejectWorkItemTemplateGuid = new Guid(RejectWorkItemTemplateGuid);

                // New items go just after the parent, e.g. parent OrderIndex 4 gives 5.
                int orderIndex = DataAccess.ExecuteScalarParams<int>(@"SELECT OrderIndex + 1 FROM WorkItems WHERE WorkItemGuid = @WorkItemGuid", new SqlCeParameter("WorkItemGuid", ParentWorkItemGuid));

                DataAccess.CreateWorkItemsFromTemplate(rejectWorkItemTemplateGuid, false, orderIndex, this.ParentWorkItemGuid);
            }
        }

        /// <summary>
        /// Marks the work item as completed in the database
        /// </summary>
        public virtual void Complete()
        {
            WorkItemProvider.SetWorkitemStatus(this, enumWorkItemStatusses.Completed);
        }

        /// <summary>
        /// Returns true if this work item is valid and 
        /// should be saved and ok to proceed to next step.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsValid()
        {
            bool result = MinimumHourOfDayIsValid();
            if (result)
            {
                // The error is only cleared on success, so a failure leaves the message for the
                // caller to show.
                ValidationError = null;
            }
            return result;
        }

        /// <summary>
        /// Messages being DisplayMessageFields and sets up the ValidationError
        /// Propery.
        /// </summary>
        /// <returns></returns>
        public virtual bool MinimumHourOfDayIsValid()
        {
            if (MinimumHourOfDay > 0)
            {
                // Compares local device time. With MinimumHourOfDay 17, completion is refused at
                // 16:59 and allowed from 17:00; 0 or less disables the check.
                if (DateTime.Now.Hour < MinimumHourOfDay)
                {
                    ValidationError = String.Format("This Work Item may not be completed before {0}:00.", MinimumHourOfDay);
                    return false;                    
                }
            }

            return true;
        }

        /// <summary>
        /// Gets whether the last record inserted should cause the work item to execute again immediately.
        /// This is done by creating a templated work item based upon the current work item. 
        /// </summary>
        protected virtual void PromptRepeat()
        {
            this.PromptRepeat(Guid.Empty);
        }

        /// <summary>
        /// Gets whether the last record inserted should cause the work item to execute again immediately.
        /// This is done by creating a templated work item based upon the current work item.
        /// The orderIndexWorkItemGuid is used to append work items at the appropiate order index (children of the work item specified).
        /// </summary>
        protected virtual void PromptRepeat(Guid orderIndexWorkItemGuid)
        {
            // handle repeating workitem
            if (!String.IsNullOrEmpty(PromptRepeatWorkItemTemplateGuid) && PromptRepeatWorkItemTemplateGuid.IsGuid())
            {

                if (PromptRepeatConfirmation())
                {
                    Guid promptRepeatWorkItemTemplateGuid = new Guid(PromptRepeatWorkItemTemplateGuid);

                    // Guid.Empty selects the parent as the position anchor; otherwise new items
                    // follow the given work item.
                    int orderIndex = DataAccess.ExecuteScalarParams<int>(@"SELECT OrderIndex + 1 FROM WorkItems WHERE WorkItemGuid = @WorkItemGuid", new SqlCeParameter("WorkItemGuid", orderIndexWorkItemGuid == Guid.Empty ? ParentWorkItemGuid : orderIndexWorkItemGuid));

                    // The controller reloads with the created items so the repeat runs
                    // immediately.
                    WIController.Current.ExecuteAndReload(DataAccess.CreateWorkItemsFromTemplate(promptRepeatWorkItemTemplateGuid, false, orderIndex, this.ParentWorkItemGuid));
                }
            }
        }

        /// <summary>
        /// Override to change the prompt repeat confirmation.
        /// </summary>
        /// <returns></returns>
        protected virtual bool PromptRepeatConfirmation()
        {
            // A null message falls back to "Create Another?"; Yes is the default button.
            return MessageBox.Show(PromptRepeatMessage ?? "Create Another?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
        }

        #endregion
    }
}
