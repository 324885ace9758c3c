// Stand-in for the ZenroLin server: ZenroLinService/ProvisionDatabase.ashx?UserGuid=&ClientGuid=&RetentionInDays=
// Builds the user's device database from the store and sends the file, which the client saves as its
// ZenroLinDb.sdf (ClientDatabaseProvisioning). The file is made through the client's own SQL CE
// stand-in (System.Data.SqlServerCe.dll, an SQLite file): every sync table with the store's columns,
// the user's rows of every table that is downloaded, then the tables registered for change tracking
// (so the provisioned rows are not local changes) with the received anchor of this moment.
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace ZenroLin.Server
{
    public class ProvisionDatabase : IHttpHandler
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            Guid user, client;
            if (!Guid.TryParse(context.Request.QueryString["UserGuid"], out user) ||
                Store.Scalar("SELECT count(*) FROM Users WHERE UserGuid = @u AND Active = 1", "u", user).ToString() == "0")
            {
                context.Response.StatusCode = 404;
                context.Response.Write("Unknown user");
                return;
            }
            if (!Guid.TryParse(context.Request.QueryString["ClientGuid"], out client)) client = Guid.NewGuid();
            Sync.RememberClient(new Microsoft.Synchronization.Data.SyncSession { ClientId = client }, user);

            string dir = Path.Combine(Path.GetDirectoryName(Store.DbPath), "Provision");
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, client + ".sdf");
            try
            {
                Build(file, user, client);
                context.Response.ContentType = "application/octet-stream";
                context.Response.BinaryWrite(File.ReadAllBytes(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        static void Build(string file, Guid user, Guid client)
        {
            // An empty file is enough here because the SqlCe classes in use write an SQLite file.
            // SQL Server Compact itself makes a new database through SqlCeEngine.CreateDatabase,
            // not from an empty file.
            File.Create(file).Dispose();
            using (var con = Store.Open())
            using (var tx = con.BeginTransaction())
            using (var ce = new SqlCeConnection("Data Source=" + file))
            {
                ce.Open();
                long top = Convert.ToInt64(Store.Query(con, "SELECT Version FROM __Server").Rows[0][0]);
                var anchor = Sync.MakeAnchor(top, Store.Epoch).Anchor;
                foreach (TableDef t in Sync.Tables)
                {
                    Run(ce, CreateTable(con, t.Name));
                    if (t.Direction == Microsoft.Synchronization.Data.SyncDirection.UploadOnly) continue;
                    DataTable rows = Sync.EmptyTable(con, t.Name);
                    Sync.Fill(con, rows, t, user, 0, top, Guid.Empty);
                    string cols = string.Join(",", rows.Columns.Cast<DataColumn>().Select(c => "[" + c.ColumnName + "]").ToArray());
                    string pars = string.Join(",", rows.Columns.Cast<DataColumn>().Select(c => "@p" + c.Ordinal).ToArray());
                    foreach (DataRow r in rows.Rows)
                        Run(ce, "INSERT INTO [" + t.Name + "] (" + cols + ") VALUES (" + pars + ")",
                            rows.Columns.Cast<DataColumn>().Select(c => new SqlCeParameter("@p" + c.Ordinal, r[c])).ToArray());
                }
                foreach (TableDef t in Sync.Tables)
                {
                    Run(ce, "INSERT INTO __sysSyncArticles (TableName) VALUES (@t)", new SqlCeParameter("@t", t.Name));
                    if (t.Direction != Microsoft.Synchronization.Data.SyncDirection.UploadOnly)
                        Run(ce, "UPDATE __sysSyncArticles SET ReceivedAnchor = @a WHERE TableName = @t", new SqlCeParameter("@a", anchor), new SqlCeParameter("@t", t.Name));
                }
                tx.Commit();
            }
        }

        /// <summary>CREATE TABLE in SQL CE's syntax from the store's own declaration of the table.</summary>
        static string CreateTable(Mono.Data.Sqlite.SqliteConnection con, string table)
        {
            var cols = Store.Query(con, "PRAGMA table_info([" + table + "])").Rows.Cast<DataRow>().Where(c => !((string)c["name"]).StartsWith("__")).ToList();
            var defs = cols.Select(c => string.Format("[{0}] {1}{2}{3}", c["name"], c["type"],
                Convert.ToInt64(c["notnull"]) != 0 ? " NOT NULL" : " NULL",
                Regex.IsMatch(c["dflt_value"] as string ?? "", "newid", RegexOptions.IgnoreCase) ? " DEFAULT NEWID()" : ""));
            var keys = cols.Where(c => Convert.ToInt64(c["pk"]) > 0).OrderBy(c => Convert.ToInt64(c["pk"])).Select(c => "[" + c["name"] + "]");
            return string.Format("CREATE TABLE [{0}] ({1}, CONSTRAINT [PK_{0}] PRIMARY KEY ({2}))", table, string.Join(", ", defs.ToArray()), string.Join(", ", keys.ToArray()));
        }

        static void Run(SqlCeConnection ce, string sql, params SqlCeParameter[] args)
        {
            using (var cmd = new SqlCeCommand(sql, ce, null))
            {
                foreach (var a in args) cmd.Parameters.Add(a);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
