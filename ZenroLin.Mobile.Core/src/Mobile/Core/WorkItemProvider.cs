/*
 * Finds work item classes in a core assembly and an optional client assembly, and builds a cached
 * lookup from type name or numeric type ID to where each class lives. Callers use GetWorkItem to
 * create and fill an instance from that lookup. SetWorkitemStatus saves a status change to the
 * local database and reports it to the server through AddGPSLocation when connected, or through
 * LogLocation when not. The async callbacks fall back to LogLocation when the server call fails.
 * After each status change the user may be offered a pending upgrade or a logout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data.SqlServerCe;
using System.IO;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Sync;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Devices.GPS;
using ZenroLin.Mobile.Core.Push;


namespace ZenroLin.Mobile.Core
{
    /// <summary>
    /// Entry of the lookup: enough to reload a work item class by assembly and type name, plus the
    /// ManualComplete flag taken from its WorkItemTypeAttribute, or from a default attribute when
    /// the class has none.
    /// </summary>
    public class WIType
    {
        public string AssemblyFullName { get; set; }
        public string TypeFullName { get; set; }
        public bool ManualComplete { get; set; }
    }

    /// <summary>
    /// Loads and caches the ZenroLin.Mobile.WorkItems.dll which contains the workitem classes.
    /// </summary>
    public static class WorkItemProvider
    {
        #region Declarations

        /// <summary>
        /// The name of the core workitems assembly.
        /// </summary>
        private const string WorkItemsCoreAssembly = "ZenroLin.Mobile.WorkItems.dll";

        /// <summary>
        /// Guards the lazy build of _lookup so that concurrent first reads of Lookup do not fill
        /// the dictionary twice.
        /// </summary>
        static object lockObject = new object();

        // next AsyncCallback delegate needed for the data access async methods
        static AsyncCallback addWorkItemCallback = new AsyncCallback(AddWorkItemStatusOnly);
        // next AsyncCallback delegate needed for the data access async methods
        static AsyncCallback addWorkItemLocationCallback = new AsyncCallback(AddWorkItemStatusLocation);

        /// <summary>
        /// Raised by SetWorkitemStatus with a null sender when the user agrees to log out after the
        /// server reported a change that needs a full sync.
        /// </summary>
        public static event EventHandler RequestLogout;

        /// <summary>
        /// Null until Lookup is first read. Each work item class is stored under its full type name
        /// and, when it has one, under its WorkItemTypeID as a string, so both keys point to the
        /// same WIType.
        /// </summary>
        private static Dictionary<string, WIType> _lookup = null;

        /// <summary>
        /// Loaded once by the static constructor and never replaced.
        /// </summary>
        static Assembly coreWIAssebly;
        public static Assembly CoreWIAssebly { get { return coreWIAssebly; } }

        static Assembly clientWIAssembly;
        /// <summary>
        /// The config value the client assembly was loaded from. The getter compares it with the
        /// current config to detect a change.
        /// </summary>
        static string clientWIAssemblyPath;

        public static Assembly ClientWIAssembly
        {
            // A reload happens only when a client assembly was already loaded and the configured
            // name has since changed. If the static constructor found no client assembly, the path
            // stays null and this getter keeps returning null.
            get 
            {
                // if the client is using its own WI Assembly, and its path has changed, 
                // reload the assembly and reset the lookup
                if (!string.IsNullOrEmpty(clientWIAssemblyPath) && clientWIAssemblyPath != AppConfig.ClientWorkItemAssembly)
                {
                    clientWIAssembly = Assembly.LoadFrom(AppConfig.ApplicationStartupPath + "\\" + AppConfig.ClientWorkItemAssembly);
                    clientWIAssemblyPath = AppConfig.ClientWorkItemAssembly;
                    // Clearing the cache makes the next read of Lookup rebuild it from the new
                    // assembly's types.
                    _lookup = null;
                }

                return clientWIAssembly;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// static constructor stuff
        /// </summary>
        static WorkItemProvider()
        {
            // The client assembly is optional. It is loaded only when a name is configured and the
            // file exists under the startup path; otherwise ClientWIAssembly stays null.
            if (!string.IsNullOrEmpty(AppConfig.ClientWorkItemAssembly)
                    && clientWIAssembly == null
                    && File.Exists(AppConfig.ApplicationStartupPath + "\\" + AppConfig.ClientWorkItemAssembly))
            {
                clientWIAssembly = Assembly.LoadFrom(AppConfig.ApplicationStartupPath + "\\" + AppConfig.ClientWorkItemAssembly);
                clientWIAssemblyPath = AppConfig.ClientWorkItemAssembly;                
            }

            if (coreWIAssebly == null)
            {
                // The core assembly is required and is always loaded from the startup path. If the
                // load throws, the exception surfaces when the class is first used.
                coreWIAssebly = Assembly.LoadFrom(AppConfig.ApplicationStartupPath + "\\" + WorkItemsCoreAssembly);
            }
        }

        #endregion

        #region Workitem Manipulation

        /// <summary>
        /// Returns the types of the workitem assemblies that are assignable to the specified type.
        /// </summary>
        /// <param name="type">The type the returned types must be assignable to.</param>
        /// <returns>The matching types.</returns>
        public static IEnumerable<Type> GetTypes(Type type)
        {
            // The query is deferred, so the assemblies' types are read only when the result is
            // enumerated.
            var result = from t in CoreWIAssebly.GetTypes()
                         where type.IsAssignableFrom(t)
                         select t;

            // Reading ClientWIAssembly here can reload the client assembly if its configured name
            // has changed.
            if (ClientWIAssembly != null)
            {
                // Union yields the core types first and then the client types. Lookup keeps the
                // first entry for a key, so on a name or ID clash the core class wins.
                result = result.Union(from t in ClientWIAssembly.GetTypes()
                                      where type.IsAssignableFrom(t)
                                      select t);
            }

            return result;
        }


        public static Dictionary<string, WIType> Lookup
        {
            get
            {
                // Only the build is inside the lock. Once _lookup is set, later reads just return
                // the existing dictionary.
                lock (lockObject)
                {
                    WIType wi;
                    if (_lookup == null)
                    {
                        _lookup = new Dictionary<string, WIType>();

                        WorkItemTypeAttribute wia;
                        foreach (Type t in GetTypes(typeof(IWorkItem)))
                        {
                            // The attribute is looked up with inheritance, so a class without its
                            // own attribute can take one from a base class.
                            wia = t.GetCustomAttribute<WorkItemTypeAttribute>(true);

                            if (wia == null)
                            {
                                // Classes with no attribute get a default attribute, which
                                // supplies the default ManualComplete value and the ID tested
                                // below.
                                wia = new WorkItemTypeAttribute();
                            }
                            
                            wi = new WIType()
                            {
                                AssemblyFullName = t.Assembly.FullName,
                                TypeFullName = t.FullName,
                                ManualComplete = wia.ManualComplete
                            };

                            // Duplicate full names are skipped rather than added, so the first
                            // class found keeps the key.
                            if (!_lookup.ContainsKey(t.FullName))
                            {
                                _lookup.Add(t.FullName, wi);
                            }

                            // int.MinValue marks a class with no numeric type ID. Only real IDs
                            // get a second entry, for example ID 12 is stored under the key "12".
                            if (wia.WorkItemTypeID != int.MinValue)
                            {
                                if (!_lookup.ContainsKey(wia.WorkItemTypeID.ToString()))
                                {
                                    _lookup.Add(wia.WorkItemTypeID.ToString(), wi);
                                }
                            }
                        }
                    }
                }

                return _lookup;
            }
        }

        /// <summary>
        /// Gets the instance of a workitem of the specified workitem type.
        /// </summary>
        /// <param name="typeFullName">The full name of the workitem of which to get an instance.</param>
        /// <returns>The instance of the specified workitem type.</returns>
        public static IWorkItem GetWorkItem(string typeFullName, int workItemType, Guid workItemGuid,
            Guid parentWorkItemGuid, string name, string description, bool notifyOnStatusChanged,
            enumWorkItemSystemTypes workItemSystemType, bool canReject, enumWorkItemStatusses workItemStatus)
        {
            IWorkItem item = null;

            try
            {
                // The full type name takes precedence. Only when it is null or empty is the
                // numeric type used, for example typeFullName "" with workItemType 12 gives key
                // "12".
                string sKey = (string.IsNullOrEmpty(typeFullName) ? workItemType.ToString() : typeFullName);

                // An unknown key does not return null. The caller gets a MessageBoxWorkItem that
                // shows the not-found message and targets Rejected, and the error is logged to the
                // local database.
                if (!Lookup.ContainsKey(sKey))
                {
                    WorkItemTypeNotFoundException ex = new WorkItemTypeNotFoundException(sKey);
                    item = new WorkItems.MessageBoxWorkItem();
                    ((WorkItems.MessageBoxWorkItem)item).Message = ex.Message;
                    ((WorkItems.MessageBoxWorkItem)item).TargetWorkItemStatus = 
                        enumWorkItemStatusses.Rejected;
                    ExceptionHandling.LogDataToLocalDatabase(ex.GetType().FullName, ex.Message);
                }
                else
                {
                    // CreateWorkItem can return null if the assembly no longer contains the type.
                    // The property assignments below would then throw, and the catch turns that
                    // into a null result.
                    item = CreateWorkItem(sKey);
                }

                // These values are copied onto both a real work item and the fallback message
                // item, so both carry the caller's guid, parent and status.
                item.WorkItemGuid = workItemGuid;
                item.ParentWorkItemGuid = parentWorkItemGuid;
                item.Name = name;
                item.Description = description;
                item.NotifyOnStatusChanged = notifyOnStatusChanged;
                item.WorkItemSystemType = workItemSystemType;
                item.CanReject = canReject;
                item.WorkItemStatus = workItemStatus;
            }
            catch (Exception ex)
            {
                // Any failure while building or filling the item is reported through
                // ExceptionHandling, and the caller receives null.
                ExceptionHandling.HandleException(ex);
                return null;
            }

            return item;
        }

        /// <summary>
        /// Gets the instance of a workitem of the specified workitem type.
        /// </summary>
        /// <param name="typeFullName">The full name of the workitem of which to get an instance.</param>
        /// <returns>The instance of the specified workitem type.</returns>
        public static IWorkItem GetWorkItem(string typeFullName, int workItemType, Guid workItemGuid,
            Guid parentWorkItemGuid)
        {
            // Defaults for a bare instance: empty name and description, no status notification,
            // system type None, rejection not allowed, status Issued.
            return GetWorkItem(typeFullName, workItemType, workItemGuid, 
                parentWorkItemGuid, string.Empty, string.Empty, false, enumWorkItemSystemTypes.None, false, 
                enumWorkItemStatusses.Issued);
        }

        /// <summary>
        /// Creates a workitems of the specified type, using its full name.
        /// </summary>
        /// <param name="typeFullName">The full name of the workitem of which to create an instance.</param>
        /// <returns>an instance of the specified workitem type.</returns>
        private static IWorkItem CreateWorkItem(string typeFullName)
        {
            // Indexing the dictionary throws KeyNotFoundException for an unknown key. GetWorkItem
            // checks the key before calling this method.
            WIType wiType = Lookup[typeFullName];

            // Loads by the display name stored in the lookup, so the type comes from the same
            // assembly it was found in, core or client.
            Assembly itemAssembly = Assembly.Load(wiType.AssemblyFullName);
            // CreateInstance uses the parameterless constructor and returns null when the type
            // name is not found in the assembly.
            return (IWorkItem)itemAssembly.CreateInstance(wiType.TypeFullName);
        }

        /// <summary>
        /// Returns the workitem type of the specified workitem type name.
        /// </summary>
        /// <param name="typeFullName">The workitem type name of the workitem type to find.</param>
        /// <returns>the workitem type of the specified workitem type name.</returns>
        public static Type GetWorkItemType(string typeFullName)
        {
            // Unlike GetWorkItem, no fallback is applied here: an unknown name throws
            // KeyNotFoundException to the caller.
            WIType wiType = Lookup[typeFullName];

            Assembly itemAssembly = Assembly.Load(wiType.AssemblyFullName);
            return itemAssembly.GetType(wiType.TypeFullName);
        }

        #endregion

        #region GPSLocation

        /// <summary>
        /// Sends the status of the workitem to the server, along with its GPS location when valid.
        /// If neither GPS nor cell based location is enabled, nothing is sent.
        /// </summary>
        public static bool AddGPSLocation(IWorkItem item, enumWorkItemStatusses state)
        {
            bool result;

            // Returns true without sending anything when both location sources are disabled.
            // Callers such as SetWorkitemStatus then treat the location as already handled.
            if (AppConfig.GPSEnabled || AppConfig.CellBasedLocationEnabled)
            {
                try
                {
                    // The context is passed as the async state, so the callbacks can write the
                    // same item and status to the local database if the upload fails.
                    Context context = new Context()
                    {
                        Status = state,
                        WorkItem = item
                    };

                   
                    GPSLocationData locData = GPSUtil.GetGPSLocationData();

                    // Looks up the template item linked to this work item in the local database. A
                    // null result is passed on to the service unchanged.
                    Guid? templateItemGuid = DataAccess.ExecuteScalar<Guid?>(
                        string.Format(QueryHelper.WorkItemTemplateItemSelect, item.WorkItemGuid),
                        new object[] { });
                    
                    // A valid fix sends the full position and cell, speed, heading, altitude and
                    // satellite data. Without one, only the status and item data are sent.
                    if (locData.LocationValid)
                    {
                        DataAccess.ZenroLinServiceData.BeginAddWorkItemLocation(GlobalData.CurrentUser.UserGuid, item.WorkItemGuid,
                            (int)state, (int)item.WorkItemSystemType, (decimal)locData.Longitude, (decimal)locData.Latitude,
                            locData.Triangulated, locData.LocationDate, locData.CellTowerID, locData.CellSignalLevel,
                            locData.SpeedKmph, locData.Heading, locData.Altitude, locData.Satelites, item.Data,
                            DateTime.UtcNow, templateItemGuid, addWorkItemLocationCallback, context);
                    }
                    else
                    {
                        DataAccess.ZenroLinServiceData.BeginAddWorkItemStatusOnly(GlobalData.CurrentUser.UserGuid, item.WorkItemGuid, (int)state,
                            (int)item.WorkItemSystemType, item.Data, DateTime.UtcNow, templateItemGuid, addWorkItemCallback, context);
                    }

                    // True means only that the async request was started. Whether the server
                    // accepted it is known only in the callbacks.
                    result = true;
                }
                catch
                {
                    // A failure before the request starts, such as reading the GPS or running the
                    // query, is swallowed and reported as false. The status is then not logged
                    // locally here.
                    result = false;
                }
            }
            else
            {
                return true;
            }

            return result;
        }

        /// <summary>
        /// Recursively rejects the workitem along with its children.
        /// </summary>
        /// <param name="parentWorkItemGuid">The guid of the workitem parent.</param>
        public static void RejectChildWorkItems(Guid parentWorkItemGuid)
        {
            // Avoids the list query and the loop when the local database has no children for this
            // parent.
            bool hasChildren =
                        DataAccess.ExecuteScalar<bool>(
                            string.Format(QueryHelper.WorkItem_Select_HasChildren,
                            parentWorkItemGuid, string.Empty), new object[] { });

            if (hasChildren)
            {
                List<object[]> list = DataAccess.ExecuteObjectArrayList(
                    QueryHelper.WorkItem_Select_WorkItemGuids_From_ParentWorkItemGuid,
                    new[] { new SqlCeParameter("ParentWorkItemGuid", parentWorkItemGuid) });

                Guid kiddoGuid;
                IWorkItem kiddo;
                string sqlCommand;
                List<object[]> lstOParams;

                foreach (object[] row in list)
                {
                    // The first column of each row is the child's guid, converted with ChangeType.
                    kiddoGuid = row[0].ChangeType<Guid>();
                    kiddo = null;

                    sqlCommand = string.Format(QueryHelper.WorkItem_Select_CurrentWorkItem, kiddoGuid);

                    lstOParams = DataAccess.ExecuteObjectArrayList(sqlCommand);

                    // Only a child whose current row was found and for which kiddoGuid.IsNew() is
                    // false gets an instance. Any other row is reported as an error and skipped.
                    if (lstOParams != null && lstOParams.Count > 0 && !kiddoGuid.IsNew())
                    {
                        // Row columns map as: 7 type full name, 0 type ID, 1 name, 2 description,
                        // 3 status, 4 notify flag, 5 system type, 6 can-reject flag.
                        kiddo = WorkItemProvider.GetWorkItem(Convert.ToString(lstOParams[0][7]),
                            Convert.ToInt32(lstOParams[0][0]), kiddoGuid, parentWorkItemGuid,
                            Convert.ToString(lstOParams[0][1]), Convert.ToString(lstOParams[0][2]),
                            Convert.ToBoolean(lstOParams[0][4]), (enumWorkItemSystemTypes)lstOParams[0][5],
                            lstOParams[0][6].ChangeType<bool>(), (enumWorkItemStatusses)lstOParams[0][3]);
                    }
                    else
                    {
                        ExceptionHandling.HandleException(
                            new Exception(string.Format("Error in 'get_CurrentWorkItem'. Query : {0}", sqlCommand)));
                    }

                    if (kiddo != null)
                    {
                        // Loads the child's stored properties before the status change, so
                        // notifications and uploads carry its data.
                        DataAccess.SetWorkItemProperties(ref kiddo);
                        // Each child is rejected before its own children, making the walk depth
                        // first. A child whose instance could not be built is not recursed into.
                        SetWorkitemStatus(kiddo, enumWorkItemStatusses.Rejected);

                        // call this logic recursively. not to stop until all off the workitems
                        // branches have been rejected.
                        WorkItemProvider.RejectChildWorkItems(kiddoGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the state of the work off the specified work item, logging the change to the
        /// database.
        /// </summary>
        /// <param name="item">The work item of which to change the state.</param>
        /// <param name="state">The new state of the workitem.</param>
        public static void SetWorkitemStatus(IWorkItem item, enumWorkItemStatusses state)
        {
            try
            {
                if (AppConfig.DebugMemoryUsage)
                {
                    MemoryDebugger.Current.LogReading(string.Format("WorkItem : {0} ({1}). Status : {2}.", item.Name, item.WorkItemGuid, state));
                }

                // Completing an item that is already Closed does nothing at all: no database
                // write, no notification and no status change on the item.
                if ((item.WorkItemStatus == enumWorkItemStatusses.Closed) && (state == enumWorkItemStatusses.Completed))
                {
                    return;
                }

                // True once AddGPSLocation has started an upload, or has reported that location is
                // disabled. It prevents a second upload in the switch further down.
                bool hasLocation = false;
                if (item.NotifyOnStatusChanged && AppConfig.DoNotifyOnStatusChanged)
                {
                    // When connected the status goes to the server at once. Offline, LogLocation
                    // stores it in the local Locations table instead.
                    if (Connection.Connected)
                    {
                        hasLocation = AddGPSLocation(item, state);
                    }
                    else
                    {
                        LogLocation(new Context()
                        {
                            WorkItem = item,
                            Status = state
                        });
                    }
                }

                // Completed, Closed, Rejected and Deleted go through the completion query, which
                // also records a UTC time formatted for an SQL CE convert. Any other status only
                // updates its status ID.
                switch (state)
                {
                    case enumWorkItemStatusses.Completed:
                    case enumWorkItemStatusses.Closed:
                    case enumWorkItemStatusses.Rejected:
                    case enumWorkItemStatusses.Deleted:
                        DataAccess.ExecuteNonQuery(string.Format(QueryHelper.WorkItemComplete,
                            item.WorkItemGuid.ToString(), (int)state,
                            string.Format("convert(datetime, '{0}')", DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss"))));
                        break;

                    default:
                        DataAccess.ExecuteNonQueryParams(QueryHelper.WorkItem_Update_WorkItemStatus,
                            new[] { new SqlCeParameter("WorkItemGuid", item.WorkItemGuid),
                                    new SqlCeParameter("WorkItemStatusID", (int)state)});
                        break;
                }


                // Deleted is left out here: it gets no extra location upload and no queued sync.
                switch (state)
                {
                    case enumWorkItemStatusses.Completed:
                    case enumWorkItemStatusses.Closed:
                    case enumWorkItemStatusses.Rejected:

                        // With GPSOnEveryWorkItem set, finishing or rejecting an item sends a
                        // location even if the item does not notify on status change, unless one
                        // was already sent above.
                        if (AppConfig.GPSOnEveryWorkItem && !hasLocation)
                        {
                            hasLocation = AddGPSLocation(item, state);
                        }

                        // Queue a synchronization with the primary secretary, effectively pushing the changes to the other device.
                        PushListener.Current.QueueAClientSync();
                        break;
                }

                // The business logic handler runs before the item's own status is updated, so
                // during the call item.WorkItemStatus still holds the old value.
                WorkItemBusinessLogicProvider.OnWorkItemStatusChange(item, state);

                // Compared before the assignment below. For example, Issued changing to Completed
                // sets the flag to true, while Rejected set again to Rejected sets it to false.
                item.WorkItemStatusChanged = !(item.WorkItemStatus == state);
                item.WorkItemStatus = state;
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
                return;
            }

            // Runs only when the status change succeeded, because the catch above returns early.
            // The else-if chain shows at most one prompt per call, with installer, then
            // dependencies, then logout.
            try
            {
                if (Upgrade.NeedToRunInstaller)
                {
                    if (MessageBox.Show("Upgrades have been downloaded and need to be applied. Apply now?",
                        "Apply or Continue", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        Upgrade.RunUpgradePackageInstaller();
                    }
                }
                else if (Upgrade.NeedToUpdateDependencies)
                {
                    if (MessageBox.Show("Some files are locked and needs to be updated. Update now?",
                        "Update or Continue", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        Upgrade.RunDependencyInstaller();
                    }
                }
                else if (Upgrade.NeedToLogout)
                {
                    if (MessageBox.Show(
                        "The server has been modified and your device is out of sync. "  + 
                        "Your sync may fail until you have logged out and re-synchronized. " + 
                        "Logout now?", 
                        "Full Sync Required", 
                        MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {

                        // Cleared only when the user answers Yes. A No leaves the flag set, so the
                        // prompt returns on the next status change.
                        Upgrade.NeedToLogout = false;

                        if (RequestLogout != null)
                        {
                            RequestLogout(null, EventArgs.Empty);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
                return;
            }
        }


        /// <summary>
        /// Completion callback for the status-only upload. Any return code other than 200 causes
        /// the status to be kept in the local Locations table.
        /// </summary>
        public static void AddWorkItemStatusOnly(IAsyncResult ar)
        {
            try
            {
                OperationResult oResult = DataAccess.ZenroLinServiceData.EndAddWorkItemStatusOnly(ar);

                if (oResult.ReturnCode != 200)
                {
                    LogLocation((Context)ar.AsyncState);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // A thrown End call is treated like a rejected upload and the status is logged
                    // locally. An error from that logging is ignored so that the original
                    // exception is still reported.
                    LogLocation((Context)ar.AsyncState);
                }
                catch (Exception)
                { } // Already handling exception

                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Completion callback for the location upload. It follows the same rules as
        /// AddWorkItemStatusOnly: return code 200 means success, anything else is logged locally.
        /// </summary>
        public static void AddWorkItemStatusLocation(IAsyncResult ar)
        {
            try
            {
                OperationResult oResult = DataAccess.ZenroLinServiceData.EndAddWorkItemLocation(ar);
                
                if (oResult.ReturnCode != 200)
                {
                    LogLocation((Context)ar.AsyncState);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    LogLocation((Context)ar.AsyncState);
                }
                catch (Exception)
                { } // Already handling exception

                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// a mechanism to save a location only on the device database (not upload!).
        /// this method is used when we don't have network upload.
        /// </summary>
        public static bool LogLocation(Context context)
        {
            // The return value says whether a valid position was read, not whether a row was
            // written.
            bool result = false;

            try
            {
                double lon = 0, lat = 0;
                DateTime ts = DateTime.MinValue;
                bool trg = false;

                // Open the GPS connection if the timer is still running, but the GPS is shut down due to inactivity
                // This may happen if we are sure we will hardly be using the GPS or GPS Signal strength will not be fast enough,
                // thereby only refreshing up to once a minute.
                if (AppConfig.GPSEnabled && !GPSUtil.Current.IsOpen)
                {
                    GPSUtil.Current.Open();
                }

                // Coordinates are read only from an open GPS or when cell-based location is
                // enabled. Otherwise they stay 0 and the time stays MinValue.
                if ((AppConfig.GPSEnabled && GPSUtil.Current.IsOpen) || AppConfig.CellBasedLocationEnabled)
                {
                    // Reset the coordinates
                    GPSUtil.Current.Ensure(); // Resets the Inactivity timer
                    lon = GPSUtil.Current.Longitude;
                    lat = GPSUtil.Current.Latitude;
                    ts = GPSUtil.Current.LocationDate;
                    trg = GPSUtil.Current.Triangulated;
                }

                // Not matter what AppConfig.GPSEnabled is set to, we want the valid lat/lons
                // so we check on the location valid boolean.
                result = GPSUtil.Current.LocationValid && ts != DateTime.MinValue;

                // if a location can be made, or the workitem needs to be notified on status change,
                // log the location.
                if (result || context.WorkItem.NotifyOnStatusChanged)
                {
                    // If no location valid, set it, we can not log minvalues into SQL CE!
                    if (ts.Year == 1 || ts == DateTime.MinValue) ts = DateTime.UtcNow;

                    // A row is written even without a valid fix when the item notifies on status
                    // change. In that case the coordinates may be 0,0 with the current UTC time.
                    ts = InsertOrUpdateLocation(context, lon, lat, ts, trg);
                }

                // We now want to push out location updates from the client as soon as they are available.
                PushListener.Current.QueueAClientSync();
            }
            catch (Exception ex)
            {
                // Exceptions are reported and swallowed, so the method then returns whatever
                // result held at the failure, false if it failed before the validity check.
                ExceptionHandling.HandleException(ex);
            }

            return result;
        }

        /// <summary>
        /// Insert or update the location.
        /// </summary>
        private static DateTime InsertOrUpdateLocation(Context context, double longitude, double latitude, DateTime locationDate, bool byCell)
        {
            // Each work item keeps at most one row in Locations. An existing row is overwritten
            // with the latest position and status instead of adding a new one.
            if ((int)DataAccess.ExecuteScalar(
                string.Format("SELECT count(*) FROM Locations WHERE WorkItemGuid = '{0}'",
                    context.WorkItem.WorkItemGuid)) > 0)
            {
                // The date is passed as text in yyyy/MM/dd HH:mm:ss form, the same format used for
                // the completion time in SetWorkitemStatus. Cell, speed and other readings come
                // from GPSUtil.Current at write time, not from the caller.
                DataAccess.ExecuteNonQueryParams(QueryHelper.LocationSave_Update,
                        new[] {new SqlCeParameter("Longitude", longitude),
                               new SqlCeParameter("Latitude", latitude),
                               new SqlCeParameter("LocationDate", locationDate.ToString("yyyy/MM/dd HH:mm:ss")),
                               new SqlCeParameter("Triangulated", byCell),
                               new SqlCeParameter("WorkItemStatusID", (int)context.Status),
                               new SqlCeParameter("NotifiedOnStatusChanged", context.WorkItem.NotifyOnStatusChanged),
                               new SqlCeParameter("WorkItemSystemTypeID", (int)context.WorkItem.WorkItemSystemType),
                               new SqlCeParameter("CellTowerID", GPSUtil.Current.CellTowerID),
                               new SqlCeParameter("CellSignalLevel", GPSUtil.Current.CellSignalLevel),
                               new SqlCeParameter("SpeedKmph", GPSUtil.Current.SpeedKmph),
                               new SqlCeParameter("Heading", GPSUtil.Current.Heading),
                               new SqlCeParameter("Altitude", GPSUtil.Current.Altitude),
                               new SqlCeParameter("Satelites", GPSUtil.Current.Satelites),
                               new SqlCeParameter("Data", context.WorkItem.Data),
                               new SqlCeParameter("WorkItemGuid", context.WorkItem.WorkItemGuid)});
            }
            else
            {
                // A new row gets a fresh LocationGuid and the current user's guid, which the
                // update path leaves unchanged.
                DataAccess.ExecuteNonQueryParams(QueryHelper.LocationSave_Insert,
                        new[] {new SqlCeParameter("LocationGuid", Guid.NewGuid()),
                                       new SqlCeParameter("WorkItemGuid", context.WorkItem.WorkItemGuid),
                                       new SqlCeParameter("UserGuid", GlobalData.CurrentUser.UserGuid),
                                       new SqlCeParameter("Longitude", longitude),
                                       new SqlCeParameter("Latitude", latitude),
                                       new SqlCeParameter("LocationDate", locationDate.ToString("yyyy/MM/dd HH:mm:ss")),
                                       new SqlCeParameter("Triangulated", byCell),
                                       new SqlCeParameter("WorkItemStatusID", (int)context.Status),
                                       new SqlCeParameter("NotifiedOnStatusChanged", context.WorkItem.NotifyOnStatusChanged),
                                       new SqlCeParameter("WorkItemSystemTypeID", (int)context.WorkItem.WorkItemSystemType),
                                       new SqlCeParameter("CellTowerID", GPSUtil.Current.CellTowerID),
                                       new SqlCeParameter("CellSignalLevel", GPSUtil.Current.CellSignalLevel),
                                       new SqlCeParameter("SpeedKmph", GPSUtil.Current.SpeedKmph),
                                       new SqlCeParameter("Heading", GPSUtil.Current.Heading),
                                       new SqlCeParameter("Altitude", GPSUtil.Current.Altitude),
                                       new SqlCeParameter("Satelites", GPSUtil.Current.Satelites),
                                       new SqlCeParameter("Data", context.WorkItem.Data)});
            }

            // Returns the date it was given unchanged. LogLocation assigns it back to its own
            // variable.
            return locationDate;
        }
        #endregion

        /// <summary>
        /// Carries a work item and the status being reported, passed as async state to the upload
        /// callbacks and to LogLocation, so that a failed upload can be stored locally with the
        /// same values.
        /// </summary>
        public class Context
        {
            public IWorkItem WorkItem { get; set; }
            public enumWorkItemStatusses Status { get; set; }
            public Context()
            {

            }
        }
    }
}
