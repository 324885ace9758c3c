// Stand-in for SQL Server Compact's System.Data.SqlServerCe, over SQLite (Mono.Data.Sqlite).
//
// The database is an SQLite file under the name the connection string gives ("Data Source=...sdf;",
// backslashes read as slashes; Password and other keys are ignored). Open() fails, as in SQL CE,
// when the file does not exist; an empty file is a valid new database (File.Create(path).Dispose()).
// Each connection waits up to 25 s for another connection's lock (busy timeout).
//
// SQL: the project's T-SQL is translated per statement (TSqlTranslator.cs): TOP(n) -> LIMIT n,
// + and - -> __add/__sub (text joins, numbers add, datetime +/- days), LEN, CHARINDEX, SUBSTRING,
// CONVERT(datetime|uniqueidentifier|nvarchar|int|float..., x), GETDATE(), GETUTCDATE(), NEWID(),
// DATEDIFF(unit, a, b), ISNULL, INSERT without INTO, DELETE without FROM, UPDATE t SET t.c = .. FROM t,
// LIKE '[A-C]%', SET ... (LOCK_TIMEOUT, IDENTITY_INSERT: no-ops), INFORMATION_SCHEMA.TABLES/COLUMNS
// (TABLE_NAME, TABLE_TYPE, COLUMN_NAME, DATA_TYPE, AUTOINC_NEXT), [names], @params (any case, with or
// without '@' in SqlCeParameter.ParameterName), CREATE TABLE with SQL CE types.
// Values: text columns are created COLLATE NOCASE (uniqueidentifier too), so = and IN ignore case as
// in SQL CE; number columns refuse text that is no number ('' too), as SQL CE fails that conversion.
// Stored forms: GUID as text (Guid.ToString(), lower case), datetime as text
// "yyyy-MM-dd HH:mm:ss[.fff]" (DateTime parameters, and text in the forms "yyyy/MM/dd HH:mm:ss" or
// "yyyy-MMM-dd HH:mm:ss" in parameters and literals, are written in that form), bit as 1/0, decimal as
// REAL. Read back by the declared column type: Guid, Int32, Int64, Int16, Byte, Boolean, DateTime,
// Decimal, Double, Single, String, byte[]; expression columns: integers as Int32 (COUNT(*)), text in
// the GUID or stored datetime form as Guid or DateTime.
//
// Change tracking (what QueryHelper.HasTableChanged and ClientSyncAgent read):
//   __sysSyncArticles (TableName nvarchar(128) PRIMARY KEY, SentAnchor varbinary(8), ReceivedAnchor varbinary(8))
//       one row per tracked table; SentAnchor = 8 bytes, BitConverter.GetBytes(Int64) of the last
//       number sent (NULL = nothing sent yet); ReceivedAnchor is free for the sync provider.
//   __sysTxCommitSequence (__sysTxBsn bigint, __sysTxCsn bigint)
//       kept empty: every change counts as "not in the commit table, BSN > anchor".
//   __sysTxState (Bsn bigint, Suspended int)
//       one row: Bsn = the last number given to a change; Suspended <> 0 stops the stamping.
//   On each tracked table: columns __sysInsertTxBsn bigint and __sysChangeTxBsn bigint, and triggers
//   [__sysIns_<T>] (AFTER INSERT: next Bsn into __sysInsertTxBsn, unless the insert set it) and
//   [__sysUpd_<T>] (AFTER UPDATE: next Bsn into __sysChangeTxBsn, unless the update set either column).
// To mark table T tracked, run through SqlCeCommand:  INSERT INTO __sysSyncArticles (TableName) VALUES ('T')
//   The first INSERT/UPDATE/DELETE that names __sysSyncArticles creates the three tables; after it,
//   and after every CREATE TABLE / ALTER TABLE, each listed table that exists gets the columns and
//   triggers (a table dropped and created again is tracked again). Rows present before are not changes.
// Local changes since anchor A (SentAnchor): read N = SELECT Bsn FROM __sysTxState, then
//   inserts:  SELECT * FROM [T] WHERE __sysInsertTxBsn > @A AND __sysInsertTxBsn <= @N
//   updates:  SELECT * FROM [T] WHERE __sysChangeTxBsn > @A AND __sysChangeTxBsn <= @N
//                                 AND (__sysInsertTxBsn IS NULL OR __sysInsertTxBsn <= @A)
//   once sent: UPDATE __sysSyncArticles SET SentAnchor = @bytes WHERE TableName = 'T'  (@bytes = BitConverter.GetBytes(N))
// Writing rows that came from the server without stamping them: inside one transaction,
//   UPDATE __sysTxState SET Suspended = 1;  ...inserts/updates...;  UPDATE __sysTxState SET Suspended = 0
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private string connectionString;
        private string path;
        private SqliteConnection inner;

        static SqlCeConnection()
        {
            foreach (Type t in new[] { typeof(LenFunction), typeof(CharIndexFunction), typeof(AddFunction), typeof(SubtractFunction),
                typeof(DateTimeFunction), typeof(StringFunction), typeof(DateDiffFunction), typeof(LikeFunction) })
            {
                SqliteFunction.RegisterFunction(t);
            }
        }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        internal SqliteConnection Inner => inner;

        internal SqlCeTransaction ActiveTransaction { get; set; }

        public override string ConnectionString
        {
            get => connectionString;
            set
            {
                connectionString = value;
                var builder = new DbConnectionStringBuilder { ConnectionString = value ?? string.Empty };
                path = builder.TryGetValue("Data Source", out object source) ? source.ToString().Trim().Replace('\\', '/') : string.Empty;
            }
        }

        /// <summary>The database file (SQL CE gives the data source here).</summary>
        public override string Database => path;

        public override string DataSource => path;

        public override string ServerVersion => "3.5.8080.0";

        public override ConnectionState State => inner != null ? ConnectionState.Open : ConnectionState.Closed;

        public override void Open()
        {
            if (inner != null) throw new InvalidOperationException("The connection is already open.");
            if (!File.Exists(path))
                throw new SqlCeException("The database file cannot be found. Check the path to the database. [ Data Source = " + path + " ]", null);
            var connection = new SqliteConnection("Data Source=" + path + ";Version=3");
            try
            {
                connection.Open();
                using (SqliteCommand pragma = connection.CreateCommand())
                {
                    pragma.CommandText = "PRAGMA busy_timeout = 25000";
                    pragma.ExecuteNonQuery();
                }
            }
            catch (SqliteException e)
            {
                connection.Dispose();
                throw new SqlCeException(e.Message, e);
            }
            inner = connection;
        }

        public override void Close()
        {
            if (inner == null) return;
            ActiveTransaction?.Rollback();
            inner.Dispose();
            inner = null;
        }

        public new SqlCeCommand CreateCommand() => new SqlCeCommand { Connection = this };

        protected override DbCommand CreateDbCommand() => CreateCommand();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (inner == null) throw new InvalidOperationException("The connection is not open.");
            if (ActiveTransaction != null) throw new InvalidOperationException("A transaction is already active on this connection.");
            ActiveTransaction = new SqlCeTransaction(this, isolationLevel);
            return ActiveTransaction;
        }

        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }

        internal void Execute(string sql)
        {
            using (SqliteCommand command = inner.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private SqlCeConnection connection;
        private readonly IsolationLevel isolationLevel;

        internal SqlCeTransaction(SqlCeConnection connection, IsolationLevel isolationLevel)
        {
            this.connection = connection;
            this.isolationLevel = isolationLevel;
            connection.Execute("BEGIN IMMEDIATE");
        }

        protected override DbConnection DbConnection => connection;

        public override IsolationLevel IsolationLevel => isolationLevel;

        public override void Commit() => End("COMMIT");

        public override void Rollback() => End("ROLLBACK");

        private void End(string sql)
        {
            if (connection == null) throw new InvalidOperationException("The transaction has already been committed or rolled back.");
            SqlCeConnection c = connection;
            connection = null;
            c.ActiveTransaction = null;
            c.Execute(sql);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && connection != null) Rollback();
            base.Dispose(disposing);
        }
    }

    public class SqlCeException : DbException
    {
        internal SqlCeException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>SQL CE's change-tracking tables, columns and triggers (see the top of this file).</summary>
    internal static class ChangeTracking
    {
        public static void CreateTables(SqlCeConnection c)
        {
            c.Execute("CREATE TABLE IF NOT EXISTS __sysSyncArticles (TableName nvarchar(128) COLLATE NOCASE PRIMARY KEY, SentAnchor varbinary(8), ReceivedAnchor varbinary(8))");
            c.Execute("CREATE TABLE IF NOT EXISTS __sysTxCommitSequence (__sysTxBsn bigint, __sysTxCsn bigint)");
            c.Execute("CREATE TABLE IF NOT EXISTS __sysTxState (Bsn bigint, Suspended int)");
            c.Execute("INSERT INTO __sysTxState (Bsn, Suspended) SELECT 0, 0 WHERE NOT EXISTS (SELECT 1 FROM __sysTxState)");
        }

        public static void Apply(SqlCeConnection c)
        {
            var tables = new Collections.Generic.List<string>();
            using (SqliteCommand command = c.Inner.CreateCommand())
            {
                command.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = '__sysSyncArticles'";
                if (Convert.ToInt64(command.ExecuteScalar()) == 0) return;
                command.CommandText = "SELECT a.TableName FROM __sysSyncArticles a JOIN sqlite_master m ON m.type = 'table' AND m.name = a.TableName COLLATE NOCASE";
                using (SqliteDataReader r = command.ExecuteReader())
                    while (r.Read()) tables.Add(r.GetString(0));
            }
            foreach (string t in tables)
            {
                string q = "[" + t.Replace("]", "]]") + "]";
                var columns = new Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
                using (SqliteCommand command = c.Inner.CreateCommand())
                {
                    command.CommandText = "SELECT name FROM pragma_table_info(@t)";
                    command.Parameters.Add(new SqliteParameter("@t", t));
                    using (SqliteDataReader r = command.ExecuteReader())
                        while (r.Read()) columns.Add(r.GetString(0));
                }
                if (!columns.Contains("__sysInsertTxBsn")) c.Execute("ALTER TABLE " + q + " ADD COLUMN __sysInsertTxBsn bigint");
                if (!columns.Contains("__sysChangeTxBsn")) c.Execute("ALTER TABLE " + q + " ADD COLUMN __sysChangeTxBsn bigint");
                const string Next = "UPDATE __sysTxState SET Bsn = Bsn + 1; ";
                const string Active = "(SELECT Suspended FROM __sysTxState) = 0";
                c.Execute("CREATE TRIGGER IF NOT EXISTS [__sysIns_" + t.Replace("]", "]]") + "] AFTER INSERT ON " + q
                    + " WHEN NEW.__sysInsertTxBsn IS NULL AND " + Active + " BEGIN " + Next
                    + "UPDATE " + q + " SET __sysInsertTxBsn = (SELECT Bsn FROM __sysTxState) WHERE rowid = NEW.rowid; END");
                c.Execute("CREATE TRIGGER IF NOT EXISTS [__sysUpd_" + t.Replace("]", "]]") + "] AFTER UPDATE ON " + q
                    + " WHEN NEW.__sysInsertTxBsn IS OLD.__sysInsertTxBsn AND NEW.__sysChangeTxBsn IS OLD.__sysChangeTxBsn AND " + Active
                    + " BEGIN " + Next + "UPDATE " + q + " SET __sysChangeTxBsn = (SELECT Bsn FROM __sysTxState) WHERE rowid = NEW.rowid; END");
            }
        }
    }
}
