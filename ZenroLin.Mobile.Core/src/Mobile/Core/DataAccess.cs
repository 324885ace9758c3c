/*
 * Wraps a SQL Server Compact local database in static helpers that give each thread its own cached
 * connection, run plain-text or parameterized commands, and turn dictionaries and DataRows into
 * INSERT and UPDATE statements. Every execute path goes through the Connection property. That
 * property counts uses per thread, closes and discards the connection once the count passes the
 * configured limit, and waits while BackupDeleteDatabase has the deleting flag set. Login chooses
 * between the remote service proxy and a check against the local Users table. Work items are built
 * recursively from template rows. Sync table definitions fetched from the service are cached until
 * ResetConfig clears them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Devices;
using ZenroLin.Mobile.Sync;
using ZenroLin.Mobile.WinApi;
using ZenroLin.Shared;
using ZenroLin.Shared.Core;
using Mobile = ZenroLin.Mobile;

namespace ZenroLin.Mobile.Core
{
    public static class DataAccess
    {
        /// <summary>
        /// Guards the connection and counter dictionaries and the cached versions, proxy and sync
        /// tables. Monitor locks are re-entrant, so the nested Connection fetch made while a
        /// connection is being opened does not deadlock on this lock.
        /// </summary>
        private readonly static object syncLock = new object();

        /// <summary>
        /// Maps each thread's key from ConnectionKey to that thread's connection. FlushConnection
        /// removes single entries and ResetConnection removes all of them.
        /// </summary>
        private static Dictionary<string, SqlCeConnection> connections = new Dictionary<string, SqlCeConnection>();
        /// <summary>
        /// Counts Connection fetches per thread key since that key's connection was last flushed.
        /// The first fetch stores 0 and each later fetch adds 1.
        /// </summary>
        private static Dictionary<string, int> executeCounter = new Dictionary<string, int>();

        private static System.Version clientVersion;
        private static System.Version appVersion;

        /// <summary>
        /// Holds the URL the cached proxy was built with, so ZenroLinServiceData can tell when the
        /// configured URL has changed.
        /// </summary>
        private static string currentServiceUrl;
        private static ConfiguredSyncWebServiceProxy zenroLinServiceData = null;
        private static DeviceSetup.DeviceSetup zenroLinSetup = null;
        /// <summary>
        /// Filled by GetSyncTables and set back to null by ResetConfig or by a failed fetch.
        /// </summary>
        private static List<SyncTableDefinition> syncTables;

        /// <summary>
        /// Raised by the template overload that takes replacement values, after all top-level items
        /// are inserted, with the DataAccess type as sender.
        /// </summary>
        public static event EventHandler<TemplateCreatedEventArgs> TemplateCreated;

        static void OnTemplateCreated(TemplateCreatedEventArgs e)
        {
            if (TemplateCreated != null) TemplateCreated(typeof(DataAccess), e);
        }

        private static int maxExecutePerConnection
        {
            get { return AppConfig.MaxExecutePerConnection; }
        }

        private static string DatabaseName { get { return AppConfig.LocalDatabaseLocalFullPath; } }

        /// <summary>
        /// Set by BackupDeleteDatabase while the database file is moved. Connection fetches wait on
        /// it, and a fetch that waits the full 10 seconds clears it.
        /// </summary>
        private static bool deleting = false;

        /// <summary>
        /// Replaces each literal GetUTCDate() call in the SQL text with a convert(datetime, '...')
        /// of the current UTC time from DateTimeUtil, formatted yyyy/MM/dd HH:mm:ss. The database
        /// therefore receives a fixed value instead of evaluating the function. Text without the
        /// call comes back unchanged.
        /// </summary>
        private static string EnsureGetDate(this string commandText)
        {
            if (commandText.IndexOf("GetUTCDate()", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                return commandText.Replace("GetUTCDate()", String.Format("convert(datetime, '{0}')", DateTimeUtil.DateTimeUtcNow.ToString("yyyy/MM/dd HH:mm:ss")));
            }
            return commandText;
        }


        /// <summary>
        /// Loads the version of the assembly at StyleConfig.ClientStyleAssembly once and caches it.
        /// When no path is configured, the field is set to 0.0.0 on every read.
        /// </summary>
        public static System.Version ClientVersion
        {
            get
            {
                lock (syncLock)
                {
                    if (clientVersion == null && !string.IsNullOrEmpty(StyleConfig.ClientStyleAssembly) )
                    {
                        clientVersion = Assembly.LoadFrom(StyleConfig.ClientStyleAssembly).GetName().Version;
                    }
                    else if(string.IsNullOrEmpty(StyleConfig.ClientStyleAssembly))
                    {
                        clientVersion = new System.Version(0, 0, 0);
                    }
                }
                return clientVersion;
            }
        }


        /// <summary>
        /// Read again from the assembly that contains QueryHelper on every call, under the lock.
        /// </summary>
        public static System.Version AppVersion
        {
            get
            {
                lock (syncLock)
                {
                    appVersion = typeof(QueryHelper).Assembly.GetName().Version;
                }
                return appVersion;
            }
        }

        /// <summary>
        /// Each read counts as one use toward the per-thread flush limit and may flush, create or
        /// open the connection. A caller that reads it several times in one operation adds several
        /// counts; ExecuteReader, for example, reads it up to three times.
        /// </summary>
        public static SqlCeConnection Connection
        {
            get
            {
                return GetThreadScopedSqlCeConnectionInternal();
            }
        }

        /// <summary>
        /// The key is built from the managed thread id, so two threads never share a connection. A
        /// thread that gets an earlier thread's id picks up the connection that thread left behind.
        /// </summary>
        private static string ConnectionKey
        {
            get
            {
                return "TSSQLCECON_" + Thread.CurrentThread.ManagedThreadId;
            }
        }


        //One connection per thread is kept open and reused.
        private static SqlCeConnection GetThreadScopedSqlCeConnectionInternal()
        {
            //Check we are not in the process of deleting the Database (ResetConnection)
            DateTime startWait = DateTimeUtil.DateTimeUtcNow;
            // Polls every 500 ms for up to 10 seconds while a backup or delete is in progress, and
            // stops early if the app is exiting. The wait happens outside the lock, so it does not
            // hold up the thread doing the delete.
            while ((DateTimeUtil.DateTimeUtcNow - startWait).TotalSeconds < 10 && deleting && !ApplicationExitHandler.AppExiting)
            {
                Thread.Sleep(500);
            }

            // If the full 10 seconds passed, the deleting flag is forced off so that a flag left
            // set cannot block every later fetch.
            if ((DateTimeUtil.DateTimeUtcNow - startWait).TotalSeconds >= 10) deleting = false; //Reset timeout on deleting sleep

            lock (syncLock)
            {
                string key = ConnectionKey;
                // The count is updated before the flush check. With a limit of 100, the first
                // fetch stores 0 and the 102nd fetch (counter 101) flushes the connection, after
                // which a fresh one is built below.
                if (executeCounter.ContainsKey(key))
                    executeCounter[key]++;
                else
                    executeCounter.Add(key, 0);

                SqlCeConnection conn = null;
                if (connections.ContainsKey(key))
                {
                    conn = connections[key];
                }

                #region Flush: Note. Commit TXN only AFTER upon Flush.  Introduce FLUSH as this seem to prevent locking issues.
                // A flush happens only when a connection is cached for this key. FlushConnection
                // sets conn to null through the ref, so the creation branch runs next.
                if (executeCounter[key] > maxExecutePerConnection && connections.ContainsKey(key))
                {
                    FlushConnection(ref conn, key);
                }
                #endregion

                if (conn == null)
                {
                    // Monitor.Wait releases syncLock for up to 500 ms each round. This lets the
                    // deleting thread run ResetConnection, which needs the same lock.
                    while (deleting && !ApplicationExitHandler.AppExiting)
                    {
                        Monitor.Wait(syncLock, 500);
                    }
                    // The new connection is stored under the key before it is opened, so the
                    // nested ExecuteNonQuery below finds it instead of creating a second one.
                    conn = new SqlCeConnection(AppConfig.LocalConnectionString);
                    connections[key] = conn;
                }

                // The connection is opened here only if its database file exists; otherwise it is
                // returned closed. Callers such as ExecuteReader then call Open themselves.
                if (conn.State == ConnectionState.Closed && File.Exists(conn.Database) )
                {
                    conn.Open();
                    // This nested call re-enters Connection on the same thread. The connection is
                    // already open, so it is not opened again, but the use counter rises by one.
                    ExecuteNonQuery("SET LOCK_TIMEOUT 25000;");
                    if (!connections.ContainsKey(key)) connections.Add(key, conn);
                }
                return conn;
            }
        }

        /// <summary>
        /// Reading Connection here counts as a use and may itself create, open or flush a
        /// connection before it is closed again.
        /// </summary>
        public static void FlushConnection()
        {
            lock (syncLock)
            {
                SqlCeConnection conn = Connection;
                FlushConnection(ref conn, ConnectionKey);
            }
        }

        /// <summary>
        /// Removes the key, closes the connection (ignoring errors from Close), disposes it, sets
        /// the caller's variable to null and resets the counter to 0. The next Connection fetch for
        /// the key therefore builds a new connection. It finishes by running a full garbage
        /// collection.
        /// </summary>
        private static void FlushConnection(ref SqlCeConnection conn, string key)
        {
            if (connections.ContainsKey(key)) connections.Remove(key);
            try
            {
                conn.Close();
            }
            catch { }
            conn.Dispose();
            conn = null;
            executeCounter[key] = 0;
            GC.Collect();
        }

        /// <summary>
        /// Closes and disposes every thread's cached connection and clears both dictionaries.
        /// Another thread still holding a reference keeps a disposed object, but its next
        /// Connection fetch builds a new one because its key is gone. The loop stops early if the
        /// app is exiting, but the Clear calls still run.
        /// </summary>
        public static void ResetConnection()
        {
            lock (syncLock)
            {
                while (connections.Keys.Count > 0 && !ApplicationExitHandler.AppExiting)
                {
                    string key = connections.Keys.First();
                    SqlCeConnection conn = connections[key];
                    if (conn != null)
                    {
                        if (conn.State != ConnectionState.Closed ) conn.Close();
                        conn.Dispose();
                        conn = null;
                    }
                    connections.Remove(key);
                }

                connections.Clear();
                executeCounter.Clear();
            }
        }

        /// <summary>
        /// Drops the cached service proxy and sync table list so both are rebuilt from the current
        /// configuration on next use.
        /// </summary>
        public static void ResetConfig()
        {
            lock (syncLock)
            {
                zenroLinServiceData = null;
                if (syncTables != null)
                {
                    syncTables.Clear();
                    syncTables = null;
                }
            }
        }


        /// <summary>
        /// Builds the proxy on first use and rebuilds it when the configured URL differs from the
        /// one it was built with. For example, changing the URL from A to B makes the next read
        /// create a proxy for B.
        /// </summary>
        public static ConfiguredSyncWebServiceProxy ZenroLinServiceData
        {
            get
            {
                lock (syncLock)
                {
                    if (zenroLinServiceData == null || (!String.IsNullOrEmpty(currentServiceUrl) && currentServiceUrl != AppConfig.ZenroLinServiceDataUrl))
                    {
                        zenroLinServiceData = new ConfiguredSyncWebServiceProxy(AppConfig.ZenroLinServiceDataUrl);
                        currentServiceUrl = AppConfig.ZenroLinServiceDataUrl;
                    }
                    return zenroLinServiceData;
                }
            }
        }

        /// <summary>
        /// Created once with the configured device config server URL and an auth header. Later
        /// configuration changes do not recreate it, because ResetConfig leaves this field alone.
        /// </summary>
        public static DeviceSetup.DeviceSetup ZenroLinSetup
        {
            get
            {
                lock (syncLock)
                {
                    if (zenroLinSetup == null)
                    {
                        zenroLinSetup = new DeviceSetup.DeviceSetup();
                        zenroLinSetup.Url = AppConfig.DeviceConfigServer;
                        zenroLinSetup.AuthHeaderValue = new DeviceSetup.AuthHeader()
                        {
                            Username = "config",
                            Password = "YOUR_DEVICE_CONFIG_PASSWORD",
                        };
                    }
                    return zenroLinSetup;
                }
            }
        }

        #region Database Execute Methods, also handles DataBase lock resets
        /// <summary>
        /// Overload with no parameters; the caller must close the returned reader.
        /// </summary>
        public static SqlCeDataReader ExecuteReader(string commandText)
        {
            return ExecuteReader(commandText, null);
        }

        /// <summary>
        /// Attaches the given parameters, applies the GetUTCDate substitution and executes. The
        /// caller owns the returned reader and must close it. Clearing the collection afterwards
        /// detaches the parameter objects from this command.
        /// </summary>
        public static SqlCeDataReader ExecuteReader(string commandText, SqlCeParameter[] parameters)
        {
            if (Connection.State == ConnectionState.Closed) Connection.Open();

            SqlCeCommand command = Connection.CreateCommand();
            if (parameters != null)
                parameters.ToList().ForEach(p => command.Parameters.Add(p));

            SqlCeDataReader result = null;
            using (command)
            {
                command.CommandText = commandText.EnsureGetDate();
                WriteDebugInfo(command.CommandText, parameters);
                result = command.ExecuteReader();
                command.Parameters.Clear();
            }
            return result;
        }


        /// <summary>
        /// Reads every row into one object array per row, in column order; no rows gives an empty
        /// list. Null parameter values are turned into DBNull first. Any error is passed to
        /// ExceptionHandling with the command text and then rethrown.
        /// </summary>
        public static List<object[]> ExecuteObjectArrayList(string commandText, params SqlCeParameter[] parameters)
        {
            List<object[]> result = new List<object[]>();
            try
            {
                EnsureDBNullParams(parameters);
                SqlCeDataReader reader = ExecuteReader(commandText, parameters);
                using (reader)
                {
                    try
                    {
                        while (reader.Read())
                        {
                            object[] row;
                            row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            result.Add(row);
                        }
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        if (reader != null) reader.Close();
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandling.HandleException(e, commandText);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Passes a null parameter array, which both EnsureDBNullParams and ExecuteReader accept.
        /// </summary>
        public static List<object[]> ExecuteObjectArrayList(string commandText)
        {
            return ExecuteObjectArrayList(commandText, null);
        }

        /// <summary>
        /// The SqlCeParameter array is passed as the object array itself. ExecuteObjectArray
        /// therefore sees its runtime type as SqlCeParameter[] and takes the parameter path even
        /// when the array is empty.
        /// </summary>
        public static object[] ExecuteObjectArrayParams(string commandText, params SqlCeParameter[] parameters)
        {

            return ExecuteObjectArray(commandText, parameters);
        }

        /// <summary>
        /// Takes the parameter path when vals is a SqlCeParameter array or every element is a
        /// SqlCeParameter. Otherwise the values fill {0}, {1} placeholders through String.Format,
        /// so ("... WHERE UserGuid = '{0}'", someGuid) puts the guid into the text. Either way only
        /// the first row is returned, or null when there are no rows.
        /// </summary>
        public static object[] ExecuteObjectArray(string commandText, params object[] vals)
        {
            List<object[]> result;

            if (vals != null && (vals.GetType() == typeof(SqlCeParameter[]) || vals.Length > 0 && vals.Where(v => v is SqlCeParameter).Count().Equals(vals.Length)))
            {
                result = ExecuteObjectArrayList(commandText, vals.Select(p => (SqlCeParameter)p).ToArray());
                if (result.Count == 0)
                    return null;
                return result[0];
            }

            object[] row = null;

            using (SqlCeDataReader reader = ExecuteReader(String.Format(commandText, vals)))
            {
                try
                {
                    if (reader.Read())
                    {
                        row = new object[reader.FieldCount];
                        reader.GetValues(row);
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    if (reader != null) reader.Close();
                }

            }

            return row;
        }

        /// <summary>
        /// Picks the text to show after a login. A non-empty message other than "WebException"
        /// wins. Otherwise a user guid with an allowed type gives "Should Login" and one with a
        /// disallowed type gives "Invalid User Type". Anything else gives noMessage. Type 0, or an
        /// empty allowed list, counts as allowed, the same rule Success uses.
        /// </summary>
        public static string GetMessage(this LoginResult result, string noMessage)
        {
            if (result == null) return noMessage;

            if (!string.IsNullOrEmpty(result.Message) && !"WebException".Equals(result.Message) )
                return result.Message;

            if (result.UserGuid != Guid.Empty)
            {
                if (result.UserTypeID == 0 || AppConfig.AllowedUserTypes.Count == 0 || AppConfig.AllowedUserTypes.Contains(result.UserTypeID))
                    return "Should Login";

                return "Invalid User Type";
            }

            return noMessage;
        }

        /// <summary>
        /// True only for a non-null result with a user guid and a user type that is 0 or in
        /// AllowedUserTypes; when that list is empty, any type is accepted.
        /// </summary>
        public static bool Success(this LoginResult result)
        {                       
            return result != null && result.UserGuid != Guid.Empty && (result.UserTypeID == 0 || AppConfig.AllowedUserTypes.Count == 0 || AppConfig.AllowedUserTypes.Contains(result.UserTypeID));
        }

        /// <summary>
        /// Uses the server when connected or when local login is disabled. It falls back to the
        /// local check only if the server result has its WebException flag set and local login is
        /// allowed. When offline with local login allowed, it goes straight to the local check.
        /// Exceptions become a result carrying the exception message.
        /// </summary>
        public static LoginResult Login(string userName, string password)
        {
            try
            {
                WIController.Current.LoggingOut = false;

                if (Mobile.Core.Connection.Connected || !AppConfig.AllowLocalLogin)
                {
                    LoginResult result = ServerLogin(userName, password, true);
                    if (result.WebException && AppConfig.AllowLocalLogin)
                    {
                        return LocalLogin(userName, password, null);
                    }
                    return result;
                }

                return LocalLogin(userName, password, null);
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
                return new LoginResult() { Message = ex.Message };
            }
        }

        /// <summary>
        /// Requires local login to be enabled, a database file above the size threshold, and a
        /// Users row with the name. Credentials are checked by QueryHelper.LocalLogin with single
        /// quotes doubled and formatted into its text. On success the last login date is stored and
        /// global data is set from a result whose server time is DateTime.MinValue. Any exception
        /// returns null instead of a result.
        /// </summary>
        private static LoginResult LocalLogin(string userName, string password, Exception ex)
        {
            LoginResult result;

            try
            {
                if (AppConfig.AllowLocalLogin && LocalDatabaseExists() && ExecuteScalarParams<int>(@"SELECT count(*) FROM Users WHERE username = @UserName", new SqlCeParameter("UserName", userName)) > 0)
                {
                    Guid? userGuid = ExecuteScalar<Guid?>(QueryHelper.LocalLogin, EscapeSqlLiteral(userName), EscapeSqlLiteral(password));
                    if (!userGuid.HasValue)
                    {
                        return new LoginResult() { Message = "Cannot contact server as no connection available." };
                    }

                    int? userTypeId = ExecuteScalar<int?>(QueryHelper.UserTypeSelect, userGuid);
                    // A missing or 0 user type is accepted, and so is any type when the allowed
                    // list is empty. For example, an allowed list of [2, 3] accepts type 3 and
                    // rejects type 5.
                    if ((userTypeId ?? 0) == 0 || AppConfig.AllowedUserTypes.Count == 0 || AppConfig.AllowedUserTypes.Contains((int)userTypeId))
                    {
                        ExecuteNonQuery(QueryHelper.SetLastLogin, userGuid);

                        result = new LoginResult();
                        result.DatabaseVersionNo = GlobalData.ClientDatabaseVersionNo;
                        result.ServerUtcDateTime = DateTime.MinValue;
                        result.UserGuid = (Guid)userGuid;
                        if (userTypeId != null) result.UserTypeID = (int)userTypeId;
                        GlobalData.SetGlobalData(result, userName);

                        return result;
                    }
                    return new LoginResult() { Message = "User Type not allowed" };
                }
                else
                {
                    if (ex != null) ExceptionHandling.HandleException(ex);
                    // The battery hint is added only for a reading from 1 to 15 percent inclusive.
                    return new LoginResult()
                    {
                        Message = "Unable to connect to the Server and Unable to login locally." + (GlobalData.BatteryPercentage > 0 && GlobalData.BatteryPercentage <= 15 ? "Please charge as battery percentage is at " + GlobalData.BatteryPercentage + "%" : ""),
                    };
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: O'Neil
        /// becomes O''Neil. Null stays null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Calls ManageConnection first, then derives the device id from the service URL plus the
        /// user name. That id is replaced by the device serial number when a detail provider
        /// exists; provider errors are ignored. A result without a user guid is returned as is, and
        /// no global data is set. Updating the last login date is attempted and failures are
        /// ignored. Errors become results; while connected, a WebException sets the flag that lets
        /// Login fall back to the local check.
        /// </summary>
        public static LoginResult ServerLogin(string userName, string password, bool setGlobalData)
        {
            LoginResult loginResult = null;
            Mobile.Core.Connection.ManageConnection();

            try
            {
                string deviceId = WinHelper.GetDeviceID(Configuration.AppConfig.ZenroLinServiceDataUrl + userName);
                try
                {
                    //Prefer the device serial number when a detail provider is available
                    if (DeviceDetailFactory.HasDetail)
                    {
                        deviceId = DeviceDetailFactory.GetDeviceDetailProvider().GetSerialNumber();
                    }
                }
                catch
                {
                }

                GlobalData.DeviceID = deviceId;
                loginResult = ZenroLinServiceData.Login(userName, password, deviceId);
                if (loginResult.UserGuid == Guid.Empty)
                {
                    return loginResult;
                }
                try
                {
                    if (LocalDatabaseExists())
                    {
                        ExecuteNonQuery(QueryHelper.SetLastLogin, loginResult.UserGuid);
                    }
                }
                catch { }

                if (setGlobalData)
                {
                    GlobalData.SetGlobalData(loginResult, userName);
                }

                return loginResult;
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
                if (Mobile.Core.Connection.Connected)
                {
                    if (ex is WebException) return new LoginResult() { Message = ex.Message, WebException = true };
                    return new LoginResult() { Message = ex.Message };
                }
                else
                    return new LoginResult() { Message = "Could not contact server as no network connection available." };
            }
        }

        /// <summary>
        /// Reads the user's row and logs in again, using columns 1 and 2 as name and password (the
        /// same mapping PopulateCurrentUser uses). With no matching row ExecuteObjectArray returns
        /// null and the indexing throws.
        /// </summary>
        public static bool SwitchUser(Guid toUserGuid)
        {
            object[] l_User = ExecuteObjectArray(QueryHelper.UserSelect, toUserGuid);
            return DataAccess.Login(Convert.ToString(l_User[1]), Convert.ToString(l_User[2])).Success();
        }

        /// <summary>
        /// Sends the device id, user, service URL, versions, and telephony serial and subscriber
        /// ids to the licensing service and returns its value; any exception gives -1. A service
        /// URL starting with zhttp: loses its first character, so zhttp:... is sent as http:....
        /// </summary>
        public static int GetClientID()
        {
            string serviceUrl = AppConfig.ZenroLinServiceDataUrl;
            try
            {
                Licensing.Lic svc = new Licensing.Lic();
                if (!string.IsNullOrEmpty(AppConfig.LicenseServer)) svc.Url = AppConfig.LicenseServer;

                DateTime now = DateTimeUtil.DateTimeUtcNow;
                string deviceId = WinHelper.GetDeviceID(Configuration.AppConfig.ZenroLinServiceDataUrl + GlobalData.CurrentUser.UserName);

                try
                {
                    //Prefer the device serial number when a detail provider is available
                    if (DeviceDetailFactory.HasDetail)
                    {
                        deviceId = DeviceDetailFactory.GetDeviceDetailProvider().GetSerialNumber();
                    }
                }
                catch
                {
                }

                string clientVersion = DataAccess.ClientVersion.ToString();
                string appVersion = DataAccess.AppVersion.ToString();
                if (serviceUrl.ToLower().StartsWith("zhttp:"))
                {
                    serviceUrl = serviceUrl.Remove(0, 1);
                }
                TAPIDeviceInfo tapiDeviceInfo = TAPIDeviceInfo.GetInfo();
                return svc.Val(deviceId, GlobalData.CurrentUser.UserName, serviceUrl, null, now, clientVersion, WinHelper.GetDeviceString(),
                    appVersion, tapiDeviceInfo.SerialNumber, tapiDeviceInfo.SubscriberID);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Converts each pair of hex digits into one byte, so "0A1F" gives {0x0A, 0x1F}. An odd
        /// length makes the last Substring call throw, and non-hex characters make Convert.ToByte
        /// throw.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            int length = hex.Length;
            byte[] bytes = new byte[length / 2];
            for (int j = 0; j < length; j += 2)
            {
                bytes[j / 2] = Convert.ToByte(hex.Substring(j, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Refreshes GlobalData.CurrentUser from its Users row and relies on the fixed column order
        /// of QueryHelper.UserSelect: guid, name, password, first name, last name, vehicle, branch,
        /// principal, type, IP, IP update date, edit date, creation date. Nothing changes unless
        /// exactly one row comes back.
        /// </summary>
        public static void PopulateCurrentUser()
        {
            lock (syncLock)
            {
                List<object[]> result = ExecuteObjectArrayList(String.Format(QueryHelper.UserSelect, GlobalData.CurrentUser.UserGuid));
                if (result.Count == 1)
                {
                    GlobalData.CurrentUser.UserGuid = result[0][0].ChangeType<Guid>();
                    GlobalData.CurrentUser.UserName = result[0][1].ChangeType<string>();
                    GlobalData.CurrentUser.Password = result[0][2].ChangeType<string>();
                    GlobalData.CurrentUser.FirstName = result[0][3].ChangeType<string>();
                    GlobalData.CurrentUser.LastName = result[0][4].ChangeType<string>();
                    GlobalData.CurrentUser.VehicleRegNo = result[0][5].ChangeType<string>();
                    GlobalData.CurrentUser.BranchID = result[0][6].ToNullableInt32();
                    GlobalData.CurrentUser.PrincipalID = result[0][7].ChangeType<string>();
                    GlobalData.CurrentUser.UserTypeID = result[0][8].ChangeType<int>();
                    GlobalData.CurrentUser.IpAddress = result[0][9].ChangeType<string>();
                    GlobalData.CurrentUser.IpAddressLastUpdated = result[0][10].ChangeType<DateTime>();
                    GlobalData.CurrentUser.LastEditDate = result[0][11].ChangeType<DateTime>();
                    GlobalData.CurrentUser.CreationDate = result[0][12].ChangeType<DateTime>();
                }
            }
        }

        /// <summary>
        /// Returns the cached list when present. Otherwise it fills the list from the service and
        /// checks that every name in expectTables is included. On any failure the exception is
        /// logged, the cache is set back to null so the next call retries, and the exception is
        /// rethrown. The check and fill are not done under syncLock.
        /// </summary>
        public static List<SyncTableDefinition> GetSyncTables()
        {
            if (syncTables == null)
            {
                syncTables = new List<SyncTableDefinition>();

                try
                {
                    SyncTableDefinition[] source = ZenroLinServiceData.GetSyncTables();
                    foreach (SyncTableDefinition servTable in source)
                    {
                        syncTables.Add(servTable);
                    }
                    source = null;
                    //All string tables listed here should ALWAYS be downloaded from server, reason for this is that if developer forgets to set SyncCondition in webservice to sync these tables, Sync will not consider WorkItems as table to sync
                    foreach (string eTable in expectTables)
                    {
                        if (syncTables.Where(d => d.TableName == eTable).Count() == 0)
                            throw new Exception(eTable + " was missing when getting sync tables for sync setup.");
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandling.HandleException(ex, false);
                    syncTables = null;
                    throw;
                }
            }
            return syncTables;
        }

        /// <summary>
        /// Applies each name/value row from the work item's properties to the object. On a dynamic
        /// form item, names ending in _Template go into TitleTemplates without the suffix, so
        /// Title_Template becomes key Title. Other names are set by reflection: booleans are
        /// converted through ToBoolean and other types through ChangeType. Unknown names are logged
        /// and skipped, and a failure on one row is handled without stopping the remaining rows.
        /// </summary>
        public static void SetWorkItemProperties(ref IWorkItem workItem)
        {
            Type type = workItem.GetType();
            List<object[]> result = ExecuteObjectArrayList(QueryHelper.WorkItemPropertiesSelect, new SqlCeParameter("WorkItemGuid", workItem.WorkItemGuid));
            foreach (object[] dataLine in result)
            {
                try
                {
                    string dataLine0String = dataLine[0].ToString();
                    if (dataLine0String.EndsWith("_Template") && workItem is IDynamicFormWorkItem)
                    {
                        ((IDynamicFormWorkItem)workItem).TitleTemplates.Add(dataLine0String.Replace("_Template", string.Empty), dataLine[1].ChangeType<string>());
                    }                    
                    else
                    {
                        PropertyInfo pi = type.GetProperty(dataLine0String);
                        if (pi == null)
                        {
                            ExceptionHandling.LogDataToLocalDatabase("WorkItem Property Assign failed.", "WorkItem Property you are trying to assign does not exist: " + type.FullName + "." + dataLine[0].ToString() + ", Value:" + dataLine[1].ChangeType<string>());
                            continue;
                        }
                        object val = null;
                        if (CoreConvert.TypeIsBoolOrNullableBool(pi.PropertyType))
                        {
                            val = dataLine[1].ToBoolean();
                        }
                        else
                        {
                            val = dataLine[1].ChangeType(pi.PropertyType);
                        }
                        pi.SetValue(workItem, val, null);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandling.HandleException(ex);
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Treats the database as present only when the file exists and is larger than 60000 bytes,
        /// so an existing 40000-byte file returns false.
        /// </summary>
        public static bool LocalDatabaseExists()
        {
            if (!File.Exists(AppConfig.LocalDatabaseLocalFullPath)) return false;
            var fileInfo = new FileInfo(AppConfig.LocalDatabaseLocalFullPath);
            var fileSize = fileInfo.Length;
            bool exists = (fileSize > 60000);
            return exists;
        }

        public static DateTime LastLoginForCurrentUser
        {
            get
            {
                return DataAccess.ExecuteScalar<DateTime>(QueryHelper.GetLastLogin, GlobalData.CurrentUser.UserGuid);
            }
        }

        /// <summary>
        /// Returns the user name with the latest LastLoginDate; any error returns null.
        /// </summary>
        public static string LastLoggedInUser
        {
            get
            {
                try
                {
                    return ExecuteScalar<string>("SELECT TOP (1) username FROM Users ORDER BY LastLoginDate DESC", true);
                }
                catch
                {
                    return null;
                }

            }
        }

        /// <summary>
        /// Raises the current user's cached value to the later of the last device acceptance and
        /// the last completed acceptance for the configured template. It never lowers the cached
        /// value, and returns it.
        /// </summary>
        public static DateTime LastDeviceAccForCurrentUser
        {
            get
            {
                DateTime tmpLastDevAccDate = DataAccess.ExecuteScalar<DateTime>(QueryHelper.GetLastDeviceAcceptance, GlobalData.CurrentUser.UserGuid);
                if (GlobalData.CurrentUser.LastDeviceAccForCurrentUser < tmpLastDevAccDate)
                {
                    GlobalData.CurrentUser.LastDeviceAccForCurrentUser = tmpLastDevAccDate;
                }

                tmpLastDevAccDate = DataAccess.ExecuteScalarParams<DateTime>(QueryHelper.GetLastCompletedDeviceAcceptance, new SqlCeParameter("WorkItemTemplateGuid", AppConfig.DeviceAcceptanceTemplateGuid), new SqlCeParameter("UserGuid", GlobalData.CurrentUser.UserGuid));
                if (GlobalData.CurrentUser.LastDeviceAccForCurrentUser < tmpLastDevAccDate)
                {
                    GlobalData.CurrentUser.LastDeviceAccForCurrentUser = tmpLastDevAccDate;
                }
                return GlobalData.CurrentUser.LastDeviceAccForCurrentUser;
            }
        }

        #region Wrapper Functions

        public static ClientSyncAgent GetSyncAgent()
        {
            return ClientSyncAgent.Current;

        }

        /// <summary>
        /// Replaces null values with DBNull, adds the parameters, prepares the command and executes
        /// it. Any failure, including a null parameter array, is rethrown as a new Exception whose
        /// text holds the ToDebugString parameter dump, the command text and the original
        /// exception.
        /// </summary>
        public static void ExecuteNonQueryParams(string commandText, params SqlCeParameter[] paremeters)
        {
            try
            {
                EnsureDBNullParams(paremeters);
                if (Connection.State == ConnectionState.Closed) Connection.Open();
                SqlCeCommand command = Connection.CreateCommand();
                using (command)
                {
                    command.CommandText = commandText = commandText.EnsureGetDate();
                    (paremeters.ToList()).ForEach(p => command.Parameters.Add(p));

                    WriteDebugInfo(commandText, paremeters);
                    command.Prepare();
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error in 'ExecuteNonQueryParams'. " +
                    ToDebugString(paremeters) + Environment.NewLine + "CommandText : " + commandText + Environment.NewLine + " Exception : " +
                    ex.ToString());
            }
        }

        /// <summary>
        /// Changes the caller's parameter objects in place; a null array is ignored.
        /// </summary>
        private static void EnsureDBNullParams(SqlCeParameter[] paremeters)
        {
            if (paremeters != null)
                for (int i = 0; i < paremeters.Length; i++)
                    if (paremeters[i].Value == null) paremeters[i].Value = DBNull.Value;
        }

        /// <summary>
        /// To be used when queueing data for insertion to Server via the SyncAgent. Until we have a graceful shutdown, the SQLCE file can become 'Locked' and not be usable
        /// if the Sync Occurs before the Connection gets to close itself.
        /// </summary>
        public static void ExecuteNonQueryAndFlushConnection(string commandText, params object[] vals)
        {
            ExecuteNonQuery(commandText, vals);
            FlushConnection();
        }

        /// <summary>
        /// The text always goes through String.Format, even with no values, so literal braces in
        /// the SQL must be doubled. "SET LOCK_TIMEOUT 25000;" has no braces and passes through
        /// unchanged. Errors are rethrown wrapped with the command text.
        /// </summary>
        public static void ExecuteNonQuery(string commandText, params object[] vals)
        {
            if (Connection.State == ConnectionState.Closed) Connection.Open();
            using (SqlCeCommand command = Connection.CreateCommand())
            {
                try
                {
                    command.CommandText = commandText = String.Format(commandText.EnsureGetDate(), vals);
                    WriteDebugInfo(command.CommandText, null);
                    command.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    throw new Exception("Error in 'ExecuteNonQuery'. " +
                        "commandText :  " + commandText + Environment.NewLine + " Exception : " +
                        ex.ToString());
                }
            }
        }

        /// <summary>
        /// Takes the parameter path when every element is a SqlCeParameter, which includes an empty
        /// array, so a call with only text never reaches String.Format. Otherwise the values fill
        /// the {n} placeholders. The raw scalar is converted with ChangeType&lt;T&gt;.
        /// </summary>
        public static T ExecuteScalar<T>(string commandText, params object[] val)
        {
            if (val != null && val.Where(v => v is SqlCeParameter).Count() == val.Length)
            {
                return ExecuteScalarParams(commandText, false, null, val.Cast<SqlCeParameter>().ToArray()).ChangeType<T>();
            }
            return ExecuteScalarParams(commandText, false, val, null).ChangeType<T>();
        }

        /// <summary>
        /// Always treats val as String.Format values, never as parameters.
        /// </summary>
        public static T ExecuteScalar<T>(string commandText, bool suppressError, params object[] val)
        {
            return ExecuteScalarParams(commandText, suppressError, val, null).ChangeType<T>();
        }

        public static T ExecuteScalarParams<T>(string commandText, params SqlCeParameter[] parameters)
        {
            return ExecuteScalarParams(commandText, false, null, parameters).ChangeType<T>();
        }

        public static T ExecuteScalarParams<T>(string commandText, bool suppressError, params SqlCeParameter[] parameters)
        {            
            return ExecuteScalarParams(commandText, suppressError, null, parameters).ChangeType<T>();
        }

        public static object ExecuteScalar(string commandText, params object[] val)
        {
            return ExecuteScalarParams(commandText, false, val, null);
        }

        public static object ExecuteScalar(string commandText, bool suppressError, params object[] val)
        {
            return ExecuteScalarParams(commandText, suppressError, val, null);
        }

        /// <summary>
        /// Shared core of the scalar helpers. Null parameter values become DBNull, and the
        /// GetUTCDate substitution runs before formatting. Formatting happens only when val is
        /// non-null, and parameters are attached only when non-null. Returns the first column of
        /// the first row as the provider gives it. Errors are rethrown wrapped with the parameter
        /// dump and the command text.
        /// </summary>
        private static object ExecuteScalarParams(string commandText, bool suppressError, object[] val, SqlCeParameter[] parameters)
        {
            try
            {
                EnsureDBNullParams(parameters);
                SqlCeConnection conn = Connection;
                if (conn.State == ConnectionState.Closed) conn.Open();
                object result = null;
                SqlCeCommand command = conn.CreateCommand();
                using (command)
                {
                    commandText = commandText.EnsureGetDate();
                    if (val != null)
                        command.CommandText = commandText = String.Format(commandText, val);
                    else
                        command.CommandText = commandText;

                    if (parameters != null)
                        (parameters.ToList()).ForEach(p => command.Parameters.Add(p));

                    WriteDebugInfo(commandText, parameters);
                    result = command.ExecuteScalar();
                    if (command.Parameters != null) command.Parameters.Clear();

                }
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in 'ExecuteNonQueryParams'. " +
                    ToDebugString(parameters) + Environment.NewLine + "CommandText : " + commandText + Environment.NewLine + " Exception : " +
                    ex.ToString());
            }
        }

        /// <summary>
        /// Loads the whole result into a new DataTable through SqlCeDataAdapter, so no reader stays
        /// open after return. The table is empty when no rows match.
        /// </summary>
        public static DataTable ExecuteDataTable(string commandText, params SqlCeParameter[] parameters)
        {
            EnsureDBNullParams(parameters);
            if (Connection.State == ConnectionState.Closed) Connection.Open();
            var table = new DataTable();
            SqlCeCommand command = Connection.CreateCommand();
            using (command)
            {
                commandText = commandText.EnsureGetDate();
                command.CommandText = commandText;
                if (parameters != null) (parameters.ToList()).ForEach(p => command.Parameters.Add(p));
                WriteDebugInfo(commandText, parameters);
                using (var adapter = new SqlCeDataAdapter(command))
                {
                    adapter.Fill(table);
                }
                command.Parameters.Clear();

            }

            return table;
        }

        /// <summary>
        /// Returns an insensitive result set, which does not reflect changes made after it is
        /// opened. The caller must close it, as GetValues does.
        /// </summary>
        public static SqlCeResultSet ExecuteResultSet(string commandText)
        {
            SqlCeResultSet data = null;
            if (Connection.State == ConnectionState.Closed)
                Connection.Open();
            SqlCeCommand command = Connection.CreateCommand();
            using (command)
            {
                command.CommandText = commandText = commandText.EnsureGetDate();
                WriteDebugInfo(command.CommandText, null);
                data = command.ExecuteResultSet(ResultSetOptions.Insensitive);
            }
            return data;
        }

        /// <summary>
        /// Finds the lowest or highest OrderIndex among top-level items, or among a given parent's
        /// children, and steps 5 beyond it. With a max of 20, appending gives 25; with a min of 10,
        /// prepending gives 5.
        /// </summary>
        public static int GetNextOrderIndex(bool prepend, Guid? parentWorkItemGuid)
        {
            int orderIndex;
            if (parentWorkItemGuid == null)
            {
                orderIndex = ExecuteScalar<int>((prepend ? "SELECT min" : "SELECT max") + @"(OrderIndex) FROM WorkItems WHERE ParentWorkItemGuid IS NULL");
            }
            else
            {
                orderIndex = ExecuteScalarParams<int>((prepend ? "SELECT min" : "SELECT max") + @"(OrderIndex) FROM WorkItems WHERE ParentWorkItemGuid = @ParentWorkItemGuid", new SqlCeParameter("ParentWorkItemGuid", parentWorkItemGuid.Value));
            }
            return prepend ? orderIndex - 5 : orderIndex + 5;
        }

        /// <summary>
        /// Creates Work Items from a Template.
        /// </summary>
        /// <param name="templateGuid"></param>
        /// <param name="isAdHoc"></param>
        /// <returns></returns>
        public static Guid[] CreateWorkItemsFromTemplate(Guid templateGuid, bool isAdHoc)
        {
            return CreateWorkItemsFromTemplate(templateGuid, isAdHoc, GetNextOrderIndex(true, null), Guid.Empty);
        }

        /// <summary>
        /// Creates Work Items from a Template prepended or appended.
        /// </summary>
        /// <param name="templateGuid"></param>
        /// <param name="isAdHoc"></param>
        /// <returns></returns>
        public static Guid[] CreateWorkItemsFromTemplate(Guid templateGuid, bool isAdHoc, bool addToEnd, Guid parentWorkItemGuid)
        {
            // Takes the index from GetNextOrderIndex for the given parent: after the maximum when
            // addToEnd is true, before the minimum otherwise.
            if (addToEnd)
            {
                return CreateWorkItemsFromTemplate(templateGuid, isAdHoc, GetNextOrderIndex(false, parentWorkItemGuid), parentWorkItemGuid);
            }
            else
                return CreateWorkItemsFromTemplate(templateGuid, isAdHoc, GetNextOrderIndex(true, parentWorkItemGuid), parentWorkItemGuid);
        }

        /// <summary>
        /// Creates a Work Item from a template (not a ChildType)
        /// </summary>
        /// <param name="templateGuid"></param>
        /// <param name="isAdHoc"></param>
        /// <returns></returns>
        public static Guid[] CreateWorkItemsFromTemplate(Guid templateGuid, bool isAdHoc, int orderIndex, Guid parentWorkItemGuid)
        {
            return CreateWorkItemsFromTemplate(templateGuid, isAdHoc, orderIndex, parentWorkItemGuid, null);
        }

        /// <summary>
        /// Passes a fresh replacement dictionary, which CreatePropsAndChildWorkItems then fills
        /// with WorkItemTemplateGuid.
        /// </summary>
        public static Guid[] CreateWorkItemsFromTemplate(Guid templateGuid, bool isAdHoc, int orderIndex, Guid parentWorkItemGuid, Dictionary<string, bool> conditions)
        {
            return CreateWorkItemsFromTemplate(templateGuid, isAdHoc, orderIndex, parentWorkItemGuid, conditions, new Dictionary<string, string>());
        }

        /// <summary>
        /// Creates Work Items from a template, skipping items whose condition is set to false.
        /// </summary>
        public static Guid[] CreateWorkItemsFromTemplate(Guid templateGuid, bool isAdHoc, int orderIndex, Guid parentWorkItemGuid, Dictionary<string, bool> conditions, Dictionary<string, string> replaceValues)
        {
            // Top-level template items are selected by filling the second placeholder of
            // WorkItemTemplateItemsSelect with IS NULL. An item is skipped only when its condition
            // name (column 8) is in conditions and maps to false; unknown or empty conditions are
            // created. Each top-level item gets orderIndex plus its template offset (column 5), so
            // base 5 with offsets 0 and 10 gives 5 and 15. The event and the return value list
            // only top-level guids, not children.
            var createdWorkItemGuids = new List<Guid>();
            var result = ExecuteObjectArrayList(String.Format(QueryHelper.WorkItemTemplateItemsSelect, templateGuid, "IS NULL"));
            foreach (object[] dataLine in result)
            {
                var itemcond = string.IsNullOrEmpty(Convert.ToString(dataLine[8])) ? null : Convert.ToString(dataLine[8]);
                if (conditions != null && itemcond != null && conditions.ContainsKey(itemcond) && conditions.ContainsKey(itemcond) && conditions[itemcond] != true)
                    continue;

                Guid newWorkItemGuid = InsertWorkItems(isAdHoc, orderIndex, ref parentWorkItemGuid, replaceValues, dataLine);
                CreatePropsAndChildWorkItems(templateGuid, (Guid)dataLine[0], newWorkItemGuid, isAdHoc, conditions, replaceValues);
                createdWorkItemGuids.Add(newWorkItemGuid);
            }
            OnTemplateCreated(new TemplateCreatedEventArgs() { WorkItemGuids = createdWorkItemGuids });
            return createdWorkItemGuids.ToArray();
        }

        /// <summary>
        /// Copies the template item's property rows onto the new work item, running DoReplace with
        /// replaceValues over each value. WorkItemTemplateGuid is added to replaceValues if absent,
        /// which changes the caller's shared dictionary. Child template items, selected by filling
        /// the second placeholder with = '&lt;template item guid&gt;', are then inserted under the
        /// new work item and recursed into, using the same condition rule as the top level.
        /// </summary>
        private static void CreatePropsAndChildWorkItems(Guid templateGuid, Guid parentWorkItemTemplateItemGuid, Guid parentWorkItemGuid, bool isAdHoc,
            Dictionary<string, bool> conditions, Dictionary<string, string> replaceValues)
        {
            var propResult = DataAccess.ExecuteObjectArrayList(String.Format(QueryHelper.WorkItemTemplateItemPropertiesSelect, parentWorkItemTemplateItemGuid));
            if (!replaceValues.ContainsKey("WorkItemTemplateGuid"))
                replaceValues.Add("WorkItemTemplateGuid", templateGuid.ToString());
            foreach (object[] dataLine in propResult)
            {
                Guid workItemPropertyGuid = Guid.NewGuid();
                DataAccess.ExecuteNonQueryParams(QueryHelper.WorkItemPropertyInsert
                    , new SqlCeParameter("WorkItemPropertyGuid", workItemPropertyGuid)
                    , new SqlCeParameter("WorkItemGuid", parentWorkItemGuid)
                    , new SqlCeParameter("WorkItemPropertyName", dataLine[0])
                    , new SqlCeParameter("WorkItemPropertyValue", dataLine[1].ToString().DoReplace(replaceValues)));
            }

            var childResult = DataAccess.ExecuteObjectArrayList(String.Format(QueryHelper.WorkItemTemplateItemsSelect, templateGuid, String.Format("= '{0}'", parentWorkItemTemplateItemGuid)));
            foreach (object[] dataLine in childResult)
            {
                var cond = string.IsNullOrEmpty(Convert.ToString(dataLine[8])) ? null : Convert.ToString(dataLine[8]);
                if (conditions != null && cond != null && conditions.ContainsKey(cond) && conditions.ContainsKey(cond) && conditions[cond] != true)
                    continue;

                // Children use base index 0, so their OrderIndex is just the template offset.
                var newWorkItemGuid = InsertWorkItems(isAdHoc, 0, ref parentWorkItemGuid, replaceValues, dataLine);
                CreatePropsAndChildWorkItems(templateGuid, (Guid)dataLine[0], newWorkItemGuid, isAdHoc, conditions, replaceValues);
            }
        }

        /// <summary>
        /// Builds one WorkItems row from a template row. The name is column 1 and the description
        /// column 2; an empty value becomes null, {DisplayName} in the description becomes the
        /// current user's display name, then DoReplace runs on both. Columns 3 to 7 give the type
        /// ids, order offset and flags. Status is Accepted and the owner is the current user. The
        /// parent is stored as null when IsNew reports true for parentWorkItemGuid. Returns the new
        /// guid.
        /// </summary>
        private static Guid InsertWorkItems(bool isAdHoc, int orderIndex, ref Guid parentWorkItemGuid, Dictionary<string, string> replaceValues, object[] dataLine)
        {
            string replacementName = string.IsNullOrEmpty(Convert.ToString(dataLine[1])) ? null : Convert.ToString(dataLine[1]);
            string replacementDescription = string.IsNullOrEmpty(Convert.ToString(dataLine[2])) ? null : Convert.ToString(dataLine[2]).Replace("{DisplayName}", GlobalData.CurrentUser.DisplayName);
            replacementName = replacementName.DoReplace(replaceValues);
            replacementDescription = replacementDescription.DoReplace(replaceValues);

            Guid workItemGuid = Guid.NewGuid();
            var workItemsData = new Dictionary<string, object>();
            workItemsData["WorkItemGuid"] = workItemGuid;
            workItemsData["WorkItemName"] = replacementName;
            workItemsData["WorkItemDescription"] = replacementDescription;
            workItemsData["WorkItemTypeID"] = Convert.ToInt32(dataLine[3]);
            workItemsData["WorkItemSystemTypeID"] = Convert.ToInt32(dataLine[4]);
            workItemsData["OrderIndex"] = orderIndex + Convert.ToInt32(dataLine[5]);
            workItemsData["UserGuid"] = GlobalData.CurrentUser.UserGuid;
            workItemsData["ParentWorkItemGuid"] = parentWorkItemGuid.IsNew() ? (Guid?)null : parentWorkItemGuid;
            workItemsData["WorkItemStatusID"] = (int)ZenroLin.Shared.Enums.enumWorkItemStatusses.Accepted;
            workItemsData["IsAdHoc"] = isAdHoc;
            workItemsData["CanReject"] = dataLine[6].ChangeType<bool>();
            workItemsData["NotifyOnStatusChanged"] = dataLine[7].ChangeType<bool>();
            workItemsData["CreationDate"] = DateTimeUtil.DateTimeUtcNow.ToString("yyyy/MM/dd HH:mm:ss");
            workItemsData["WorkItemTemplateItemGuid"] = (Guid)dataLine[0];
            workItemsData.Insert("WorkItems");
            return workItemGuid;
        }

        /// <summary>
        /// Creates a select string.
        /// </summary>
        /// <param name="tableName">Name of the table you need to select columns from.</param>
        /// <param name="persistanceKeyName">Use columnName if you need to set the keyname to something that is not workitemguid.</param>
        /// <param name="persistanceGuid">This is the Guid that needs to match the ID column.</param>
        /// <param name="columns">An array of columns that need to be selected. (NOTE: Always select Primary Key as first column).</param>
        /// <returns>.</returns>
        public static string GetSelectStatement(string tableName, string persistanceKeyName, Guid persistanceGuid, params string[] columns)
        {
            // An empty table name gives an empty string, which GetValues turns into an empty
            // dictionary. For table Sigs, no key name and columns A and B, the text is SELECT
            // [A],[B] FROM [Sigs] WHERE WorkItemGuid = '<guid>'.
            if (String.IsNullOrEmpty(tableName)) return String.Empty;

            if (String.IsNullOrEmpty(persistanceKeyName)) persistanceKeyName = "WorkItemGuid";

            //Create Filter
            string colString = String.Join("],[", columns);

            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT [");
            sql.Append(colString);
            sql.Append("] FROM [");
            sql.Append(tableName);
            sql.AppendFormat("] WHERE {0} = '{1}'", persistanceKeyName, persistanceGuid);
            return sql.ToString();
        }

        public static Dictionary<string, object> GetValues(string tableName, Guid persistanceGuid, params string[] columns)
        {
            return GetValues(tableName, String.Empty, persistanceGuid, columns);
        }

        public static Dictionary<string, object> GetValues(string tableName, string persistanceKeyName, Guid persistanceGuid, params string[] columns)
        {
            return GetValues(GetSelectStatement(tableName, persistanceKeyName, persistanceGuid, columns), columns);
        }

        /// <summary>
        /// Reads only the first row. Each requested column found in it with a non-null value is
        /// copied under its name, so missing and null columns are simply absent from the result.
        /// </summary>
        public static Dictionary<string, object> GetValues(string sql, params string[] columns)
        {
            if (string.IsNullOrEmpty(sql)) return new Dictionary<string, object>();

            SqlCeResultSet reader = DataAccess.ExecuteResultSet(sql);

            Dictionary<string, object> result = new Dictionary<string, object>();

            using (reader)
            {

                try
                {
                    if (reader.Read())
                    {
                        List<string> colNames = new List<string>();
                        for (int t = 0; t < reader.FieldCount; t++)
                        {
                            colNames.Add(reader.GetName(t));
                        }
                        foreach (string col in columns)
                        {
                            int index = colNames.IndexOf(col);
                            if (index != -1 && reader.GetValue(index) != DBNull.Value)
                                result[col] = reader.GetValue(index);
                        }
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    reader.Close();
                }

            }
            return result;
        }

        /// <summary>
        /// Writes one line per non-null parameter as name = value -- (TypeName), with null as the
        /// type for a null value. A failure on one parameter is written as an error line and the
        /// remaining parameters are still listed.
        /// </summary>
        public static string ToDebugString(this IEnumerable<SqlCeParameter> parameters)
        {
            var result = new StringBuilder();
            if (parameters != null)
            {
                foreach (var p in parameters.Where(p => p != null))
                {
                    try
                    {
                        result.AppendLine(p.ParameterName + " = " + CoreConvert.ToString(p.Value) + " -- (" + (p.Value == null ? "null" : p.Value.GetType().Name) + ")");
                    }
                    catch (Exception ex)
                    {
                        result.AppendLine(p.ParameterName + " Error : " + ex.ToString());
                    }
                }
            }

            return result.ToString();
        }

        #endregion

        #region Dictionary to Database methods

        /// <summary>
        /// Splits the row into key and values. If the column named PersistanceKeyName holds text
        /// that parses as a guid, that guid becomes the key. Otherwise a new guid is used and the
        /// column is saved as an ordinary value. The DataTable's TableName is the target table.
        /// </summary>
        public static void SaveWorkItemData(string PersistanceKeyName, DataRow row)
        {
            Guid persistanceGuid = Guid.NewGuid();
            var parameters = new Dictionary<string, object>();

            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                if (row.Table.Columns[i].ColumnName == PersistanceKeyName && Fenriria.Shared.Core.SharedExtensionMethods.IsGuid(row[i].ToString()))
                {
                    persistanceGuid = new Guid(row[i].ToString());
                }
                else
                {
                    parameters.Add(row.Table.Columns[i].ColumnName, row[i]);
                }
            }

            DataAccess.SaveWorkItemData(persistanceGuid, row.Table.TableName, PersistanceKeyName, parameters, null);
        }


        public static void SaveWorkItemData(Guid PersistanceGuid, string TableName, params KeyValuePair<string, object>[] values)
        {
            SaveWorkItemData(PersistanceGuid, TableName, String.Empty, values);
        }

        /// <summary>
        /// Duplicate keys in values make ToDictionary throw.
        /// </summary>
        public static void SaveWorkItemData(Guid PersistanceGuid, string TableName, string PersistanceKeyName, params KeyValuePair<string, object>[] values)
        {
            SaveWorkItemData(PersistanceGuid, TableName, PersistanceKeyName, values.ToDictionary(v => v.Key, v => v.Value) ,null);
        }

        public static void SaveWorkItemData(Guid PersistanceGuid, string TableName, Dictionary<string, object> Values, params string[] exclude)
        {
            SaveWorkItemData(PersistanceGuid, TableName, String.Empty, Values, exclude);
        }

        /// <summary>
        /// Inserts or updates one row keyed by PersistanceKeyName (default WorkItemGuid); a count
        /// query decides between UPDATE and INSERT. Keys listed in exclude are left out of both.
        /// Values become named parameters, while the key guid and any auto-filled dates are written
        /// as quoted literals. Null Values or an empty table name does nothing.
        /// </summary>
        public static void SaveWorkItemData(Guid PersistanceGuid, string TableName, string PersistanceKeyName, Dictionary<string, object> Values, params string[] exclude)
        {
            if (String.IsNullOrEmpty(PersistanceKeyName)) PersistanceKeyName = "WorkItemGuid";

            if (Values == null || String.IsNullOrEmpty(TableName)) return;

            int count = DataAccess.ExecuteScalar<int>(String.Format("SELECT count(*) FROM {0} WHERE {1} = '{2}'", TableName, PersistanceKeyName, PersistanceGuid));

            if (count > 0)
            {
                //If it already exists then update.

                StringBuilder sql = new StringBuilder();
                sql.AppendFormat("UPDATE {0} SET ", TableName);
                int counter = 0;
                List<SqlCeParameter> parameters = new List<SqlCeParameter>();

                // LastEditDate is stamped only when the table has it as a datetime column and the
                // caller did not supply it. It counts toward counter, so the UPDATE runs even with
                // no other values.
                if (HasLastEditDate(TableName) && !Values.ContainsKey("LastEditDate"))
                {
                    sql.AppendFormat(" [{0}] = @{0}", "LastEditDate");
                    parameters.Add(new SqlCeParameter("LastEditDate", DateTimeUtil.DateTimeUtcNow.ToString("yyyy/MM/dd HH:mm:ss")));
                    counter++;
                }

                foreach (KeyValuePair<string, object> parameter in Values)
                {

                    if (exclude == null || !exclude.Contains(parameter.Key))
                    {
                        if (counter != 0)
                            sql.Append(",");

                        sql.AppendFormat(" [{0}] = @{0}", parameter.Key);
                        parameters.Add(ToSqlParameter(parameter));
                        counter++;
                    }
                }

                sql.AppendFormat(" WHERE {0} = '{1}'", PersistanceKeyName, PersistanceGuid);
                if (counter > 0)
                {
                    DataAccess.ExecuteNonQueryParams(sql.ToString(), parameters.ToArray());
                }

                sql = null;
            }
            else
            {
                //It doesn't exist so insert.
                int counter = 0;
                StringBuilder fields = new StringBuilder();
                StringBuilder values = new StringBuilder();

                // The key and each auto date end with a comma, so the first caller value needs no
                // leading comma: key plus values A and B gives [Key],[A],[B]. The INSERT runs only
                // when at least one caller value remains after exclusions; auto dates alone do not
                // count.
                fields.AppendFormat("[{0}],", PersistanceKeyName);
                values.AppendFormat("'{0}',", PersistanceGuid);
                if (HasCreationDate(TableName) && !Values.ContainsKey("CreationDate"))
                {
                    fields.AppendFormat("[{0}],", "CreationDate");
                    values.AppendFormat("'{0}',", DateTimeUtil.DateTimeUtcNow.ToString("yyyy/MM/dd HH:mm:ss"));
                }
                if (HasDateLogged(TableName) && !Values.ContainsKey("DateLogged"))
                {
                    fields.AppendFormat("[{0}],", "DateLogged");
                    values.AppendFormat("'{0}',", DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss"));
                }

                var parameters = new List<SqlCeParameter>();

                foreach (KeyValuePair<string, object> parameter in Values)
                {
                    if (exclude == null || !exclude.Contains(parameter.Key))
                    {
                        if (counter != 0)
                        {
                            fields.Append(",");
                            values.Append(",");
                        }

                        fields.AppendFormat("[{0}]", parameter.Key);
                        values.AppendFormat("@{0}", parameter.Key);
                        parameters.Add(ToSqlParameter(parameter));
                        counter++;
                    }
                }

                StringBuilder sql = new StringBuilder();
                sql.AppendFormat("INSERT {0} ({1}) VALUES ({2})", TableName, fields, values);
                fields = null;
                values = null;

                if (counter > 0)
                {
                    DataAccess.ExecuteNonQueryParams(sql.ToString(), parameters.ToArray());
                }

                sql = null;
            }
        }

        /// <summary>
        /// String sequences are stored joined by tabs, so "a" and "b" become a and b separated by a
        /// tab. Bitmaps become Base64 text, and any other value is passed as is.
        /// </summary>
        public static SqlCeParameter ToSqlParameter(this KeyValuePair<string, object> keyvalue)
        {
            if (keyvalue.Value is IEnumerable<string>)
            {
                return new SqlCeParameter(keyvalue.Key, ((IEnumerable<string>)keyvalue.Value).Join("\t"));
            }
            else if (keyvalue.Value is Bitmap)
            {
                var value = CoreConvert.ToBase64String((Bitmap)keyvalue.Value);
                return new SqlCeParameter(keyvalue.Key, value);
            }
            return new SqlCeParameter(keyvalue.Key, keyvalue.Value);
        }
        #endregion

        /// <summary>
        /// True only when the column exists with data type datetime, as reported by
        /// INFORMATION_SCHEMA.COLUMNS. SaveWorkItemData uses these checks to decide whether to fill
        /// dates automatically.
        /// </summary>
        public static bool HasCreationDate(string table)
        {
            return HasColumn(table, "CreationDate", "datetime");
        }

        public static bool HasDateLogged(string table)
        {
            return HasColumn(table, "DateLogged", "datetime");
        }

        public static bool HasLastEditDate(string table)
        {
            return HasColumn(table, "LastEditDate", "datetime");
        }

        /// <summary>
        /// Counts INFORMATION_SCHEMA.COLUMNS rows for the name, so a table counts as present once
        /// it has any column.
        /// </summary>
        public static bool HasTable(string tableName)
        {
            return DataAccess.ExecuteScalarParams<int>(
            @"SELECT count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 
                                    @TableName", new SqlCeParameter("TableName", tableName)) > 0;
        }

        public static bool HasColumn(string tableName, string columnName)
        {
            return DataAccess.ExecuteScalarParams<int>(
            @"SELECT count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 
                                    @TableName and COLUMN_NAME = @ColumnName", new SqlCeParameter("TableName", tableName), new SqlCeParameter("ColumnName", columnName)) > 0;
        }

        public static bool HasColumn(string tableName, string columnName, string type)
        {
            return DataAccess.ExecuteScalarParams<int>(
            @"SELECT count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 
                                    @TableName and COLUMN_NAME = @ColumnName and DATA_TYPE = @DataType", new SqlCeParameter("TableName", tableName), new SqlCeParameter("ColumnName", columnName), new SqlCeParameter("DataType", type)) > 0;
        }

        public static string ToWhereStatement(params KeyValuePair<string, object>[] Where)
        {
            string whereString = Where.Select(p => string.Format("[{0}] = @{0}", p.Key)).Join(" AND " + Environment.NewLine);
            return whereString;
        }

        public static void Update(this KeyValuePair<string, object> Value, string TableName, params KeyValuePair<string, object>[] Where)
        {
            var values = new List<KeyValuePair<string, object>>();
            values.Add(Value);
            Update(values, TableName, Where);
        }

        public static void Update(this IEnumerable<KeyValuePair<string, object>> Values, string TableName, params KeyValuePair<string, object>[] Where)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendFormat("UPDATE {0} SET ", TableName);
            int counter = 0;
            List<SqlCeParameter> parameters = new List<SqlCeParameter>();

            foreach (var parameter in Values)
            {
                if (counter != 0)
                    sql.Append(",");

                sql.AppendFormat(" [{0}] = @{0}", parameter.Key);
                parameters.Add(new SqlCeParameter(parameter.Key, parameter.Value));
                counter++;
            }

            parameters.AddRange(Where.Select(p => new SqlCeParameter(p.Key, p.Value)));
            sql.AppendFormat(" WHERE " + ToWhereStatement(Where));

            if (counter > 0)
            {
                DataAccess.ExecuteNonQueryParams(sql.ToString(), parameters.ToArray());
            }    
        }

        public static void Insert(string TableName, params KeyValuePair<string, object>[] Values)
        {
            Insert(Values, TableName);
        }

        public static void Insert(this IEnumerable<KeyValuePair<string, object>> Values, string TableName) 
        {
            var parameters = new List<SqlCeParameter>();
            var fields = new StringBuilder();
            var values = new StringBuilder();
            int counter = 0;

            foreach (var parameter in Values)
            {
                if(parameter.Value!=null)
                {
                    if (counter != 0)
                    {
                        fields.Append(",");
                        values.Append(",");
                    }

                    fields.AppendFormat("[{0}]", parameter.Key);
                    values.AppendFormat("@{0}", parameter.Key);
                    parameters.Add(new SqlCeParameter(parameter.Key, parameter.Value ?? DBNull.Value));
                    counter++;
                }
            }
            StringBuilder sql = new StringBuilder();
            sql.AppendFormat("INSERT INTO {0} ({1}) VALUES ({2})", TableName, fields, values);

            DataAccess.ExecuteNonQueryParams(sql.ToString(), parameters.ToArray());
        }

        #region Utility methods

        /// <summary>
        /// When a utility is creating another utility WI, but we need to keep the workitem within the same hierarchy
        /// </summary>
        public static void ReAssignWorkItems(Guid workItemGuid, Guid newUserGuid)
        {
            // Collects the root of the given item plus all its descendants. If the root comes back
            // as Guid.Empty, it takes every item of the current user instead. Each item gets the
            // new owner and status 1, with the guids formatted into the UPDATE text.
            Guid rootWorkItemGuid = DataAccess.GetRootWorkItem(workItemGuid);

            Guid[] relatedWorkItems = null;
            if(rootWorkItemGuid!=Guid.Empty){
                relatedWorkItems = new Guid[] { rootWorkItemGuid }.Concat(DataAccess.GetWorkitemTree(rootWorkItemGuid)).ToArray();
            }
            else{
                relatedWorkItems = DataAccess.GetWorkitemsByUser(GlobalData.CurrentUser.UserGuid);
            }
            foreach (Guid curWorkItemGuid in relatedWorkItems)
            {
                DataAccess.ExecuteNonQuery("UPDATE [WorkItems] SET UserGuid = '{0}', WorkItemStatusID = 1 WHERE WorkItemGuid = '{1}'", newUserGuid, curWorkItemGuid);
            }
        }

        /// <summary>
        /// This need to Returns 'Previous' (last) and not 'Next' GUID.
        /// Legacy error -> Naming did not suit the expected function when originally written.
        /// </summary>
        public static Guid GetRootWorkItem(Guid workItemGuid)
        {
            return GetRootWorkItem(workItemGuid, false);
        }

        public static Guid GetRootWorkItem(Guid workItemGuid, bool nonAdhocRoot)
        {
            return GetRootWorkItemInternal(workItemGuid, workItemGuid, nonAdhocRoot);
        }

        /// <summary>
        /// Moves up one parent per call. When a parent exists, it restarts through GetRootWorkItem
        /// with the parent as both start and fallback, so the result is the topmost ancestor, or
        /// the start guid itself when there is no parent. For C under B under A, the calls go C, B,
        /// A and return A. nonAdhocRoot selects the NonAdhoc parent query.
        /// </summary>
        private static Guid GetRootWorkItemInternal(Guid workItemGuid, Guid lastGuid, bool nonAdhocRoot)
        {
            string query = null;

            if (!nonAdhocRoot)
            {
                query = QueryHelper.WorkItem_Select_ParentWorkItemGuid;
            }
            else
            {
                query = QueryHelper.WorkItem_Select_ParentWorkItemGuid_NonAdhoc;
            }

            Guid? parentTree = DataAccess.ExecuteScalar<Guid?>(query, workItemGuid);
            if (parentTree != null)
            {
                return GetRootWorkItem((Guid)parentTree, nonAdhocRoot);
            }
            return lastGuid;
        }

        public static Guid[] GetWorkitemTree(Guid rootWorkItemGuid)
        {
            return GetWorkitemChildren(rootWorkItemGuid);
        }

        /// <summary>
        /// Lists the direct children first, then appends each child's descendants in order. For A
        /// with children B and C, where B has child D, the result is B, C, D.
        /// </summary>
        private static Guid[] GetWorkitemChildren(Guid parentWorkItemGuid)
        {
            List<Guid> retList = new List<Guid>();
            List<object[]> result = DataAccess.ExecuteObjectArrayList(QueryHelper.WorkItems_Select_Id_ByParentId, new SqlCeParameter("@ParentWorkItemGuid", parentWorkItemGuid));
            var intermediate = result.Select(p => (Guid)p[0]).ToList();
            retList.AddRange(intermediate);
            foreach (Guid childGuid in intermediate)
            {
                retList.AddRange(GetWorkitemChildren(childGuid));
            }
            return retList.ToArray();
        }

        private static Guid[] GetWorkitemsByUser(Guid userGuid)
        {
            List<object[]> result = DataAccess.ExecuteObjectArrayList(QueryHelper.WorkItems_Select_Id_ByUserId, new SqlCeParameter("@UserGuid", userGuid));
            return result.Select(p => (Guid)p[0]).ToArray();
        }

        public static void BackupDeleteDatabase()
        {
            //Make sure that database is completely closed:
            string dbPath = DatabaseName;           
            deleting = true;

            try
            {

            ResetConnection();

            System.Threading.Thread.Sleep(50);

            #region Limit history backups

                if (File.Exists(dbPath))
                {
                    string[] files = Directory.GetFiles(AppConfig.BackupDBPath, "ZenroLinDb_*.bak");
                    // When the number of ZenroLinDb_*.bak files reaches MaxBackupDatabases, the
                    // text between the prefix and .bak in each name is parsed as ddMMyyyyHHmmss.
                    // Names that do not parse are skipped, and the backup with the oldest parsed
                    // time is deleted.
                    if (files.Length >= AppConfig.MaxBackupDatabases)
                    {
                        DateTime oldestBackup = DateTime.MaxValue;
                        foreach (string filePath in files)
                        {
                            try
                            {
                                string fileName = new FileInfo(filePath).Name;
                                fileName = fileName.Remove(0, ("ZenroLinDb_").Length);
                                fileName = fileName.Remove(fileName.Length - 4, 4);
                                DateTime testDate = DateTime.ParseExact(fileName, "ddMMyyyyHHmmss", System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);
                                if (testDate < oldestBackup)
                                {
                                    oldestBackup = testDate;
                                }
                            }
                            catch { }
                        }
                        try
                        {
                            if (oldestBackup != DateTime.MaxValue)
                            {
                                File.Delete(string.Format(@"{0}\{1}_{2}.bak", AppConfig.BackupDBPath, Path.GetFileNameWithoutExtension(dbPath), oldestBackup.ToString("ddMMyyyyHHmmss")));
                            }
                        }
                        catch { }
                    }

                    File.Move(dbPath, string.Format(@"{0}\{1}_{2}.bak", AppConfig.BackupDBPath, Path.GetFileNameWithoutExtension(dbPath), DateTime.Now.ToString("ddMMyyyyHHmmss")));
                }
            #endregion
            
            // A second reset drops any connection cached since the first reset.
            ResetConnection();

            }
            catch
            {
                deleting = false;
                throw;
            }
            finally
            {
                deleting = false;
            }
        }

        public static int GetTableCount()
        {
            // Casts the scalar straight to int, so the count query must return an int value.
            return (int)ExecuteScalar(QueryHelper.CountTables);
        }

        /// <summary>
        /// Runs only when the database passes LocalDatabaseExists, sync tables are cached and
        /// DeleteWorkItemsOnLogout is set. It empties each table that is not synced on app startup,
        /// not a download snapshot, and not Users or LookupItems. A failed DELETE restarts the pass
        /// from the first table until the failures exceed the square of the table count; with 4
        /// tables the 17th failure is rethrown. Errors are handled, then rethrown.
        /// </summary>
        public static void CleanDatabase()
        {            
            if (!DataAccess.LocalDatabaseExists()) return;
            Exception error = null;
            try
            {
                if (syncTables != null && Mobile.Configuration.AppConfig.DeleteWorkItemsOnLogout)
                {
                    int retryAttempts = 0;
                    bool retry = true;
                    while (retry)
                    {
                        retry = false;
                        foreach (SyncTableDefinition syncTable in syncTables)
                        {
                            if (syncTable.SyncEvent != SyncEvent.OnAppStartup
                                && syncTable.SyncDirection != SyncDirection.DownloadSnapshot
                                && syncTable.TableName != "Users" && syncTable.TableName != "LookupItems")
                            {
                                if (Connection.State == ConnectionState.Closed)
                                    Connection.Open();

                                SqlCeCommand command = Connection.CreateCommand();
                                using (command)
                                {
                                    try
                                    {
                                        command.CommandText = string.Format("DELETE FROM [{0}]", syncTable.TableName);
                                        command.ExecuteNonQuery();
                                    }
                                    catch
                                    {
                                        retryAttempts++;
                                        if (retryAttempts > syncTables.Count * syncTables.Count)
                                            throw;

                                        retry = true;
                                    }

                                }

                                if (retry) break;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ZenroLin.Exceptions.ExceptionHandling.HandleException(ex);
                error = ex;
            }
            if(error!=null) throw error;
        }

        private static void WriteDebugInfo(string commandText, SqlCeParameter[] parameters)
        {
            if (System.Diagnostics.Debugger.IsAttached && parameters != null)
            {
                foreach (SqlCeParameter parameter in parameters)
                {
                }
            }
        }
                
        /// <summary>
        /// Checks that every sync table exists locally. For each missing table the DatabaseVersions
        /// rows are deleted, ignoring errors. After the loop, one exception names all missing
        /// tables joined by commas. It calls GetSyncTables, so it may fetch the list from the
        /// service.
        /// </summary>
        public static void ValidateDatabase()
        {
            var missingTables = new List<string>();
            List<SyncTableDefinition> syncTables = DataAccess.GetSyncTables();
            foreach(SyncTableDefinition table in syncTables)
            {
                if(!HasTable(table.TableName))
                {
                    try
                    {
                        ExecuteNonQuery("DELETE FROM [DatabaseVersions]");
                    }
                    catch{}
                    missingTables.Add(table.TableName);
                }
            }
            if(missingTables.Count != 0)
                throw new Exception(String.Format("The table/s '{0}' is missing after synchronization completed.", missingTables.Join(",")));
        }
        #endregion

        /// <summary>
        /// Names that must appear in the service's sync table list; GetSyncTables checks for them.
        /// </summary>
        private static string[] expectTables = new string[]
        {
            "WorkItems", 
            "WorkItemStatusses", 
            "WorkItemSystemTypes", 
            "WorkItemTemplateItemProperties", 
            "WorkItemTemplateItems", 
            "WorkItemTemplates", 
            "WorkItemTemplateTypes", 
            "WorkItemTypes", 
            "WorkItemValues", 
            "WorkItemProperties",
            "Locations",
            "Users",
            "DatabaseVersions",
            "DistanceTrackers",
            "ExceptionLogs",
            "LookupItems",
            "Messages",
            "Signatures",
            "WorkItemLookupItems"
        };
    }
}
