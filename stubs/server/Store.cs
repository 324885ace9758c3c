// Stand-in for the ZenroLin server: its store. SQLite (Mono.Data.Sqlite), made anew at every start
// from seed.sql. Every table then gets server change tracking: __ver (a server-wide sequence number
// of the row's last change), __insver (of its insert) and __origin (the sync client that uploaded
// the change: __Server.Origin while ApplyChanges runs, else NULL for the server's own changes, such
// as an edit of the store with sqlite3); deletes leave a row in __Tombstones.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace ZenroLin.Server
{
    [SqliteFunction(Name = "newid", Arguments = 0, FuncType = FunctionType.Scalar)]
    public class NewIdFunction : SqliteFunction
    {
        public override object Invoke(object[] args) { return Guid.NewGuid().ToString(); }
    }

    public static class Store
    {
        const string PathVariable = "ZENROLIN_SERVER_DB";

        public static string DbPath { get { return Environment.GetEnvironmentVariable(PathVariable); } }

        /// <summary>The database's identity: anchors from another store (an earlier start) are refused.</summary>
        public static Guid Epoch { get { return (Guid)Scalar("SELECT Epoch FROM __Server"); } }

        public static void Create(string root)
        {
            string dir = Path.Combine(root, "App_Data");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "server.db");
            if (File.Exists(path)) File.Delete(path);
            Environment.SetEnvironmentVariable(PathVariable, path);
            using (var con = Open())
            {
                Exec(con, File.ReadAllText(Path.Combine(root, "seed.sql")));
                Exec(con, "CREATE TABLE __Server (Epoch uniqueidentifier, Version bigint, Origin uniqueidentifier)");
                Exec(con, "INSERT INTO __Server VALUES (@e, 1, NULL)", "e", Guid.NewGuid());
                Exec(con, "CREATE TABLE __Tombstones (TableName nvarchar(100), KeyValues ntext, __ver bigint, __origin uniqueidentifier)");
                Exec(con, "CREATE TABLE __Devices (DeviceID nvarchar(255), UserGuid uniqueidentifier, LoginDate datetime, LogoutDate datetime)");
                Exec(con, "CREATE TABLE __Clients (ClientId uniqueidentifier PRIMARY KEY, UserGuid uniqueidentifier)");
                Exec(con, "CREATE TABLE __Cases (CaseID nvarchar(50) PRIMARY KEY, DayID int, MembershipNumber nvarchar(50), Cellphone nvarchar(50), Comments ntext, CustomerID nvarchar(50), StatusCode nvarchar(50), Symptom nvarchar(50), UserName nvarchar(100), CreationDate datetime)");
                Exec(con, "CREATE TABLE __MessageLog (Type nvarchar(50), MessageID nvarchar(100), Message ntext, UserId nvarchar(100), Status int, Date datetime)");
                Exec(con, "CREATE TABLE __SyncLog (UserGuid uniqueidentifier, Date datetime, DurationSeconds int, SyncEvents nvarchar(255))");
                foreach (string table in Tables(con))
                {
                    Exec(con, string.Format("ALTER TABLE [{0}] ADD COLUMN __ver bigint DEFAULT 1", table));
                    Exec(con, string.Format("ALTER TABLE [{0}] ADD COLUMN __insver bigint DEFAULT 1", table));
                    Exec(con, string.Format("ALTER TABLE [{0}] ADD COLUMN __origin uniqueidentifier", table));
                    string keyJoin = string.Join(" || '|' || ", Key(con, table).ConvertAll(k => "ifnull(OLD.[" + k + "],'')").ToArray());
                    Exec(con, string.Format(@"
CREATE TRIGGER [{0}__ins] AFTER INSERT ON [{0}] BEGIN
  UPDATE __Server SET Version = Version + 1;
  UPDATE [{0}] SET __ver = (SELECT Version FROM __Server), __insver = (SELECT Version FROM __Server), __origin = (SELECT Origin FROM __Server) WHERE rowid = NEW.rowid;
END;
CREATE TRIGGER [{0}__upd] AFTER UPDATE ON [{0}] WHEN NEW.__ver IS OLD.__ver BEGIN
  UPDATE __Server SET Version = Version + 1;
  UPDATE [{0}] SET __ver = (SELECT Version FROM __Server), __origin = (SELECT Origin FROM __Server) WHERE rowid = NEW.rowid;
END;
CREATE TRIGGER [{0}__del] AFTER DELETE ON [{0}] BEGIN
  UPDATE __Server SET Version = Version + 1;
  INSERT INTO __Tombstones VALUES ('{0}', {1}, (SELECT Version FROM __Server), (SELECT Origin FROM __Server));
END;", table, keyJoin));
                }
            }
        }

        public static SqliteConnection Open()
        {
            var con = new SqliteConnection("Data Source=" + DbPath + ";BinaryGUID=False;DateTimeFormat=ISO8601");
            con.Open();
            Exec(con, "PRAGMA busy_timeout = 30000");
            return con;
        }

        public static List<string> Tables(SqliteConnection con)
        {
            var list = new List<string>();
            foreach (DataRow r in Query(con, "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE '\\_%' ESCAPE '\\' AND name NOT LIKE 'sqlite%' ORDER BY name").Rows)
                list.Add((string)r[0]);
            return list;
        }

        /// <summary>Primary key columns of a table, in key order.</summary>
        public static List<string> Key(SqliteConnection con, string table)
        {
            var keys = new SortedList<long, string>();
            foreach (DataRow r in Query(con, "PRAGMA table_info([" + table + "])").Rows)
                if (Convert.ToInt64(r["pk"]) > 0) keys.Add(Convert.ToInt64(r["pk"]), (string)r["name"]);
            return new List<string>(keys.Values);
        }

        static SqliteCommand Command(SqliteConnection con, string sql, object[] args)
        {
            var cmd = con.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i + 1 < args.Length; i += 2)
                cmd.Parameters.Add(new SqliteParameter("@" + args[i], args[i + 1] ?? DBNull.Value));
            return cmd;
        }

        /// <summary>Runs SQL with parameters given as name, value pairs.</summary>
        public static int Exec(SqliteConnection con, string sql, params object[] args)
        {
            using (var cmd = Command(con, sql, args)) return cmd.ExecuteNonQuery();
        }

        public static DataTable Query(SqliteConnection con, string sql, params object[] args)
        {
            var t = new DataTable();
            using (var cmd = Command(con, sql, args))
            using (var r = cmd.ExecuteReader())
            {
                for (int i = 0; i < r.FieldCount; i++) t.Columns.Add(r.GetName(i), typeof(object));
                while (r.Read())
                {
                    var values = new object[r.FieldCount];
                    r.GetValues(values);
                    t.Rows.Add(values);
                }
            }
            return t;
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (var con = Open())
            using (var cmd = Command(con, sql, args))
            {
                object o = cmd.ExecuteScalar();
                return o == DBNull.Value ? null : o;
            }
        }

        public static DataTable Query(string sql, params object[] args)
        {
            using (var con = Open()) return Query(con, sql, args);
        }

        public static int Exec(string sql, params object[] args)
        {
            using (var con = Open()) return Exec(con, sql, args);
        }
    }
}
