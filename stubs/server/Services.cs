// Stand-in for the ZenroLin server: the smaller services the client calls.
//   Services/DeviceSetup.asmx  dependencies, upgrades and config pushes, from the files under Content/
//   Services/Cases.asmx        access cases (pins for gate access), kept in the store's __Cases
//   Services/TripData.asmx     a vehicle's current trip, from Vehicles, Routes and Users
//   Services/Mobile.asmx       exception and message logs from devices, into the store
//   (Cases, TripData and Mobile are also under ZenroLinService/, where the client derives their URLs)
//   ZenroLinService/Shape.ashx  the delivery area as a shapefile, for the Map Shape work item
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace ZenroLin.Server
{
    public class AuthHeader : SoapHeader
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class Dependency { public string Url { get; set; } public string MD5Checksum { get; set; } }

    public class Upgrade
    {
        public Guid DeviceUpgradeGuid { get; set; }
        public bool DoNotOverwrite { get; set; }
        public bool ExecuteFile { get; set; }
        public DateTime CreationDate { get; set; }
        public string UpgradeFileDestination { get; set; }
        public string UpgradeFileLocation { get; set; }
        public bool Reboot { get; set; }
        public string Version { get; set; }
        public string MD5Checksum { get; set; }
    }

    public class DeviceConfigFile { public string FileName { get; set; } public string Body { get; set; } public DateTime LastUpdated { get; set; } }

    /// <summary>
    /// Files it holds: Content/Dependencies/&lt;folder&gt;/* (dependencies, served from the same path),
    /// Content/Upgrades/* (each file one upgrade, oldest first by time; its name is its destination),
    /// Content/Configs/* (each file an XML body of config sections merged into the device's file of that name).
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    public class DeviceSetup : WebService
    {
        public AuthHeader AuthHeader;

        static string Root { get { return HttpRuntime.AppDomainAppPath; } }

        static string Md5(string file)
        {
            using (var md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(file))).Replace("-", "");
        }

        static IEnumerable<FileInfo> Files(string folder)
        {
            var dir = new DirectoryInfo(Path.Combine(Root, folder.Trim('/')));
            return dir.Exists ? dir.GetFiles().Where(f => !f.Name.StartsWith(".")).OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name) : Enumerable.Empty<FileInfo>();
        }

        [WebMethod, SoapHeader("AuthHeader")]
        public Dependency[] GetDependencies(string dependenciesFolder, string clientConfigKey, string deviceString)
        {
            string folder = "/" + (dependenciesFolder ?? "").Trim('/') + "/";
            return Files(folder).Select(f => new Dependency { Url = folder + f.Name, MD5Checksum = Md5(f.FullName) }).ToArray();
        }

        [WebMethod, SoapHeader("AuthHeader")]
        public Upgrade[] GetDeviceUpgrades(string clientConfigKey, Guid? lastDeviceUpgradeGuid, string appVersion, string deviceString)
        {
            var all = Files("Content/Upgrades").Select(f => new Upgrade
            {
                DeviceUpgradeGuid = new Guid(MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(f.Name))),
                CreationDate = f.LastWriteTimeUtc,
                UpgradeFileDestination = f.Name,
                UpgradeFileLocation = "/Content/Upgrades/" + f.Name,
                Version = appVersion,
                MD5Checksum = Md5(f.FullName),
            }).ToList();
            int applied = all.FindIndex(u => u.DeviceUpgradeGuid == lastDeviceUpgradeGuid);
            return all.Skip(applied + 1).ToArray();
        }

        [WebMethod, SoapHeader("AuthHeader")]
        public DeviceConfigFile[] GetDeviceConfigChanges(string clientConfigKey, string deviceString, DateTime lastConfigUpdate)
        {
            return Files("Content/Configs").Where(f => f.LastWriteTimeUtc > lastConfigUpdate.AddSeconds(1))
                .Select(f => new DeviceConfigFile { FileName = f.Name, Body = File.ReadAllText(f.FullName), LastUpdated = f.LastWriteTimeUtc }).ToArray();
        }
    }

    public class CaseContract
    {
        public string CaseID { get; set; }
        public int DayID { get; set; }
        public string MembershipNumber { get; set; }
        public string Cellphone { get; set; }
        public string Comments { get; set; }
        public string CustomerID { get; set; }
        public string StatusCode { get; set; }
        public string Symptom { get; set; }
    }

    /// <summary>
    /// A case id is "yyyyMMdd-DayID-pin". A case for a membership number that is a customer of the
    /// store is Approved at once, any other stays Opened. GetCase finds a case by id or pin; an
    /// Approved case is Redeemed by the first look-up at the gate.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    public class Cases : WebService
    {
        static CaseContract Create(string username, string membershipNumber, string symptom, string cellphone, string comments)
        {
            string day = DateTime.UtcNow.ToString("yyyyMMdd");
            int dayId = Convert.ToInt32(Store.Scalar("SELECT count(*) FROM __Cases WHERE CaseID LIKE @d", "d", day + "-%")) + 1;
            string pin = (Math.Abs((membershipNumber + cellphone + dayId).GetHashCode()) % 90000 + 10000).ToString();
            bool member = Convert.ToInt32(Store.Scalar("SELECT count(*) FROM Customers WHERE CustomerID = @m", "m", membershipNumber ?? "")) > 0;
            var c = new CaseContract
            {
                CaseID = day + "-" + dayId + "-" + pin, DayID = dayId, MembershipNumber = membershipNumber, Cellphone = cellphone,
                Comments = comments, CustomerID = member ? membershipNumber : null, StatusCode = member ? "Approved" : "Opened", Symptom = symptom
            };
            Store.Exec("INSERT INTO __Cases VALUES (@i, @d, @m, @c, @o, @u, @s, @y, @n, @t)", "i", c.CaseID, "d", c.DayID, "m", c.MembershipNumber,
                "c", c.Cellphone, "o", c.Comments, "u", c.CustomerID, "s", c.StatusCode, "y", c.Symptom, "n", username, "t", DateTime.UtcNow);
            return c;
        }

        static CaseContract Find(string id)
        {
            var rows = Store.Query("SELECT CaseID, DayID, MembershipNumber, Cellphone, Comments, CustomerID, StatusCode, Symptom FROM __Cases WHERE CaseID = @i OR CaseID LIKE @p",
                "i", id ?? "", "p", "%-" + (id ?? ""));
            if (rows.Rows.Count == 0) return new CaseContract { CaseID = "" };
            var r = rows.Rows[0];
            return new CaseContract
            {
                CaseID = (string)r[0], DayID = Convert.ToInt32(r[1]), MembershipNumber = r[2] as string, Cellphone = r[3] as string,
                Comments = r[4] as string, CustomerID = r[5] as string, StatusCode = r[6] as string, Symptom = r[7] as string
            };
        }

        [WebMethod]
        public OperationResult AddCase(string username, string membershipNumber, string symptom, string cellphone, string comments)
        {
            var c = Create(username, membershipNumber, symptom, cellphone, comments);
            return new OperationResult { ReturnCode = 200, OperationIdentity = c.CaseID, OperationStatus = c.StatusCode, Message = "Case created" };
        }

        [WebMethod]
        public CaseContract AddCaseWaitForApproval(string username, string membershipNumber, string symptom, string cellphone, string comments)
        {
            return Create(username, membershipNumber, symptom, cellphone, comments);
        }

        [WebMethod]
        public CaseContract GetCaseWaitForApproval(string id)
        {
            return Find(id);
        }

        [WebMethod]
        public CaseContract GetCase(string id)
        {
            var c = Find(id);
            if (c.StatusCode == "Approved") Store.Exec("UPDATE __Cases SET StatusCode = 'Redeemed' WHERE CaseID = @i", "i", c.CaseID);
            return c;
        }
    }

    public class TripVehicleContract
    {
        public string VehicleRegNo { get; set; }
        public Guid VehicleGuid { get; set; }
        public int VehicleTypeID { get; set; }
        public string RouteNumber { get; set; }
        public Guid UserGuid { get; set; }
        public string DriverName { get; set; }
        public Guid WorkItemGuid { get; set; }
        public int WorkItemStatusID { get; set; }
    }

    [WebService(Namespace = "http://tempuri.org/")]
    public class TripData : WebService
    {
        /// <summary>The vehicle and its latest route (trip) with the trip's driver and status; null for an unknown vehicle.</summary>
        [WebMethod]
        public TripVehicleContract GetTripVehicleContract(string vehicleRegNo)
        {
            var rows = Store.Query(@"SELECT v.VehicleRegNo, v.VehicleGuid, v.VehicleTypeID, r.RouteNumber, r.UserGuid, u.FirstName || ' ' || u.LastName, r.WorkItemGuid, w.WorkItemStatusID
                FROM Vehicles v LEFT JOIN Routes r ON r.VehicleRegNo = v.VehicleRegNo LEFT JOIN Users u ON u.UserGuid = r.UserGuid LEFT JOIN WorkItems w ON w.WorkItemGuid = r.WorkItemGuid
                WHERE v.VehicleRegNo = @v COLLATE NOCASE ORDER BY r.RouteDate DESC LIMIT 1", "v", vehicleRegNo ?? "").Rows;
            if (rows.Count == 0) return null;
            var x = rows[0];
            return new TripVehicleContract
            {
                VehicleRegNo = (string)x[0], VehicleGuid = Sync.ToGuid(x[1]), VehicleTypeID = x[2] is DBNull ? 0 : Convert.ToInt32(x[2]),
                RouteNumber = x[3] as string, UserGuid = Sync.ToGuid(x[4]), DriverName = x[5] as string, WorkItemGuid = Sync.ToGuid(x[6]),
                WorkItemStatusID = x[7] is DBNull ? 0 : Convert.ToInt32(x[7])
            };
        }
    }

    [WebService(Namespace = "http://tempuri.org/")]
    [XmlInclude(typeof(Guid[]))]
    public class Mobile : WebService
    {
        [WebMethod]
        public OperationResult AddException(string Type, string Exception, string userId, string ErrorCode)
        {
            Guid user;
            Guid.TryParse((userId ?? "").Replace("_", "-"), out user);
            var id = Guid.NewGuid();
            Store.Exec("INSERT INTO ExceptionLogs (ExceptionLogGuid, UserGuid, ExceptionType, ExceptionMessage, CreationDate) VALUES (@g, @u, @t, @m, @d)",
                "g", id, "u", user == Guid.Empty ? (object)null : user, "t", Type, "m", (ErrorCode == null ? "" : ErrorCode + ": ") + Exception, "d", DateTime.UtcNow);
            return new OperationResult { ReturnCode = 200, OperationIdentity = id.ToString(), OperationStatus = "OK" };
        }

        [WebMethod]
        public OperationResult AddMessageLogByParams(string Type, string MessageID, string Message, string userId, int status)
        {
            Store.Exec("INSERT INTO __MessageLog VALUES (@t, @i, @m, @u, @s, @d)", "t", Type, "i", MessageID, "m", Message, "u", userId, "s", status, "d", DateTime.UtcNow);
            return new OperationResult { ReturnCode = 200, OperationIdentity = MessageID, OperationStatus = "OK" };
        }
    }

    /// <summary>
    /// The delivery area as an ESRI shapefile (.shp), which the Map Shape work item downloads
    /// (ShapeFilePath): one polygon through the depot and customers of the store, in the order of
    /// their angle around their centre, in longitude/latitude.
    /// </summary>
    public class Shape : IHttpHandler
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            var points = Store.Query("SELECT Longitude, Latitude FROM Principals WHERE Longitude IS NOT NULL UNION SELECT Longitude, Latitude FROM Customers WHERE Longitude IS NOT NULL")
                .Rows.Cast<System.Data.DataRow>().Select(r => new[] { Convert.ToDouble(r[0]), Convert.ToDouble(r[1]) }).ToList();
            double cx = points.Average(p => p[0]), cy = points.Average(p => p[1]);
            // Sorting by rising angle around the centre, with longitude as x and latitude as y,
            // puts the ring counterclockwise. The ESRI shapefile standard orders the vertices of
            // an outer polygon ring clockwise and takes counterclockwise rings as holes.
            points = points.OrderBy(p => Math.Atan2(p[1] - cy, p[0] - cx)).ToList();
            points.Add(points[0]);
            double[] box = { points.Min(p => p[0]), points.Min(p => p[1]), points.Max(p => p[0]), points.Max(p => p[1]) };
            int content = 44 + 4 + 16 * points.Count; // type, box, part and point counts, one part index, points
            var file = new MemoryStream();
            var w = new BinaryWriter(file);
            Action<int> bigEndian = v => w.Write(System.Net.IPAddress.HostToNetworkOrder(v));
            bigEndian(9994); for (int i = 0; i < 5; i++) w.Write(0);
            bigEndian((100 + 8 + content) / 2); w.Write(1000); w.Write(5);
            foreach (double d in box) w.Write(d);
            for (int i = 0; i < 4; i++) w.Write(0.0);
            bigEndian(1); bigEndian(content / 2);
            w.Write(5); foreach (double d in box) w.Write(d);
            w.Write(1); w.Write(points.Count); w.Write(0);
            foreach (var p in points) { w.Write(p[0]); w.Write(p[1]); }
            context.Response.ContentType = "application/octet-stream";
            context.Response.BinaryWrite(file.ToArray());
        }
    }
}
