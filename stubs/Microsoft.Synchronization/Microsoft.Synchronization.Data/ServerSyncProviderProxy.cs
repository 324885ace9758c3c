// Stand-in for Sync Services for ADO.NET (devices): ServerSyncProviderProxy, the remote provider of
// a SyncAgent. It forwards the four server calls to a web service proxy object by method name.
//
// WIRE CONTRACT. The service proxy given to the constructor (ZenroLin's
// ConfiguredSyncWebServiceProxy, a SoapHttpClientProtocol) has these public methods with exactly
// these parameter types, and the server's .asmx has the same web methods (XmlSerializer,
// document/literal). All types are the ones of this assembly (Microsoft.Synchronization.Data).
//
//   SyncServerInfo GetServerInfo(SyncSession syncSession)
//     First call of every session. Returns TableNames = every table the server synchronises; a
//     table configured on the client but missing there fails the session with a SyncException.
//
//   SyncSchema GetSchema(string[] tableNames, SyncSession syncSession)
//     Called only for tables the client must create: missing locally, Snapshot tables (recreated
//     every session), or a DropExistingOrCreateNewTable table in its first session. Returns
//     SchemaDataSet = a DataSet with one empty DataTable per requested table (TableName = the
//     table) whose DataColumns give the columns in the table's order: ColumnName, DataType,
//     AllowDBNull, MaxLength (strings and byte[]), and whose PrimaryKey is set. The client maps
//     Guid->uniqueidentifier, string->nvarchar(MaxLength) or ntext (MaxLength -1 or > 4000),
//     int->int, long->bigint, short->smallint, byte->tinyint, bool->bit, DateTime->datetime,
//     decimal->numeric(18,8), double->float, float->real, byte[]->varbinary(MaxLength) or image;
//     a non-null Guid primary key column gets DEFAULT NEWID().
//
//   SyncContext GetChanges(SyncGroupMetadata groupMetadata, SyncSession syncSession)
//     groupMetadata.GroupName = the session's SyncGroup name; TablesMetadata = one entry per
//     table to download (direction not UploadOnly) with TableName and LastReceivedAnchor, the
//     NewAnchor this server returned last time (Anchor null = the client holds none of its rows:
//     send them all). Returns:
//       DataSet     one DataTable per table with changes, named like the table, PrimaryKey set,
//                   parents before children; each row Added (insert), Modified (update) or
//                   Deleted (delete, the key in its original values). Build rows, AcceptChanges,
//                   then SetAdded/SetModified/Delete: the DataSet travels as a diffgram, so the
//                   row states arrive. Null or no tables = nothing changed.
//       NewAnchor   the server's position after these changes (opaque bytes). The client stores
//                   it as the received anchor of every requested table, in the same local
//                   transaction that applies the rows, and sends it back next session.
//     Rows last written by ApplyChanges of the same ClientId should be left out (an echo is
//     harmless, it is only applied again).
//
//   SyncContext ApplyChanges(SyncGroupMetadata groupMetadata, DataSet dataSet, SyncSession syncSession)
//     groupMetadata.TablesMetadata = the uploaded tables (UploadOnly and Bidirectional ones) by
//     TableName. dataSet = one DataTable per table with local changes, every local column except
//     SQL CE's __sys tracking columns; rows Added = inserted on the device since its last upload,
//     Modified = updated since then (current values). The client never uploads deletes. The
//     server inserts Added rows (updates them if the key exists) and updates Modified rows
//     (inserts them if missing), matching rows by its own primary key. Returns GroupProgress
//     with TablesProgress = one SyncTableProgress per table {TableName, ChangesApplied,
//     ChangesFailed}; the other members are ignored.
//
//   A SoapException (or WebException) thrown by any of them reaches the caller of
//   SyncAgent.Synchronize unchanged (e.g. the ZenroLinServices fault "ChangeTrackingCleanedUp").
using System;
using System.Data;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Microsoft.Synchronization.Data
{
    public class ServerSyncProviderProxy
    {
        private readonly object serviceProxy;

        public ServerSyncProviderProxy(object serviceProxy)
        {
            this.serviceProxy = serviceProxy;
        }

        internal SyncServerInfo GetServerInfo(SyncSession syncSession)
        {
            return (SyncServerInfo)Call("GetServerInfo", new[] { typeof(SyncSession) }, syncSession);
        }

        internal SyncSchema GetSchema(string[] tableNames, SyncSession syncSession)
        {
            return (SyncSchema)Call("GetSchema", new[] { typeof(string[]), typeof(SyncSession) }, tableNames, syncSession);
        }

        internal SyncContext GetChanges(SyncGroupMetadata groupMetadata, SyncSession syncSession)
        {
            return (SyncContext)Call("GetChanges", new[] { typeof(SyncGroupMetadata), typeof(SyncSession) }, groupMetadata, syncSession);
        }

        internal SyncContext ApplyChanges(SyncGroupMetadata groupMetadata, DataSet dataSet, SyncSession syncSession)
        {
            return (SyncContext)Call("ApplyChanges", new[] { typeof(SyncGroupMetadata), typeof(DataSet), typeof(SyncSession) }, groupMetadata, dataSet, syncSession);
        }

        private object Call(string name, Type[] parameterTypes, params object[] args)
        {
            MethodInfo method = serviceProxy.GetType().GetMethod(name, parameterTypes);
            if (method == null)
            {
                throw new SyncException(serviceProxy.GetType().FullName + " has no method " + name + " for the sync service.");
            }
            try
            {
                return method.Invoke(serviceProxy, args);
            }
            catch (TargetInvocationException ex)
            {
                // The service's own exception (SoapException, WebException) goes to the caller as it is.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }
}
