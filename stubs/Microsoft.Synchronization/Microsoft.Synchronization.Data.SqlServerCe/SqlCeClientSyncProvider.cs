// Stand-in for Sync Services for ADO.NET (devices): SqlCeClientSyncProvider, the client provider
// over a SQL Server CE database (here the System.Data.SqlServerCe stand-in over SQLite).
//
// Local change tracking is the SQL CE stand-in's (see the top of its SqlCeConnection.cs): a table
// is tracked once it has a row in [__sysSyncArticles] (TableName, SentAnchor, ReceivedAnchor);
// its triggers stamp __sysInsertTxBsn / __sysChangeTxBsn from the counter in __sysTxState.
//   SentAnchor      8 bytes, BitConverter.GetBytes(Int64): the counter value up to which the
//                   table's local inserts and updates are on the server (NULL = 0).
//   ReceivedAnchor  the server's NewAnchor of the last download, as the server gave it (NULL =
//                   nothing received: the server sends every row). A table with a row here has
//                   had its first session (TableCreationOption applies only before that).
// Rows from the server are written with the stamping suspended, so they are not local changes.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Microsoft.Synchronization;

namespace Microsoft.Synchronization.Data.SqlServerCe
{
    public class SqlCeClientSyncProvider : ClientSyncProvider
    {
        private const string Articles = "__sysSyncArticles";

        /// <summary>Rows inserted or updated locally since the sent anchor @LCSN.</summary>
        private const string Changed = "(__sysInsertTxBsn > @LCSN OR __sysChangeTxBsn > @LCSN)";

        private static readonly Dictionary<Type, string> SqlTypes = new Dictionary<Type, string>
        {
            { typeof(Guid), "uniqueidentifier" }, { typeof(int), "int" }, { typeof(long), "bigint" },
            { typeof(short), "smallint" }, { typeof(byte), "tinyint" }, { typeof(bool), "bit" },
            { typeof(DateTime), "datetime" }, { typeof(decimal), "numeric(18,8)" }, { typeof(double), "float" },
            { typeof(float), "real" },
        };

        private readonly string connectionString;

        private readonly bool createDatabase;

        private readonly Guid clientId = Guid.NewGuid();

        /// <summary>With createDatabase, a missing database file is created (empty) when first needed.</summary>
        public SqlCeClientSyncProvider(string connectionString, bool createDatabase)
        {
            this.connectionString = connectionString;
            this.createDatabase = createDatabase;
            ConflictResolver = new SyncConflictResolver();
        }

        public event EventHandler<CreatingSchemaEventArgs> CreatingSchema;

        public event EventHandler<SelectingChangesEventArgs> SelectingChanges;

        public event EventHandler<ChangesSelectedEventArgs> ChangesSelected;

        public event EventHandler<ApplyingChangesEventArgs> ApplyingChanges;

        public event EventHandler<ApplyChangeFailedEventArgs> ApplyChangeFailed;

        public event EventHandler<ChangesAppliedEventArgs> ChangesApplied;

        public event EventHandler<SyncProgressEventArgs> SyncProgress;

        public SyncConflictResolver ConflictResolver { get; private set; }

        /// <summary>
        /// Days that change-tracking metadata is kept. The tracking here keeps no deleted rows or
        /// commit history, so there is nothing to expire.
        /// </summary>
        public int RetentionInDays { get; set; }

        /// <summary>A new id for each provider: the server sees one client per session.</summary>
        public override Guid ClientId
        {
            // Sync Services' SqlCeClientSyncProvider keeps one ClientId for the database and
            // stores it there, so the same client is seen across sessions. This stub makes a fresh
            // id for each provider object.
            get { return clientId; }
        }

        public override SyncAnchor GetTableReceivedAnchor(string tableName)
        {
            using (LocalDb db = Open(false))
            {
                return new SyncAnchor { Anchor = ReadAnchor(db, tableName, "ReceivedAnchor") };
            }
        }

        public override void SetTableReceivedAnchor(string tableName, SyncAnchor anchor)
        {
            using (LocalDb db = Open(true))
            {
                WriteAnchor(db, tableName, "ReceivedAnchor", anchor.Anchor);
                db.Commit();
            }
        }

        public override bool NeedsSchema(SyncTable table)
        {
            if (table.SyncDirection == SyncDirection.Snapshot)
            {
                return true;
            }
            using (LocalDb db = Open(false))
            {
                if (!db.TableExists(table.TableName))
                {
                    return true;
                }
                return table.CreationOption == TableCreationOption.DropExistingOrCreateNewTable
                    && (!db.TableExists(Articles) || Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM [" + Articles + "] WHERE TableName = @t", "@t", table.TableName)) == 0);
            }
        }

        /// <summary>(Re)creates the table from the server's schema, tracked, with empty anchors.</summary>
        public override void CreateSchema(SyncTable table, SyncSchema schema)
        {
            DataTable definition = schema != null && schema.SchemaDataSet != null ? schema.Tables[table.TableName] : null;
            if (definition == null)
            {
                throw new SyncException("The server's schema has no table " + table.TableName + ".");
            }
            Raise(CreatingSchema, new CreatingSchemaEventArgs(table, schema));
            using (LocalDb db = Open(true))
            {
                if (db.TableExists(table.TableName))
                {
                    db.Execute("DROP TABLE [" + table.TableName + "]");
                }
                db.Execute(CreateTableSql(definition));
                Track(db, table.TableName);
                db.Execute("UPDATE [" + Articles + "] SET SentAnchor = NULL, ReceivedAnchor = NULL WHERE TableName = @t", "@t", table.TableName);
                db.Commit();
            }
        }

        public override SyncContext GetChanges(SyncGroupMetadata groupMetadata, SyncSession syncSession)
        {
            Raise(SelectingChanges, new SelectingChangesEventArgs());
            SyncContext context = new SyncContext { DataSet = new DataSet() };
            // One transaction: the counter and the rows are read from the same state.
            using (LocalDb db = Open(true))
            {
                foreach (SyncTableMetadata table in groupMetadata.TablesMetadata)
                {
                    Track(db, table.TableName);
                }
                context.NewAnchor = new SyncAnchor { Anchor = BitConverter.GetBytes(ToLong(db.Scalar("SELECT Bsn FROM __sysTxState"))) };
                foreach (SyncTableMetadata table in groupMetadata.TablesMetadata)
                {
                    SyncTableProgress progress = new SyncTableProgress { TableName = table.TableName };
                    // Only local inserts and updates are selected here, so a row deleted locally
                    // is never uploaded. Sync Services' client provider also tracks local deletes
                    // and sends them to the server.
                    DataTable changes = SelectChanges(db, table.TableName, SentSequence(db, table.TableName), progress);
                    if (changes.Rows.Count > 0)
                    {
                        context.DataSet.Tables.Add(changes);
                        context.GroupProgress.TablesProgress.Add(progress);
                    }
                }
                db.Commit();
            }
            Raise(ChangesSelected, new ChangesSelectedEventArgs(context));
            return context;
        }

        public override void EndUpload(SyncGroupMetadata groupMetadata, SyncContext uploaded, SyncContext serverResult)
        {
            foreach (SyncTableProgress progress in uploaded.GroupProgress.TablesProgress)
            {
                SyncTableProgress server = serverResult.GroupProgress.TablesProgress.FirstOrDefault(p => string.Equals(p.TableName, progress.TableName, StringComparison.OrdinalIgnoreCase));
                if (server != null)
                {
                    progress.ChangesApplied = server.ChangesApplied;
                    progress.ChangesFailed = server.ChangesFailed;
                }
            }
            using (LocalDb db = Open(true))
            {
                foreach (SyncTableMetadata table in groupMetadata.TablesMetadata)
                {
                    WriteAnchor(db, table.TableName, "SentAnchor", groupMetadata.NewAnchor.Anchor);
                }
                db.Commit();
            }
            foreach (SyncTableProgress progress in uploaded.GroupProgress.TablesProgress)
            {
                Report(SyncStage.UploadingInserts, progress.Inserts, progress.TableName, uploaded.GroupProgress);
                Report(SyncStage.UploadingUpdates, progress.Updates, progress.TableName, uploaded.GroupProgress);
            }
        }

        public override SyncContext ApplyChanges(SyncGroupMetadata groupMetadata, DataSet dataSet, SyncSession syncSession)
        {
            SyncContext context = new SyncContext { DataSet = dataSet ?? new DataSet(), NewAnchor = groupMetadata.NewAnchor };
            DataTable[] tables = context.DataSet.Tables.Cast<DataTable>().ToArray();
            foreach (DataTable table in tables)
            {
                context.GroupProgress.TablesProgress.Add(new SyncTableProgress
                {
                    TableName = table.TableName,
                    Inserts = table.Rows.Cast<DataRow>().Count(r => r.RowState == DataRowState.Added),
                    Updates = table.Rows.Cast<DataRow>().Count(r => r.RowState == DataRowState.Modified),
                    Deletes = table.Rows.Cast<DataRow>().Count(r => r.RowState == DataRowState.Deleted),
                });
            }
            using (LocalDb db = Open(true))
            {
                foreach (SyncTableMetadata table in groupMetadata.TablesMetadata)
                {
                    WriteAnchor(db, table.TableName, "ReceivedAnchor", groupMetadata.NewAnchor == null ? null : groupMetadata.NewAnchor.Anchor);
                }
                // Rows written in this transaction, also by ApplyingChanges handlers, are the server's.
                db.Execute("UPDATE __sysTxState SET Suspended = 1");
                Raise(ApplyingChanges, new ApplyingChangesEventArgs(context.DataSet, context, db.Connection, db.Transaction));
                foreach (DataTable table in tables)
                {
                    ApplyRows(db, table, false, context.GroupProgress);
                }
                foreach (DataTable table in tables.Reverse())
                {
                    ApplyRows(db, table, true, context.GroupProgress);
                }
                db.Execute("UPDATE __sysTxState SET Suspended = 0");
                db.Commit();
            }
            Raise(ChangesApplied, new ChangesAppliedEventArgs());
            return context;
        }

        protected override void Dispose(bool disposing)
        {
            // Every call opens and closes its own connection; nothing stays open.
        }

        private LocalDb Open(bool transactional)
        {
            if (createDatabase)
            {
                string path = new SqlCeConnection(connectionString).DataSource;
                if (!File.Exists(path))
                {
                    File.Create(path).Dispose();
                }
            }
            return new LocalDb(connectionString, transactional);
        }

        private void ApplyRows(LocalDb db, DataTable table, bool deletes, SyncGroupProgress group)
        {
            DataColumn[] key = table.PrimaryKey;
            if (key.Length == 0)
            {
                throw new SyncException("The server's changes for " + table.TableName + " have no primary key.");
            }
            SyncTableProgress progress = group.TablesProgress.First(p => p.TableName == table.TableName);
            long sent = SentSequence(db, table.TableName);
            foreach (DataRow row in table.Rows.Cast<DataRow>().ToArray())
            {
                if ((row.RowState == DataRowState.Deleted) != deletes || row.RowState == DataRowState.Unchanged || row.RowState == DataRowState.Detached)
                {
                    continue;
                }
                try
                {
                    if (ApplyRow(db, table, key, row, sent))
                    {
                        progress.ChangesApplied++;
                    }
                }
                catch (SqlCeException)
                {
                    // The row is skipped (ApplyAction.Continue) and counted as failed.
                    Raise(ApplyChangeFailed, new ApplyChangeFailedEventArgs());
                    // In Sync Services, ApplyChangeFailedEventArgs carry the conflict and its
                    // error, and a handler can set Action, for example to retry the row. Here the
                    // args are built with no arguments and nothing is read back from them, so
                    // every failing row is skipped.
                    progress.ChangesFailed++;
                }
            }
            if (deletes)
            {
                Report(SyncStage.DownloadingDeletes, progress.Deletes, table.TableName, group);
            }
            else
            {
                Report(SyncStage.DownloadingInserts, progress.Inserts, table.TableName, group);
                Report(SyncStage.DownloadingUpdates, progress.Updates, table.TableName, group);
            }
        }

        /// <summary>
        /// Applies one server row: an insert of a row that exists updates it, an update of a
        /// missing row inserts it. False when ConflictResolver lets a local change win.
        /// </summary>
        private bool ApplyRow(LocalDb db, DataTable table, DataColumn[] key, DataRow row, long sent)
        {
            DataRowVersion version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
            string name = "[" + table.TableName + "]";
            string where = string.Join(" AND ", key.Select((c, i) => "[" + c.ColumnName + "] = @k" + i));
            List<object> args = new List<object> { "@LCSN", sent };
            for (int i = 0; i < key.Length; i++)
            {
                args.Add("@k" + i);
                args.Add(row[key[i], version]);
            }
            bool exists = Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM " + name + " WHERE " + where, args.ToArray())) > 0;
            bool changedHere = exists && Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM " + name + " WHERE " + where + " AND " + Changed, args.ToArray())) > 0;
            if (row.RowState == DataRowState.Deleted)
            {
                if (changedHere && ConflictResolver.ClientUpdateServerDeleteAction == ResolveAction.ClientWins)
                {
                    return false;
                }
                db.Execute("DELETE FROM " + name + " WHERE " + where, args.ToArray());
                return true;
            }
            DataColumn[] columns = table.Columns.Cast<DataColumn>().ToArray();
            for (int i = 0; i < columns.Length; i++)
            {
                args.Add("@v" + i);
                args.Add(row[columns[i]]);
            }
            if (!exists)
            {
                if (row.RowState == DataRowState.Modified && ConflictResolver.ClientDeleteServerUpdateAction == ResolveAction.ClientWins)
                {
                    return false;
                }
                db.Execute("INSERT INTO " + name + " (" + string.Join(", ", columns.Select(c => "[" + c.ColumnName + "]")) + ") VALUES ("
                    + string.Join(", ", columns.Select((c, i) => "@v" + i)) + ")", args.ToArray());
                return true;
            }
            ResolveAction action = row.RowState == DataRowState.Added ? ConflictResolver.ClientInsertServerInsertAction : ConflictResolver.ClientUpdateServerUpdateAction;
            if (changedHere && action == ResolveAction.ClientWins)
            {
                return false;
            }
            db.Execute("UPDATE " + name + " SET " + string.Join(", ", columns.Select((c, i) => "[" + c.ColumnName + "] = @v" + i)) + " WHERE " + where, args.ToArray());
            return true;
        }

        /// <summary>The table's local inserts (RowState Added) and updates (Modified) since sent, without tracking columns.</summary>
        private static DataTable SelectChanges(LocalDb db, string tableName, long sent, SyncTableProgress progress)
        {
            DataTable table = new DataTable(tableName);
            using (SqlCeCommand command = db.Command("SELECT * FROM [" + tableName + "] WHERE " + Changed, "@LCSN", sent))
            using (SqlCeDataReader reader = command.ExecuteReader())
            {
                List<int> columns = new List<int>();
                int inserted = -1;
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    if (string.Equals(reader.GetName(i), "__sysInsertTxBsn", StringComparison.OrdinalIgnoreCase))
                    {
                        inserted = i;
                    }
                    else if (!reader.GetName(i).StartsWith("__sys", StringComparison.OrdinalIgnoreCase))
                    {
                        columns.Add(i);
                        table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                    }
                }
                while (reader.Read())
                {
                    DataRow row = table.Rows.Add(columns.Select(i => reader.GetValue(i)).ToArray());
                    if (ToLong(reader.GetValue(inserted)) > sent)
                    {
                        progress.Inserts++;
                    }
                    else
                    {
                        row.AcceptChanges();
                        row.SetModified();
                        progress.Updates++;
                    }
                }
            }
            return table;
        }

        private static long SentSequence(LocalDb db, string tableName)
        {
            byte[] anchor = ReadAnchor(db, tableName, "SentAnchor");
            return anchor == null ? 0 : BitConverter.ToInt64(anchor, 0);
        }

        private static byte[] ReadAnchor(LocalDb db, string tableName, string column)
        {
            if (!db.TableExists(Articles))
            {
                return null;
            }
            return db.Scalar("SELECT [" + column + "] FROM [" + Articles + "] WHERE TableName = @t", "@t", tableName) as byte[];
        }

        private static void WriteAnchor(LocalDb db, string tableName, string column, byte[] anchor)
        {
            Track(db, tableName);
            db.Execute("UPDATE [" + Articles + "] SET [" + column + "] = @a WHERE TableName = @t", "@a", anchor, "@t", tableName);
        }

        /// <summary>Gives the table its metadata row, which makes the SQL CE stand-in track it.</summary>
        private static void Track(LocalDb db, string tableName)
        {
            db.Execute("INSERT INTO [" + Articles + "] (TableName) SELECT @t WHERE NOT EXISTS (SELECT TableName FROM [" + Articles + "] WHERE TableName = @t)", "@t", tableName);
        }

        private static string CreateTableSql(DataTable definition)
        {
            DataColumn[] key = definition.PrimaryKey;
            List<string> parts = new List<string>();
            foreach (DataColumn column in definition.Columns)
            {
                bool inKey = key.Contains(column);
                parts.Add("[" + column.ColumnName + "] " + SqlType(column) + (column.AllowDBNull && !inKey ? " NULL" : " NOT NULL")
                    + (inKey && column.DataType == typeof(Guid) ? " DEFAULT (NEWID())" : ""));
            }
            if (key.Length > 0)
            {
                parts.Add("CONSTRAINT [PK_" + definition.TableName + "] PRIMARY KEY (" + string.Join(", ", key.Select(c => "[" + c.ColumnName + "]")) + ")");
            }
            return "CREATE TABLE [" + definition.TableName + "] (" + string.Join(", ", parts) + ")";
        }

        private static string SqlType(DataColumn column)
        {
            string type;
            if (column.DataType == typeof(string))
            {
                return column.MaxLength > 0 && column.MaxLength <= 4000 ? "nvarchar(" + column.MaxLength + ")" : "ntext";
            }
            if (column.DataType == typeof(byte[]))
            {
                return column.MaxLength > 0 && column.MaxLength <= 8000 ? "varbinary(" + column.MaxLength + ")" : "image";
            }
            if (!SqlTypes.TryGetValue(column.DataType, out type))
            {
                throw new SyncException("Column " + column.ColumnName + " has a type that SQL CE does not store: " + column.DataType + ".");
            }
            return type;
        }

        private static long ToLong(object value)
        {
            return value == null || value is DBNull ? 0 : Convert.ToInt64(value);
        }

        private void Report(SyncStage stage, int count, string tableName, SyncGroupProgress group)
        {
            if (count > 0)
            {
                Raise(SyncProgress, new SyncProgressEventArgs(stage, new SyncTableMetadata { TableName = tableName }, group));
            }
        }

        private void Raise<T>(EventHandler<T> handler, T e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>A connection of its own, optionally with a transaction that Dispose rolls back unless committed.</summary>
        private sealed class LocalDb : IDisposable
        {
            public LocalDb(string connectionString, bool transactional)
            {
                Connection = new SqlCeConnection(connectionString);
                Connection.Open();
                if (transactional)
                {
                    Transaction = (SqlCeTransaction)Connection.BeginTransaction();
                }
            }

            public SqlCeConnection Connection { get; private set; }

            public SqlCeTransaction Transaction { get; private set; }

            /// <summary>A command with parameters given as name, value, name, value...</summary>
            public SqlCeCommand Command(string sql, params object[] parameters)
            {
                SqlCeCommand command = Connection.CreateCommand();
                command.CommandText = sql;
                command.Transaction = Transaction;
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
                }
                return command;
            }

            public int Execute(string sql, params object[] parameters)
            {
                using (SqlCeCommand command = Command(sql, parameters))
                {
                    return command.ExecuteNonQuery();
                }
            }

            public object Scalar(string sql, params object[] parameters)
            {
                using (SqlCeCommand command = Command(sql, parameters))
                {
                    return command.ExecuteScalar();
                }
            }

            public bool TableExists(string tableName)
            {
                return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @t", "@t", tableName)) > 0;
            }

            public void Commit()
            {
                Transaction.Commit();
                Transaction = null;
            }

            public void Dispose()
            {
                if (Transaction != null)
                {
                    Transaction.Rollback();
                }
                Connection.Dispose();
            }
        }
    }
}
