/*
 * Keeps a local SQL Server Compact database in step with a remote service through the Sync
 * Framework, using one shared agent instance reached through Current. A caller first runs one of
 * the Setup*Sync methods, which picks the tables for the round from the server's list of changed
 * tables plus the tables changed locally, and then runs SyncOrInitializeAndSync to carry out the
 * session. Progress from the provider and the base agent is folded into one 0–100 figure and
 * relayed through OnSessionProgress. When a session returns to Ready at 100%, completion work
 * runs: timestamps, the Synchronized event, alerts and an inbox check. Static state holds the
 * syncing flag, start time, pause window and the instance itself, which Reset replaces after every
 * normal sync or when the configured service URL changes. Change-tracking and storage failures
 * lead to a database rebuild through ReInitializeDatabase.
 */
#region using

using Microsoft.Synchronization;
using Microsoft.Synchronization.Data;
using Microsoft.Synchronization.Data.SqlServerCe;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.Text;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Sync;
using ZenroLin.Shared.Configuration;
using ZenroLin.Shared.Enums;
using System.Web.Services.Protocols;
using System.Threading;

#endregion

namespace ZenroLin.Mobile.Sync
{
    /// <summary>
    /// The constructor is private, so the only instance is the one Current creates and Reset
    /// replaces; it joins a SqlCe client provider to a server provider proxy.
    /// </summary>
    public class ClientSyncAgent : SyncAgent
    {
        #region Public Vars

        /// <summary>
        /// Stage text SetupSync reports when neither side has anything to send, just before it
        /// returns false.
        /// </summary>
        public const string No_Changes = "No Changes";
        /// <summary>
        /// First stage text of every setup; syncExpired compares LastStage with this value to catch
        /// a session stuck at 0% while connecting.
        /// </summary>
        public const string C_Connecting = "Connecting...";

        #endregion

        #region Events

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public event EventHandler<SyncStatisticsEventArgs> Synchronized;
        public event EventHandler DatabaseSchemaVersionHasChanged;
        /// <summary>
        /// This declaration and SessionProgress below hide the base agent events of the same names,
        /// so the class subscribes to the framework's versions through base.StateChanged and
        /// base.SessionProgress and relays them through these.
        /// </summary>
        public event EventHandler<SessionStateChangedEventArgs> StateChanged;
        public event EventHandler<SynchronizationProgressEventArgs> SessionProgress;

        /// <summary>
        /// Raised around a database rebuild; Reset copies these and every other event list of this
        /// class onto the new instance.
        /// </summary>
        public event EventHandler BeginReinitialize;
        public event EventHandler EndReinitialize;

        #endregion

        #region Static Vars
        /// <summary>
        /// Set only by the IsSyncing setter when the flag goes from false to true; it is static, so
        /// it survives Reset and keeps the previous start time after a sync ends.
        /// </summary>
        private static DateTime startSyncDateTime = DateTime.MinValue;

        public static DateTime GetSyncStartTime
        {
            get { return startSyncDateTime; }
        }

        /// <summary>
        /// True only while a sync runs and the current instance judges it overdue; reading Current
        /// here can itself trigger Reset if the service URL changed.
        /// </summary>
        public static bool SyncExpired
        {
            get { return IsSyncing && Current.syncExpired; }
        }

        /// <summary>
        /// Gives true when no sync has ever started, when more than 4 minutes have passed since the
        /// start, or when after 10 seconds progress is still 0 at the connecting stage. Example:
        /// start at 10:00:00, checked at 10:00:11 with progress 0 and stage Connecting gives true;
        /// the same check at 10:00:09 gives false.
        /// </summary>
        public bool syncExpired
        {
            get
            {
                if (startSyncDateTime == DateTime.MinValue)
                {
                    return true;
                }
                TimeSpan over = DateTime.Now - startSyncDateTime;
                if (over.TotalMinutes > 4)
                {
                    return true;
                }

                //this on assumes you can connect to to the Internet
                if (this.LastProgress == 0 && this.LastStage == C_Connecting)
                {
                    if ((DateTime.Now - startSyncDateTime).TotalSeconds > 10)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Static, so it outlives Reset; every OnSessionProgress call rewrites it as "stage :
        /// percent%".
        /// </summary>
        public static string LastProgressMessage { get; set; }

        /// <summary>
        /// syncLock guards creation and replacement of the instance; isSyncingLock guards only the
        /// syncing flag, so reading IsSyncing never waits on a Reset.
        /// </summary>
        private static object syncLock = new Object();
        private static object isSyncingLock = new Object();

        private static bool isSyncing = false;
        public static bool IsSyncing
        {
            get
            {
                bool returnBool = false;
                lock (isSyncingLock)
                {
                    returnBool = isSyncing;
                }
                return returnBool;
            }
            // The start time is stamped only on a false-to-true change; setting true again while
            // already syncing keeps the first stamp.
            private set
            {
                lock (isSyncingLock)
                {
                    if (value && !isSyncing)
                    {
                        startSyncDateTime = DateTime.Now;
                    }
                    isSyncing = value;
                }
            }
        }

        /// <summary>
        /// Bounds the wait in SynchronizeOrSyncAndInit: one unit per second of pause. It is
        /// refilled to 300 only when PauseSync changes value, so a pause that outlasts 300 seconds
        /// stops holding back later syncs: the counter goes to -1, -2 and so on, and the loop test
        /// fails at once.
        /// </summary>
        private static int syncPauseCountDown = 300;

        private static bool pauseSync = false;
        public static bool PauseSync
        {
            get { return pauseSync; }
            // Ignores a set to the current value, so repeatedly setting true does not extend the
            // 300-second window.
            set
            {
                if (pauseSync != value)
                {
                    syncPauseCountDown = 300;
                    pauseSync = value;
                }
            }
        }


        private DateTime tracker = DateTime.MinValue;

        private static ClientSyncAgent current = null;
        /// <summary>
        /// Creates the instance lazily under syncLock and records the configured service URL with
        /// it. On every read after that, outside the lock, a configured URL that differs from the
        /// recorded one triggers Reset, and the fresh instance is returned. For example, if the URL
        /// config changes mid-run, the next access rebuilds the agent around the new service.
        /// </summary>
        public static ClientSyncAgent Current
        {
            get
            {
                lock (syncLock)
                {
                    if (current == null)
                    {
                        current = new ClientSyncAgent();
                        currentServiceUrl = AppConfig.ZenroLinServiceDataUrl;
                    }
                }
                if (!string.IsNullOrEmpty(currentServiceUrl) && currentServiceUrl != AppConfig.ZenroLinServiceDataUrl)
                {
                    //server URL has changed, force the sync agent to reset
                    ClientSyncAgent.Reset();
                }
                return current;
            }
        }
        /// <summary>
        /// The configured service URL as it was when the current instance was created; Current
        /// compares against it on each read.
        /// </summary>
        private static string currentServiceUrl = null;

        #endregion

        #region Properties

        /// <summary>
        /// Progress handlers cap the stored value at 100; the value is 0 on a new instance, because
        /// Reset does not carry it across.
        /// </summary>
        public int LastProgress
        {
            get { return this.lastProgress; }
        }

        public string LastStage
        {
            get { return this.lastStage; }
        }

        public bool PrimarySyncFail { get; set; }

        /// <summary>
        /// UTC time of the last session that reached 100% and was not messages-only;
        /// LastMessageSync holds the same for messages-only sessions. Both survive Reset.
        /// </summary>
        public DateTime LastSuccessfullSync
        {
            get { return this.lastSuccessfullSync; }
        }

        public DateTime LastMessageSync
        {
            get { return this.lastMessageSync; }
        }

        /// <summary>
        /// True when the last successful setup was given exactly one event, Messages.
        /// </summary>
        public bool MessagesOnly
        {
            get { return messagesOnly; }
        }

        /// <summary>
        /// Number of downloaded WorkItems rows with a null ParentWorkItemGuid in the last apply
        /// step; Reset carries it across.
        /// </summary>
        public int LastNewWorkItems
        {
            get { return this.lastNewWorkItems; }
        }

        /// <summary>
        /// Counted only when no new work items came down; otherwise it is set to 0.
        /// </summary>
        public int LastModifiedWorkItems { get; set; }

        public bool DidLoginSync { get; set; }

        #endregion

        #region Private Vars

        /// <summary>
        /// Written by every progress handler; read by syncExpired and by the completion check in
        /// the state handler, which requires exactly 100.
        /// </summary>
        private int lastProgress = 0;
        private string lastStage = null;

        private DateTime lastSuccessfullSync = DateTime.MinValue;
        private DateTime lastMessageSync = DateTime.MinValue;
        private bool messagesOnly = false;

        private int lastNewWorkItems = 0;
        /// <summary>
        /// Open work items counted before the session; compared after it to decide on the new-data
        /// alert.
        /// </summary>
        private int openWorkitemCountBeforeSync = 0;

        /// <summary>
        /// Tables created during this session, zeroed at each sync start; it also serves as the
        /// divisor for upload progress in the SyncProgress handler.
        /// </summary>
        private int schemaCreatedCount = 0;
        private int schemaUploadedCount = 0;
        /// <summary>
        /// Appended to the sync group name so each setup gets a distinct group; wraps to 0 when it
        /// reaches int.MaxValue.
        /// </summary>
        private int syncCounter = 0;

        /// <summary>
        /// Guards SetupSync against being entered again while it is still building the table list;
        /// cleared in its finally block.
        /// </summary>
        private bool settingUpSync = false;

        #endregion

        #region Last Sync/Provider Tracking

        /// <summary>
        /// Events given to the last successful SetupSync; sent to the service as names at
        /// completion and carried across Reset.
        /// </summary>
        private enumSyncEvents[] lastSyncEvents { get; set; }

        #endregion

        #region Static Public Methods

        /// <summary>
        /// Resets the ZenroLin Client
        /// </summary>
        public static void Reset()
        {
            // With no instance yet, there is nothing to replace. Otherwise the old agent is
            // disposed and a new one is built with the same counters, timestamps and subscribers.
            if (current == null)
            {
                return;
            }

            // Only these four values move across; progress, stage, messagesOnly and the other
            // properties start at their defaults on the new instance.
            int lastNewWorkItemsX = current.lastNewWorkItems;
            DateTime lastMessageSyncX = current.lastMessageSync;
            DateTime lastSuccessfullSyncX = current.lastSuccessfullSync;
            var lastSyncEventsX = current.lastSyncEvents;

            Delegate[] beginZenroLinDatabaseReinitializeDelegates;
            Delegate[] endZenroLinDatabaseReinitializeDelegates;
            Delegate[] messageReceivedDelegates;
            Delegate[] zenroLinDatabaseSynchronizedDelegates;
            Delegate[] zenroLinDatabaseSynchronizingDelegates;
            Delegate[] zenroLinDatabaseSynchronizingProgressDelegates;
            Delegate[] databaseSchemaVersionHasChangedDelegates;


            lock (syncLock)
            {

                #region Save/Detach from Existing Events

                // Invocation lists are taken before Dispose, which sets four of these events to
                // null; a null event becomes an empty array, so the reattach loops below do
                // nothing for it.
                beginZenroLinDatabaseReinitializeDelegates = ClientSyncAgent.current.BeginReinitialize != null ? ClientSyncAgent.current.BeginReinitialize.GetInvocationList() : new Delegate[] { };
                endZenroLinDatabaseReinitializeDelegates = ClientSyncAgent.current.EndReinitialize != null ? ClientSyncAgent.current.EndReinitialize.GetInvocationList() : new Delegate[] { };
                messageReceivedDelegates = ClientSyncAgent.current.MessageReceived != null ? ClientSyncAgent.current.MessageReceived.GetInvocationList() : new Delegate[] { };
                zenroLinDatabaseSynchronizedDelegates = ClientSyncAgent.current.Synchronized != null ? ClientSyncAgent.current.Synchronized.GetInvocationList() : new Delegate[] { };
                zenroLinDatabaseSynchronizingDelegates = ClientSyncAgent.current.StateChanged != null ? ClientSyncAgent.current.StateChanged.GetInvocationList() : new Delegate[] { };
                zenroLinDatabaseSynchronizingProgressDelegates = ClientSyncAgent.current.SessionProgress != null ? ClientSyncAgent.current.SessionProgress.GetInvocationList() : new Delegate[] { };
                databaseSchemaVersionHasChangedDelegates = ClientSyncAgent.current.DatabaseSchemaVersionHasChanged != null ? ClientSyncAgent.current.DatabaseSchemaVersionHasChanged.GetInvocationList() : new Delegate[] { };

                #endregion

                // Dispose waits in a 50 ms loop until IsSyncing is false, so Reset blocks while a
                // session runs; any exception from it is discarded.
                try { ClientSyncAgent.current.Dispose(); }
                catch { }

                ClientSyncAgent.current = null;

                // The old instance is already disposed at this point, so the flag is cleared for
                // the new one regardless of its prior value.
                ClientSyncAgent.IsSyncing = false;

                // Monitor locks are re-entrant, so the same thread takes this inner lock on
                // syncLock at once.
                lock (syncLock)
                {
                    ClientSyncAgent.current = new ClientSyncAgent();
                    ClientSyncAgent.currentServiceUrl = AppConfig.ZenroLinServiceDataUrl;
                    ClientSyncAgent.current.lastNewWorkItems = lastNewWorkItemsX;
                    ClientSyncAgent.current.lastMessageSync = lastMessageSyncX;
                    ClientSyncAgent.current.lastSuccessfullSync = lastSuccessfullSyncX;
                    ClientSyncAgent.current.lastSyncEvents = lastSyncEventsX;
                }

                #region Reconnect events

                // Each saved delegate is cast back to its event's type and added; handlers keep
                // their own targets, but the sender they receive from now on is the new instance.
                foreach (Delegate del in beginZenroLinDatabaseReinitializeDelegates)
                {
                    ClientSyncAgent.current.BeginReinitialize += (EventHandler)del;
                }
                foreach (Delegate del in endZenroLinDatabaseReinitializeDelegates)
                {
                    ClientSyncAgent.current.EndReinitialize += (EventHandler)del;
                }
                foreach (Delegate del in messageReceivedDelegates)
                {
                    ClientSyncAgent.current.MessageReceived += (EventHandler<MessageReceivedEventArgs>)del;
                }
                foreach (Delegate del in zenroLinDatabaseSynchronizedDelegates)
                {
                    ClientSyncAgent.current.Synchronized += (EventHandler<SyncStatisticsEventArgs>)del;
                }
                foreach (Delegate del in zenroLinDatabaseSynchronizingDelegates)
                {
                    ClientSyncAgent.current.StateChanged += (EventHandler<SessionStateChangedEventArgs>)del;
                }
                foreach (Delegate del in zenroLinDatabaseSynchronizingProgressDelegates)
                {
                    ClientSyncAgent.current.SessionProgress += (EventHandler<SynchronizationProgressEventArgs>)del;
                }
                foreach (Delegate del in databaseSchemaVersionHasChangedDelegates)
                {
                    ClientSyncAgent.current.DatabaseSchemaVersionHasChanged += (EventHandler)del;
                }

                #endregion

            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the local provider over the configured connection string and the remote proxy
        /// over the shared service object, then hooks provider and base events. Nothing is synced
        /// here.
        /// </summary>
        private ClientSyncAgent()
        {
            SqlCeClientSyncProvider clientSyncProvider = new SqlCeClientSyncProvider(AppConfig.LocalConnectionString, true);

            clientSyncProvider.CreatingSchema += ClientSyncAgent_CreatingSchema;
            clientSyncProvider.ApplyingChanges += ClientSyncAgent_ApplyingChanges;
            clientSyncProvider.ChangesApplied += ClientSyncAgent_ChangesApplied;

            // ChangesSelected removes client deletions from the upload set before it is sent.
            clientSyncProvider.SelectingChanges += this.provider_SelectingChanges;
            clientSyncProvider.ChangesSelected += this.provider_ChangesSelected;

            // Conflict policy: the server wins whenever one side deleted or both inserted the same
            // row; the client wins when both updated the row, and on store errors.
            clientSyncProvider.ConflictResolver.ClientDeleteServerUpdateAction = ResolveAction.ServerWins;
            clientSyncProvider.ConflictResolver.ClientInsertServerInsertAction = ResolveAction.ServerWins;
            clientSyncProvider.ConflictResolver.ClientUpdateServerDeleteAction = ResolveAction.ServerWins;
            clientSyncProvider.ConflictResolver.ClientUpdateServerUpdateAction = ResolveAction.ClientWins;
            clientSyncProvider.ConflictResolver.StoreErrorAction = ResolveAction.ClientWins;

            clientSyncProvider.SyncProgress += ClientSyncAgent_SyncProgress;
            clientSyncProvider.ApplyChangeFailed += ClientSyncAgent_ApplyChangeFailed;
            // How long the provider keeps change metadata, taken from configuration.
            clientSyncProvider.RetentionInDays = AppConfig.SyncChangeRetentionInDays;

            this.LocalProvider = clientSyncProvider;
            this.RemoteProvider = new ServerSyncProviderProxy(DataAccess.ZenroLinServiceData);

            // base is named because this class's own StateChanged and SessionProgress events hide
            // the framework ones.
            base.StateChanged += ClientSyncAgent_StateChanged;
            base.SessionProgress += new EventHandler<SessionProgressEventArgs>(ClientSyncAgent_SessionProgress);

        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Runs after the client provider selects its upload changes and drops every row in the
        /// Deleted state from each table, so local deletions are not uploaded. Rows are gathered
        /// first and removed afterwards because removing them while enumerating the Rows collection
        /// would break the loop. Errors are reported and swallowed.
        /// </summary>
        void provider_ChangesSelected(object sender, ChangesSelectedEventArgs e)
        {
            try
            {
                foreach (DataTable t in e.Context.DataSet.Tables)
                {
                    List<DataRow> changesToDelete = new List<DataRow>();
                    foreach (DataRow r in t.Rows)
                    {
                        if (r.RowState == System.Data.DataRowState.Deleted)
                        {
                            changesToDelete.Add(r);
                        }
                    }
                    foreach (DataRow r in changesToDelete)
                    {
                        t.Rows.Remove(r);
                    }
                }
            }
            catch (Exception ex)
            {
                ZenroLin.Exceptions.ExceptionHandling.HandleException(ex, true);
            }
        }

        void provider_SelectingChanges(object sender, SelectingChangesEventArgs e)
        {

        }

        /// <summary>
        /// Runs before downloaded changes are written locally. It counts WorkItems rows with no
        /// parent as new work items; only when that count is 0 does it count rows for the
        /// customer-visit template. Example: 3 incoming rows, 2 with a null parent, give
        /// lastNewWorkItems 2 and LastModifiedWorkItems 0. When the table or column is absent, both
        /// counts are 0.
        /// </summary>
        void ClientSyncAgent_ApplyingChanges(object sender, ApplyingChangesEventArgs e)
        {
            try
            {
                this.tracker = DateTime.UtcNow;
                if (e.Changes.Tables.Contains("WorkItems") && e.Changes.Tables["WorkItems"].Columns.Contains("ParentWorkItemGuid"))
                {
                    this.lastNewWorkItems = e.Changes.Tables["WorkItems"].Select("ParentWorkItemGuid is null").Length;
                }
                else
                {
                    this.lastNewWorkItems = 0;
                }
                if (lastNewWorkItems == 0 && e.Changes.Tables.Contains("WorkItems") && e.Changes.Tables["WorkItems"].Columns.Contains("WorkItemTemplateItemGuid"))
                {
                    LastModifiedWorkItems = e.Changes.Tables["WorkItems"].Select(string.Format("WorkItemTemplateItemGuid = '{0}'", SharedConfig._CustomerVisitTemplateItemGuid)).Length;   //we need to track customer visit work items because customers come in all at once
                }
                else
                {
                    LastModifiedWorkItems = 0;
                }
            }
            catch (Exception ex)
            {
                ZenroLin.Exceptions.ExceptionHandling.HandleException(ex);
            }
        }

        private void BulkProcessSyncRecords(object sender, ApplyingChangesEventArgs e)
        {

            List<string> identityColumnTables = new List<string>();
            string identColumnsSql = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE AUTOINC_NEXT IS NOT NULL";
            using (var cmd = new System.Data.SqlServerCe.SqlCeCommand(identColumnsSql, (SqlCeConnection)e.Connection, (SqlCeTransaction)e.Transaction))
            {
                using (SqlCeDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        Object[] arr = new Object[r.FieldCount];
                        r.GetValues(arr);
                        identityColumnTables.Add(Convert.ToString(arr[0]));
                    }
                    r.Close();
                }
            }
            int index = 0;
            var provider = (SqlCeClientSyncProvider)sender;
            foreach (DataTable table in e.Changes.Tables)
            {
                bool hasIdentityColumn = identityColumnTables.Contains(table.TableName);

                using (var cmd = new System.Data.SqlServerCe.SqlCeCommand(table.TableName, (SqlCeConnection)e.Connection, (SqlCeTransaction)e.Transaction))
                {
                    if (hasIdentityColumn)
                    {
                        cmd.CommandText = string.Format("SET IDENTITY_INSERT [{0}] ON", table.TableName); ;
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();

                    }

                    try
                    {
                        //since we need to add a datarow with values, we want to use ExecuteResultSet to create an update.
                        cmd.CommandText = table.TableName;
                        cmd.CommandType = CommandType.TableDirect;
                        using (SqlCeResultSet rsTable = cmd.ExecuteResultSet(ResultSetOptions.Updatable))
                        {
                            for (int i = table.Rows.Count - 1; i >= 0; i--)
                            {
                                if (table.Rows[i].RowState == DataRowState.Added)
                                {
                                    SqlCeUpdatableRecord record = rsTable.CreateRecord();
                                    object[] vals = table.Rows[i].ItemArray;
                                    for (int j = 0; j < table.Columns.Count; j++)
                                    {
                                        record[j] = vals[j];
                                    }
                                    rsTable.Insert(record);
                                    table.Rows[i].Delete();

                                    e.Context.GroupProgress.TablesProgress
                                             .Where(t => t.TableName == table.TableName).FirstOrDefault().ChangesApplied++;
                                }


                            }
                        }
                    }
                    finally
                    {
                        if (hasIdentityColumn)
                        {
                            cmd.CommandText = string.Format("SET IDENTITY_INSERT [{0}] OFF", table.TableName);
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }

                index++;
                int percentComplete = Convert.ToInt32(Convert.ToDecimal(index) / Convert.ToDecimal(e.Changes.Tables.Count) * 35);
                string stage = "Sync " + table.TableName;
                this.lastProgress = 55 + percentComplete;
                this.lastStage = stage;
                if (this.lastProgress > 100)
                {
                    this.lastProgress = 100;
                }
                this.OnSessionProgress(sender, new SynchronizationProgressEventArgs() { PercentCompleted = this.lastProgress, SyncStage = stage });
            }

        }

        void ClientSyncAgent_ChangesApplied(object sender, ChangesAppliedEventArgs e)
        {
        }

        /// <summary>
        /// Maps table creation onto progress from 12 to 15. Example: the 2nd of 5 schema tables
        /// gives 2/5*3 = 1.2, rounded by Convert.ToInt32 to 1, so the progress is 13%. The
        /// exception is reported and then rethrown so the provider's schema step fails.
        /// </summary>
        void ClientSyncAgent_CreatingSchema(object sender, CreatingSchemaEventArgs e)
        {
            try
            {
                if (e.Table != null)
                {
                    int percentComplete = 0;
                    schemaCreatedCount++;
                    if (e.Schema != null && e.Schema.Tables.Count > 0)
                    {
                        percentComplete = Convert.ToInt32(Convert.ToDecimal(schemaCreatedCount) / Convert.ToDecimal(e.Schema.Tables.Count) * 3);
                    }
                    string stage = "Create " + e.Table.TableName;
                    this.lastProgress = 12 + percentComplete;
                    this.lastStage = stage;
                    if (this.lastProgress > 100)
                    {
                        this.lastProgress = 100;
                    }
                    this.OnSessionProgress(sender, new SynchronizationProgressEventArgs() { PercentCompleted = this.lastProgress, SyncStage = stage });
                }
            }
            catch (Exception ex)
            {
                ZenroLin.Exceptions.ExceptionHandling.HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Copies the framework's percentage and stage into the stored fields, capping the stored
        /// value at 100, and forwards the unclamped percentage to subscribers. A
        /// ThreadAbortException is left unreported; other errors are reported and swallowed.
        /// </summary>
        void ClientSyncAgent_SessionProgress(object sender, SessionProgressEventArgs e)
        {
            try
            {
                this.lastProgress = e.PercentCompleted;
                this.lastStage = e.SyncStage.ToString();
                if (this.lastProgress > 100)
                {
                    this.lastProgress = 100;
                }
                OnSessionProgress(sender, new SynchronizationProgressEventArgs() { PercentCompleted = e.PercentCompleted, SyncStage = e.SyncStage.ToString() });
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                ZenroLin.Exceptions.ExceptionHandling.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Sets the action to Continue so that one change the provider could not apply does not
        /// stop the whole session.
        /// </summary>
        void ClientSyncAgent_ApplyChangeFailed(object sender, ApplyChangeFailedEventArgs e)
        {
            e.Action = ApplyAction.Continue;
        }

        /// <summary>
        /// Maps uploads onto 15 to 54% and downloads onto 91 to 95%; any other stage leaves both
        /// figures at 0, so progress reads 0. Example: an upload with 20 of 40 changes applied
        /// gives 20/40*39 = 19.5, which Convert.ToInt32 rounds to the even 20, for 35%.
        /// </summary>
        void ClientSyncAgent_SyncProgress(object sender, SyncProgressEventArgs e)
        {
            try
            {
                // With no table created this session, the divisor becomes the number of local
                // tables.
                if (schemaCreatedCount == 0)
                {
                    schemaCreatedCount = DataAccess.GetTableCount();
                }

                schemaUploadedCount++;

                int percentPriorToSync = 0;
                int percentComplete = 0;

                bool shouldDivideByThree = false;

                if (e.SyncStage == Microsoft.Synchronization.SyncStage.UploadingInserts
                    || e.SyncStage == Microsoft.Synchronization.SyncStage.UploadingUpdates
                    || e.SyncStage == Microsoft.Synchronization.SyncStage.UploadingDeletes)
                {
                    percentPriorToSync = 15;
                    percentComplete = 39;
                    shouldDivideByThree = true;
                }
                else if (e.SyncStage == Microsoft.Synchronization.SyncStage.DownloadingInserts
                    || e.SyncStage == Microsoft.Synchronization.SyncStage.DownloadingUpdates
                    || e.SyncStage == Microsoft.Synchronization.SyncStage.DownloadingDeletes)
                {
                    percentPriorToSync = 91;
                    percentComplete = 4;
                    shouldDivideByThree = false;
                }

                int percentDone = e.GroupProgress.TotalChanges > 0 ? Convert.ToInt32(Convert.ToDecimal(e.GroupProgress.TotalChangesApplied) / Convert.ToDecimal(e.GroupProgress.TotalChanges) * percentComplete) : 0;

                // Before any change is applied in an upload, each progress event advances by table
                // count instead. Example: the 4th event with 12 tables gives 4/12/3*39 ≈ 4.33,
                // rounded to 4, for 19%.
                if (percentDone == 0)
                {
                    if (shouldDivideByThree)
                    {
                        percentDone = Convert.ToInt32((Convert.ToDecimal(schemaUploadedCount) / Convert.ToDecimal(schemaCreatedCount) / 3) * percentComplete);
                    }
                }

                // For example "UploadingInserts Orders", which OnSessionProgress later shortens to
                // "UploadingI Orders".
                string stage = e.SyncStage + " " + e.TableMetadata.TableName;
                this.lastProgress = percentPriorToSync + percentDone;
                this.lastStage = stage;
                if (this.lastProgress > 100)
                {
                    this.lastProgress = 100;
                }
                OnSessionProgress(sender, new SynchronizationProgressEventArgs() { PercentCompleted = this.lastProgress, SyncStage = stage });
            }
            catch (Exception ex)
            {
                ZenroLin.Exceptions.ExceptionHandling.HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Lists local tables with changes to upload, skipping names the server list already holds
        /// so no table appears twice. Candidates are sync tables whose direction value is not 0.
        /// When the provider's __sysSyncArticles tracking table is missing, every candidate is
        /// returned unchecked; otherwise a table is kept only if the query below finds at least one
        /// row changed since its last sent anchor.
        /// </summary>
        private string[] GetChangedTablesOnClient(string[] serverTables)
        {
            List<string> result = new List<string>();
            SqlCeCommand command = new SqlCeCommand();
            command.Connection = DataAccess.Connection;

            command.CommandText = "SELECT COUNT(TABLE_NAME) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = '__sysSyncArticles'";
            var clientChangeTables = DataAccess.GetSyncTables().Where(t => t.SyncDirection != 0 && !serverTables.Contains(t.TableName)).Select(t => t.TableName);
            int hasSyncMetaData = (int)command.ExecuteScalar();

            if (hasSyncMetaData > 0)
            {
                foreach (string tableName in clientChangeTables)
                {
                    long version = this.GetLastSyncCsn(tableName);

                    // A row counts when its insert or change transaction is newer than @LCSN,
                    // either because it is not yet in __sysTxCommitSequence and its begin number
                    // is above @LCSN, or because its committed sequence number there is above
                    // @LCSN.
                    int clientCheckCount = DataAccess.ExecuteScalar<int>(string.Format(@"SELECT count(*) FROM [{0}] Tbl 
                                   WHERE (((Tbl.__sysInsertTxBsn IS NOT NULL) AND ((Tbl.__sysInsertTxBsn NOT IN (select __sysTxBsn from __sysTxCommitSequence)  
                                            AND Tbl.__sysInsertTxBsn > @LCSN) OR (exists(select __sysTxBsn from __sysTxCommitSequence where Tbl.__sysInsertTxBsn = __sysTxBsn  AND __sysTxCsn > @LCSN))
                                          ))  OR ((Tbl.__sysChangeTxBsn IS NOT NULL) AND ((Tbl.__sysChangeTxBsn NOT IN (select __sysTxBsn from __sysTxCommitSequence)  
                                           AND Tbl.__sysChangeTxBsn > @LCSN) OR (exists(select __sysTxBsn from __sysTxCommitSequence where Tbl.__sysChangeTxBsn = __sysTxBsn AND __sysTxCsn > @LCSN)))
                                          ))", tableName), new SqlCeParameter { ParameterName = "@LCSN", Value = version });

                    if (clientCheckCount > 0)
                    {
                        result.Add(tableName);
                    }

                }
            }
            else
            {
                result.AddRange(clientChangeTables);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Reads every SentAnchor stored for the table, takes the first 8 bytes of each non-null
        /// value as an Int64 in platform byte order, and returns the smallest. Example: anchors 500
        /// and 420 give 420. With no rows or only nulls, the result is 0, so every tracked row
        /// counts as changed.
        /// </summary>
        private long GetLastSyncCsn(string tableName)
        {
            SqlCeCommand cmd = null;
            SqlCeDataReader reader = null;
            long ret;
            long minVal = 0;
            try
            {
                cmd = new SqlCeCommand();
                cmd.Connection = DataAccess.Connection;

                cmd.CommandText = string.Format("SELECT SentAnchor FROM [{0}] WHERE TableName = @tablename", "__sysSyncArticles");
                cmd.Parameters.AddWithValue("@tablename", tableName);

                reader = cmd.ExecuteReader();

                bool loopFirst = true;
                byte[] buffer = new byte[60];

                while (reader.Read())
                {
                    if (!reader.IsDBNull(0))
                    {
                        reader.GetBytes(0, 0, buffer, 0, 8);
                        long val = BitConverter.ToInt64(buffer, 0);

                        if (loopFirst)
                        {
                            minVal = val;
                        }
                        loopFirst = false;

                        if (val < minVal)
                        {
                            minVal = val;
                        }
                    }
                }
                ret = minVal;
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();

                if (reader != null)
                    reader.Close();
            }
            return ret;
        }

        /// <summary>
        /// Sends the received anchor of each downloadable table, with the provider's client id and
        /// the current user, to the service, which answers with the names of tables that have
        /// server changes. Returns null when no metadata could be built, and SetupSync then falls
        /// back to all downloadable tables.
        /// </summary>
        private string[] GetChangedTablesOnServer()
        {
            SyncGroupMetadata clientGroupMetadata = this.GetMetadata();
            SyncSession syncSession = new SyncSession();
            syncSession.ClientId = ((ClientSyncProvider)(SqlCeClientSyncProvider)this.LocalProvider).ClientId;

            if (clientGroupMetadata == null)
            {
                return null;
            }
            return DataAccess.ZenroLinServiceData.GetServerTableChanges(
                GlobalData.CurrentUser.UserGuid,
                clientGroupMetadata,
                syncSession);
        }

        /// <summary>
        /// Builds one table entry, carrying the last received anchor, for each sync table that is
        /// not upload-only. Returns null if the local provider is missing, and also when an
        /// ObjectDisposedException is raised outside the anchor read.
        /// </summary>
        private SyncGroupMetadata GetMetadata()
        {
            SyncGroupMetadata clientGroupMetadata = new SyncGroupMetadata();
            clientGroupMetadata.GroupName = null;
            clientGroupMetadata.NewAnchor = null;
            clientGroupMetadata.MaxAnchor = null;

            if (this.LocalProvider == null)
                return null;

            try
            {
                SqlCeClientSyncProvider prov = this.LocalProvider as SqlCeClientSyncProvider;
                foreach (string localTableName in DataAccess.GetSyncTables().Where(t => t.SyncDirection != (int)SyncDirection.UploadOnly).Select(t => t.TableName))
                {
                    SyncTableMetadata syncTableMetadata = new SyncTableMetadata();
                    if (this.LocalProvider == null) return null;
                    try
                    {
                        // Any failure reading one anchor leaves the method as a plain Exception
                        // carrying the inner text, so the outer catch does not turn it into null.
                        syncTableMetadata.LastReceivedAnchor = prov.GetTableReceivedAnchor(localTableName);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error in ClientSyncAgent.GetMetadata()" + ex.ToString(), ex);
                    }
                    syncTableMetadata.TableName = localTableName;
                    clientGroupMetadata.TablesMetadata.Add(syncTableMetadata);
                }
                return clientGroupMetadata;
            }
            catch (ObjectDisposedException)
            {
                return null;
            }
        }

        #endregion


        /// <summary>
        /// The normal direction with the three events that leave out AfterLogin.
        /// </summary>
        public bool SetupPushOrRequestSync()
        {
            return SetupSync(
                enumSyncEvents.OnLoginAndSync,
                enumSyncEvents.Messages,
                enumSyncEvents.OnSyncOnly
                );
        }

        public bool SetupLogoffSync()
        {
            // Logoff passes UpOnly. The table list is still built from server and client changes,
            // but every table is set to upload only, so nothing is downloaded.
            return SetupSync(
                UpDownNormal.UpOnly,
                enumSyncEvents.OnLoginAndSync,
                enumSyncEvents.OnSyncOnly
            );
        }

        /// <summary>
        /// Passes the same four events as SetupLoginCreateSync and SetupAfterLoginSync; all three
        /// end with the normal direction.
        /// </summary>
        public bool SetupLoginSync()
        {
            return SetupSync(
                UpDownNormal.Normal,
                enumSyncEvents.AfterLogin,
                enumSyncEvents.Messages,
                enumSyncEvents.OnLoginAndSync,
                enumSyncEvents.OnSyncOnly);
        }

        public bool SetupLoginCreateSync()
        {
            return SetupSync(
                enumSyncEvents.AfterLogin,
                enumSyncEvents.Messages,
                enumSyncEvents.OnLoginAndSync,
                enumSyncEvents.OnSyncOnly);
        }

        public bool SetupAfterLoginSync()
        {
            return SetupSync(
                enumSyncEvents.AfterLogin,
                enumSyncEvents.Messages,
                enumSyncEvents.OnLoginAndSync,
                enumSyncEvents.OnSyncOnly);
        }

        /// <summary>
        /// A single Messages event makes SetupSync set messagesOnly, so the completion handler
        /// updates LastMessageSync and does not raise Synchronized.
        /// </summary>
        public bool SetupMessagesSync()
        {
            return SetupSync(
                enumSyncEvents.Messages);
        }

        /// <summary>
        /// Both public overloads end in the private one with the retry count at 0.
        /// </summary>
        public bool SetupSync(params ZenroLin.Shared.Enums.enumSyncEvents[] events)
        {
            return SetupSync(UpDownNormal.Normal, events);
        }

        public bool SetupSync(UpDownNormal upDownNormal, params ZenroLin.Shared.Enums.enumSyncEvents[] events)
        {
            return SetupSync(upDownNormal, 0, events);
        }

        /// <summary>
        /// Configures the tables that take part in the next sync with the server.
        /// </summary>
        private bool SetupSync(UpDownNormal upDownNormal, int retries, params ZenroLin.Shared.Enums.enumSyncEvents[] events)
        {
            // Returns false while a session runs or another setup is in progress; callers take
            // false to mean "do not call Synchronize".
            if (ClientSyncAgent.IsSyncing || settingUpSync) return false;
            settingUpSync = true;

            try
            {
                List<enumSyncEvents> events2 = new List<enumSyncEvents>(events);

                // The previous round's tables are cleared so that only tables chosen now take
                // part.
                this.Configuration.SyncTables.Clear();
                syncCounter++;

                if (syncCounter == int.MaxValue)
                {
                    syncCounter = 0;
                }

                System.Collections.Generic.List<string> syncTables = new List<string>();
                OnSessionProgress(this, new SynchronizationProgressEventArgs { PercentCompleted = 0, SyncStage = C_Connecting });//prompt UI wrapped var initalized

                // The server list is asked for first; the client check below skips any name
                // already in it.
                string[] serverTables = this.GetChangedTablesOnServer();
                if (serverTables != null)
                {
                    syncTables.AddRange(serverTables);
                }
                else
                {
                    // Without a server answer, every table that can download is included.
                    syncTables.AddRange(DataAccess.GetSyncTables().Where(t => t.SyncDirection != (int)SyncDirection.UploadOnly)
                    .Select(t => t.TableName));
                }

                OnSessionProgress(this, new SynchronizationProgressEventArgs { PercentCompleted = 1, SyncStage = "Iterating Changed" });

                syncTables.AddRange(this.GetChangedTablesOnClient(syncTables.ToArray()));

                // With nothing to sync, No_Changes is shown for one second before returning false.
                if (syncTables.Count == 0)
                {
                    OnSessionProgress(this, new SynchronizationProgressEventArgs { PercentCompleted = 1, SyncStage = No_Changes });//prompt UI wrapped var initalized
                    System.Threading.Thread.Sleep(1000);
                    return false;
                }

                // Example group name: the user guid followed by "_7" for the 7th setup since the
                // counter last started.
                SyncGroup group = new SyncGroup(GlobalData.CurrentUser.UserGuid.ToString() + "_" + syncCounter.ToString());

                foreach (ZenroLin.Shared.Core.SyncTableDefinition t in DataAccess.GetSyncTables().Where(t => syncTables.Contains(t.TableName)))
                {
                    this.Configuration.SyncTables.Add(t.TableName);
                    // UpOnly forces upload-only on every chosen table; otherwise the table
                    // definition's direction value is cast to the framework enum.
                    this.Configuration.SyncTables[t.TableName].SyncDirection = upDownNormal == UpDownNormal.UpOnly ? SyncDirection.UploadOnly : (SyncDirection)t.SyncDirection;

                    // Download-only tables are dropped and recreated from the server; the others
                    // keep local data so it can be uploaded.
                    if (this.Configuration.SyncTables[t.TableName].SyncDirection == Microsoft.Synchronization.Data.SyncDirection.DownloadOnly)
                    {
                        this.Configuration.SyncTables[t.TableName].CreationOption = TableCreationOption.DropExistingOrCreateNewTable;
                    }
                    else
                    {
                        this.Configuration.SyncTables[t.TableName].CreationOption = TableCreationOption.UploadExistingOrCreateNewTable;
                    }
                    this.Configuration.SyncTables[t.TableName].SyncGroup = group;
                }

                messagesOnly = events.Length == 1 && events[0] == ZenroLin.Shared.Enums.enumSyncEvents.Messages;

                lastSyncEvents = events2.ToArray();
                events2.Clear();
            }
            catch (SoapException ex)
            {
                if (ex.Code != null && ex.Code.Name == "ZenroLinServices" && ex.Detail.InnerText == "ChangeTrackingCleanedUp")
                {
                    // Cleared before the rebuild because the rebuild runs SetupLoginCreateSync,
                    // which refuses while this flag is set.
                    this.settingUpSync = false;
                    RetryReInitializeDatabase(true, 0);
                    // Up to four further setup attempts follow a rebuild, with retries running
                    // from 0 to 3.
                    if (retries < 4)
                    {
                        SetupSync(upDownNormal, retries + 1, events);
                    }
                }
                else
                {
                    ZenroLin.Exceptions.ExceptionHandling.HandleException(ex, true);
                }
            }
            catch (SyncException e)
            {
                // Out-of-storage inside a sync error leads to a rebuild but not to another setup
                // attempt.
                if (e.InnerException != null && e.InnerException.Message == "Not enough storage is available to complete this operation.")
                {
                    this.settingUpSync = false;
                    RetryReInitializeDatabase(true, 0);
                }
                else
                {
                    ZenroLin.Exceptions.ExceptionHandling.HandleException(e, true);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                this.settingUpSync = false;
            }
            return true;
        }





        /// <summary>
        /// Completion work runs only when the session is Ready and progress is exactly 100, so a
        /// session that ends short of 100 updates no timestamps and raises no Synchronized.
        /// Whatever the state, the syncing flag follows it and subscribers receive the state change
        /// at the end.
        /// </summary>
        void ClientSyncAgent_StateChanged(object sender, SessionStateChangedEventArgs e)
        {
            try
            {
                if (e.SessionState == SyncSessionState.Ready)
                {
                    if (this.lastProgress == 100)
                    {
                        if (messagesOnly)
                        {
                            lastMessageSync = DateTime.UtcNow; ;
                        }
                        else
                        {
                            lastSuccessfullSync = DateTime.UtcNow;
                        }

                        if (!messagesOnly && Synchronized != null)
                        {
                            // Full syncs only; the statistics are copied field by field from the
                            // base agent.
                            Synchronized(this, new SyncStatisticsEventArgs
                            {
                                DownloadChangesApplied = this.SyncStatistics.DownloadChangesApplied,
                                DownloadChangesFailed = this.SyncStatistics.DownloadChangesFailed,
                                SyncCompleteTime = this.SyncStatistics.SyncCompleteTime,
                                SyncStartTime = this.SyncStatistics.SyncStartTime,
                                TotalChangesDownloaded = this.SyncStatistics.TotalChangesDownloaded,
                                TotalChangesUploaded = this.SyncStatistics.TotalChangesUploaded,
                                UploadChangesApplied = this.SyncStatistics.UploadChangesApplied,
                                UploadChangesFailed = this.SyncStatistics.UploadChangesFailed,
                            });
                        }

                        try
                        {
                            // Sends the session length in whole seconds and the last setup's event
                            // names to the service through an asynchronous Begin call with no
                            // callback; any failure to start it is ignored.
                            DataAccess.ZenroLinServiceData.BeginSyncCompleted(GlobalData.CurrentUser.UserGuid, (int)(this.SyncStatistics.SyncCompleteTime - this.SyncStatistics.SyncStartTime).TotalSeconds, lastSyncEvents.Select(ls => ls.ToString()).Join(","), null, null);
                        }
                        catch { }

                        OnSessionProgress(sender, new SynchronizationProgressEventArgs { PercentCompleted = 100, SyncStage = "Done." });

                        // After downloads, the new-data alert fires only when the number of open
                        // work items rose above the pre-sync count; with nothing downloaded and no
                        // open items, any running alert is stopped.
                        if (this.SyncStatistics.DownloadChangesApplied > 0)
                        {
                            try
                            {
                                int currentOpenWorkItemCount = QueryHelper.GetCountOpenWorkItems();
                                if (currentOpenWorkItemCount > 0 && openWorkitemCountBeforeSync < currentOpenWorkItemCount)
                                {
                                    GlobalData.DoEmptyWorkListWorkItem = true;
                                    ZenroLin.Mobile.Core.Alert.AlertUser("NewDataAlert");
                                }
                            }
                            catch (Exception ex)
                            {
                                ZenroLin.Exceptions.ExceptionHandling.HandleException(ex);
                            }
                        }
                        else
                        {
                            if (QueryHelper.GetCountOpenWorkItems() == 0)
                            {
                                ZenroLin.Mobile.Core.Alert.StopActiveAlert();
                            }
                        }

                        try
                        {
                            // Once changes were uploaded, local exception logs are deleted and
                            // their received anchor is reset to an empty SyncAnchor.
                            if (this.SyncStatistics.TotalChangesUploaded > 0)
                            {
                                DataAccess.ExecuteNonQuery(QueryHelper.ExceptionLogs_DeleteAll);
                                var syncProviderX = (ClientSyncProvider)ClientSyncAgent.Current.LocalProvider;
                                syncProviderX.SetTableReceivedAnchor("ExceptionLogs", new SyncAnchor());
                            }
                        }
                        catch { }

                        CheckInbox();
                    }
                }
            }
            catch (Exception ex)
            {
                ZenroLin.Exceptions.ExceptionHandling.HandleException(ex);
            }
            finally
            {
                // The flag mirrors the session state, so reaching Ready clears it; that is what
                // lets Reset's Dispose wait end after Synchronize returns.
                ClientSyncAgent.IsSyncing = e.SessionState == SyncSessionState.Synchronizing;
            }

            if (this.StateChanged != null)
            {
                this.StateChanged(sender, e);
            }
        }

        /// <summary>
        /// Finds this user's messages not yet received and dated within the last 6 hours, alerts
        /// once if any exist, then shows each one. Text in angle brackets goes through
        /// CreateMessageBox and other text through MessageBox.Show; every message, shown or not, is
        /// marked received and raised to subscribers.
        /// </summary>
        public void CheckInbox()
        {
            var messages = DataAccess.ExecuteObjectArrayList("SELECT MessageGuid, MessageBody, Date FROM Messages WHERE Received = 0 and datediff(hour, Date, GetUTCDate()) <= 6 and UserGuid = '" + GlobalData.CurrentUser.UserGuid + "'");

            bool hasMessages = false;

            if (messages.Count > 0)
            {
                try
                {
                    ZenroLin.Mobile.Core.Alert.AlertUser("MessageAlert");
                }
                catch (Exception ex)
                {
                    ZenroLin.Exceptions.ExceptionHandling.HandleException(ex);
                }
            }

            foreach (object[] message in messages)
            {
                string messageText = Convert.ToString(message[1]);


                if (!string.IsNullOrEmpty(messageText) && !messageText.Trim().StartsWith(@"/")) //admin commands start with /
                {
                    if (!string.IsNullOrEmpty(messageText) && messageText.Trim().StartsWith("<") && messageText.Trim().EndsWith(">"))
                    {
                        ZenroLin.Mobile.Core.MessageBoxExtensionMethods.CreateMessageBox(messageText);
                    }
                    else
                    {
                        ZenroLin.Mobile.Core.MessageBox.Show(messageText);
                    }
                }

                DataAccess.ExecuteNonQuery("UPDATE Messages SET Received = 1, ReceivedDate = GetUTCDate() WHERE MessageGuid = '" + message[0].ToString() + "'");
                hasMessages = true;

                this.OnMessageReceived(new MessageReceivedEventArgs { MessageBody = message[1].ToString(), Sent = Convert.ToDateTime(message[2]) });
            }

            // A messages-only sync then uploads the received flags; it runs only when no sync is
            // in progress, since SetupMessagesSync refuses otherwise.
            if (hasMessages)
            {
                try
                {
                    if (this.SetupMessagesSync())
                        this.SyncOrInitializeAndSync();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Raises with this instance as the sender; does nothing when nobody is subscribed.
        /// </summary>
        protected virtual void OnMessageReceived(MessageReceivedEventArgs e)
        {
            if (this.MessageReceived != null)
                this.MessageReceived(this, e);
        }




        /// <summary>
        /// Core run. Returns null at once if a sync is already running, otherwise marks syncing and
        /// waits out any pause. It then zeroes the schema counters, records open work items and
        /// compares schema versions. A normal run calls Synchronize and replaces the agent through
        /// Reset; a rebuild run calls ReInitializeDatabase instead.
        /// </summary>
        private SyncStatistics SynchronizeOrSyncAndInit(bool reinit)
        {
            if (IsSyncing)
            {
                return null;
            }
            IsSyncing = true;
            SyncStatistics ret = null;

            try
            {
                // Example: with PauseSync set and the counter at 300, this waits up to 300
                // seconds, one second per pass, and leaves as soon as PauseSync is cleared.
                while (PauseSync && syncPauseCountDown-- > 0)
                {
                    System.Threading.Thread.Sleep(1000);
                }

                this.schemaCreatedCount = 0;
                this.schemaUploadedCount = 0;

                try
                {
                    if (DataAccess.LocalDatabaseExists())
                    {
                        // Skipped when no local database exists yet, leaving the previous value in
                        // place.
                        openWorkitemCountBeforeSync = QueryHelper.GetCountOpenWorkItems();
                    }
                }
                catch (Exception ex)
                {
                    ZenroLin.Exceptions.ExceptionHandling.HandleException(ex, true);
                    openWorkitemCountBeforeSync = 0;
                }


                try
                {
                    // The server schema version is asked for while a local database exists and a
                    // client version is known. While out of sync, the event is raised on every sync.
                    if (DataAccess.LocalDatabaseExists() == true
                        && GlobalData.ClientDatabaseVersionNo > 0)
                    {
                        GlobalData.SchemaOutOfSync = !(GlobalData.ClientDatabaseVersionNo == DataAccess.ZenroLinServiceData.ServerDatabaseVersion());
                    }
                }
                catch (Exception ex)
                {
                    ZenroLin.Exceptions.ExceptionHandling.HandleException(ex, false);
                }

                if (reinit == false)
                {
                    // Sync start time as UTC on the push listener.
                    ZenroLin.Mobile.Core.Push.PushListener.Current.LastStartFullSync = DateTime.UtcNow;
                    ret = this.Synchronize();
                    System.Windows.Forms.Application.DoEvents();
                    // The connection is reset before Reset disposes this instance and installs a
                    // new one; by this point the Ready state handler has cleared IsSyncing, so
                    // Dispose does not wait.
                    DataAccess.ResetConnection();
                    Reset();
                    return ret;
                }
                else
                {
                    // SetupSync, which the rebuild's login sync runs, refuses while IsSyncing.
                    IsSyncing = false;
                    ret = this.ReInitializeDatabase(true);
                }
            }
            catch (Exception ex)
            {
                // What SyncOrInitializeAndSync answers with a rebuild goes on to it.
                if (!reinit && (ex is OutOfMemoryException || ex is SoapException || ex is SqlCeException || ex is SyncException)) throw;
                ZenroLin.Exceptions.ExceptionHandling.HandleException(ex);
            }
            finally
            {
                IsSyncing = false;
                // Raised once the sync has ended, so a logout the user agrees to is not refused.
                try
                {
                    // Dispose does not clear this event, so subscribers still hear it even after
                    // Reset has replaced this instance.
                    if (GlobalData.SchemaOutOfSync && DatabaseSchemaVersionHasChanged != null)
                    {
                        DatabaseSchemaVersionHasChanged(this, EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    ZenroLin.Exceptions.ExceptionHandling.HandleException(ex, false);
                }
            }

            return ret;
        }

        /// <summary>
        /// Tries the rebuild up to five times in total: retries 0 to 3 recurse, and a failure at
        /// retries 4 is reported and gives null.
        /// </summary>
        private SyncStatistics RetryReInitializeDatabase(bool sync, int retries)
        {
            try
            {
                return this.ReInitializeDatabase(sync);
            }
            catch (Exception ex)
            {
                if (retries < 4)
                {
                    return RetryReInitializeDatabase(sync, retries + 1);
                }
                else
                {
                    ZenroLin.Exceptions.ExceptionHandling.HandleException(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Raises BeginReinitialize, stops the push listener with one retry after 50 ms, and then
        /// backs up and deletes the local database. When sync is requested and login setup
        /// succeeds, it runs a full Synchronize. The listener restart and EndReinitialize run only
        /// when those steps return without an exception.
        /// </summary>
        private SyncStatistics ReInitializeDatabase(bool sync)
        {
            SyncStatistics ret = null;

            if (this.BeginReinitialize != null)
            {
                this.BeginReinitialize(this, EventArgs.Empty);
            }
            try
            {
                ZenroLin.Mobile.Core.Push.PushListener.Current.Stop();
            }
            catch
            {
                System.Threading.Thread.Sleep(50);
                try
                {
                    ZenroLin.Mobile.Core.Push.PushListener.Current.Stop();
                }
                catch { }
            }
            System.Threading.Thread.Sleep(50);
            System.Windows.Forms.Application.DoEvents();

            try
            {
                DataAccess.BackupDeleteDatabase();

                System.Windows.Forms.Application.DoEvents();

                if (sync && this.SetupLoginCreateSync())
                {
                    // IsSyncing was cleared by the caller; the state handler sets it again when
                    // this session reaches Synchronizing.
                    ret = this.Synchronize();
                }
            }
            catch (Exception)
            {
                throw;
            }

            ZenroLin.Mobile.Core.Push.PushListener.Current.Start();

            if (this.EndReinitialize != null)
            {
                this.EndReinitialize(this, EventArgs.Empty);
            }
            return ret;
        }








        /// <summary>
        /// Public entry point for a sync. A normal run that fails with out-of-memory, the service's
        /// ChangeTrackingCleanedUp fault or out-of-storage, whether given directly or inside a sync
        /// error, is answered with a rebuild run. Other faults of those four types are reported and
        /// give null.
        /// </summary>
        public SyncStatistics SyncOrInitializeAndSync()
        {
            try
            {
                return SynchronizeOrSyncAndInit(false);
            }
            catch (OutOfMemoryException)
            {
                return SynchronizeOrSyncAndInit(true);
            }
            catch (SoapException ex)
            {
                if (ex.Code != null && ex.Code.Name == "ZenroLinServices" && ex.Detail.InnerText == "ChangeTrackingCleanedUp")
                {
                    return SynchronizeOrSyncAndInit(true);
                }
                else
                {
                    ZenroLin.Exceptions.ExceptionHandling.HandleException(ex, true);
                }
            }
            catch (SqlCeException ex)
            {
                if (ex.Message == "Not enough storage is available to complete this operation.")
                {
                    return SynchronizeOrSyncAndInit(true);
                }
                else
                {
                    ZenroLin.Exceptions.ExceptionHandling.HandleException(ex, true);
                }
            }
            catch (SyncException ex)
            {
                if (ex.InnerException != null && ex.InnerException.Message == "Not enough storage is available to complete this operation.")
                {
                    return SynchronizeOrSyncAndInit(true);
                }
                else
                {
                    ZenroLin.Exceptions.ExceptionHandling.HandleException(ex, true);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return null;
        }

        /// <summary>
        /// Shortens stage words before relaying them: "DownloadingUpdates Orders" becomes
        /// "DownloadingU Orders", and LastProgressMessage becomes "DownloadingU Orders : 93%". The
        /// argument object itself is changed.
        /// </summary>
        protected void OnSessionProgress(object sender, SynchronizationProgressEventArgs e)
        {
            e.SyncStage = e.SyncStage.Replace("Inserts", "I").Replace("Deletes", "D").Replace("Updates", "U");

            if (this.SessionProgress != null)
            {
                this.SessionProgress(sender, e);
            }
            ClientSyncAgent.LastProgressMessage = e.SyncStage + " : " + e.PercentCompleted + "%";
        }

        /// <summary>
        /// Waits in 50 ms steps until no sync runs, then unhooks the provider and base handlers and
        /// disposes the provider and the base agent. Each step has its own empty catch so a failing
        /// step does not stop the rest; four events are then cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            while (ClientSyncAgent.IsSyncing)
            {
                System.Threading.Thread.Sleep(50);
            }

            var clientSyncProvider = this.LocalProvider as SqlCeClientSyncProvider;
            if (clientSyncProvider != null)
            {
                try
                {
                    clientSyncProvider.CreatingSchema -= ClientSyncAgent_CreatingSchema;
                }
                catch { }

                try
                {
                    clientSyncProvider.ApplyingChanges -= ClientSyncAgent_ApplyingChanges;
                }
                catch { }

                try
                {
                    clientSyncProvider.ChangesApplied -= ClientSyncAgent_ChangesApplied;
                }
                catch { }

                try
                {
                    clientSyncProvider.SyncProgress -= ClientSyncAgent_SyncProgress;
                }
                catch { }

                try
                {
                    clientSyncProvider.ApplyChangeFailed -= ClientSyncAgent_ApplyChangeFailed;
                }
                catch { }

                try
                {
                    clientSyncProvider.Dispose();
                }
                catch { }
            }

            try
            {
                base.StateChanged -= ClientSyncAgent_StateChanged;
            }
            catch
            {
            }

            try
            {
                base.SessionProgress -= ClientSyncAgent_SessionProgress;
            }
            catch
            {
            }

            try
            {
                base.Dispose(disposing);
            }
            catch
            {
            }

            this.MessageReceived = null;
            this.Synchronized = null;
            this.BeginReinitialize = null;
            this.EndReinitialize = null;
        }

    }



}
