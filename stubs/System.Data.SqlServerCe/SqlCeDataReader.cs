// Stand-in for SQL Server Compact's System.Data.SqlServerCe, over SQLite (Mono.Data.Sqlite).
// Readers hold the whole result, read when the command ran, so no SQLite statement or lock outlives
// the call (DataAccess disposes its commands before it reads). Values have SQL CE's CLR types.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeDataReader : DbDataReader
    {
        private string[] names = new string[0];
        private string[] typeNames = new string[0];
        private Type[] types = new Type[0];
        private readonly List<object[]> rows = new List<object[]>();
        private int position = -1;
        private bool closed;

        internal SqlCeDataReader()
        {
        }

        internal void Load(SqliteDataReader r)
        {
            int count = r.FieldCount;
            names = Enumerable.Range(0, count).Select(r.GetName).ToArray();
            typeNames = Enumerable.Range(0, count).Select(i => r.GetDataTypeName(i) ?? string.Empty).ToArray();
            Type[] declared = typeNames.Select(SqlCeValues.ClrType).ToArray();
            while (r.Read())
            {
                var row = new object[count];
                for (int i = 0; i < count; i++) row[i] = SqlCeValues.FromDb(SqlCeValues.ReadStored(r, i, declared[i]), declared[i]);
                rows.Add(row);
            }
            // A column with no declared type, such as an expression, takes its field type from its
            // first non-null value here, or string when every value is null, while SQL Server
            // Compact takes the type from the query itself.
            types = Enumerable.Range(0, count)
                .Select(i => declared[i] ?? rows.Select(row => row[i]).FirstOrDefault(v => !(v is DBNull))?.GetType() ?? typeof(string))
                .ToArray();
        }

        public override bool Read()
        {
            if (closed || position >= rows.Count) return false;
            return ++position < rows.Count;
        }

        public override int FieldCount => names.Length;

        public override bool HasRows => rows.Count > 0;

        public override bool IsClosed => closed;

        public override int RecordsAffected => -1;

        public override int Depth => 0;

        public override bool NextResult() => false;

        public override void Close() => closed = true;

        public override string GetName(int ordinal) => names[ordinal];

        public override int GetOrdinal(string name)
        {
            int i = Array.FindIndex(names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new IndexOutOfRangeException(name);
            return i;
        }

        public override Type GetFieldType(int ordinal) => types[ordinal];

        public override string GetDataTypeName(int ordinal) => typeNames[ordinal];

        public override object GetValue(int ordinal)
        {
            if (position < 0 || position >= rows.Count) throw new InvalidOperationException("No data exists for the row/column.");
            return rows[position][ordinal];
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override object this[int ordinal] => GetValue(ordinal);

        public override object this[string name] => GetValue(GetOrdinal(name));

        public override bool IsDBNull(int ordinal) => GetValue(ordinal) is DBNull;

        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override char GetChar(int ordinal) => Convert.ToChar(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override DateTime GetDateTime(int ordinal) => (DateTime)GetValue(ordinal);

        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override Guid GetGuid(int ordinal) => (Guid)GetValue(ordinal);

        public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override string GetString(int ordinal) => (string)GetValue(ordinal);

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var data = (byte[])GetValue(ordinal);
            if (buffer == null) return data.Length;
            int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            Array.Copy(data, dataOffset, buffer, bufferOffset, n);
            return n;
        }

        /// <summary>
        /// GetChars always throws here, unlike SQL Server Compact's reader, which copies characters
        /// out of a text column.
        /// </summary>
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => throw new NotSupportedException();

        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
    }

    /// <summary>A snapshot of the rows (Insensitive); from a TableDirect command it can insert rows.</summary>
    public sealed class SqlCeResultSet : SqlCeDataReader
    {
        private readonly SqlCeCommand command;
        private readonly string table;

        internal SqlCeResultSet(SqlCeCommand command, string table)
        {
            this.command = command;
            this.table = table;
        }

        public SqlCeUpdatableRecord CreateRecord() => new SqlCeUpdatableRecord(FieldCount);

        public void Insert(SqlCeUpdatableRecord record)
        {
            // Only a set made from a TableDirect command can insert here, whatever options were
            // passed to ExecuteResultSet, while SQL Server Compact lets a set insert when it was
            // opened with ResultSetOptions.Updatable.
            if (table == null) throw new InvalidOperationException("The result set is not updatable.");
            var columns = new StringBuilder();
            var values = new StringBuilder();
            var insert = new SqlCeCommand(null, command.Connection, (SqlCeTransaction)command.Transaction);
            for (int i = 0; i < FieldCount; i++)
            {
                object value = record[i];
                if (value == null || value is DBNull) continue;
                columns.Append(columns.Length > 0 ? ", " : string.Empty).Append('[').Append(GetName(i)).Append(']');
                values.Append(values.Length > 0 ? ", " : string.Empty).Append("@p").Append(i);
                insert.Parameters.AddWithValue("@p" + i, value);
            }
            insert.CommandText = "INSERT INTO [" + table + "] (" + columns + ") VALUES (" + values + ")";
            insert.ExecuteNonQuery();
        }
    }

    public sealed class SqlCeUpdatableRecord
    {
        private readonly object[] values;

        internal SqlCeUpdatableRecord(int fieldCount)
        {
            values = new object[fieldCount];
        }

        public object this[int ordinal]
        {
            get => values[ordinal] ?? DBNull.Value;
            set => values[ordinal] = value;
        }
    }

    public sealed class SqlCeDataAdapter : DbDataAdapter
    {
        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }
    }
}
