// Stand-in for the ZenroLin server: the server side of the sync (Sync Services for ADO.NET, N-tier).
// Which tables sync and in which direction, which rows are a user's, and the changes since a
// client's anchor. An anchor is the store's change sequence number (8 bytes, little-endian)
// followed by the store's epoch (16 bytes); one from another store is refused with the fault
// the client handles (ZenroLinServices / ChangeTrackingCleanedUp).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Services.Protocols;
using System.Xml;
using Microsoft.Synchronization.Data;
using Mono.Data.Sqlite;

namespace ZenroLin.Server
{
    public class TableDef
    {
        public string Name;
        public SyncDirection Direction;
        public SyncEvent Event;
        /// <summary>SQL condition for the rows of user @UserGuid; null = every row.</summary>
        public string Scope;
    }

    public static class Sync
    {
        const string ByWorkItem = "WorkItemGuid IN (SELECT WorkItemGuid FROM WorkItems WHERE UserGuid = @UserGuid)";
        const string ByUser = "UserGuid = @UserGuid";

        static TableDef T(string name, SyncDirection d, SyncEvent e, string scope) { return new TableDef { Name = name, Direction = d, Event = e, Scope = scope }; }
        static IEnumerable<TableDef> Many(SyncDirection d, SyncEvent e, string scope, params string[] names) { return names.Select(n => T(n, d, e, scope)); }

        public static readonly List<TableDef> Tables = new List<TableDef>()
            // reference data, downloaded, kept over a logout
            .Concat(Many(SyncDirection.DownloadOnly, SyncEvent.OnAppStartup, null,
                "WorkItemTypes", "WorkItemTemplates", "WorkItemTemplateItems", "WorkItemTemplateItemProperties", "WorkItemStatusses",
                "WorkItemSystemTypes", "WorkItemTemplateTypes", "LookupItems", "DatabaseVersions", "Principals", "Customers", "Branches",
                "VehicleTypes", "CheckPoints", "PalletTypes", "Products", "BarcodeItems"))
            // the user's issued work (downloaded) and what the device does with it (both ways)
            .Concat(Many(SyncDirection.DownloadOnly, SyncEvent.OnLoginAndSync, ByWorkItem, "Loads", "CheckingItems", "CaseWorkItems", "ServiceActivities"))
            .Concat(Many(SyncDirection.DownloadOnly, SyncEvent.OnLoginAndSync, ByUser, "Cases", "Resources"))
            .Concat(Many(SyncDirection.Bidirectional, SyncEvent.OnLoginAndSync, ByUser, "WorkItems", "Routes", "CustomerVisits"))
            .Concat(Many(SyncDirection.Bidirectional, SyncEvent.OnLoginAndSync, ByWorkItem, "WorkItemProperties", "WorkItemValues",
                "VehicleRecoveries", "VehicleRecoveryDeliveries", "VehicleRecoveryInspections", "WorkItemAssistants"))
            .Concat(Many(SyncDirection.Bidirectional, SyncEvent.OnAppStartup, null, "Users", "Contacts", "Vehicles"))
            .Concat(new[] {
                T("Messages", SyncDirection.Bidirectional, SyncEvent.Messages, ByUser),
                T("CustomerVisitDocuments", SyncDirection.Bidirectional, SyncEvent.OnLoginAndSync, "ReferenceID IN (SELECT ReferenceID FROM CustomerVisits WHERE UserGuid = @UserGuid)"),
                T("CustomerVisitDocumentProducts", SyncDirection.Bidirectional, SyncEvent.OnLoginAndSync,
                    "DocumentID IN (SELECT DocumentID FROM CustomerVisitDocuments WHERE ReferenceID IN (SELECT ReferenceID FROM CustomerVisits WHERE UserGuid = @UserGuid))"),
                T("CaseProducts", SyncDirection.Bidirectional, SyncEvent.OnLoginAndSync, "CaseGuid IN (SELECT CaseGuid FROM Cases WHERE UserGuid = @UserGuid)"),
                T("BootStock", SyncDirection.Bidirectional, SyncEvent.OnLoginAndSync, "AllocatedToResourceGuid IN (SELECT ResourceGuid FROM Resources WHERE UserGuid = @UserGuid)") })
            // made on the device, uploaded
            .Concat(Many(SyncDirection.UploadOnly, SyncEvent.OnSyncOnly, ByUser, "Locations", "ExceptionLogs"))
            .Concat(Many(SyncDirection.UploadOnly, SyncEvent.OnSyncOnly, ByWorkItem, "Signatures", "Photos", "WorkItemLookupItems",
                "OdometerReadings", "Refuelings", "TankLevels", "Weighbridges", "TollRoads", "TrafficAccidents", "TrafficOffences", "Breakdowns",
                "Drawings", "LicenseDisks", "DriversLicenseDisks", "Diagnoses", "MapPoints", "Pallets", "ScanItems",
                "ScannedCheckPoints", "ProductEntries", "AbsentBootStock", "AbsentCaseProducts"))
            .Concat(Many(SyncDirection.UploadOnly, SyncEvent.OnSyncOnly, null, "DistanceTrackers"))
            .ToList();

        public static TableDef Find(string name)
        {
            return Tables.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public static Guid ToGuid(object o)
        {
            return o is Guid ? (Guid)o : o is byte[] ? new Guid((byte[])o) : o == null || o is DBNull ? Guid.Empty : new Guid(o.ToString());
        }

        // ---- anchors ----

        public static SyncAnchor MakeAnchor(long version, Guid epoch)
        {
            return new SyncAnchor { Anchor = BitConverter.GetBytes(version).Concat(epoch.ToByteArray()).ToArray() };
        }

        /// <summary>The version an anchor stands for; 0 for an empty anchor (everything).</summary>
        static long Version(SyncAnchor anchor, Guid epoch)
        {
            if (anchor == null || anchor.Anchor == null || anchor.Anchor.Length == 0) return 0;
            if (anchor.Anchor.Length != 24 || new Guid(anchor.Anchor.Skip(8).ToArray()) != epoch)
            {
                var doc = new XmlDocument();
                XmlNode detail = doc.CreateNode(XmlNodeType.Element, SoapException.DetailElementName.Name, SoapException.DetailElementName.Namespace);
                detail.InnerText = "ChangeTrackingCleanedUp";
                throw new SoapException("The change tracking this anchor refers to has been cleaned up.", new XmlQualifiedName("ZenroLinServices"), "", detail);
            }
            return BitConverter.ToInt64(anchor.Anchor, 0);
        }

        // ---- which user a sync client serves ----

        public static void RememberClient(SyncSession session, Guid userGuid)
        {
            if (session == null || session.ClientId == Guid.Empty || userGuid == Guid.Empty) return;
            Store.Exec("INSERT OR REPLACE INTO __Clients (ClientId, UserGuid) VALUES (@c, @u)", "c", session.ClientId, "u", userGuid);
        }

        /// <summary>The group is named "UserGuid_counter" by the client; else the user who last used this client id.</summary>
        static Guid UserOf(SyncGroupMetadata group, SyncSession session)
        {
            Guid user;
            if (group != null && group.GroupName != null && Guid.TryParse(group.GroupName.Split('_')[0], out user)) return user;
            return ToGuid(Store.Scalar("SELECT UserGuid FROM __Clients WHERE ClientId = @c", "c", session == null ? Guid.Empty : session.ClientId));
        }

        static string Where(TableDef t, string extra)
        {
            return " WHERE " + (t.Scope == null ? "" : "(" + t.Scope + ") AND ") + extra;
        }

        // ---- what changed ----

        public static string[] ChangedTables(Guid userGuid, SyncGroupMetadata metadata, SyncSession session)
        {
            var result = new List<string>();
            using (var con = Store.Open())
            {
                Guid epoch = Store.Epoch;
                Guid client = session == null ? Guid.Empty : session.ClientId;
                foreach (SyncTableMetadata m in metadata.TablesMetadata)
                {
                    TableDef t = Find(m.TableName);
                    if (t == null || t.Direction == SyncDirection.UploadOnly) continue;
                    long since = Version(m.LastReceivedAnchor, epoch);
                    // a table never received is "changed", so that the client creates it
                    if (since == 0
                        || Convert.ToInt64(Store.Query(con, "SELECT count(*) FROM [" + t.Name + "]" + Where(t, "__ver > @v AND (__origin IS NULL OR __origin <> @c)"),
                            "UserGuid", userGuid, "v", since, "c", client).Rows[0][0]) > 0
                        || Convert.ToInt64(Store.Query(con, "SELECT count(*) FROM __Tombstones WHERE TableName = @t AND __ver > @v AND (__origin IS NULL OR __origin <> @c)",
                            "t", t.Name, "v", since, "c", client).Rows[0][0]) > 0)
                        result.Add(t.Name);
                }
            }
            return result.ToArray();
        }

        // ---- schema ----

        public static Type ClrType(string declared)
        {
            string d = Regex.Replace(declared ?? "", @"\(.*\)", "").Trim().ToLowerInvariant();
            switch (d)
            {
                case "uniqueidentifier": return typeof(Guid);
                case "int": case "smallint": case "tinyint": return typeof(int);
                case "bigint": return typeof(long);
                case "bit": return typeof(bool);
                case "datetime": return typeof(DateTime);
                case "float": return typeof(double);
                case "real": return typeof(float);
                case "money": case "numeric": case "decimal": return typeof(decimal);
                case "image": case "varbinary": case "binary": return typeof(byte[]);
                default: return typeof(string);
            }
        }

        /// <summary>An empty DataTable shaped like the store's table (tracking columns left out).</summary>
        public static DataTable EmptyTable(SqliteConnection con, string name)
        {
            var table = new DataTable(name);
            var keys = new List<DataColumn>();
            foreach (DataRow c in Store.Query(con, "PRAGMA table_info([" + name + "])").Rows)
            {
                string col = (string)c["name"];
                if (col.StartsWith("__")) continue;
                var dc = table.Columns.Add(col, ClrType(c["type"] as string));
                var len = Regex.Match(c["type"] as string ?? "", @"char\((\d+)\)", RegexOptions.IgnoreCase);
                if (len.Success) dc.MaxLength = int.Parse(len.Groups[1].Value);
                dc.AllowDBNull = Convert.ToInt64(c["notnull"]) == 0;
                if (Convert.ToInt64(c["pk"]) > 0) keys.Add(dc);
            }
            table.PrimaryKey = keys.ToArray();
            return table;
        }

        public static SyncSchema Schema(IEnumerable<string> tableNames)
        {
            var ds = new DataSet("SyncSchema");
            using (var con = Store.Open())
                foreach (string name in tableNames ?? Tables.Select(t => t.Name))
                    if (Find(name) != null) ds.Tables.Add(EmptyTable(con, Find(name).Name));
            return new SyncSchema { SchemaDataSet = ds };
        }

        public static object ToColumn(object value, Type type)
        {
            if (value == null || value is DBNull) return DBNull.Value;
            if (type == typeof(Guid)) return ToGuid(value);
            if (type == typeof(byte[])) return value is byte[] ? value : Convert.FromBase64String(value.ToString());
            if (type == typeof(DateTime) && value is string) return DateTime.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Rows of the table for the user, changed after version since (all when since = 0), into table.</summary>
        public static void Fill(SqliteConnection con, DataTable table, TableDef t, Guid user, long since, long upTo, Guid client)
        {
            string cols = string.Join(",", table.Columns.Cast<DataColumn>().Select(c => "[" + c.ColumnName + "]").ToArray());
            foreach (DataRow r in Store.Query(con, "SELECT " + cols + ", __insver FROM [" + t.Name + "]" +
                Where(t, "__ver > @v AND __ver <= @top AND (__origin IS NULL OR __origin <> @c)"), "UserGuid", user, "v", since, "top", upTo, "c", client).Rows)
            {
                DataRow row = table.NewRow();
                foreach (DataColumn c in table.Columns) row[c] = ToColumn(r[c.ColumnName], c.DataType);
                table.Rows.Add(row);
                if (since > 0 && Convert.ToInt64(r["__insver"]) <= since) { row.AcceptChanges(); row.SetModified(); }
            }
            if (since == 0) return;
            foreach (DataRow r in Store.Query(con, "SELECT KeyValues FROM __Tombstones WHERE TableName = @t AND __ver > @v AND __ver <= @top AND (__origin IS NULL OR __origin <> @c)",
                "t", t.Name, "v", since, "top", upTo, "c", client).Rows)
            {
                string[] parts = ((string)r[0]).Split('|');
                DataRow row = table.NewRow();
                for (int i = 0; i < table.PrimaryKey.Length && i < parts.Length; i++) row[table.PrimaryKey[i]] = ToColumn(parts[i], table.PrimaryKey[i].DataType);
                try { table.Rows.Add(row); row.AcceptChanges(); row.Delete(); }
                catch (ConstraintException) { } // deleted and inserted again: the row is already there
            }
        }

        public static SyncContext GetChanges(SyncGroupMetadata group, SyncSession session)
        {
            var context = new SyncContext { DataSet = new DataSet() };
            Guid user = UserOf(group, session), client = session == null ? Guid.Empty : session.ClientId;
            using (var con = Store.Open())
            using (var tx = con.BeginTransaction())
            {
                Guid epoch = Store.Epoch;
                long top = Convert.ToInt64(Store.Query(con, "SELECT Version FROM __Server").Rows[0][0]);
                // parents before children: in the order of Tables
                foreach (TableDef t in Tables)
                {
                    SyncTableMetadata m = group.TablesMetadata.FirstOrDefault(x => string.Equals(x.TableName, t.Name, StringComparison.OrdinalIgnoreCase));
                    if (m == null || t.Direction == SyncDirection.UploadOnly) continue;
                    DataTable table = EmptyTable(con, t.Name);
                    Fill(con, table, t, user, t.Direction == SyncDirection.Snapshot ? 0 : Version(m.LastReceivedAnchor, epoch), top, client);
                    if (table.Rows.Count == 0) continue;
                    context.DataSet.Tables.Add(table);
                    context.GroupProgress.TablesProgress.Add(new SyncTableProgress
                    {
                        TableName = t.Name,
                        Inserts = table.Rows.Cast<DataRow>().Count(r => r.RowState == DataRowState.Added),
                        Updates = table.Rows.Cast<DataRow>().Count(r => r.RowState == DataRowState.Modified),
                        Deletes = table.Rows.Cast<DataRow>().Count(r => r.RowState == DataRowState.Deleted),
                    });
                }
                context.NewAnchor = MakeAnchor(top, epoch);
                tx.Commit();
            }
            return context;
        }

        /// <summary>Stores the client's inserted and updated rows (upsert by key); deletes are not taken.</summary>
        public static SyncContext ApplyChanges(SyncGroupMetadata group, DataSet dataSet, SyncSession session)
        {
            var context = new SyncContext { NewAnchor = group == null ? null : group.NewAnchor };
            Guid client = session == null ? Guid.Empty : session.ClientId;
            RememberClient(session, UserOf(group, session));
            using (var con = Store.Open())
            using (var tx = con.BeginTransaction())
            {
                Store.Exec(con, "UPDATE __Server SET Origin = @c", "c", client); // the triggers stamp the rows with it
                foreach (DataTable table in dataSet == null ? new List<DataTable>() : dataSet.Tables.Cast<DataTable>().ToList())
                {
                    TableDef t = Find(table.TableName);
                    var progress = new SyncTableProgress { TableName = table.TableName };
                    context.GroupProgress.TablesProgress.Add(progress);
                    if (t == null || t.Direction == SyncDirection.DownloadOnly || t.Direction == SyncDirection.Snapshot) continue;
                    DataTable shape = EmptyTable(con, t.Name);
                    List<string> keys = shape.PrimaryKey.Select(c => c.ColumnName).ToList();
                    foreach (DataRow row in table.Rows)
                    {
                        if (row.RowState == DataRowState.Deleted) continue;
                        if (row.RowState == DataRowState.Added) progress.Inserts++; else progress.Updates++;
                        try
                        {
                            var cols = shape.Columns.Cast<DataColumn>().Where(c => table.Columns.Contains(c.ColumnName)).Select(c => c.ColumnName).ToList();
                            var args = new List<object>();
                            for (int i = 0; i < cols.Count; i++) { args.Add("p" + i); args.Add(ToColumn(row[cols[i]], shape.Columns[cols[i]].DataType)); }
                            string keyWhere = string.Join(" AND ", keys.Select(k => "[" + k + "] = @p" + cols.IndexOf(k)).ToArray());
                            int n = keys.All(cols.Contains) ? Store.Exec(con, "UPDATE [" + t.Name + "] SET " +
                                string.Join(", ", cols.Select((c, i) => "[" + c + "] = @p" + i).ToArray()) + " WHERE " + keyWhere, args.ToArray()) : 0;
                            if (n == 0)
                                Store.Exec(con, "INSERT INTO [" + t.Name + "] (" + string.Join(",", cols.Select(c => "[" + c + "]").ToArray()) +
                                    ") VALUES (" + string.Join(",", cols.Select((c, i) => "@p" + i).ToArray()) + ")", args.ToArray());
                            progress.ChangesApplied++;
                        }
                        catch (Exception ex)
                        {
                            progress.ChangesFailed++;
                            Console.Error.WriteLine("ApplyChanges {0}: {1}", t.Name, ex.Message);
                        }
                    }
                }
                Store.Exec(con, "UPDATE __Server SET Origin = NULL");
                tx.Commit();
            }
            return context;
        }
    }
}
