// Stand-in for Sync Services for ADO.NET (devices): SyncAgent, which runs a session between a
// local ClientSyncProvider and a remote ServerSyncProviderProxy over the tables of its
// Configuration: schema for new tables, upload of local inserts and updates, download of the
// server's changes.
using System;
using System.Data;
using System.Linq;
using Microsoft.Synchronization.Data;

namespace Microsoft.Synchronization
{
    public class SyncAgent : IDisposable
    {
        public SyncAgent()
        {
            Configuration = new SyncConfiguration();
        }

        public event EventHandler<SessionStateChangedEventArgs> StateChanged;

        public event EventHandler<SessionProgressEventArgs> SessionProgress;

        public SyncConfiguration Configuration { get; private set; }

        public ClientSyncProvider LocalProvider { get; set; }

        public ServerSyncProviderProxy RemoteProvider { get; set; }

        /// <summary>Statistics of the current or last session.</summary>
        public SyncStatistics SyncStatistics { get; private set; }

        /// <summary>
        /// Runs one session. StateChanged reports Synchronizing, then Ready (also after a failure);
        /// SessionProgress reaches 100 only when the session completed. Errors of the server call
        /// (SoapException, WebException) and of the local database reach the caller unchanged.
        /// </summary>
        public SyncStatistics Synchronize()
        {
            SyncStatistics statistics = new SyncStatistics { SyncStartTime = DateTime.Now };
            SyncStatistics = statistics;
            OnStateChanged(SyncSessionState.Synchronizing);
            try
            {
                // This stub raises SessionProgress only three times: 0 at the start, 50 before the
                // download and 100 at the end, labelled with the stages given here whatever the
                // session actually did. The library's SyncAgent instead reports progress as it
                // passes through each upload and download stage in turn.
                OnSessionProgress(SyncStage.UploadingInserts, 0);
                SyncTable[] tables = Configuration.SyncTables.ToArray();
                SyncSession session = new SyncSession { ClientId = LocalProvider.ClientId };
                if (tables.Length > 0)
                {
                    PrepareTables(tables, session);
                    Upload(tables.Where(t => t.SyncDirection == SyncDirection.UploadOnly || t.SyncDirection == SyncDirection.Bidirectional).ToArray(), session, statistics);
                    OnSessionProgress(SyncStage.DownloadingInserts, 50);
                    Download(tables.Where(t => t.SyncDirection != SyncDirection.UploadOnly).ToArray(), session, statistics);
                }
                statistics.SyncCompleteTime = DateTime.Now;
                OnSessionProgress(SyncStage.DownloadingDeletes, 100);
            }
            finally
            {
                OnStateChanged(SyncSessionState.Ready);
            }
            return statistics;
        }

        private void PrepareTables(SyncTable[] tables, SyncSession session)
        {
            SyncServerInfo serverInfo = RemoteProvider.GetServerInfo(session);
            foreach (SyncTable table in tables)
            {
                if (serverInfo == null || serverInfo.TableNames == null || !serverInfo.TableNames.Contains(table.TableName, StringComparer.OrdinalIgnoreCase))
                {
                    throw new SyncException("The server does not synchronize table " + table.TableName + ".");
                }
            }
            SyncTable[] create = tables.Where(t => LocalProvider.NeedsSchema(t)).ToArray();
            if (create.Length > 0)
            {
                SyncSchema schema = RemoteProvider.GetSchema(create.Select(t => t.TableName).ToArray(), session);
                foreach (SyncTable table in create)
                {
                    LocalProvider.CreateSchema(table, schema);
                }
            }
        }

        private void Upload(SyncTable[] tables, SyncSession session, SyncStatistics statistics)
        {
            if (tables.Length == 0)
            {
                return;
            }
            SyncGroupMetadata metadata = CreateMetadata(tables, false);
            SyncContext local = LocalProvider.GetChanges(metadata, session);
            statistics.TotalChangesUploaded = CountRows(local.DataSet);
            if (statistics.TotalChangesUploaded == 0)
            {
                return;
            }
            SyncContext result = RemoteProvider.ApplyChanges(metadata, local.DataSet, session);
            metadata.NewAnchor = local.NewAnchor;
            LocalProvider.EndUpload(metadata, local, result);
            statistics.UploadChangesApplied = local.GroupProgress.TotalChangesApplied;
            statistics.UploadChangesFailed = local.GroupProgress.TotalChangesFailed;
        }

        private void Download(SyncTable[] tables, SyncSession session, SyncStatistics statistics)
        {
            if (tables.Length == 0)
            {
                return;
            }
            SyncGroupMetadata metadata = CreateMetadata(tables, true);
            SyncContext server = RemoteProvider.GetChanges(metadata, session);
            metadata.NewAnchor = server.NewAnchor;
            SyncContext applied = LocalProvider.ApplyChanges(metadata, server.DataSet, session);
            statistics.TotalChangesDownloaded = applied.GroupProgress.TotalChanges;
            statistics.DownloadChangesApplied = applied.GroupProgress.TotalChangesApplied;
            statistics.DownloadChangesFailed = applied.GroupProgress.TotalChangesFailed;
        }

        private SyncGroupMetadata CreateMetadata(SyncTable[] tables, bool withReceivedAnchors)
        {
            SyncGroupMetadata metadata = new SyncGroupMetadata();
            metadata.GroupName = tables[0].SyncGroup != null ? tables[0].SyncGroup.GroupName : null;
            foreach (SyncTable table in tables)
            {
                metadata.TablesMetadata.Add(new SyncTableMetadata
                {
                    TableName = table.TableName,
                    LastReceivedAnchor = withReceivedAnchors ? LocalProvider.GetTableReceivedAnchor(table.TableName) : null
                });
            }
            return metadata;
        }

        private static int CountRows(DataSet dataSet)
        {
            return dataSet == null ? 0 : dataSet.Tables.Cast<DataTable>().Sum(t => t.Rows.Count);
        }

        private void OnStateChanged(SyncSessionState state)
        {
            EventHandler<SessionStateChangedEventArgs> handler = StateChanged;
            if (handler != null)
            {
                handler(this, new SessionStateChangedEventArgs(state));
            }
        }

        private void OnSessionProgress(SyncStage stage, int percentCompleted)
        {
            EventHandler<SessionProgressEventArgs> handler = SessionProgress;
            if (handler != null)
            {
                handler(this, new SessionProgressEventArgs(stage, percentCompleted));
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
