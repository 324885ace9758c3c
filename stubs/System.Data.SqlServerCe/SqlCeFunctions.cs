// Stand-in for SQL Server Compact's System.Data.SqlServerCe, over SQLite (Mono.Data.Sqlite).
// Value conversions between CLR values and what is stored in SQLite, and the SQL functions
// (registered on every connection) that give T-SQL's meaning to the translated statements.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    internal static class SqlCeValues
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // The stored form of a datetime: sortable text, milliseconds only when there are any.
        private static readonly Regex StoredDate = new Regex(@"^\d{4}-\d{2}-\d{2}( \d{2}:\d{2}(:\d{2}(\.\d+)?)?)?$");

        // Dates that the project writes as text: yyyy/MM/dd HH:mm:ss and yyyy-MMM-dd HH:mm:ss.
        private static readonly Regex WrittenDate = new Regex(@"^\d{4}(/\d{1,2}/\d{1,2}|-[A-Za-z]{3}-\d{1,2})( \d{1,2}:\d{2}(:\d{2}(\.\d+)?)?)?$");

        public static string DateText(DateTime d) =>
            d.ToString(d.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", Inv);

        /// <summary>True for text in one of the date forms the project writes (not the stored form).</summary>
        public static bool TryParseDateText(string s, out DateTime d)
        {
            d = default(DateTime);
            return WrittenDate.IsMatch(s) && DateTime.TryParse(s, Inv, DateTimeStyles.None, out d);
        }

        public static bool TryDate(object v, out DateTime d)
        {
            d = default(DateTime);
            string s = v as string;
            return s != null && (StoredDate.IsMatch(s) || WrittenDate.IsMatch(s)) && DateTime.TryParse(s, Inv, DateTimeStyles.None, out d);
        }

        public static bool IsNumber(object v) => v is long || v is double;

        /// <summary>A parameter value as SQLite stores it.</summary>
        public static object ToDb(object v)
        {
            switch (v)
            {
                case null: return DBNull.Value;
                case DBNull _: return v;
                case Guid g: return g.ToString();
                case DateTime t: return DateText(t);
                case bool b: return b ? 1L : 0L;
                case Enum e: return System.Convert.ToInt64(e, Inv);
                // A string parameter in one of the written date forms is stored in the date form
                // here even for a text column, so it reads back changed, while SQL Server Compact
                // keeps the text exactly as it was passed.
                case string s: return TryParseDateText(s, out DateTime d) ? DateText(d) : s;
                case byte[] _: return v;
                // Decimal values go through double here, so digits beyond double's precision are
                // lost, while SQL Server Compact keeps numeric values exact.
                case decimal _: case double _: case float _: return System.Convert.ToDouble(v, Inv);
                case char c: return c.ToString();
            }
            return v is IConvertible && !(v is string) ? (object)System.Convert.ToInt64(v, Inv) : v.ToString();
        }

        /// <summary>The CLR type SQL CE gives for a declared column type, or null when unknown.</summary>
        public static Type ClrType(string declared)
        {
            if (string.IsNullOrEmpty(declared)) return null;
            string t = declared.ToLowerInvariant();
            int paren = t.IndexOf('(');
            switch ((paren < 0 ? t : t.Substring(0, paren)).Trim())
            {
                case "uniqueidentifier": return typeof(Guid);
                case "int": case "integer": return typeof(int);
                case "bigint": return typeof(long);
                case "smallint": return typeof(short);
                case "tinyint": return typeof(byte);
                case "bit": return typeof(bool);
                case "datetime": case "smalldatetime": case "date": return typeof(DateTime);
                case "numeric": case "decimal": case "money": case "smallmoney": return typeof(decimal);
                case "float": case "double": return typeof(double);
                case "real": return typeof(float);
                case "nvarchar": case "nchar": case "ntext": case "varchar": case "char": case "text": return typeof(string);
                case "image": case "varbinary": case "binary": case "rowversion": case "timestamp": case "blob": return typeof(byte[]);
            }
            return null;
        }

        /// <summary>A stored value as SQL CE returns it for a column of the given type (null: an expression).</summary>
        public static object FromDb(object v, Type type)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            // An expression column is typed from each value here: an integer is int when it fits
            // and long otherwise, and text shaped like a stored date or a GUID comes back as
            // DateTime or Guid, so the type can change from row to row, unlike SQL Server Compact,
            // where a column has one type.
            if (type == null)
            {
                if (v is long l) return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                if (v is string s)
                {
                    if (s.Length == 36 && Guid.TryParseExact(s, "D", out Guid g)) return g;
                    if (StoredDate.IsMatch(s) && TryDate(s, out DateTime d)) return d;
                }
                return v;
            }
            if (type == v.GetType()) return v;
            try
            {
                if (type == typeof(Guid))
                    return v is byte[] b16 && b16.Length == 16 ? new Guid(b16) : Guid.TryParse(v.ToString(), out Guid g) ? (object)g : v;
                if (type == typeof(DateTime))
                    return TryDate(v, out DateTime d) || DateTime.TryParse(v.ToString(), Inv, DateTimeStyles.None, out d) ? (object)d : v;
                if (type == typeof(bool))
                    return v is string s ? (object)(s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)) : System.Convert.ToDouble(v, Inv) != 0;
                if (type == typeof(string))
                    return v is byte[] bytes ? Encoding.Unicode.GetString(bytes) : System.Convert.ToString(v, Inv);
                if (type == typeof(byte[]))
                    return Encoding.Unicode.GetBytes(v.ToString());
                return System.Convert.ChangeType(v, type, Inv);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                return v;
            }
        }

        /// <summary>Reads one value as SQLite stored it (Int64, Double, String, byte[]), whatever the declared type.</summary>
        public static object ReadStored(SqliteDataReader r, int i, Type type)
        {
            if (r.IsDBNull(i)) return DBNull.Value;
            if (type == null) return r.GetValue(i);
            // Mono.Data.Sqlite converts by declared type and fails on other stored forms, but its
            // typed getters return the stored value when they match its storage class.
            Func<object>[] getters =
            {
                () => r.GetInt64(i), () => r.GetDouble(i), () => r.GetString(i),
                () => { var b = new byte[r.GetBytes(i, 0, null, 0, 0)]; r.GetBytes(i, 0, b, 0, b.Length); return b; },
            };
            int first = type == typeof(string) || type == typeof(Guid) || type == typeof(DateTime) ? 2
                : type == typeof(decimal) || type == typeof(double) || type == typeof(float) ? 1
                : type == typeof(byte[]) ? 3 : 0;
            for (int k = 0; k < getters.Length; k++)
            {
                try
                {
                    return getters[(first + k) % getters.Length]();
                }
                catch (InvalidCastException)
                {
                }
            }
            return r.GetValue(i);
        }
    }

    /// <summary>LEN(s): length without trailing blanks.</summary>
    [SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class LenFunction : SqliteFunction
    {
        public override object Invoke(object[] args) =>
            args[0] is DBNull ? null : (object)(long)System.Convert.ToString(args[0], CultureInfo.InvariantCulture).TrimEnd(' ').Length;
    }

    /// <summary>CHARINDEX(find, text[, start]): 1-based position, 0 when absent, ignoring case.</summary>
    [SqliteFunction(Name = "CHARINDEX", Arguments = -1, FuncType = FunctionType.Scalar)]
    internal sealed class CharIndexFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args.Length < 2 || args[0] is DBNull || args[1] is DBNull) return null;
            string find = System.Convert.ToString(args[0], CultureInfo.InvariantCulture);
            string text = System.Convert.ToString(args[1], CultureInfo.InvariantCulture);
            int start = args.Length > 2 && !(args[2] is DBNull) ? Math.Max(1, System.Convert.ToInt32(args[2], CultureInfo.InvariantCulture)) : 1;
            // An empty find string gives the start position here, since IndexOf finds "" at once,
            // while T-SQL's CHARINDEX returns 0 for it.
            return start > text.Length ? 0L : (long)(text.IndexOf(find, start - 1, StringComparison.OrdinalIgnoreCase) + 1);
        }
    }

    /// <summary>__add(a, b): T-SQL's + (text joins, numbers add, a datetime plus days).</summary>
    [SqliteFunction(Name = "__add", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal sealed class AddFunction : SqliteFunction
    {
        public override object Invoke(object[] args) => Arithmetic.Apply(args[0], args[1], 1);
    }

    /// <summary>__sub(a, b): T-SQL's - (numbers, a datetime minus days).</summary>
    [SqliteFunction(Name = "__sub", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal sealed class SubtractFunction : SqliteFunction
    {
        public override object Invoke(object[] args) => Arithmetic.Apply(args[0], args[1], -1);
    }

    internal static class Arithmetic
    {
        public static object Apply(object a, object b, int sign)
        {
            if (a is DBNull || b is DBNull) return null;
            bool na = SqlCeValues.IsNumber(a), nb = SqlCeValues.IsNumber(b);
            if (!na && nb && SqlCeValues.TryDate(a, out DateTime d)) return SqlCeValues.DateText(d.AddDays(sign * System.Convert.ToDouble(b)));
            if (na && !nb && sign > 0 && SqlCeValues.TryDate(b, out d)) return SqlCeValues.DateText(d.AddDays(System.Convert.ToDouble(a)));
            if (!na && !nb && sign > 0) return Text(a) + Text(b);
            object x = na ? a : Number(a), y = nb ? b : Number(b);
            // Text that does not parse as a number is joined to the other operand here, while
            // T-SQL raises a conversion error when it adds text to a number.
            if (x == null || y == null) return sign > 0 ? Text(a) + Text(b) : null;
            // Two integers are added without an overflow check, so a result beyond long's range
            // wraps around instead of raising T-SQL's arithmetic overflow error.
            if (x is long lx && y is long ly) return sign > 0 ? lx + ly : lx - ly;
            return System.Convert.ToDouble(x) + sign * System.Convert.ToDouble(y);
        }

        private static string Text(object v) =>
            v is byte[] b ? Encoding.Unicode.GetString(b) : System.Convert.ToString(v, CultureInfo.InvariantCulture);

        private static object Number(object v)
        {
            if (v is long || v is double) return v;
            string s = v as string;
            if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l)) return l;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d;
            return null;
        }
    }

    /// <summary>__ce_datetime(x): CONVERT(datetime, x), in the stored datetime form.</summary>
    [SqliteFunction(Name = "__ce_datetime", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class DateTimeFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull) return null;
            if (SqlCeValues.IsNumber(args[0])) return SqlCeValues.DateText(new DateTime(1900, 1, 1).AddDays(System.Convert.ToDouble(args[0])));
            // A value that parses as no date gives null here, while T-SQL's CONVERT to datetime
            // raises a conversion error.
            return SqlCeValues.TryDate(args[0], out DateTime d) || DateTime.TryParse(args[0].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
                ? SqlCeValues.DateText(d) : null;
        }
    }

    /// <summary>__ce_str(x): CONVERT(nvarchar(n), x); whole floats lose their ".0".</summary>
    [SqliteFunction(Name = "__ce_str", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class StringFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull) return null;
            // A float with a fraction is written in round-trip form with all its digits here,
            // while T-SQL's default float-to-text conversion keeps at most six digits and may use
            // scientific notation.
            if (args[0] is double d) return d == Math.Floor(d) && Math.Abs(d) < 1e15 ? ((long)d).ToString(CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture);
            return System.Convert.ToString(args[0], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>__datediff('unit', a, b): DATEDIFF, counting the unit boundaries crossed.</summary>
    [SqliteFunction(Name = "__datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal sealed class DateDiffFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (!SqlCeValues.TryDate(args[1], out DateTime a) || !SqlCeValues.TryDate(args[2], out DateTime b)) return null;
            switch (args[0].ToString())
            {
                case "year": case "yy": case "yyyy": return (long)(b.Year - a.Year);
                case "month": case "mm": case "m": return (long)((b.Year - a.Year) * 12 + b.Month - a.Month);
                case "day": case "dd": case "d": return Ticks(a, b, TimeSpan.TicksPerDay);
                case "hour": case "hh": return Ticks(a, b, TimeSpan.TicksPerHour);
                case "minute": case "mi": case "n": return Ticks(a, b, TimeSpan.TicksPerMinute);
                // Any unit not listed above, such as quarter, week or millisecond, counts seconds
                // here, while T-SQL's DATEDIFF counts that unit.
                default: return Ticks(a, b, TimeSpan.TicksPerSecond);
            }
        }

        private static long Ticks(DateTime a, DateTime b, long unit) => b.Ticks / unit - a.Ticks / unit;
    }

    /// <summary>__like(x, pattern[, escape]): T-SQL LIKE with [ ] character classes, ignoring case.</summary>
    [SqliteFunction(Name = "__like", Arguments = -1, FuncType = FunctionType.Scalar)]
    internal sealed class LikeFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args.Length < 2 || args[0] is DBNull || args[1] is DBNull) return null;
            string pattern = args[1].ToString();
            char escape = args.Length > 2 && !(args[2] is DBNull) && args[2].ToString().Length > 0 ? args[2].ToString()[0] : '\0';
            var re = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == escape && i + 1 < pattern.Length) re.Append(Regex.Escape(pattern[++i].ToString()));
                else if (c == '%') re.Append(".*");
                else if (c == '_') re.Append('.');
                else if (c == '[' && pattern.IndexOf(']', i + 1) > i + 1)
                {
                    int end = pattern.IndexOf(']', i + 1);
                    string set = pattern.Substring(i + 1, end - i - 1);
                    re.Append('[').Append(set.StartsWith("^") ? "^" + Regex.Escape(set.Substring(1)).Replace("\\-", "-") : Regex.Escape(set).Replace("\\-", "-")).Append(']');
                    i = end;
                }
                else re.Append(Regex.Escape(c.ToString()));
            }
            re.Append('$');
            string text = System.Convert.ToString(args[0], CultureInfo.InvariantCulture);
            return Regex.IsMatch(text, re.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant) ? 1L : 0L;
        }
    }
}
