/*
 * The controller is one shared instance that steps a user through a tree of work items, one level
 * at a time. It keeps the rows of the current level in a WorkItemsData, the path of ancestor GUIDs
 * in AncestorsGuids, and SQL filter fragments built from the root filter, ad hoc and
 * show-completed settings. Down and Up move between levels. DoWork runs the current item, saves
 * it, then either goes into its children or completes it and moves to the next row, climbing when
 * a level runs out. Replacing the list disposes the old one, raises DataChanged and drops the
 * cached items. Changing a filter raises the private FilterChanged event, which reloads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using System.Windows.Forms;
using ZenroLin.Shared.Enums;
using ZenroLin.Shared;
using System.Linq;
using Fenriria.Shared.Core;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Mobile.Controller
{
    public class WIController
    {
        // singleton instance
        private static readonly object lockObject = new object();
        /// <summary>
        /// Created lazily by Current; every caller shares this one instance and its navigation
        /// state.
        /// </summary>
        private static WIController controller;
        public static WIController Current
        {
            get
            {
                // The lock stops two threads from each creating an instance; the instance is
                // returned after the lock is released.
                lock (lockObject)
                {
                    if (controller == null)
                    {
                        controller = new WIController();
                    }
                }
                return controller;
            }
        }

        /// <summary>
        /// Index 0 of AncestorsGuids holds Guid.Empty so that AncestorsGuids[Level] is always the
        /// parent of the current list, which is empty at the root. Subscribing here makes every
        /// filter setter that reports a change trigger a reload.
        /// </summary>
        private WIController()
        {
            Level = 0;
            AncestorsGuids = new List<Guid> { Guid.Empty };
            FilterChanged += new EventHandler(WIController_FilterChanged);
        }

        /// <summary>
        /// Changing and Changed are raised by the internal index handlers below. DepthChanged comes
        /// from Level, WorkingChanged from Working and DataChanged from the list setter. CloseForm
        /// comes from GetWIData, ItemCanceled from DoWork and ItemCompleted from CompleteWorkItem.
        /// </summary>
        public event EventHandler CurrentWorkItemChanging;
        public event EventHandler CurrentWorkItemChanged;
        public event EventHandler CloseForm;
        public event EventHandler<WorkItemEventArgs> ItemCanceled;
        public event EventHandler ItemCompleted;
        public event EventHandler DepthChanged;
        public event EventHandler WorkingChanged;
        public event EventHandler DataChanged;

        /// <summary>
        /// Null means no list has been loaded yet (IsNew). SetRoot nulls this field directly,
        /// without disposing the list or raising DataChanged.
        /// </summary>
        private WorkItemsData _currentWorkItemsData;
        public WorkItemsData CurrentWorkItemsData
        {
            // Creates the list on first use with the filter for the current level and fixes its
            // index. The lock is on the static syncLock.
            get
            {
                lock (syncLock)
                {
                    if (_currentWorkItemsData == null)
                    {
                        _currentWorkItemsData = new WorkItemsData(CurrentFilter);
                        _currentWorkItemsData.EnsureIndex();
                    }
                }
                return _currentWorkItemsData;
            }
            // The old list is disposed and any error from Dispose is swallowed. EnsureIndex and
            // DataChanged run outside the lock. The cached current and parent items are cleared
            // last, so the next read loads them again for the new list.
            private set
            {
                lock (syncLock)
                {
                    if (_currentWorkItemsData != null)
                    {
                        try
                        {
                            _currentWorkItemsData.Dispose();
                        }
                        catch { }
                        _currentWorkItemsData = null;
                    }
                    _currentWorkItemsData = value;
                }
                if (_currentWorkItemsData != null)
                {
                    _currentWorkItemsData.EnsureIndex();
                }
                if (DataChanged != null)
                {
                    DataChanged(this, EventArgs.Empty);
                }
                currentWorkItem = null;
                parentWorkItem = null;
            }
        }

        /// <summary>
        /// Drops the cached item so the next CurrentWorkItem read loads the row at the new index.
        /// </summary>
        internal void CurrentWorkItemsData_CurrentWorkItemDataIndexChanging(object sender, WorkItemsDataIndexEventArgs e)
        {
            currentWorkItem = null;
            if (CurrentWorkItemChanging != null)
            {
                CurrentWorkItemChanging(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// An exception thrown by a subscriber is passed to ExceptionHandling and does not reach
        /// the code that moved the index.
        /// </summary>
        internal void CurrentWorkItemsData_CurrentWorkItemDataIndexChanged(object sender, WorkItemsDataIndexEventArgs e)
        {
            currentWorkItem = null;
			try
			{
				if (CurrentWorkItemChanged != null)
					CurrentWorkItemChanged(this, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				ExceptionHandling.HandleException(ex);
			}
        }

        /// <summary>
        /// The new list keeps the same query and parent but is positioned on the given GUID. DoWork
        /// runs directly, so Working is not set here.
        /// </summary>
        public void OpenWorkItem(Guid workItemGuid)
        {
            // The setter clears currentWorkItem, so the item is loaded on the next line, after the
            // list has been replaced.
            CurrentWorkItemsData = new WorkItemsData(CurrentWorkItemsData.Query, CurrentFilter, workItemGuid, CurrentWorkItemsData.ParentWorkItemGuid);
            currentWorkItem = GetIWorkItem(workItemGuid);
            DoWork();
        }

        /// <summary>
        /// Items that are automatic, or of system type CallMe, are run and completed immediately.
        /// The first other item becomes current after the reload. Example: for A (automatic), B and
        /// C (manual), A is done and completed, and the reload opens on B.
        /// </summary>
        public void ExecuteAndReload(Guid[] workItemGuids)
        {
            Guid? firstNonAutomaticWorkItemGuid = null;
            // The GUIDs are each wrapped in single quotes and joined with commas for the IN list
            // in the query. No filter is used, so rows are loaded whatever their status.
            var loadData = new WorkItemsData(String.Format(QueryHelper.WorkItems_Select_From_WorkItemGuidsIDs_WorkItemData, workItemGuids.Select(p => String.Format("'{0}'", p.ToString())).Join(",")), string.Empty, Guid.Empty, null);
            foreach (var workItemData in loadData.WorkItems)
            {
                var workItem = GetIWorkItem(workItemData.WorkItemGuid);
                if (workItem != null)
                {
                    // If no non-automatic item is found, GetValueOrDefault gives Guid.Empty, and
                    // Reload then keeps the row that was current.
                    if (workItemData.IsAutomatic || workItem.WorkItemSystemType == enumWorkItemSystemTypes.CallMe)
                    {
                        workItem.DoWorkItem();
                        CompleteWorkItem(workItem);
                    }
                    else if (firstNonAutomaticWorkItemGuid == null)
                    {
                        firstNonAutomaticWorkItemGuid = workItem.WorkItemGuid;
                    }
                }
            }

            // Reload the work items
            Reload(null, false, null, firstNonAutomaticWorkItemGuid.GetValueOrDefault());
        }

        /// <summary>
        /// Clearing showCompleted makes the next read take the configured default again. The root
        /// filter and ShowAdHoc are kept.
        /// </summary>
        public void Reload()
        {
            showCompleted = null;
            AdHocRootWorkItemGuids = null;
            Reload(null, false, null, Guid.Empty);
        }

        /// <summary>
        /// A null rootFilter or showAdHoc keeps the existing value. Guid.Empty as
        /// currentWorkItemGuid keeps the row that is current, if any.
        /// </summary>
        public void Reload(string rootFilter, bool setRoot, bool? showAdHoc, Guid currentWorkItemGuid)
        {
            // SetRoot nulls the list, so NotNew is false below and the new list is built with a
            // null query and an empty parent.
            if (setRoot)
            {
                SetRoot();
            }

            // The fields are written instead of the setters, because the setters raise
            // FilterChanged, whose handler would start a second, nested reload.
            if (rootFilter != null)
            {
                this._rootFilter = rootFilter;
            }

            if (showAdHoc != null)
            {
                this.showAdHoc = showAdHoc.Value;
            }

            // Clearing the cache makes CurrentFilter rebuild from the values just set.
            this.currentFilter = null;

            string query = null;
            Guid parentWorkItemGuid = Guid.Empty;
            if (NotNew)
            {
                query = CurrentWorkItemsData.Query;
                parentWorkItemGuid = CurrentWorkItemsData.ParentWorkItemGuid;

                // Keeps the user on the same row when the caller named none.
                if (HasCurrentWorkItem && currentWorkItemGuid == Guid.Empty)
                {
                    currentWorkItemGuid = CurrentWorkItemsData.CurrentWorkItemData.WorkItemGuid;
                }
            }

            CurrentWorkItemsData = new WorkItemsData(query, CurrentFilter, currentWorkItemGuid, parentWorkItemGuid);
        }
        /// <summary>
        /// WorkingChanged fires only on a real change, so setting the same value twice raises it
        /// once.
        /// </summary>
        public bool Working
        {
            get
            {
                return working;
            }
            set
            {
                if (working != value)
                {
                    working = value;
                    if (WorkingChanged != null)
                    {
                        WorkingChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// True when the current row has children that pass the child-level filter, or when the
        /// current type is ManualComplete.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                return CurrentWorkItemsData.HasChildren(ChildFilter) ||
                        CurrentWorkItemsData.CurrentWIType.ManualComplete;
            }
        }
        /// <summary>
        /// An index of -1 means no row. The upper bound also guards an index left past the end
        /// after rows were removed.
        /// </summary>
        public bool HasCurrentWorkItem
        {
            get
            {
                return (CurrentWorkItemDataIndex != -1) && (CurrentWorkItemDataIndex < Count);
            }
        }
        /// <summary>
        /// There is no next item while logging out. Example: with 4 rows, index 2 gives true (2
        /// &lt; 3) and index 3 gives false, unless the current type is ManualComplete.
        /// </summary>
        public bool HasNextItem
        {
            get
            {
                if (CurrentWorkItemsData == null || CurrentWorkItemsData.WorkItems == null)
                    return false;

                if (this.LoggingOut)
                    return false;
                
                return (((CurrentWorkItemDataIndex != -1) && (CurrentWorkItemDataIndex < Count - 1)) ||
                        (CurrentWorkItemsData.CurrentWIType != null && CurrentWorkItemsData.CurrentWIType.ManualComplete));
            }
        }

        /// <summary>
        /// DoWork stops after completing an item once this is set.
        /// </summary>
        public bool LoggingOut { get; set; }

        /// <summary>
        /// Reading or writing this goes through the list getter, so it creates the list if none
        /// exists.
        /// </summary>
        public int CurrentWorkItemDataIndex
        {
            get
            {
                return CurrentWorkItemsData.CurrentWorkItemDataIndex;
            }
            set
            {
                CurrentWorkItemsData.CurrentWorkItemDataIndex = value;
            }
        }
        public int Count { get { return CurrentWorkItemsData.WorkItems.Count; } }
        /// <summary>
        /// Counts open items in the database and ignores the loaded list and its filters.
        /// </summary>
        public int RootCount { get { return QueryHelper.GetCountOpenWorkItems(); } }
        /// <summary>
        /// Example: at Level 2 with ancestors [Empty, A, B] this gives B. An out-of-range level
        /// gives Guid.Empty.
        /// </summary>
        public Guid ParentWorkItemGuid
        {
            get
            {
                if ((AncestorsGuids.Count > level) && (level >= 0))
                {
                    return AncestorsGuids[level];
                }
                return Guid.Empty;
            }
        }
        /// <summary>
        /// Example: at Level 2 with [Empty, A, B] this gives A. At Level 0 it gives Guid.Empty.
        /// </summary>
        public Guid GrandParentWorkItemGuid
        {
            get
            {
                if ((AncestorsGuids.Count > level - 1) && (level - 1 >= 0))
                {
                    return AncestorsGuids[level - 1];
                }
                return Guid.Empty;
            }
        }
        /// <summary>
        /// Index 1 is the item first gone into from the root. At the root, with only one entry,
        /// this gives Guid.Empty.
        /// </summary>
        public Guid RootWorkItemGuid
        {
            get
            {
                if ((AncestorsGuids.Count > (1)))
                {
                    return AncestorsGuids[1];
                }
                return Guid.Empty;
            }
        }
        public bool IsNew { get { return _currentWorkItemsData == null; } }
        public bool NotNew { get { return !IsNew; } }
        /// <summary>
        /// Only steps of one are allowed. Going down pushes the current item's GUID and going up
        /// pops the last entry, which keeps AncestorsGuids.Count equal to level + 1. SetRoot writes
        /// the field directly to jump back to 0.
        /// </summary>
        public int Level
        {
            get
            {
                return level;
            }
            set
            {
                if (level != value)
                {
                    if (level + 1 == value)
                    {
                        // Needs a current item, because its GUID becomes the parent of the level
                        // being entered.
                        AncestorsGuids.Add(CurrentWorkItem.WorkItemGuid);
                    }
                    else if (level - 1 == value)
                    {
                        // Example: at level 1 with [Empty, A], setting 0 removes index 1 and
                        // leaves [Empty].
                        AncestorsGuids.RemoveAt(level);
                    }
                    else
                    {
                        throw new Exception("Level be changed with 1");
                    }
                    level = value;
                    if (DepthChanged != null)
                    {
                        DepthChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// Cached until Reload, Down, Up or the RootFilter setter clears it. An empty result is
        /// never cached and is rebuilt on each read.
        /// </summary>
        public string CurrentFilter
        {
            get
            {
                if (string.IsNullOrEmpty(currentFilter))
                {
                    currentFilter = GetFilter(Level);
                }
                return currentFilter;
            }
        }
        /// <summary>
        /// Built fresh on each read for one level deeper; it is not cached.
        /// </summary>
        public string ChildFilter
        {
            get
            {
                return GetFilter(Level + 1);
            }
        }


        /// <summary>
        /// Produces " AND ..." clauses that are appended to a query. Example: at level 0 with
        /// RootFilter "X", ShowAdHoc false and ShowCompleted false it gives " AND X AND IsAdHoc = 0
        /// AND WorkItems.WorkItemStatusID NOT IN (5,6,7) ". At level 1 with ShowCompleted true it
        /// gives an empty string.
        /// </summary>
        private string GetFilter(int level)
        {
            var sb = new StringBuilder();

            // The root and ad hoc clauses apply only at level 0, or to any level while no list is
            // loaded yet.
            if (IsNew || level == 0)
            {
                if (!String.IsNullOrEmpty(RootFilter))
                {
                    sb.Append(" AND ");
                    sb.Append(RootFilter);
                }

                if (ShowAdHoc)
                {
                    sb.Append(" AND IsAdHoc = 1");
                    if (this.AdHocRootWorkItemGuids != null)
                    {
                        // The ad hoc GUIDs are quoted and comma-joined into an IN list, limiting
                        // the root list to those items.
                        sb.AppendFormat(" AND WorkItemGuid in ({0})", this.AdHocRootWorkItemGuids.Select(p => String.Format("'{0}'", p.ToString())).Join(","));
                    }
                }
                else
                {
                    sb.Append(" AND IsAdHoc = 0");
                }
            }

            // Applies at every level, so hiding completed items also hides completed children.
            if (!ShowCompleted)
            {
                // Alleen gesloten, voltooid en geweigerd uitfilteren
                sb.Append(" AND WorkItems.WorkItemStatusID NOT IN (5,6,7) ");
            }

            return sb.ToString();
        }
        /// <summary>
        /// A change clears the cached filter and raises FilterChanged, whose handler reloads the
        /// list.
        /// </summary>
        public string RootFilter
        {
            get
            {
                return _rootFilter;
            }
            set
            {
                if (_rootFilter != value)
                {
                    _rootFilter = value;
                    currentFilter = null;
                    OnFilterChanged();
                }
            }
        }
        private string _rootFilter = string.Empty;
        /// <summary>
        /// While the backing field is null, the configured default is read and stored. Reload()
        /// clears it again.
        /// </summary>
        public bool ShowCompleted
        {
            get
            {
                if (!this.showCompleted.HasValue)
                {
                    this.showCompleted = AppConfig.ShowCompletedFilterDefaultValue;
                }
                return this.showCompleted.Value;
            }
            set
            {
                // The comparison is between a nullable and a bool. Setting a value while the field
                // is still null counts as a change even if it equals the default, and triggers a
                // reload.
                if (this.showCompleted != value)
                {
                    this.showCompleted = value;
                    OnFilterChanged();
                }
            }
        }

        /// <summary>
        /// Limits the ad hoc root list to these GUIDs. A change to ShowAdHoc or a call to Reload()
        /// clears it.
        /// </summary>
        public Guid[] AdHocRootWorkItemGuids { get; set; }

        /// <summary>
        /// Switching mode discards the ad hoc GUID limit before the reload triggered by
        /// OnFilterChanged.
        /// </summary>
        public bool ShowAdHoc
        {
            get
            {
                return this.showAdHoc;
            }
            set
            {
                if (this.showAdHoc != value)
                {
                    this.AdHocRootWorkItemGuids = null;
                    this.showAdHoc = value;
                    OnFilterChanged();
                }
            }
        }

        /// <summary>
        /// Writes both fields, then raises a single FilterChanged, so there is one reload instead
        /// of two. The reload clears the cached filter itself. Errors from the reload are handled
        /// here and not rethrown.
        /// </summary>
        public void UpdateFilter(String rootFilter, bool showCompleted)
        {
            this._rootFilter = rootFilter;
            this.showCompleted = showCompleted;
            try
            {
                OnFilterChanged();
            }
            catch (Exception e)
            {
                ExceptionHandling.HandleException(e);
            }
        }

        /// <summary>
        /// Haalt de huidig geopend <see cref="IWorkItem"/> op.
        /// </summary>
        public IWorkItem ParentWorkItem
        {
            // Loaded once and cached until the list is replaced. If the GUID check fails or the
            // query returns no row, it stays null and is tried again on the next read.
            get
            {
                if (parentWorkItem == null)
                {
                    // The parent's own parent is one step further up the ancestor path, hence
                    // GrandParentWorkItemGuid below.
                    if (ParentWorkItemGuid.NotNew())
                    {
                        var query = String.Format(QueryHelper.WorkItem_Select_CurrentWorkItem, ParentWorkItemGuid);
                        var result = DataAccess.ExecuteObjectArrayList(query);
                        if (result != null && result.Count > 0)
                        {
                            parentWorkItem = WorkItemProvider.GetWorkItem(
                                Convert.ToString(result[0][7]),				// szWorkItemWorkItemTypeName,
                                Convert.ToInt32(result[0][0]),				// nWorkItemWorkItemTypeID,
                                ParentWorkItemGuid,							// WorkItemGuid
                                GrandParentWorkItemGuid,					// ParentWorkItemGuid
                                Convert.ToString(result[0][1]),				// szName
                                Convert.ToString(result[0][2]),				// szDescription
                                Convert.ToBoolean(result[0][4]),			// bIsReportItem
                                (enumWorkItemSystemTypes)result[0][5],		// nWorkItemSystemTypeID
                                result[0][6].ChangeType<bool>(),			// bIsActivity
                                (enumWorkItemStatusses)result[0][3]			// nWorkItemStatusID
                                );
                            // Fills in the properties of the item that WorkItemProvider built.
                            DataAccess.SetWorkItemProperties(ref parentWorkItem);
                        }
                    }
                }
                return parentWorkItem;
            }
        }

        private IWorkItem parentWorkItem = null;
        /// <summary>
        /// Haalt de huidig geopend <see cref="IWorkItem"/> op.
        /// </summary>
        public IWorkItem CurrentWorkItem
        {
            // Built from the row at the current index, with the list's ParentWorkItemGuid rather
            // than the ancestor path. The cache is cleared whenever the index, the list or the
            // item's outcome changes.
            get
            {
                if (currentWorkItem == null && HasCurrentWorkItem && CurrentWorkItemsData.CurrentWorkItemData.WorkItemGuid.NotNew())
                {
                    currentWorkItem = GetIWorkItem(CurrentWorkItemsData.CurrentWorkItemData.WorkItemGuid, CurrentWorkItemsData.ParentWorkItemGuid);
                }
                return currentWorkItem;
            }
        }

        private IWorkItem currentWorkItem = null;

        /// <summary>
        /// Uses the parent taken from the controller's ancestor path at the current Level.
        /// </summary>
        public static IWorkItem GetIWorkItem(Guid workItemGuid)
        {
            return GetIWorkItem(workItemGuid, Current.ParentWorkItemGuid);
        }

        /// <summary>
        /// Callers get an exception, never null. When the query returns no row or the GUID check
        /// fails, the error is first reported through ExceptionHandling and then thrown.
        /// </summary>
        public static IWorkItem GetIWorkItem(Guid workItemGuid, Guid parentWorkItemGuid)
        {
            IWorkItem workItem = null;
            var query = String.Format(QueryHelper.WorkItem_Select_CurrentWorkItem, workItemGuid);
            var result = DataAccess.ExecuteObjectArrayList(query);
            if (result != null && result.Count > 0 && !workItemGuid.IsNew())
            {
                workItem = WorkItemProvider.GetWorkItem(
                    Convert.ToString(result[0][7]),				// szWorkItemWorkItemTypeName,
                    Convert.ToInt32(result[0][0]),				// nWorkItemWorkItemTypeID,
                    workItemGuid,							    // WorkItemGuid
                    parentWorkItemGuid,							// ParentWorkItemGuid
                    Convert.ToString(result[0][1]),				// szName
                    Convert.ToString(result[0][2]),				// szDescription
                    Convert.ToBoolean(result[0][4]),			// bIsReportItem
                    (enumWorkItemSystemTypes)result[0][5],		// nWorkItemSystemTypeID
                    result[0][6].ChangeType<bool>(),			// bIsActivity
                    (enumWorkItemStatusses)result[0][3]			// nWorkItemStatusID
                    );
            }
            else
            {
                ExceptionHandling.HandleException(new Exception(String.Format("Error in 'get_CurrentWorkItem'. Query : {0}", query)));
            }

            if (workItem == null)
            {
                throw new Exception("The Current workitem is null : " + workItemGuid + " parentWorkItemGuid : " + parentWorkItemGuid + " query : " + query);
            }

            DataAccess.SetWorkItemProperties(ref workItem);
            return workItem;
        }
        /// <summary>
        /// Each of these titles runs a database query on every read; none is cached.
        /// </summary>
        public string CurrentWorkItemTitle
        {
            get
            {
                return DataAccess.ExecuteScalar<string>(String.Format(QueryHelper.WorkItem_Select_WorkItemTitle, CurrentWorkItemsData.CurrentWorkItemData.WorkItemGuid));
            }
        }
        public string CurrentParentWorkItemTitle
        {
            get
            {
                return DataAccess.ExecuteScalar<string>(String.Format(QueryHelper.WorkItem_Select_WorkItemTitle, CurrentWorkItemsData.ParentWorkItemGuid));
            }
        }
        public string CurrentParentTypeFullName
        {
            get
            {
                return DataAccess.ExecuteScalar<string>(String.Format(QueryHelper.WorkItem_Select_WorkItemType, CurrentWorkItemsData.ParentWorkItemGuid));
            }
        }
        /// <summary>
        /// Level must rise first: that pushes the current item's GUID. Clearing the filter then
        /// makes CurrentFilter build the child-level filter passed to Down. The setter disposes the
        /// parent list.
        /// </summary>
        public void Down()
        {
            Level++;
            currentFilter = null;
            CurrentWorkItemsData = CurrentWorkItemsData.Down(CurrentFilter);
        }
        /// <summary>
        /// Up does nothing at the root.
        /// </summary>
        public void Up()
        {
            if (Level == 0)
            {
                return;
            }

            // Taken before leaving the child list, because Count and the index then refer to the
            // parent list. Example: with three children and index 2, 2 >= 2 gives true.
            var lastWIReached = this.CurrentWorkItemDataIndex >= this.Count - 1;

            Level--;
            currentFilter = null;
            CurrentWorkItemsData = CurrentWorkItemsData.Up(CurrentFilter);

            // The parent row becomes current again, and its completion state is read from the
            // database.
            if (HasCurrentWorkItem == true)
            {
                int canCompleteChildren = DataAccess.ExecuteScalar<int>(string.Format(QueryHelper.WorkItem_Select_CanComplete_ParentWorkItem, this.CurrentWorkItemsData.CurrentWorkItemData.WorkItemGuid));
                int childCount = DataAccess.ExecuteScalar<int>(string.Format(QueryHelper.WorkItem_Select_HasChildren, this.CurrentWorkItemsData.CurrentWorkItemData.WorkItemGuid, string.Empty));

                // A parent is completed automatically only when the last child was reached, the
                // can-complete query returns 0 and the parent has at least one child.
                if (lastWIReached && canCompleteChildren == 0 && childCount > 0)
                {
                    this.CompleteWorkItem(this.CurrentWorkItem);

                    this.CurrentWorkItemsData.LoadWorkItemData(this.CurrentFilter);
                    this.CurrentWorkItemsData.EnsureIndex();

                    // The list is reloaded in place. A ManualComplete parent type stops the upward
                    // run here.
                    if (this.CurrentWorkItemsData.ParentWIType.ManualComplete)
                    {
                        return;
                    }

                    // When completed rows stay visible, the climb goes on only if the completed
                    // parent is the last row. When they are hidden, it goes on only if the
                    // reloaded list is empty.
                    if (this.ShowCompleted == true)
                    {
                        if (this.CurrentWorkItemDataIndex >= this.Count - 1)
                        {
                            this.Up();
                            return;
                        }
                    }
                    else
                    {
                        if (this.Count <= 0)
                        {
                            this.Up();
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// On success the list reloads with the current filters and keeps the current row if any.
        /// </summary>
        public bool Reject(bool confirm)
        {
            if (CurrentWorkItem.Reject(confirm))
            {
                Reload(RootFilter, false, ShowAdHoc, Guid.Empty);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The cached item is cleared directly, so CurrentWorkItem reloads for the new index
        /// whether or not the index events fire. The suppression flag is not reset here.
        /// </summary>
        public void SetSuppressedWorkItemDataIndex(int index)
        {
            CurrentWorkItemsData.SuppressCurrentWorkItemDataIndexEvents = true;
            CurrentWorkItemDataIndex = index;
            currentWorkItem = null;
        }
        /// <summary>
        /// Resets the fields without DepthChanged, Dispose or DataChanged. The next access to the
        /// list lazily creates the root list.
        /// </summary>
        public void SetRoot()
        {
            level = 0;
            AncestorsGuids = new List<Guid> { Guid.Empty };
            _currentWorkItemsData = null;
            currentWorkItem = null;
        }
        /// <summary>
        /// Returns the display rows for the current list. It returns null if an exception occurs
        /// before the first query.
        /// </summary>
        public List<object[]> GetWIData()
        {
            List<object[]> result = null;

            try
            {
                // Leading automatic rows are run first, so the rows shown start at the first one
                // that needs the user.
                DoCurrentAutomatic();

                if (Count > 0)
                {
                    string WorkItems_Select_Current_QUERY = String.Format(QueryHelper.WorkItems_Select_Current, CurrentWorkItemsData.ToWorkItemGuids());
                    result = DataAccess.ExecuteObjectArrayList(WorkItems_Select_Current_QUERY);
                }
                else
                {
                    result = new List<object[]>();
                }

                // While no rows are found and the parent type is not ManualComplete, the loop
                // climbs one level at a time until rows appear.
                while (result.Count == 0 && !CurrentWorkItemsData.ParentWIType.ManualComplete)
                {
                    // With no parent left, the form is asked to close instead of climbing.
                    if (!ParentWorkItemGuid.NotNew())
                    {
                        if (this.CloseForm != null)
                        {
                            this.CloseForm(this, EventArgs.Empty);
                        }
                        break;
                    }

                    Up();
                    if (Count > 0)
                    {
                        string WorkItems_Select_Current_QUERY = String.Format(QueryHelper.WorkItems_Select_Current, CurrentWorkItemsData.ToWorkItemGuids());
                        result = DataAccess.ExecuteObjectArrayList(WorkItems_Select_Current_QUERY);
                    }
                    else
                    {
                        result = new List<object[]>();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }

            return result;
        }

        /// <summary>
        /// Working is true for the whole DoWork run, so WorkingChanged fires once at the start and
        /// once at the end.
        /// </summary>
        public bool Work()
        {
            bool result = false;
            Working = true;
            result = DoWork();
            Working = false;
            return result;
        }

        /// <summary>
        /// Loops over the current item: it runs it, handles cancel or go-back, validates and saves
        /// it. Then it either goes into the item's children or completes it and picks the next row.
        /// It recurses for go-back and for the next item.
        /// </summary>
        private bool DoWork()
        {
			try
			{
				// Each pass reads CurrentWorkItem afresh, since completing, removing or moving a
				// row clears the cache.
				while (HasCurrentWorkItem)
				{
					Cursor.Current = Cursors.WaitCursor;
					var workItem = CurrentWorkItem; // initialiseert het object voor deze controller en laad de verwante informatie en views in
					if (workItem == null && CurrentWorkItemsData.ParentWIType.ManualComplete)
					{
						// Er zijn geen werkitems die door de gebruiker verwerkt moeten worden. En dit workitem wordt niet okk automatisch afgemet.
						return false;
					}
                    // A false CanDoWorkItem stops the run before the item is shown.
                    if (!this.CurrentWorkItem.CanDoWorkItem())
                        return false;

                    // The confirmation text has its placeholders replaced by the item. Choosing
                    // Cancel stops the run.
                    if (!String.IsNullOrEmpty(this.CurrentWorkItem.WorkItemStartConfirmation))
                    {
                        var startConfirmationMessage = this.CurrentWorkItem.ExtractAndReplace(this.CurrentWorkItem.WorkItemStartConfirmation);
                        var result = MessageBox.Show(startConfirmationMessage, MessageBoxButtons.OKCancel);
                        if (result == DialogResult.Cancel)
                            return false;
                    }

                    // An item that cannot be saved is reported to the user and the run stops
                    // without doing it.
                    if (!workItem.CanSave)
                    {
                        MessageBox.Show(null, "Work item will not be updated due to it already being completed", "Completed Work Item", 20);
                        return false;
                    }

                    workItem.DoWorkItem(); // Werk uitvoeren en de uitgevoerd waarden opslaan in werkitemdata object (doed de viewmodel)

                    // A cancelled item skips validation and saving.
                    if (workItem.Cancel)
                    {
                        // Afgebroken
                        if (workItem.GoBack)
                        {
                            // Going back from the first row climbs a level. From any other row,
                            // the previous row is shown and DoWork recurses on it.
                            if (CurrentWorkItemDataIndex == 0)
                            {
                                Up();
                            }
                            else
                            {
                                CurrentWorkItemDataIndex--;
                                DoWork();
                            }
                        }
                        else
                        {
                            // An exception is raised only when a cached item exists.
                            if ((ItemCanceled != null) && (currentWorkItem != null))
                            {
                                ItemCanceled(this, new WorkItemEventArgs(currentWorkItem));
                            }
                            // The run climbs when there is no cached item, when the item rejected
                            // its parent through a status change to Rejected, or when removal
                            // empties the list.
                            bool rejectedWI = true;
                            if (currentWorkItem != null)
                            {
                                rejectedWI = currentWorkItem.RejectParentWorkItem &&
                                             currentWorkItem.WorkItemStatus == enumWorkItemStatusses.Rejected &&
                                             currentWorkItem.WorkItemStatusChanged;

                                // When completed items are hidden, a row whose status just changed
                                // to Completed, Rejected or Closed is removed locally.
                                if (!ShowCompleted && currentWorkItem.WorkItemStatusChanged)
                                {
                                    if (currentWorkItem.WorkItemStatus == enumWorkItemStatusses.Completed ||
                                        currentWorkItem.WorkItemStatus == enumWorkItemStatusses.Rejected ||
                                        currentWorkItem.WorkItemStatus == enumWorkItemStatusses.Closed)
                                    {
                                        // Example: removing index 3 of 4 rows leaves 3 rows, and
                                        // the index drops to 2 so it stays in range. Index 0 stays
                                        // 0.
                                        _currentWorkItemsData.WorkItems.Remove(_currentWorkItemsData.CurrentWorkItemData);
                                        if (_currentWorkItemsData.CurrentWorkItemDataIndex > 0)
                                        {
                                            _currentWorkItemsData.CurrentWorkItemDataIndex -= 1;
                                        }
                                        if (_currentWorkItemsData.WorkItems.Count == 0)
                                        {
                                            rejectedWI = true;
                                        }
                                    }
                                }
                                currentWorkItem = null;
                            }

                            // If the run does not climb and completed items are hidden, a reload
                            // picks up status changes made by the cancelled item.
                            if (rejectedWI)
                            {
                                Up();
                            }
                            else if (!ShowCompleted)
                            {
                                Reload(RootFilter, false, ShowAdHoc, Guid.Empty);
                            }
                        }
                        break;
                    }
                    // An invalid item that the user did not confirm stops the run without saving.
                    if (!workItem.IsValid() && !workItem.ValidationConfirm)
                    {
                        break;
                    }
                    // A failed save is reported, and the run still goes on into children or
                    // completion.
                    try
                    {
                        if (workItem.CanSave)
                            workItem.Save(); // save werkitemdata naar database & kan eventueel naar de server
                    }
                    catch (Exception e)
                    {
                        ExceptionHandling.HandleException(new Exception("Error in WIController.DoWork->Save. WorkItemGuid : " + workItem.WorkItemGuid, e));
                    }

                    // A Save that adds an item (a repeat, a new trip) reloads with the new item
                    // current: only the item just done is gone down into.
                    if (HasChildren && CurrentWorkItemsData.CurrentWorkItemData.WorkItemGuid == workItem.WorkItemGuid)
                    {
                        try
                        {
                            // Down(); ga een niveau naar beneden en laat de eerste child zien en ga door met doen.
                            Down(); 
                            // The && binds first: the run continues if AlwaysAutoDoWork is set, or
                            // if AutoDoWorkOnSingleWorkItem is set and the child list just loaded
                            // has one row. Otherwise it stops to show the child list.
                            if (AppConfig.AlwaysAutoDoWork || AppConfig.AutoDoWorkOnSingleWorkItem && WIController.Current.Count == 1)
                            {
                                continue;
                            }
                            break;
                        }
                        catch (Exception e)
                        {
                            ExceptionHandling.HandleException(new Exception("Error in WIController.DoWork->HasChildren" , e));
                            break;
                        }

                    }
                    else
                    {
                        // Completion marks the cached row Completed, which the status checks below
                        // then see.
                        CompleteWorkItem(workItem);
                        // A logout asked for by the item or done at its status change ends the run.
                        if (LoggingOut)
                            break;
                        if (HasNextItem)
                        {
                            // Removing an automatic row leaves the index on the row that followed
                            // it. A completed or rejected manual row moves the index forward
                            // instead.
                            if (CurrentWorkItemsData.CurrentWorkItemData.IsAutomatic)
                            {
                                CurrentWorkItemsData.WorkItems.RemoveAt(CurrentWorkItemDataIndex);
                                currentWorkItem = null;
                            }
                            else if (CurrentWorkItemsData.CurrentWorkItemData.WorkItemStatus == enumWorkItemStatusses.Completed ||
                                     CurrentWorkItemsData.CurrentWorkItemData.WorkItemStatus == enumWorkItemStatusses.Rejected)
                            {
                                CurrentWorkItemDataIndex++;
                            }

                            // When configured after login, the work list is shown instead of doing
                            // the next row, unless that row is automatic.
                            if (GlobalData.LoginProcessComplete && AppConfig.ShowWorkListOnWorkItemCompletion && !CurrentWorkItemsData.CurrentWorkItemData.IsAutomatic)
                            {
                                Reload(RootFilter, false, ShowAdHoc, Guid.Empty);
                                return false;
                            }
                            else if (DoWork())
                                break;
                            else
                                return false; // Stop met doen van werkitems.
                        }
                        else if (ShowCompleted)
                        {
                            // At the last row the run climbs. It then moves forward if another row
                            // follows.
                            if (this.CurrentWorkItemDataIndex >= this.Count - 1)
                            {
                                this.Up();
                            }
                            if (HasNextItem)
                            {
                                this.CurrentWorkItemDataIndex++;
                            }
                            break;
                        }
                        else
                        {
                            // An empty reloaded list climbs. Otherwise the loop continues on the
                            // reloaded current row, unless the work-list setting applies and that
                            // row is not automatic.
                            Reload(RootFilter, false, ShowAdHoc, Guid.Empty); // Reload work items from database
                            if (Count == 0)
                            {
                                Up();
                                break;
                            }
                            else
                            {
                                if (AppConfig.ShowWorkListOnWorkItemCompletion || (AppConfig.ShowWorkListOnWorkItemOnRootCompletion && Level == 0))
                                {
                                    if (CurrentWorkItemsData.CurrentWorkItemData.IsAutomatic)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
			catch (Exception e)
			{
				// Any unhandled error is both reported and shown to the user; DoWork then returns
				// false.
				ExceptionHandling.HandleException(e);
				MessageBox.Show(string.Format("Unhandled Error: {0}", e));
			}

			return false;
        }

		/// <summary>
		/// Runs consecutive automatic rows from the current index. A row with children is gone
		/// into, and the same routine recurses at the child level. Other rows are completed and
		/// removed, so the same index then points at the next row. A cancelled item stops the run.
		/// </summary>
		private void DoCurrentAutomatic()
		{
			try
			{
                // Doet alle workitems totdat de eerste workitem met dit ander type.
				while (CurrentWorkItemDataIndex < Count && CurrentWorkItemsData.WorkItems[CurrentWorkItemDataIndex].IsAutomatic)
				{
                    // CurrentWorkItem is read again on each call in this loop, so its cache must
                    // still hold this row.
                    CurrentWorkItem.DoWorkItem();
                    if (!CurrentWorkItem.Cancel)
                    {
                        CurrentWorkItem.Save();
                        // Only the child-level filter decides whether to go down here;
                        // ManualComplete is not checked.
                        if (CurrentWorkItemsData.HasChildren(ChildFilter))
                        {
                            Down();
                            DoCurrentAutomatic();
                        }
                        else
                        {
                            CompleteWorkItem(CurrentWorkItem);
                            // The bounds check guards against the row already having been removed
                            // while the item was completed.
                            if (CurrentWorkItemsData.WorkItems.Count > CurrentWorkItemDataIndex)
                            {
                                CurrentWorkItemsData.WorkItems.RemoveAt(CurrentWorkItemDataIndex);
                            }
                        }
                    }
                    else
                    {
                        // A cancelled automatic item stays in the list and becomes the row shown
                        // to the user.
                        currentWorkItem = null;
                        break;
                    }
					currentWorkItem = null;
				}
			}
			catch(Exception e)
			{
				ExceptionHandling.HandleException(e);
			}
		}
        /// <summary>
        /// Does nothing when the current list's type is ManualComplete; the item's own type is not
        /// checked. Errors are wrapped, reported and not rethrown, so ItemCompleted is skipped when
        /// Complete fails.
        /// </summary>
        public void CompleteWorkItem(IWorkItem wi)
        {
            try
            {
                if (!CurrentWorkItemsData.CurrentWIType.ManualComplete)
                {
                    wi.Complete(); // De Complete set nog de uitgevoerd data in de database (is nodig om te voorkomen dat de uitgevoerd data niet complete wordt geschreven) sowieso voordat het geshowchanged wordt (schrijft namelijk naar de database)
                    // The item's cached row is marked Completed so later checks in DoWork see the
                    // new status without a reload (a reload in its Save may have made another row current).
                    this.CurrentWorkItemsData.WorkItems.Where(p => p.WorkItemGuid == wi.WorkItemGuid).ToList().ForEach(p => p.WorkItemStatusID = (int)enumWorkItemStatusses.Completed);
                    if (ItemCompleted != null)
                    {
                        ItemCompleted(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandling.HandleException(new Exception("Error in WIController.CompleteWorkItem", e));   
            }
        }

        private bool showAdHoc = false;

		private void OnFilterChanged()
		{
            if (FilterChanged != null)
            {
                FilterChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Private, so only this class can subscribe; the constructor wires it to the reload
        /// handler below.
        /// </summary>
        private event EventHandler FilterChanged;

        /// <summary>
        /// Reloads with the current filters and keeps the current row, if any.
        /// </summary>
        void WIController_FilterChanged(object sender, EventArgs e)
        {
            Reload(this.RootFilter, false, this.ShowAdHoc, Guid.Empty);
        }

        private bool working = false;
        /// <summary>
        /// Index into AncestorsGuids. Only the Level setter and SetRoot change it.
        /// </summary>
        private int level;
        /// <summary>
        /// Public and mutable. Level, ParentWorkItemGuid and the other GUID properties assume its
        /// count stays level + 1.
        /// </summary>
        public List<Guid> AncestorsGuids;
        private string currentFilter;
        private bool? showCompleted = null;
        /// <summary>
        /// Static lock that guards creation and replacement of the current list.
        /// </summary>
        private static object syncLock = new object();
    }
}
