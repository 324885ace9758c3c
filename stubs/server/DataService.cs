// Stand-in for the ZenroLin server: ZenroLinService/Data.asmx, the service a device logs in to,
// reports work item statuses and locations to, and synchronises its database with. Everything is
// computed from the store (Store.cs) and what the devices send.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Synchronization.Data;

namespace ZenroLin.Server
{
    public struct SYSTEMTIME
    {
        public ushort wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
    }

    /// <summary>Win32 TIME_ZONE_INFORMATION, as the client's LoginResult carries it.</summary>
    public struct TIME_ZONE_INFORMATION
    {
        public int Bias;
        public string StandardName;
        public SYSTEMTIME StandardDate;
        public int StandardBias;
        public string DaylightName;
        public SYSTEMTIME DaylightDate;
        public int DaylightBias;
    }

    /// <summary>Same XML as the client's ZenroLin.Shared.Core.LoginResult.</summary>
    public class LoginResult
    {
        [XmlAttribute] public Guid UserGuid { get; set; }
        [XmlAttribute] public string UserName { get; set; }
        [XmlAttribute] public int DatabaseVersionNo { get; set; }
        [XmlAttribute] public DateTime ServerUtcDateTime { get; set; }
        [XmlAttribute] public int VehicleTypeID { get; set; }
        [XmlAttribute] public int UserTypeID { get; set; }
        public TIME_ZONE_INFORMATION ServerTimeZoneInformation { get; set; }
        [XmlAttribute] public string Message { get; set; }
        [XmlAttribute] public DateTime LastDeviceAcceptanceDate { get; set; }
    }

    /// <summary>One table of the sync: SyncDirection is Microsoft.Synchronization.Data.SyncDirection's number.</summary>
    public class SyncTableDefinition
    {
        public string TableName { get; set; }
        public int SyncDirection { get; set; }
        public SyncEvent SyncEvent { get; set; }
    }

    /// <summary>When a table syncs: OnAppStartup tables are reference data, kept over a logout.</summary>
    public enum SyncEvent { OnAppStartup, AfterLogin, Messages, OnLoginAndSync, OnSyncOnly }

    public class OperationResult
    {
        public int ReturnCode { get; set; }
        public string OperationIdentity { get; set; }
        public string OperationStatus { get; set; }
        public string Message { get; set; }
        public string DebugInformation { get; set; }
        public object ReturnValue { get; set; }
    }

    [WebService(Namespace = "http://tempuri.org/")]
    public class DataService : WebService
    {
        [WebMethod]
        public LoginResult Login(string userName, string password, string deviceId)
        {
            var rows = Store.Query(@"SELECT u.UserGuid, u.UserName, u.UserTypeID, u.LastDeviceAcceptanceDate, v.VehicleTypeID
                FROM Users u LEFT JOIN Vehicles v ON v.VehicleRegNo = u.VehicleRegNo
                WHERE u.UserName = @n COLLATE NOCASE AND u.Password = @p AND u.Active = 1", "n", userName, "p", password).Rows;
            if (rows.Count == 0)
                return new LoginResult { Message = "Invalid user name or password.", ServerUtcDateTime = DateTime.UtcNow, ServerTimeZoneInformation = TimeZone() };
            DataRow r = rows[0];
            var userGuid = Sync.ToGuid(r[0]);
            Store.Exec("DELETE FROM __Devices WHERE DeviceID = @d", "d", deviceId ?? "");
            Store.Exec("INSERT INTO __Devices (DeviceID, UserGuid, LoginDate) VALUES (@d, @u, @t)", "d", deviceId ?? "", "u", userGuid, "t", DateTime.UtcNow);
            return new LoginResult
            {
                UserGuid = userGuid,
                UserName = (string)r[1],
                UserTypeID = Convert.ToInt32(r[2]),
                LastDeviceAcceptanceDate = r[3] is DBNull ? DateTime.MinValue : Convert.ToDateTime(r[3]),
                VehicleTypeID = r[4] is DBNull ? 0 : Convert.ToInt32(r[4]),
                DatabaseVersionNo = ServerDatabaseVersion(),
                ServerUtcDateTime = DateTime.UtcNow,
                ServerTimeZoneInformation = TimeZone(),
            };
        }

        /// <summary>
        /// The stub fills only Bias, StandardName and DaylightName. Bias is taken from the offset
        /// in force right now, so daylight saving is included, and StandardDate, DaylightDate,
        /// StandardBias and DaylightBias stay zero. In Win32's TIME_ZONE_INFORMATION, as
        /// GetTimeZoneInformation fills it, Bias holds the standard-time offset alone and the
        /// transition dates and DaylightBias describe the daylight-saving change.
        /// </summary>
        static TIME_ZONE_INFORMATION TimeZone()
        {
            TimeZoneInfo tz = TimeZoneInfo.Local;
            return new TIME_ZONE_INFORMATION
            {
                Bias = -(int)tz.GetUtcOffset(DateTime.UtcNow).TotalMinutes,
                StandardName = tz.StandardName,
                DaylightName = tz.DaylightName,
            };
        }

        [WebMethod]
        public void Logout(string userName, string deviceId)
        {
            Store.Exec("UPDATE __Devices SET LogoutDate = @t WHERE DeviceID = @d", "t", DateTime.UtcNow, "d", deviceId ?? "");
        }

        [WebMethod]
        public int ServerDatabaseVersion()
        {
            return Convert.ToInt32(Store.Scalar("SELECT DatabaseVersionID FROM DatabaseVersions ORDER BY CreationDate DESC LIMIT 1") ?? 0);
        }

        [WebMethod]
        public SyncTableDefinition[] GetSyncTables()
        {
            return Sync.Tables.Select(t => new SyncTableDefinition { TableName = t.Name, SyncDirection = (int)t.Direction, SyncEvent = t.Event }).ToArray();
        }

        [WebMethod]
        public void SyncCompleted(Guid userGuid, int durationSeconds, string syncEvents)
        {
            Store.Exec("INSERT INTO __SyncLog (UserGuid, Date, DurationSeconds, SyncEvents) VALUES (@u, @t, @d, @e)",
                "u", userGuid, "t", DateTime.UtcNow, "d", durationSeconds, "e", syncEvents);
        }

        [WebMethod]
        public OperationResult AddWorkItemLocation(Guid userGuid, Guid workItemGuid, int workItemStatusID, int workItemSystemTypeID,
            decimal longitude, decimal latitude, bool triangulated, DateTime locationDate, string cellTowerID, int cellSignalLevel,
            float speedKmph, float heading, float altitude, int satellites, string data, DateTime clientUtcNow, Guid? workItemTemplateItemGuid)
        {
            return AddLocation(userGuid, workItemGuid, workItemStatusID, workItemSystemTypeID, data, clientUtcNow,
                "Longitude", (double)longitude, "Latitude", (double)latitude, "Triangulated", triangulated, "LocationDate", locationDate,
                "CellTowerID", cellTowerID, "CellSignalLevel", cellSignalLevel, "SpeedKmph", speedKmph, "Heading", heading,
                "Altitude", altitude, "Satelites", satellites);
        }

        [WebMethod]
        public OperationResult AddWorkItemStatusOnly(Guid userGuid, Guid workItemGuid, int workItemStatusID, int workItemSystemTypeID,
            string data, DateTime clientUtcNow, Guid? workItemTemplateItemGuid)
        {
            return AddLocation(userGuid, workItemGuid, workItemStatusID, workItemSystemTypeID, data, clientUtcNow, "LocationDate", clientUtcNow);
        }

        /// <summary>Stores the status (and position) in Locations, where a device's own fallback rows go too.</summary>
        static OperationResult AddLocation(Guid userGuid, Guid workItemGuid, int status, int systemType, string data, DateTime clientUtcNow, params object[] more)
        {
            var values = new List<object> { "LocationGuid", Guid.NewGuid(), "UserGuid", userGuid, "WorkItemGuid", workItemGuid,
                "WorkItemStatusID", status, "WorkItemSystemTypeID", systemType, "NotifiedOnStatusChanged", true, "Data", data,
                "DateLogged", DateTime.UtcNow, "CreationDate", DateTime.UtcNow };
            values.AddRange(more);
            var names = Enumerable.Range(0, values.Count / 2).Select(i => (string)values[2 * i]).ToArray();
            Store.Exec(string.Format("INSERT INTO Locations ({0}) VALUES ({1})", string.Join(",", names), string.Join(",", names.Select(n => "@" + n).ToArray())), values.ToArray());
            return new OperationResult { ReturnCode = 200, OperationIdentity = Convert.ToString(values[1]), OperationStatus = "OK", Message = "Stored" };
        }

        [WebMethod]
        public void UploadClientExceptionsLog(string userGuid, byte[] file)
        {
            Save("ExceptionsLog", userGuid, file);
        }

        [WebMethod]
        public void UploadClientDatabase(string userGuid, byte[] file)
        {
            Save("Database", userGuid, file);
        }

        static void Save(string kind, string userGuid, byte[] file)
        {
            string dir = Path.Combine(Path.GetDirectoryName(Store.DbPath), "Uploads");
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, string.Format("{0}_{1}_{2:yyyyMMddHHmmss}.gz", kind, Path.GetFileName(userGuid ?? ""), DateTime.UtcNow)), file ?? new byte[0]);
        }

        // The sync contract (ServerSyncProviderProxy calls these on the client's proxy).

        [WebMethod]
        public string[] GetServerTableChanges(Guid userGuid, SyncGroupMetadata clientMetadata, SyncSession session)
        {
            Sync.RememberClient(session, userGuid);
            return Sync.ChangedTables(userGuid, clientMetadata, session);
        }

        [WebMethod]
        public SyncServerInfo GetServerInfo(SyncSession syncSession)
        {
            return new SyncServerInfo { TableNames = Sync.Tables.Select(t => t.Name).ToArray() };
        }

        [WebMethod]
        public SyncSchema GetSchema(string[] tableNames, SyncSession syncSession)
        {
            return Sync.Schema(tableNames);
        }

        [WebMethod]
        public SyncContext GetChanges(SyncGroupMetadata groupMetadata, SyncSession syncSession)
        {
            return Sync.GetChanges(groupMetadata, syncSession);
        }

        [WebMethod]
        public SyncContext ApplyChanges(SyncGroupMetadata groupMetadata, DataSet dataSet, SyncSession syncSession)
        {
            return Sync.ApplyChanges(groupMetadata, dataSet, syncSession);
        }
    }
}
