// Stand-in for Sync Services for ADO.NET (devices): the client provider contract that SyncAgent
// drives, the event arguments and conflict settings of a client provider, SyncStatistics and
// SyncException.
using System;
using System.Data;

namespace Microsoft.Synchronization.Data
{
    /// <summary>
    /// The local store of a SyncAgent. The agent asks it which tables need the server's schema,
    /// for the local changes to upload, and to apply the server's changes; the provider keeps the
    /// anchors of each table.
    /// </summary>
    public abstract class ClientSyncProvider : IDisposable
    {
        /// <summary>Identifies this client database to the server (SyncSession.ClientId).</summary>
        public abstract Guid ClientId { get; }

        public abstract SyncAnchor GetTableReceivedAnchor(string tableName);

        public abstract void SetTableReceivedAnchor(string tableName, SyncAnchor anchor);

        /// <summary>True when the table must be (re)created from the server's schema before this session.</summary>
        public abstract bool NeedsSchema(SyncTable table);

        public abstract void CreateSchema(SyncTable table, SyncSchema schema);

        /// <summary>
        /// Selects the local inserts and updates of the tables in groupMetadata. The context's
        /// NewAnchor is the sent anchor to record once the server has applied them.
        /// </summary>
        public abstract SyncContext GetChanges(SyncGroupMetadata groupMetadata, SyncSession syncSession);

        /// <summary>
        /// After the server applied an upload: records groupMetadata.NewAnchor as the sent anchor of
        /// its tables and reports the server's result (uploaded, the server's ApplyChanges answer).
        /// </summary>
        public abstract void EndUpload(SyncGroupMetadata groupMetadata, SyncContext uploaded, SyncContext serverResult);

        /// <summary>
        /// Applies the server's changes in one local transaction and records groupMetadata.NewAnchor
        /// as the received anchor of its tables. The result counts what was applied and failed.
        /// </summary>
        public abstract SyncContext ApplyChanges(SyncGroupMetadata groupMetadata, DataSet dataSet, SyncSession syncSession);

        public void Dispose()
        {
            Dispose(true);
        }

        protected abstract void Dispose(bool disposing);
    }

    public enum ResolveAction
    {
        ServerWins,
        ClientWins
    }

    public enum ApplyAction
    {
        /// <summary>Skip the row that failed and go on; it is counted as failed.</summary>
        Continue
    }

    /// <summary>How the client provider settles a downloaded row against a local change.</summary>
    public class SyncConflictResolver
    {
        public ResolveAction ClientDeleteServerUpdateAction { get; set; }

        public ResolveAction ClientInsertServerInsertAction { get; set; }

        public ResolveAction ClientUpdateServerDeleteAction { get; set; }

        public ResolveAction ClientUpdateServerUpdateAction { get; set; }

        public ResolveAction StoreErrorAction { get; set; }
    }

    public class ApplyingChangesEventArgs : EventArgs
    {
        public ApplyingChangesEventArgs(DataSet changes, SyncContext context, IDbConnection connection, IDbTransaction transaction)
        {
            Changes = changes;
            Context = context;
            Connection = connection;
            Transaction = transaction;
        }

        public DataSet Changes { get; private set; }

        public SyncContext Context { get; private set; }

        public IDbConnection Connection { get; private set; }

        public IDbTransaction Transaction { get; private set; }
    }

    public class ChangesAppliedEventArgs : EventArgs
    {
    }

    public class SelectingChangesEventArgs : EventArgs
    {
    }

    public class ChangesSelectedEventArgs : EventArgs
    {
        public ChangesSelectedEventArgs(SyncContext context)
        {
            Context = context;
        }

        public SyncContext Context { get; private set; }
    }

    public class CreatingSchemaEventArgs : EventArgs
    {
        public CreatingSchemaEventArgs(SyncTable table, SyncSchema schema)
        {
            Table = table;
            Schema = schema;
        }

        public SyncTable Table { get; private set; }

        public SyncSchema Schema { get; private set; }
    }

    public class ApplyChangeFailedEventArgs : EventArgs
    {
        public ApplyAction Action { get; set; }
    }

    public class SyncProgressEventArgs : EventArgs
    {
        public SyncProgressEventArgs(SyncStage syncStage, SyncTableMetadata tableMetadata, SyncGroupProgress groupProgress)
        {
            SyncStage = syncStage;
            TableMetadata = tableMetadata;
            GroupProgress = groupProgress;
        }

        public SyncStage SyncStage { get; private set; }

        public SyncTableMetadata TableMetadata { get; private set; }

        public SyncGroupProgress GroupProgress { get; private set; }
    }

    public class SyncStatistics
    {
        public DateTime SyncStartTime { get; internal set; }

        public DateTime SyncCompleteTime { get; internal set; }

        public int TotalChangesUploaded { get; internal set; }

        public int UploadChangesApplied { get; internal set; }

        public int UploadChangesFailed { get; internal set; }

        public int TotalChangesDownloaded { get; internal set; }

        public int DownloadChangesApplied { get; internal set; }

        public int DownloadChangesFailed { get; internal set; }
    }

    public class SyncException : Exception
    {
        public SyncException(string message)
            : base(message)
        {
        }
    }
}
