/*
 * Holds process-wide session state in static members that SetGlobalData fills from a LoginResult
 * at login. Login status, the user, the server schema version and the server clock all come from
 * that one call, while the client schema version is read live from the local database.
 * DoEmptyWorkListWorkItem is tied to LoginProcessComplete: it reads false until login is marked
 * complete, and marking completion also sets it.
 */
using System;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.WinApi;
using ZenroLin.Mobile.Core.DeviceSetup;
using ZenroLin.Shared.Core;

namespace ZenroLin.Mobile.Core
{
    public static class GlobalData
    {
        public static bool LoggedIn
        {
            // Only SetGlobalData assigns CurrentUser, so this stays false until that call has run
            // once.
            get { return CurrentUser != null; }
        }

        public static int BatteryPercentage { get; set; }

        /// <summary>
        /// Stays -1 until SetGlobalData copies DatabaseVersionNo from a login result.
        /// </summary>
        static int serverDatabaseVersionNo = -1;

        public static int ServerDatabaseVersionNo
        {
            get
            {
                return serverDatabaseVersionNo;
            }
        }

        public static int ClientDatabaseVersionNo
        {
            get
            {
                // Runs a query against the local database on every read, so callers that compare
                // versions repeatedly hit the database each time.
                return DataAccess.ExecuteScalar<int>(QueryHelper.DatabaseVersionSelect);
            }
        }

        public static int ClientID { get; set; }

        public static User CurrentUser { get; private set; }

        public static LoginResult LoginResult { get; private set; }

        /// <summary>
        /// Method to support the accepting of new devices (they don't have a database schema at that point).
        /// </summary>
        public static void SetGlobalData(LoginResult loginResult, string userName)
        {
            // Time zone data is applied before the user and clock values are stored.
            if (AppConfig.SetTimeZoneInformation)
                DateTimeUtil.SetTimeZoneInformation(loginResult);

            // UserName uses the name from the login result and falls back to the supplied userName
            // when that is null.
            CurrentUser = new User { UserGuid = loginResult.UserGuid, 
				                     UserName = loginResult.UserName ?? userName, 
									 VehicleTypeID = loginResult.VehicleTypeID,
                                     UserTypeID = loginResult.UserTypeID,
                                     LastDeviceAccForCurrentUser = loginResult.LastDeviceAcceptanceDate};

            serverDatabaseVersionNo = loginResult.DatabaseVersionNo;
            LoginResult = loginResult;


            // DateTime.MinValue means the login result carried no server time, so the local UTC
            // offset is left unchanged.
            if(loginResult.ServerUtcDateTime != DateTime.MinValue)
            {
                DateTimeUtil.SetLocalUctDateTime(loginResult.ServerUtcDateTime);
            }

        }

        public static string MessageServer
        {
            get
            {
                return AppConfig.PushServerIP;
            }
        }

        public static bool Licensed { get; set; }

        public static bool SchemaOutOfSync { get; set; }

        public static string DeviceID { get; set; }

        
        static bool doEmptyWorkListWorkItem;
        public static bool DoEmptyWorkListWorkItem
        {
            get
            {
                // While login is incomplete this always reads false, whatever value was stored.
                if (!loginProcessComplete)
                    return false;
                return doEmptyWorkListWorkItem;
            }
            set 
            {
                doEmptyWorkListWorkItem = value;
            }
        }

        static bool loginProcessComplete;

        public static bool LoginProcessComplete
        {
            get
            {
                return loginProcessComplete;
            }
            set
            {
                // The chained assignment copies the new value into both fields, so marking login
                // complete also arms DoEmptyWorkListWorkItem, and setting it false clears both.
                DoEmptyWorkListWorkItem = loginProcessComplete = value;
            }
        }
    }
}
