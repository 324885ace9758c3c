/*
 * Holds one level of a work item list read from the local database and tracks which of its items
 * is current. The constructor stores the parent guid and query, loads rows through
 * LoadWorkItemData, and then subscribes WIController.Current to the index events. Loading repeats
 * whenever InsertEmptyWorkListWorkItem creates items from a template for an empty root list.
 * Previous and Next move within the list, while Up and Down build new instances for the parent's
 * siblings or the current item's children. Parent and current types and the browse-children flag
 * are fetched lazily and cached, and each index change clears the cached current type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Sync;
using ZenroLin.Mobile.WinApi;
using ZenroLin.Shared;

namespace ZenroLin.Mobile.Controller
{
    public class WorkItemsData: IDisposable
    {
        /// <summary>
        /// Instance events raised by SetCurrentWorkItemDataIndex unless
        /// SuppressCurrentWorkItemDataIndexEvents is set; Dispose sets both backing fields to null.
        /// </summary>
        private event EventHandler<WorkItemsDataIndexEventArgs> _currentWorkItemDataIndexChanging;
        public event EventHandler<WorkItemsDataIndexEventArgs> CurrentWorkItemDataIndexChanging
        {
            add { _currentWorkItemDataIndexChanging += value; }
            remove { _currentWorkItemDataIndexChanging -= value; }
        }

        private event EventHandler<WorkItemsDataIndexEventArgs> _currentWorkItemDataIndexChanged;
        public event EventHandler<WorkItemsDataIndexEventArgs> CurrentWorkItemDataIndexChanged
        {
            add { _currentWorkItemDataIndexChanged += value; }
            remove { _currentWorkItemDataIndexChanged -= value; }
        }

        /// <summary>
        /// Static, so it fires at the end of LoadWorkItemData for every instance, and Dispose does
        /// not detach its handlers.
        /// </summary>
        private static event EventHandler<WorkItemsDataLoadedEventArgs> _workItemsDataLoaded;
        public static event EventHandler<WorkItemsDataLoadedEventArgs> WorkItemsDataLoaded
        {
            add { _workItemsDataLoaded += value; }
            remove { _workItemsDataLoaded -= value; }
        }

        /// <summary>
        /// The item EnsureIndex tries to select; it is replaced by the first guid created from a
        /// template when an empty root list is filled.
        /// </summary>
        private Guid _currentWorkItemGuid;
        private string query;
        private Guid parentWorkItemGuid;
        /// <summary>
        /// Null means not yet looked up;
        /// EnsureParentWorkItemGuid_And_ParentWorkItemAllowBrowseChildren fills it once and it is
        /// never reset.
        /// </summary>
        private bool? parentWorkItemAllowBrowseChildren;
        private WIType parentWIType;
        private WIType currentWIType;

        /// <summary>
        /// Root-level constructor: the empty query makes Query fall back to the root query, and
        /// there is no preselected item or parent.
        /// </summary>
        public WorkItemsData(string filter): this(string.Empty, filter, Guid.Empty, null) { }
        /// <summary>
        /// -1 means no current item, so CurrentWorkItemData returns null until an index is set.
        /// </summary>
        private int currentWorkItemDataIndex = -1;
        public WorkItemsData(string query, string filter, Guid currentWorkItemGuid, Guid? parentWorkItemGuid)
        {
            try
            {
                // A null parent leaves parentWorkItemGuid at Guid.Empty, which the rest of the
                // class treats as the root level.
                if (parentWorkItemGuid != null && parentWorkItemGuid.HasValue)
                    this.parentWorkItemGuid = parentWorkItemGuid.Value;

                this._currentWorkItemGuid = currentWorkItemGuid;
                Query = query;
                // The list is loaded, and WorkItemsDataLoaded raised, before the controller's
                // index handlers are attached.
                LoadWorkItemData(filter);

                this._currentWorkItemDataIndexChanging += WIController.Current.CurrentWorkItemsData_CurrentWorkItemDataIndexChanging;
                this._currentWorkItemDataIndexChanged += WIController.Current.CurrentWorkItemsData_CurrentWorkItemDataIndexChanged;
            }
            catch (Exception ex)
            {
                // Errors are only passed to HandleException, so the object can be left half built;
                // if the query throws, WorkItems stays null.
                ex.HandleException();
            }
        }

        internal bool InsertEmptyWorkListWorkItem()
        {
            // Offers to fill the list only at root level, when it is empty, the global flag is
            // set, no sync is running and the controller is not logging out.
            if (parentWorkItemGuid == Guid.Empty
                && (WorkItems.Count == 0 && GlobalData.DoEmptyWorkListWorkItem)
                && ClientSyncAgent.IsSyncing == false
                && WIController.Current.LoggingOut == false)
            {
                // With a template filter the user picks a template; returning true makes
                // LoadWorkItemData run the query again with the first created item as the one to
                // select.
                if (AppConfig.EmptyWorkListWorkItemTemplateFilter != null)
                {
                    Guid[] wiGuids = WorkItemsData.ShowLookupMessagebox();
                    if (wiGuids != null && wiGuids.Length > 0)
                    {
                        this._currentWorkItemGuid = wiGuids[0];
                        return true;
                    }
                    // Cancelling or finding no templates returns false without clearing
                    // DoEmptyWorkListWorkItem, so the prompt can appear again on the next empty
                    // root load.
                    return false;
                }
                else
                {
                    // Without a template filter the flag is cleared so later loads stop trying.
                    GlobalData.DoEmptyWorkListWorkItem = false;
                    Cursor.Current = Cursors.Default;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the guids of items created from the chosen template, an empty array when nothing
        /// was chosen or no templates exist, and null after a handled exception.
        /// </summary>
        public static Guid[] ShowLookupMessagebox()
        {
            try
            {
                LookupMessagebox lookupMb = new LookupMessagebox();
                lookupMb.Filter = AppConfig.EmptyWorkListWorkItemTemplateFilter;
                lookupMb.LookupTable = "WorkItemTemplates";
                lookupMb.ValueField = "WorkItemTemplateGuid";
                lookupMb.DisplayField = "WorkItemTemplateName";

                // The dialog is only shown when the lookup has at least one template to offer.
                if (lookupMb.Items != null && lookupMb.Items.Count > 0)
                {
                    if (lookupMb.ShowDialog() == DialogResult.OK && lookupMb.SelectedItemValue != null)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        GlobalData.DoEmptyWorkListWorkItem = false;
                        return DataAccess.CreateWorkItemsFromTemplate(new Guid(lookupMb.SelectedItemValue), false);
                    }
                }
                return new Guid[] { };
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }

            return null;
        }

        /// <summary>
        /// A remembered item found in the list is selected by its raw position with no automatic
        /// offset; otherwise the setter selects index 0, where the offset is always 0.
        /// </summary>
        internal void EnsureIndex()
        {
            WorkItemData wid = null;
            if (this._currentWorkItemGuid != Guid.Empty)
                wid = this.WorkItems.FirstOrDefault(p => p.WorkItemGuid == this._currentWorkItemGuid);

            if (wid != null)
                SetCurrentWorkItemDataIndex(this.WorkItems.IndexOf(wid), 0);
            else
                this.CurrentWorkItemDataIndex = 0;
        }


        /// <summary>
        /// Loads all the start worklist workitems into this.WorkItems property.
        /// </summary>
        internal void LoadWorkItemData(string filter)
        {
            //Initialize WorkItems to trigger an empty start worklist.
            //If an empty start worklist is triggered, and the InsertEmptyWorkListWorkItem function inserts
            //a wi, loadworkitemdata is called again to reload worklist items.
            do
            {
                // Query is a format string with the filter substituted for {0}; each pass replaces
                // WorkItems with a new list.
                List<Object[]> wiRows = DataAccess.ExecuteObjectArrayList(String.Format(this.Query, filter));
                this.WorkItems = new List<WorkItemData>();
                // Columns are read by position as IsAutomatic, WorkItemGuid, CanReject and
                // WorkItemStatusID; all but CanReject are direct casts, so a null in those columns
                // throws.
                foreach (object[] o in wiRows)
                    this.WorkItems.Add(new WorkItemData()
                    {
                        IsAutomatic = (bool)o[0],
                        WorkItemGuid = (Guid)o[1],
                        CanReject = CoreConvert.ToBoolean(o[2]),
                        WorkItemStatusID = (int)o[3]
                    });

            } while (this.InsertEmptyWorkListWorkItem());


            //add workitem to start a new root workitem or a new child workitem
            if (ParentWorkItemGuid != Guid.Empty && ParentWIType.ManualComplete)
                WorkItems.Add(new WorkItemData() { IsAutomatic = false, WorkItemGuid = Guid.Empty });


            // The count passed to subscribers includes the placeholder row with an empty guid that
            // is added for child levels whose parent type is ManualComplete.
            if (_workItemsDataLoaded != null)
                _workItemsDataLoaded(this, new WorkItemsDataLoadedEventArgs(WorkItems.Count, ParentWorkItemGuid));
        }

        public string Query
        {
            get
            {
                // A null or empty query falls back to the root work item query.
                if (string.IsNullOrEmpty(query))
                    return QueryHelper.WorkItems_Select_Roots_WorkItemData;
                else
                    return query;
            }
            private set { query = value; }
        }

        public Guid ParentWorkItemGuid
        {
            get { return parentWorkItemGuid; }
        }

        public bool ParentWorkItemAllowBrowseChildren
        {
            // The cast holds because the Ensure method always leaves the field with a value.
            get { EnsureParentWorkItemGuid_And_ParentWorkItemAllowBrowseChildren(); return (bool)parentWorkItemAllowBrowseChildren; }
        }

        public bool HasOutstandingRequiredWorkItems(int index)
        {
            // index must be a valid position in WorkItems; the result is true when the query
            // counts at least one row.
            int count = DataAccess.ExecuteScalarParams<int>(QueryHelper.WorkItem_Select_HasOutstandingRequiredWorkItems,
                                           new System.Data.SqlServerCe.SqlCeParameter("WorkItemGuid", this.WorkItems[index].WorkItemGuid),
                                           new System.Data.SqlServerCe.SqlCeParameter("ParentWorkItemGuid", this.ParentWorkItemGuid));

            return count > 0;
        }

        /// <summary>
        /// Reads the flag through the first item, so WorkItems must not be empty. When the database
        /// gives null, AppConfig decides: AllowBrowseRoot applies if the controller's parent guid
        /// is new, and AllowBrowseChildren applies otherwise.
        /// </summary>
        private void EnsureParentWorkItemGuid_And_ParentWorkItemAllowBrowseChildren()
        {
            if (parentWorkItemAllowBrowseChildren != null)
                return;

            object[] parentRow = DataAccess.ExecuteObjectArray(QueryHelper.WorkItem_Select_ParentWorkItemGuid_And_ParentWorkItemAllowBrowseChildren,
                                  new System.Data.SqlServerCe.SqlCeParameter("WorkItemGuid", this.WorkItems[0].WorkItemGuid));

            if (parentWorkItemAllowBrowseChildren == null)
            {
                parentWorkItemAllowBrowseChildren = CoreConvert.ChangeType<bool?>(parentRow[1]);

                if (parentWorkItemAllowBrowseChildren == null)
                {
                    if (AppConfig.AllowBrowseRoot && WIController.Current.ParentWorkItemGuid.IsNew())
                        parentWorkItemAllowBrowseChildren = true;
                    else if (AppConfig.AllowBrowseChildren && WIController.Current.ParentWorkItemGuid.NotNew())
                        parentWorkItemAllowBrowseChildren = true;
                    else
                        parentWorkItemAllowBrowseChildren = false;
                }
            }
        }

        public WIType ParentWIType
        {
            get
            {
                // Cached after the first read; at root level, or when the type name is empty or
                // unknown to WorkItemProvider.Lookup, a default WIType is used.
                if (parentWIType == null)
                {
                    if (ParentWorkItemGuid != Guid.Empty)
                    {
                        string wiType = DataAccess.ExecuteScalar<string>(String.Format(QueryHelper.WorkItem_Select_WorkItemType,
                                                                        ParentWorkItemGuid));
                        if (!string.IsNullOrEmpty(wiType) && WorkItemProvider.Lookup.ContainsKey(wiType))
                            parentWIType = WorkItemProvider.Lookup[wiType];
                        else
                            parentWIType = new WIType();
                    }
                    else
                        parentWIType = new WIType();
                }

                return parentWIType;
            }
        }

        public WIType CurrentWIType
        {
            get
            {
				// Stays null while there is no current item; the cached value lasts until
				// SetCurrentWorkItemDataIndex changes the index.
				if (currentWIType == null && CurrentWorkItemData != null)
				{
					string wiType = DataAccess.ExecuteScalar<string>(String.Format(QueryHelper.WorkItem_Select_WorkItemType,
						CurrentWorkItemData.WorkItemGuid));
					if (!string.IsNullOrEmpty(wiType) && WorkItemProvider.Lookup.ContainsKey(wiType))
                        currentWIType = WorkItemProvider.Lookup[wiType];
					else
						currentWIType = new WIType();
				}

				return currentWIType;
            }
        }


        public Guid GrandParentWorkItemGuid
        {
            // Not cached, so every access runs the query again.
            get { return DataAccess.ExecuteScalar<Guid>(String.Format(QueryHelper.WorkItem_Select_ParentWorkItemGuid, ParentWorkItemGuid)); }
        }

        public List<WorkItemData> WorkItems { get; private set;}

        public WorkItemData CurrentWorkItemData
        {
            get
            {
                if (this.WorkItems.Count == 0 || CurrentWorkItemDataIndex < 0)
                    return null;
                else
                    return this.WorkItems[CurrentWorkItemDataIndex];
            }
        }

        /// <summary>
        /// One-shot switch: SetCurrentWorkItemDataIndex sets it back to false after every call,
        /// even when the index does not change.
        /// </summary>
        public bool SuppressCurrentWorkItemDataIndexEvents { get; set; }

        internal int CurrentWorkItemDataIndex
        {
            get { return currentWorkItemDataIndex; }
            // Stores value plus the number of automatic items before it; with items [auto, manual,
            // auto, manual], setting 2 counts one automatic item and stores 3.
            set { SetCurrentWorkItemDataIndex(value, GetAutomaticCountToIndex(value)); }
        }

        /// <summary>
        /// Counts automatic items among the first index entries, so index must not exceed
        /// WorkItems.Count.
        /// </summary>
        public int GetAutomaticCountToIndex(int index)
        {
            int automaticCount = 0;
            for (int i = 0; i < index; i++)
                if (this.WorkItems[i].IsAutomatic)
                    automaticCount++;

            return automaticCount;
        }

        public void SetCurrentWorkItemDataIndex(int index, int automaticCounter)
        {
            // The comparison uses index before automaticCounter is added. Changing receives the
            // old index and Changed receives the stored new one.
            if (currentWorkItemDataIndex != index)
            {
                if (_currentWorkItemDataIndexChanging != null && this.SuppressCurrentWorkItemDataIndexEvents == false)
                    _currentWorkItemDataIndexChanging(this, new WorkItemsDataIndexEventArgs(currentWorkItemDataIndex));

                currentWorkItemDataIndex = index+ automaticCounter;
                // Clears the cached type so CurrentWIType queries it again for the new item.
                currentWIType = null;

                if (_currentWorkItemDataIndexChanged != null && this.SuppressCurrentWorkItemDataIndexEvents == false)
                    _currentWorkItemDataIndexChanged(this, new WorkItemsDataIndexEventArgs(currentWorkItemDataIndex));
            }

            this.SuppressCurrentWorkItemDataIndexEvents = false;
        }

      
        public WorkItemData Previous()
        {
            // Returns null without moving at the first item; otherwise it steps back one position
            // with no automatic offset.
            if (CurrentWorkItemDataIndex == 0)
                return null;

            SetCurrentWorkItemDataIndex(CurrentWorkItemDataIndex - 1, 0);

            return CurrentWorkItemData;
        }

        public WorkItemData Next()
        {
            // Returns null at the last item; on an empty list the index is never Count - 1, so it
            // still steps forward.
            if (CurrentWorkItemDataIndex == this.WorkItems.Count - 1)
                return null;

            SetCurrentWorkItemDataIndex(CurrentWorkItemDataIndex + 1, 0);

            return CurrentWorkItemData;
        }

        public WorkItemsData Up(string filter)
        {
            if (ParentWorkItemGuid == Guid.Empty)
                return null;

            // Lists the parent's siblings by filling the child query's placeholder with "is null"
            // when the grandparent is new, or with its quoted guid otherwise. The parent becomes
            // the item to select and the grandparent becomes the new parent.
            WorkItemsData wis = new WorkItemsData(QueryHelper.WorkItems_Select_Child_WorkItemData.Replace("{ParentWorkItemGuid}",
                                                                                                    (GrandParentWorkItemGuid.IsNew())
                                                                                                    ? "is null "
                                                                                                    : string.Format("= '{0}' ", GrandParentWorkItemGuid)),
                                                  filter,
                                                  ParentWorkItemGuid,
                                                  GrandParentWorkItemGuid);

            return wis;
        }

        public WorkItemsData Down(string filter)
        {
            // Returns null unless the current item has children or its type is ManualComplete,
            // which still lets an empty child list show its placeholder for starting a child.
            if (HasChildren(filter) == false && (CurrentWIType == null || CurrentWIType.ManualComplete == false))
                return null;
            
            WorkItemsData wis = new WorkItemsData(QueryHelper.WorkItems_Select_Child_WorkItemData.Replace("{ParentWorkItemGuid}",
                                                                                    string.Format("= '{0}' ", CurrentWorkItemData.WorkItemGuid)),
                                                  filter,
                                                  Guid.Empty,
                                                  CurrentWorkItemData.WorkItemGuid);
            return wis;
        }


        public bool HasChildren(string filter)
        {
            if (CurrentWorkItemData == null)
                return false;

            // The query format takes the current item's guid as {0} and the filter as {1}; a count
            // above zero means the item has children.
            return DataAccess.ExecuteScalar<int>(String.Format(QueryHelper.WorkItem_Select_HasChildren, CurrentWorkItemData.WorkItemGuid, filter)) > 0;
        }

        /// <summary>
        /// Converts all the WorkItemGuida to a comma seperated string .
        /// </summary>
        public string ToWorkItemGuids()
        {
            // Return all rows on current page, in the current order by.
            return String.Format("'{0}'", string.Join("','", this.WorkItems.Select(p => p.WorkItemGuid.ToString()).ToArray()));
        }

        #region IDisposable Members
        /// <summary>
        /// Drops the cached types, clears the list and detaches all instance index handlers,
        /// including the controller's; the try around Clear covers a WorkItems left null by a
        /// failed load.
        /// </summary>
        public void Dispose()
        {
            try
            {
                parentWIType = null;
                currentWIType = null;
            }
            catch { }

            try
            {
                this.WorkItems.Clear();
            }
            catch { }

            _currentWorkItemDataIndexChanging = null;
            _currentWorkItemDataIndexChanged = null;
        }
        #endregion

    }
}
