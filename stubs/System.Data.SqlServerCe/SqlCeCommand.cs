// Stand-in for SQL Server Compact's System.Data.SqlServerCe, over SQLite (Mono.Data.Sqlite).
// Commands and parameters: each statement is translated (TSqlTranslator), run on the connection's
// SQLite connection, and its rows are read at once with the types SQL CE gives (SqlCeDataReader).
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public enum ResultSetOptions
    {
        Updatable = 1,
        Insensitive = 8,
    }

    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();
        private SqlCeTransaction transaction;

        public SqlCeCommand()
        {
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection, SqlCeTransaction transaction)
        {
            CommandText = commandText;
            Connection = connection;
            this.transaction = transaction;
        }

        public override string CommandText { get; set; }

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override int CommandTimeout { get; set; }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new SqlCeConnection Connection { get; set; }

        protected override DbConnection DbConnection
        {
            get => Connection;
            set => Connection = (SqlCeConnection)value;
        }

        public new SqlCeParameterCollection Parameters => parameters;

        protected override DbParameterCollection DbParameterCollection => parameters;

        protected override DbTransaction DbTransaction
        {
            get => transaction;
            set => transaction = (SqlCeTransaction)value;
        }

        public override void Prepare()
        {
        }

        public override void Cancel()
        {
        }

        protected override DbParameter CreateDbParameter() => new SqlCeParameter();

        public override int ExecuteNonQuery()
        {
            int affected = 0;
            Run(command => affected = command.ExecuteNonQuery());
            return affected;
        }

        public override object ExecuteScalar()
        {
            SqlCeDataReader reader = Query(new SqlCeDataReader());
            return reader.Read() ? reader.GetValue(0) : null;
        }

        public new SqlCeDataReader ExecuteReader() => Query(new SqlCeDataReader());

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader();

        /// <summary>The rows as a snapshot; with CommandType.TableDirect the set can also insert rows.</summary>
        public SqlCeResultSet ExecuteResultSet(ResultSetOptions options) =>
            Query(new SqlCeResultSet(this, CommandType == CommandType.TableDirect ? CommandText : null));

        private T Query<T>(T reader) where T : SqlCeDataReader
        {
            Run(command =>
            {
                using (SqliteDataReader r = command.ExecuteReader())
                    reader.Load(r);
            });
            return reader;
        }

        private void Run(Action<SqliteCommand> execute)
        {
            if (Connection == null || Connection.State != ConnectionState.Open)
                throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
            string text = CommandType == CommandType.TableDirect ? "SELECT * FROM [" + CommandText + "]" : CommandText;
            TranslatedSql sql = TSqlTranslator.Translate(text);
            if (sql.NoOp) return;
            try
            {
                if (sql.TouchesArticles) ChangeTracking.CreateTables(Connection);
                using (SqliteCommand command = Connection.Inner.CreateCommand())
                {
                    command.CommandText = sql.Text;
                    foreach (string name in sql.Parameters)
                    {
                        SqlCeParameter p = parameters.Find(name);
                        if (p == null) throw new SqlCeException("A parameter is missing. [ Parameter name = " + name + " ]", null);
                        // Each parameter is bound by its value alone, converted by
                        // SqlCeValues.ToDb, so DbType, Size and Direction have no effect here,
                        // while SQL Server Compact uses the parameter's type when it binds.
                        command.Parameters.Add(new SqliteParameter(name, SqlCeValues.ToDb(p.Value)));
                    }
                    execute(command);
                }
                if (sql.TouchesArticles || sql.IsTableDdl) ChangeTracking.Apply(Connection);
            }
            catch (SqliteException e)
            {
                throw new SqlCeException(e.Message, e);
            }
        }
    }

    public sealed class SqlCeParameter : DbParameter
    {
        private string name = string.Empty;

        public SqlCeParameter()
        {
        }

        public SqlCeParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public override string ParameterName
        {
            get => name;
            set => name = value ?? string.Empty;
        }

        public override object Value { get; set; }

        /// <summary>
        /// Setting Value leaves DbType at String here, while SQL Server Compact's parameter infers
        /// DbType from the value when none was set.
        /// </summary>
        public override DbType DbType { get; set; } = DbType.String;

        public override bool IsNullable { get; set; }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override int Size { get; set; }

        public override string SourceColumn { get; set; } = string.Empty;

        public override bool SourceColumnNullMapping { get; set; }

        public override void ResetDbType() => DbType = DbType.String;
    }

    public sealed class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly List<SqlCeParameter> items = new List<SqlCeParameter>();

        public SqlCeParameter Add(SqlCeParameter value)
        {
            items.Add(value);
            return value;
        }

        public SqlCeParameter AddWithValue(string parameterName, object value) => Add(new SqlCeParameter(parameterName, value));

        /// <summary>The parameter that "@name" refers to: names match without case, with or without '@'.</summary>
        internal SqlCeParameter Find(string name) =>
            items.FirstOrDefault(p => string.Equals(p.ParameterName.TrimStart('@'), name.TrimStart('@'), StringComparison.OrdinalIgnoreCase));

        public override int Count => items.Count;

        public override object SyncRoot => ((ICollection)items).SyncRoot;

        public override int Add(object value)
        {
            items.Add((SqlCeParameter)value);
            return items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values) Add(value);
        }

        public override void Clear() => items.Clear();

        public override bool Contains(object value) => items.Contains(value as SqlCeParameter);

        public override bool Contains(string value) => IndexOf(value) >= 0;

        public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);

        public override IEnumerator GetEnumerator() => items.GetEnumerator();

        public override int IndexOf(object value) => items.IndexOf(value as SqlCeParameter);

        public override int IndexOf(string parameterName) => items.IndexOf(Find(parameterName));

        public override void Insert(int index, object value) => items.Insert(index, (SqlCeParameter)value);

        public override void Remove(object value) => items.Remove(value as SqlCeParameter);

        public override void RemoveAt(int index) => items.RemoveAt(index);

        public override void RemoveAt(string parameterName) => items.Remove(Find(parameterName));

        protected override DbParameter GetParameter(int index) => items[index];

        protected override DbParameter GetParameter(string parameterName) => Find(parameterName);

        protected override void SetParameter(int index, DbParameter value) => items[index] = (SqlCeParameter)value;

        protected override void SetParameter(string parameterName, DbParameter value) => items[IndexOf(parameterName)] = (SqlCeParameter)value;
    }
}
