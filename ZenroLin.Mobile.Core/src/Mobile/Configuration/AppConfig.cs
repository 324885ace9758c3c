/*
 * Reads string settings from the appSettings section of an App.config file in the application's
 * directory and exposes them as typed static properties with built-in defaults. The Config getter
 * loads the file once, under a lock, into a shared dictionary. Most other properties look their
 * key up there and return a default when it is missing. Where a number, boolean or GUID is wanted
 * they convert the text, which throws on malformed text. A few, such as SupervisorPin, NextDelay
 * and the path and connection-string properties, compute their value on first read and keep it in
 * their own static fields. ApplicationStartupPath locates the config file, the database, the log
 * and the default backup folder, IsDesignTime decides whether the file is read at all, and
 * ResetConfig reloads only the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenroLin.Mobile.Core;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace ZenroLin.Mobile.Configuration
{
    /// <summary>
    /// AppConfig holds only static state, so every caller in the process sees the same settings,
    /// whether they come from the shared dictionary or from the static caches below.
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// Guards only the first load inside the Config getter. The cached fields further down
        /// (pin, delays, user types, key map, paths) are filled without it, so two threads reading
        /// one of them for the first time may both compute it.
        /// </summary>
        private static readonly object lockObject = new object();
        /// <summary>
        /// Null means the pin has not been read yet. After the first read it holds either the
        /// configured pin or an empty string and is never null again.
        /// </summary>
        private static string _SupervisorPin = null;
        /// <summary>
        /// Only the bare file name; LogFileNameFullPath joins it to the application directory.
        /// </summary>
        private const string LogFileName = "ZenroLin.log";
        /// <summary>
        /// These three start empty and are filled on first use by their properties.
        /// string.IsNullOrEmpty is the "not yet computed" test, so each is computed once per
        /// process and never reset.
        /// </summary>
        private static string localConnectionString = string.Empty;
        private static string localDatabaseLocalFullPath = string.Empty;
        private static string applicationStartupPath = string.Empty;
        /// <summary>
        /// Null until the first read of Config, and again after ResetConfig clears it. Keys use the
        /// default case-sensitive string comparer, so "gpsenabled" and "GPSEnabled" are different
        /// keys.
        /// </summary>
        private static Dictionary<string, string> _config;

        public static Dictionary<string, string> Config
        {
            get
            {
                // The lock makes the null check and the load one step, so two threads reading
                // Config at once for the first time load the file only once, and the second one
                // sees the finished dictionary.
                lock (lockObject)
                {
                    if (_config == null)
                    {
                        // The empty dictionary is assigned before the file is read, so if loading
                        // throws, later reads see an empty or partial dictionary and never retry
                        // until ResetConfig is called.
                        _config = new Dictionary<string, string>();
                        // When IsDesignTime is true the file is never read, so the dictionary
                        // stays empty and every getter returns its built-in default.
                        if (!IsDesignTime)
                        {
                            // The path is the application directory joined with a backslash and
                            // the fixed name App.config. If that file does not exist the
                            // dictionary stays empty, which gives the same all-defaults result as
                            // design time.
                            if (File.Exists(ApplicationStartupPath + @"\App.config"))
                            {
                                var document = XDocument.Load(ApplicationStartupPath + @"\App.config");
                                // Only direct children of the root's appSettings element are read;
                                // other sections are ignored. If the root has no appSettings
                                // child, Element returns null and the Elements call throws,
                                // leaving the empty dictionary in place.
                                var keys = document.Root.Element("appSettings").Elements().ToList();

                                // Entries are applied in document order, as in a standard
                                // appSettings section: a later "add" overwrites an earlier one
                                // with the same key, "remove" drops a key added above it, and
                                // "clear" discards everything added so far.
                                foreach (var key in keys)
                                {
                                    // Elements are matched by local name only, so any other
                                    // element name is skipped. For example, add A=1, add B=2,
                                    // clear, add C=3 leaves only C in the dictionary.
                                    switch (key.Name.LocalName)
                                    {
                                        // An add element must carry a key attribute; without one,
                                        // Attribute returns null and reading Value throws.
                                        case "add":
                                            // An "add" without a value attribute stores an empty
                                            // string rather than leaving the key out, so
                                            // ContainsKey is still true for it. Boolean and
                                            // numeric getters then pass that empty string to
                                            // Convert.
                                            _config[key.Attribute("key").Value] = key.Attribute("value") != null ? key.Attribute("value").Value : string.Empty;
                                            break;
                                        case "remove":
                                            // Removing a key that was never added is ignored
                                            // rather than treated as an error.
                                            if (_config.ContainsKey(key.Attribute("key").Value))
                                                _config.Remove(key.Attribute("key").Value);
                                            break;
                                        case "clear":
                                            _config.Clear();
                                            break;
                                    }
                                }
                                keys = null;
                            }
                        }
                    }
                }
                // The dictionary itself is returned, not a copy, so callers that change it change
                // the shared settings.
                return _config;
            }
        }

        /// <summary>
        /// The private constructor stops instances from being created; every member is static and
        /// is used as AppConfig.Name.
        /// </summary>
        private AppConfig()
        {
        }

        /// <summary>
        /// Convert.ToBoolean ignores case and surrounding spaces, so "True" and " false " both
        /// parse. An empty value, as stored for an add without a value attribute, throws
        /// FormatException instead.
        /// </summary>
        public static bool Provision
        {
            // Most boolean getters follow one of two patterns. With "!ContainsKey || value", a
            // missing key means true. With "ContainsKey && value", a missing key means false. A
            // value that is present but not "true" or "false" makes Convert.ToBoolean throw.
            get { return !Config.ContainsKey("Provision") || Convert.ToBoolean(Config["Provision"]); }
        }

        public static bool HideSupervisorPin
        {
            get { return !Config.ContainsKey("HideSupervisorPin") || Convert.ToBoolean(Config["HideSupervisorPin"]); }
        }

        public static string SupervisorPin
        {
            // The value is cached after the first read, so ResetConfig does not refresh it.
            get
            {
                // The cache is tested with null, not IsNullOrEmpty. A configured empty pin and a
                // missing key both end up as an empty string that is not looked up again.
                if (_SupervisorPin == null)
                {
                    if (Config.ContainsKey("SupervisorPin"))
                    {
                        _SupervisorPin = Config["SupervisorPin"];
                    }
                    else
                    {
                        _SupervisorPin = string.Empty;
                    }
                }
                return _SupervisorPin;
            }
        }

        public static bool DebugApplicationLog
        {
            get { return Config.ContainsKey("DebugApplicationLog") && Convert.ToBoolean(Config["DebugApplicationLog"]); }
        }

        public static bool ShowCompletedFilter
        {
            get { return !Config.ContainsKey("ShowCompletedFilter") || Convert.ToBoolean(Config["ShowCompletedFilter"]); }
        }

        public static bool ShowDateInWorkItemDisplayInfo
        {
            get { return !Config.ContainsKey("ShowDateInWorkItemDisplayInfo") || Convert.ToBoolean(Config["ShowDateInWorkItemDisplayInfo"]); }
        }

        public static double MinFuelConsumption
        {
            get { return !Config.ContainsKey("MinFuelConsumption") ? 1 : Convert.ToDouble(Config["MinFuelConsumption"]); }
        }

        public static double MaxFuelConsumption
        {
            get { return !Config.ContainsKey("MaxFuelConsumption") ? 15 : Convert.ToDouble(Config["MaxFuelConsumption"]); }
        }

        /// <summary>
        /// Three cases: a missing key gives 160, a key with an empty value gives null, and any
        /// other value must parse as an integer or Convert.ToInt32 throws. For example, value=""
        /// yields null while value="200" yields 200.
        /// </summary>
        public static int? MaxHourlyOdometerReadingIncrease
        {
            get
            {
                if (Config.ContainsKey("MaxHourlyOdometerReadingIncrease"))
                {
                    var increase = Config["MaxHourlyOdometerReadingIncrease"];
                    return string.IsNullOrEmpty(increase) ? null : (int?)Convert.ToInt32(increase);
                }
                return 160;
            }
        }

        /// <summary>
        /// -1 is returned only when the key is missing. A present but empty value throws rather
        /// than falling back.
        /// </summary>
        public static int ClientID
        {
            get { return Config.ContainsKey("ClientID") ? Convert.ToInt32(Config["ClientID"]) : -1; }
        }

        public static string ClientCode
        {
            get
            {
                if (Config.ContainsKey("ClientCode"))
                {
                    return Config["ClientCode"];
                }
                var codeUrl = ZenroLinServiceDataUrl.Replace("zhttp://", string.Empty).Replace("http://", string.Empty);
                // The code is everything before the first dot of what remains, so a host whose
                // first label is "alpha" gives "alpha". With no dot at all, IndexOf returns -1 and
                // Substring throws ArgumentOutOfRangeException.
                return codeUrl.Substring(0, codeUrl.IndexOf('.'));
            }

        }

        public static string LocalConnectionString
        {
            get
            {
                // Built once from LocalDatabaseLocalFullPath and cached in the form "Data Source
                // =<path>;". Later changes to the path or to Config do not alter it.
                if (string.IsNullOrEmpty(localConnectionString))
                {
                    localConnectionString = string.Format("Data Source ={0};", LocalDatabaseLocalFullPath);
                }
                return localConnectionString;
            }
        }

        public static string LocalDatabaseLocalFullPath
        {
            get
            {
                // The database file name is fixed, with no config key, and lives in the
                // application directory. Like the other path fields, it is computed on first read
                // and then kept.
                if (string.IsNullOrEmpty(localDatabaseLocalFullPath))
                    localDatabaseLocalFullPath = ApplicationStartupPath + @"\ZenroLinDb.sdf";
                return localDatabaseLocalFullPath;
            }
        }

        public static string ApplicationStartupPath
        {
            get
            {
                // CodeBase is a file URI for the assembly that contains this code. Uri.LocalPath
                // turns it into a file system path, and GetDirectoryName strips the file name,
                // leaving the folder against which App.config, the database and the log file are
                // resolved.
                if (string.IsNullOrEmpty(applicationStartupPath))
                    applicationStartupPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
                return applicationStartupPath;
            }
        }

        public static string ZenroLinServiceDataUrl
        {
            get
            {
                if (Config.ContainsKey("ZenroLinServiceDataUrl"))
                    return DisableServiceCompression ? Config["ZenroLinServiceDataUrl"] : string.Format("z{0}", Config["ZenroLinServiceDataUrl"]);
                return "zhttp://192.168.1.2/ZenroLinService/Data.asmx";
            }
        }

        /// <summary>
        /// Read by both ZenroLinServiceDataUrl and LicenseServerUrl to decide whether their URLs
        /// get the "z" prefix. False when the key is missing.
        /// </summary>
        public static bool DisableServiceCompression
        {
            get { return Config.ContainsKey("DisableServiceCompression") && Convert.ToBoolean(Config["DisableServiceCompression"]); }
        }

        public static string WorkItemListHeader
        {
            get { return Config.ContainsKey("WorkItemListHeader") ? Config["WorkItemListHeader"] : "Work List"; }
        }

        public static bool DebugMemoryUsage
        {
            get { return Config.ContainsKey("DebugMemoryUsage") && Convert.ToBoolean(Config["DebugMemoryUsage"]); }
        }

        public static bool DebugCPUUsage
        {
            get { return Config.ContainsKey("DebugCPUUsage") && Convert.ToBoolean(Config["DebugCPUUsage"]); }
        }

        public static bool WriteMemoryUsageToFile
        {
            // Needs DebugMemoryUsage to be true first. With DebugMemoryUsage false this returns
            // false even if its own key says true, and that key's value is not parsed at all.
            get { return DebugMemoryUsage && Config.ContainsKey("WriteMemoryUsageToFile") && Convert.ToBoolean(Config["WriteMemoryUsageToFile"]); }
        }

        public static int DebugMemoryUsageInterval
        {
            get { return Config.ContainsKey("DebugMemoryUsageInterval") ? Convert.ToInt32(Config["DebugMemoryUsageInterval"]) : 30; }
        }

        public static string PushServerIP
        {
            get { return Config.ContainsKey("PushServerIP") ? Config["PushServerIP"] : "192.168.1.2"; }
        }

        public static int ClientSyncFrequency
        {
            get { return Config.ContainsKey("ClientSyncFrequency") ? Convert.ToInt32(Config["ClientSyncFrequency"]) : 300000; }
        }

        public static int SyncChangeRetentionInDays
        {
            get { return Config.ContainsKey("SyncChangeRetentionInDays") ? Convert.ToInt32(Config["SyncChangeRetentionInDays"]) : 7; }
        }

        public static bool MonitorCPUAndDelaySync
        {
            get { return !Config.ContainsKey("MonitorCPUAndDelaySync") || Convert.ToBoolean(Config["MonitorCPUAndDelaySync"]); }
        }

        public static int DelaySyncAtCPUPercentage
        {
            get { return Config.ContainsKey("DelaySyncAtCPUPercentage") ? Convert.ToInt32(Config["DelaySyncAtCPUPercentage"]) : 45; }
        }

        public static int DelaySyncTimeout
        {
            get { return Config.ContainsKey("DelaySyncTimeout") ? Convert.ToInt32(Config["DelaySyncTimeout"]) : 10; }
        }

        public static bool ServerClientUpdateClientWins
        {
            get { return !Config.ContainsKey("ServerClientUpdateClientWins") || Convert.ToBoolean(Config["ServerClientUpdateClientWins"]); }
        }

        public static bool GPSEnabled
        {
            // Defaults to true and gates several getters below. GPSSearch, TrackCellTowerInfo and
            // DebugGPS need it to be true, while PowerCyclePhoneRadiosWhenResolvingConnection and
            // TrackDistance return true whenever it is false.
            get { return !Config.ContainsKey("GPSEnabled") || Convert.ToBoolean(Config["GPSEnabled"]); }
        }

        public static bool CellBasedLocationEnabled
        {
            // Off by default, unlike GPSEnabled. Besides its own callers, it also lets
            // GPSAutoTrackMins use its configured value.
            get { return Config.ContainsKey("CellBasedLocationEnabled") && Convert.ToBoolean(Config["CellBasedLocationEnabled"]); }
        }

        public static bool GPSOnEveryWorkItem
        {
            get { return !Config.ContainsKey("GPSOnEveryWorkItem") || Convert.ToBoolean(Config["GPSOnEveryWorkItem"]); }
        }

        public static bool GPSSearch
        {
            get { return GPSEnabled && Config.ContainsKey("GPSSearch") && Convert.ToBoolean(Config["GPSSearch"]); }
        }

        public static int GPSAutoTrackMins
        {
            // The configured value is used only if GPS or cell-based location is enabled and the
            // key exists; otherwise the result is 2. For example, GPSEnabled=false with
            // CellBasedLocationEnabled missing and GPSAutoTrackMins=5 still yields 2, because
            // CellBasedLocationEnabled defaults to false.
            get { return (GPSEnabled || CellBasedLocationEnabled) && Config.ContainsKey("GPSAutoTrackMins") ? Convert.ToInt32(Config["GPSAutoTrackMins"]) : 2; }
        }

        public static int MinGPSCycleMins
        {
            get { return Config.ContainsKey("MinGPSCycleMins") ? Convert.ToInt32(Config["MinGPSCycleMins"]) : 15; }
        }

        public static bool TrackCellTowerInfo
        {
            get { return GPSEnabled && Config.ContainsKey("TrackCellTowerInfo") && Convert.ToBoolean(Config["TrackCellTowerInfo"]); }
        }

        public static bool DebugGPS
        {
            get { return GPSEnabled && Config.ContainsKey("DebugGPS") && Convert.ToBoolean(Config["DebugGPS"]); }
        }

        public static bool KioskMode
        {
            get { return Config.ContainsKey("KioskMode") && Convert.ToBoolean(Config["KioskMode"]); }
        }

        public static Guid? DeviceAcceptanceTemplateGuid
        {
            // A value that is present but not a valid GUID makes the Guid constructor throw. This
            // is the only template GUID whose default is null.
            get { return Config.ContainsKey("DeviceAcceptanceTemplateGuid") ? (Guid?)new Guid(Config["DeviceAcceptanceTemplateGuid"]) : null; }
        }

        public static Guid? CustomerVisitTemplateGuid
        {
            // Both branches produce a GUID, so despite the nullable return type this getter never
            // returns null. A missing key gives the fixed fallback, and a malformed value throws.
            get { return Config.ContainsKey("CustomerVisitTemplateGuid") ? (Guid?)new Guid(Config["CustomerVisitTemplateGuid"]) : new Guid("D50BF82C-589C-4FB1-A47C-6E01D2DF03E9"); }
        }

        public static Guid? RouteTemplateGuid
        {
            get { return Config.ContainsKey("RouteTemplateGuid") ? (Guid?)new Guid(Config["RouteTemplateGuid"]) : new Guid("D6D5B136-055A-4AE9-801C-762CAE9202DB"); }
        }

        public static string DeviceAcceptanceSignatureDescription
        {
            // The default text holds one {0} format item. A configured replacement is returned
            // unchanged, with no check that it keeps that item.
            get { return Config.ContainsKey("DeviceAcceptanceSignatureDescription") ? Convert.ToString(Config["DeviceAcceptanceSignatureDescription"]) : "I, {0} accept full responsibility for this device and all work items executed under my username"; }
        }

        public static string VechicleInspectionXmlForm
        {
            get
            {
                // The key is spelled VechicleInspectionXmlForm, so a config entry must use that
                // same spelling to replace the default.
                return Config.ContainsKey("VechicleInspectionXmlForm") ? Convert.ToString(Config["VechicleInspectionXmlForm"]) : "ZenroLin.Mobile.WorkItems.VehicleInspection.StandardTruckVehicleInspection.xml";
            }
        }

        public static string ClientWorkItemAssembly
        {
            // Returns null, not an empty string, when the key is missing, so callers can tell an
            // absent setting from a configured empty one.
            get { return Config.ContainsKey("ClientWorkItemAssembly") ? Config["ClientWorkItemAssembly"] : null; }
        }

        public static bool BackupClientDatabaseOnVersionChange
        {
            get { return Config.ContainsKey("BackupClientDatabaseOnVersionChange") && Convert.ToBoolean(Config["BackupClientDatabaseOnVersionChange"]); }
        }

        public static bool AllowBrowseRoot
        {
            get { return !Config.ContainsKey("AllowBrowseRoot") || Convert.ToBoolean(Config["AllowBrowseRoot"]); }
        }

        public static bool AllowBrowseChildren
        {
            get { return !Config.ContainsKey("AllowBrowseChildren") || Convert.ToBoolean(Config["AllowBrowseChildren"]); }
        }

        public static bool AllowGoto
        {
            get { return Config.ContainsKey("AllowGoto") && Convert.ToBoolean(Config["AllowGoto"]); }
        }

        public static bool CleanDatabaseOnLogout
        {
            get { return !Config.ContainsKey("CleanDatabaseOnLogout") || Convert.ToBoolean(Config["CleanDatabaseOnLogout"]); }
        }

        public static bool WorkItemListSingleClick
        {
            get { return !Config.ContainsKey("WorkItemListSingleClick") || Convert.ToBoolean(Config["WorkItemListSingleClick"]); }
        }

        public static bool MainMenuSingleClick
        {
            get { return !Config.ContainsKey("MainMenuSingleClick") || Convert.ToBoolean(Config["MainMenuSingleClick"]); }
        }

        private static int? nextDelay = null;
        /// <summary>
        /// Read and parsed once, then cached in nextDelay, so later config changes, including
        /// ResetConfig, do not change it. A missing key gives 1.
        /// </summary>
        public static int NextDelay
        {
            get
            {
                if (!nextDelay.HasValue)
                {
                    nextDelay = Config.ContainsKey("NextDelay") ? Convert.ToInt32(Config["NextDelay"]) : 1;
                }
                return nextDelay.Value;
            }
        }

        private static int? nextDelay_ReadOnly = null;
        /// <summary>
        /// Cached separately from NextDelay under its own key, with the same default of 1, and
        /// likewise never refreshed.
        /// </summary>
        public static int NextDelay_ReadOnly
        {
            get
            {
                if (!nextDelay_ReadOnly.HasValue)
                {
                    nextDelay_ReadOnly = Config.ContainsKey("NextDelay_ReadOnly") ? Convert.ToInt32(Config["NextDelay_ReadOnly"]) : 1;
                }
                return nextDelay_ReadOnly.Value;
            }
        }

        public static string EmptyWorkListWorkItemTemplateFilter
        {
            get
            {
                // Null when the key is missing, unlike MenuWorkItemTemplateFilter and
                // EventsWorkItemTemplateFilter further down, which fall back to an empty string.
                return Config.ContainsKey("EmptyWorkListWorkItemTemplateFilter") ? Config["EmptyWorkListWorkItemTemplateFilter"] : null;
            }
        }

        public static bool AllowManualSyncWhenDisconnected
        {
            get { return Config.ContainsKey("AllowManualSyncWhenDisconnected") && Convert.ToBoolean(Config["AllowManualSyncWhenDisconnected"]); }
        }

        public static bool AllowLocalLogin
        {
            get { return !Config.ContainsKey("AllowLocalLogin") || Convert.ToBoolean(Config["AllowLocalLogin"]); }
        }

        /// <summary>
        /// Null until AllowedUserTypes is read with the key present. From then on it holds the
        /// parsed list for the rest of the process.
        /// </summary>
        private static List<int> allowedUserTypes;
        public static List<int> AllowedUserTypes
        {
            get
            {
                // Parsing happens only once while the key exists. When the key is missing, the
                // else branch below replaces the field with a new empty list on every call, so
                // each caller gets its own fresh empty list.
                if (allowedUserTypes == null && Config.ContainsKey("AllowedUserTypes"))
                {
                    try
                    {
                        // The list is created before parsing, so a bad entry is logged and the
                        // numbers parsed before it stay cached. For example, "1,x,3" leaves [1].
                        allowedUserTypes = new List<int>();
                        // Splitting on commas and skipping empty pieces tolerates doubled or
                        // trailing commas, so "1,,3," gives [1, 3]. Convert.ToInt32 accepts spaces
                        // around a number, so "1, 3" works too.
                        var allowedTypesArray = Config["AllowedUserTypes"].Split(',');
                        allowedTypesArray.Where(p => !string.IsNullOrEmpty(p)).ForEach(p => allowedUserTypes.Add(Convert.ToInt32(p)));
                    }
                    catch (Exception ex)
                    {
                        ZenroLin.Exceptions.ExceptionHandling.LogDataToLocalLogFile(ex);
                    }
                }
                else if (!Config.ContainsKey("AllowedUserTypes"))
                {
                    allowedUserTypes = new List<int>();
                }
                return allowedUserTypes;
            }
        }

        public static bool AutoLogin
        {
            get { return Config.ContainsKey("AutoLogin") && Convert.ToBoolean(Config["AutoLogin"]); }
        }

        public static string UserName
        {
            get { return Config.ContainsKey("UserName") ? Config["UserName"] : null; }
        }

        public static bool RememberLastUserName
        {
            get { return !Config.ContainsKey("RememberLastUserName") || Convert.ToBoolean(Config["RememberLastUserName"]); }
        }

        public static bool OnCompleteUpToWorkItemRoot
        {
            get { return Config.ContainsKey("OnCompleteUpToWorkItemRoot") && Convert.ToBoolean(Config["OnCompleteUpToWorkItemRoot"]); }
        }

        public static bool DoNotifyOnStatusChanged
        {
            get { return !Config.ContainsKey("DoNotifyOnStatusChanged") || Convert.ToBoolean(Config["DoNotifyOnStatusChanged"]); }
        }

        public static bool DoOdometerReadingValidation
        {
            get { return !Config.ContainsKey("DoOdometerReadingValidation") || Convert.ToBoolean(Config["DoOdometerReadingValidation"]); }
        }

        public static bool DefaultdometerReadingWhenValidatingPrevious
        {
            // The key is spelled DefaultdometerReadingWhenValidatingPrevious, so a config file
            // must use that spelling.
            get { return !Config.ContainsKey("DefaultdometerReadingWhenValidatingPrevious") || Convert.ToBoolean(Config["DefaultdometerReadingWhenValidatingPrevious"]); }
        }

        public static bool PowerCyclePhoneRadiosWhenResolvingConnection
        {
            // True when GPS is disabled or the key is missing. Only with GPS enabled can a
            // configured false turn it off.
            get { return !GPSEnabled || !Config.ContainsKey("PowerCyclePhoneRadiosWhenResolvingConnection") || Convert.ToBoolean(Config["PowerCyclePhoneRadiosWhenResolvingConnection"]); }
        }

        public static bool TrackDistance
        {
            // Same rule as the property above: with GPSEnabled=false and TrackDistance=false, the
            // result is still true.
            get { return !GPSEnabled || !Config.ContainsKey("TrackDistance") || Convert.ToBoolean(Config["TrackDistance"]); }
        }

        public static string LicenseServerUrl
        {
            get
            {
                if (Config.ContainsKey("LicenseServerUrl"))
                {
                    // Trailing slashes are trimmed and exactly one is added back, so a value
                    // ending in "//" and one with no slash both end in a single slash. The "z"
                    // prefix follows the same rule as ZenroLinServiceDataUrl.
                    return DisableServiceCompression ? Config["LicenseServerUrl"].TrimEnd('/') + @"/" : "z" + Config["LicenseServerUrl"].TrimEnd('/') + @"/";
                }
                // There is no default. With the key missing this getter throws, and so do
                // LicenseServer and DeviceConfigServer, which are built from it.
                throw new Exception("LicenseServerUrl not configured in device Config.");
            }
        }

        public static string LicenseServer
        {
            // Trims the slash that LicenseServerUrl just added before appending the service path,
            // so base and path are joined by a single slash.
            get { return LicenseServerUrl.TrimEnd('/') + @"/Services/Lic.asmx"; }
        }

        public static string DeviceConfigServer
        {
            get { return LicenseServerUrl.TrimEnd('/') + @"/Services/DeviceSetup.asmx"; }
        }

        public static bool MessageBoxException
        {
            get { return Config.ContainsKey("MessageBoxException") && Convert.ToBoolean(Config["MessageBoxException"]); }
        }

        public static int MaxLogExceptions
        {
            get { return Config.ContainsKey("MaxLogExceptions") ? Convert.ToInt32(Config["MaxLogExceptions"]) : 8; }
        }

        public static bool ShowWorkListOnWorkItemCompletion
        {
            get { return Config.ContainsKey("ShowWorkListOnWorkItemCompletion") && Convert.ToBoolean(Config["ShowWorkListOnWorkItemCompletion"]); }
        }

        public static bool ShowWorkListOnWorkItemOnRootCompletion
        {
            get { return Config.ContainsKey("ShowWorkListOnWorkItemOnRootCompletion") && Convert.ToBoolean(Config["ShowWorkListOnWorkItemOnRootCompletion"]); }
        }

        public static bool ShowCompletedFilterDefaultValue
        {
            get { return Config.ContainsKey("ShowCompletedFilterDefaultValue") && Convert.ToBoolean(Config["ShowCompletedFilterDefaultValue"]); }
        }

        public static string ExitPassword
        {
            // A missing key falls back to a fixed built-in value rather than to null or an empty
            // string.
            get { return Config.ContainsKey("ExitPassword") ? Config["ExitPassword"] : "Password123"; }
        }

        public static string DeviceAssembly
        {
            get { return Config.ContainsKey("DeviceAssembly") ? Config["DeviceAssembly"] : null; }
        }

        public static string PrinterProviderType
        {
            get { return Config.ContainsKey("PrinterProviderType") ? Config["PrinterProviderType"] : null; }
        }

        public static string ScannerProviderType
        {
            get { return Config.ContainsKey("ScannerProviderType") ? Config["ScannerProviderType"] : null; }
        }

        public static string DeviceDetailProviderType
        {
            get { return Config.ContainsKey("DeviceDetailProviderType") ? Config["DeviceDetailProviderType"] : null; }
        }

        public static string LockToPrinter
        {
            get { return Config.ContainsKey("LockToPrinter") ? Config["LockToPrinter"] : null; }
        }

        public static int LoginShutdownInMins
        {
            get { return Config.ContainsKey("LoginShutdownInMins") ? Convert.ToInt32(Config["LoginShutdownInMins"]) : 0; }
        }

        public static bool KeepPhoneOn
        {
            get { return !Config.ContainsKey("KeepPhoneOn") || Convert.ToBoolean(Config["KeepPhoneOn"]); }
        }

        public static bool KeepWifiOn
        {
            get { return Config.ContainsKey("KeepWifiOn") && Convert.ToBoolean(Config["KeepWifiOn"]); }
        }

        public static bool TurnWifiOff
        {
            get { return Config.ContainsKey("TurnWifiOff") && Convert.ToBoolean(Config["TurnWifiOff"]); }
        }

        public static bool AddLeaveMenuItems
        {
            get
            {
                // A true AddMenuItems makes this true regardless of AddLeaveMenuItems; otherwise
                // the AddLeaveMenuItems key decides, defaulting to false. For example,
                // AddMenuItems=true with AddLeaveMenuItems=false yields true.
                if (Config.ContainsKey("AddMenuItems") && AddMenuItems) return AddMenuItems;
                return Config.ContainsKey("AddLeaveMenuItems") && Convert.ToBoolean(Config["AddLeaveMenuItems"]);
            }
        }

        public static bool AddMenuItems
        {
            get { return Config.ContainsKey("AddMenuItems") && Convert.ToBoolean(Config["AddMenuItems"]); }
        }

        public static bool SetTimeZoneInformation
        {
            get { return Config.ContainsKey("SetTimeZoneInformation") && Convert.ToBoolean(Config["SetTimeZoneInformation"]); }
        }

        public static string NumPadMapping
        {
            // The raw text parsed by NumPadMappingLookup; null when the key is missing.
            get { return Config.ContainsKey("NumPadMapping") ? Convert.ToString(Config["NumPadMapping"]) : null; }
        }

        /// <summary>
        /// Stays null while NumPadMapping is empty or missing. Once built, the map is never
        /// rebuilt.
        /// </summary>
        private static Dictionary<System.Windows.Forms.Keys, string> numPadMappingLookup;
        public static Dictionary<System.Windows.Forms.Keys, string> NumPadMappingLookup
        {
            get
            {
                // The map is built once and cached. With no mapping configured, this returns null.
                if (!string.IsNullOrEmpty(NumPadMapping) && numPadMappingLookup == null)
                {
                    numPadMappingLookup = new Dictionary<System.Windows.Forms.Keys, string>();
                    // The format is name-code pairs separated by '|', such as "A-65|B-66", which
                    // maps Keys 65 to "a" and Keys 66 to "b". The number goes through
                    // CoreConvert.ToInt32 and is cast to Keys, and the name is lowercased before
                    // it becomes the value.
                    var mappings = NumPadMapping.Split('|');
                    foreach (var mapping in mappings)
                    {
                        var keyvalue = mapping.Split('-');
                        // Entries that do not split into exactly two parts on '-' are skipped. A
                        // duplicate key code makes Dictionary.Add throw, which leaves a partly
                        // filled map cached.
                        if (keyvalue.Length == 2)
                        {
                            numPadMappingLookup.Add((System.Windows.Forms.Keys)CoreConvert.ToInt32(keyvalue[1]), keyvalue[0].ToLower());
                        }
                    }
                }
                return numPadMappingLookup;
            }
        }

        public static Guid SingleClientTemplateGuid
        {
            // A missing key gives Guid.Empty rather than null, unlike the nullable template GUIDs
            // above.
            get { return Config.ContainsKey("SingleClientTemplateGuid") ? new Guid(Config["SingleClientTemplateGuid"]) : Guid.Empty; }
        }

        public static bool AlwaysAutoDoWork
        {
            get { return Config.ContainsKey("AlwaysAutoDoWork") && Convert.ToBoolean(Config["AlwaysAutoDoWork"]); }
        }

        public static bool AutoDoWorkOnSingleWorkItem
        {
            get { return Config.ContainsKey("AutoDoWorkOnSingleWorkItem") && Convert.ToBoolean(Config["AutoDoWorkOnSingleWorkItem"]); }
        }

        public static bool FlashLEDEnabled
        {
            get { return !Config.ContainsKey("FlashLEDEnabled") || Convert.ToBoolean(Config["FlashLEDEnabled"]); }
        }

        public static bool DeleteWorkItemsOnLogout
        {
            get { return !Config.ContainsKey("DeleteWorkItemsOnLogout") || Convert.ToBoolean(Config["DeleteWorkItemsOnLogout"]); }
        }

        public static bool SoundEnabled
        {
            get { return !Config.ContainsKey("SoundEnabled") || Convert.ToBoolean(Config["SoundEnabled"]); }
        }

        public static int OnlyFlashLEDIndex
        {
            get { return Config.ContainsKey("OnlyFlashLEDIndex") ? Convert.ToInt32(Config["OnlyFlashLEDIndex"]) : -1; }
        }

        public static int AutoSyncIntervalMilliseconds
        {
            get { return Config.ContainsKey("AutoSyncIntervalMilliseconds") ? Convert.ToInt32(Config["AutoSyncIntervalMilliseconds"]) : -1; }
        }

        public static int StandardAlertTimeout
        {
            get { return Config.ContainsKey("StandardAlertTimeout") ? Convert.ToInt32(Config["StandardAlertTimeout"]) : -1; }
        }

        public static int StandardAlertInterval
        {
            get { return Config.ContainsKey("StandardAlertInterval") ? Convert.ToInt32(Config["StandardAlertInterval"]) : 10000; }
        }

        public static int ClientServerTimeDiffRebootThreshold
        {
            get { return Config.ContainsKey("ClientServerTimeDiffRebootThreshold") ? Convert.ToInt32(Config["ClientServerTimeDiffRebootThreshold"]) : 5; }
        }

        public static bool RebootOnExceedingClientServerThreshold
        {
            get { return !Config.ContainsKey("RebootOnExceedingClientServerThreshold") || Convert.ToBoolean(Config["RebootOnExceedingClientServerThreshold"]); }
        }

        public static string MenuDateTimeFormat
        {
            get
            {
                // These are .NET custom format patterns: dd is a two-digit day, MMM the culture's
                // abbreviated month name, yyyy a four-digit year and HH:mm a 24-hour time.
                return Config.ContainsKey("MenuDateTimeFormat") ? Config["MenuDateTimeFormat"] : "dd MMM yyyy HH:mm";
            }
        }
        public static string DefaultDateTimeFormat
        {
            get
            {
                return Config.ContainsKey("DefaultDateTimeFormat") ? Config["DefaultDateTimeFormat"] : "dd MMM yyyy HH:mm";
            }
        }
        public static string DefaultDateFormat
        {
            get
            {
                return Config.ContainsKey("DefaultDateFormat") ? Config["DefaultDateFormat"] : "dd MMM yyyy";
            }
        }

        public static string DocumentName
        {
            get
            {
                // These display terms fall back to fixed English labels when their keys are
                // missing and are returned unchanged otherwise.
                return Config.ContainsKey("DocumentName") ? Config["DocumentName"] : "Consignment";
            }
        }

        public static string DriverName
        {
            get
            {
                return Config.ContainsKey("DriverName") ? Config["DriverName"] : "Driver";
            }
        }

        public static string ProductName
        {
            get
            {
                return Config.ContainsKey("ProductName") ? Config["ProductName"] : "Parcel";
            }
        }

        public static string RegistrationNumberName
        {
            get
            {
                return Config.ContainsKey("RegistrationNumberName") ? Config["RegistrationNumberName"] : "Vehicle Registration Number";
            }
        }

        public static char? BarCodeScannerStartChar
        {
            // Only the first character of the configured text is used. A missing or empty value
            // gives null.
            get { return Config.ContainsKey("BarCodeScannerStartChar") && Config["BarCodeScannerStartChar"].Length > 0 ? (char?)Config["BarCodeScannerStartChar"][0] : null; }
        }

        public static char? BarCodeScannerEndChar
        {
            get { return Config.ContainsKey("BarCodeScannerEndChar") && Config["BarCodeScannerEndChar"].Length > 0 ? (char?)Config["BarCodeScannerEndChar"][0] : null; }
        }

        public static int? BarCodeScannerTimeOut
        {
            // A missing or empty value gives null, while a value that is not a number throws.
            get { return Config.ContainsKey("BarCodeScannerTimeOut") && Config["BarCodeScannerTimeOut"].Length > 0 ? (int?)Convert.ToInt32(Config["BarCodeScannerTimeOut"]) : null; }
        }

        public static bool InitSADL
        {
            get { return Config.ContainsKey("InitSADL") && Convert.ToBoolean(Config["InitSADL"]); }
        }

        public static bool InitANPR
        {
            get { return Config.ContainsKey("InitANPR") && Convert.ToBoolean(Config["InitANPR"]); }
        }

        public static bool SADLCache
        {
            get { return Config.ContainsKey("SADLCache") && Convert.ToBoolean(Config["SADLCache"]); }
        }

        public static bool ShowProductDescriptionAsHeader
        {
            get { return Config.ContainsKey("ShowProductDescriptionAsHeader") && Convert.ToBoolean(Config["ShowProductDescriptionAsHeader"]); }
        }

        public static bool SignaturePerDeliveryDocument
        {
            get { return !Config.ContainsKey("SignaturePerDeliveryDocument") || Convert.ToBoolean(Config["SignaturePerDeliveryDocument"]); }
        }

        public static string MenuWorkItemTemplateFilter
        {
            // Falls back to an empty string, not null, when the key is missing.
            get { return Config.ContainsKey("MenuWorkItemTemplateFilter") ? Config["MenuWorkItemTemplateFilter"] : string.Empty; }
        }

        public static string EventsWorkItemTemplateFilter
        {
            get { return Config.ContainsKey("EventsWorkItemTemplateFilter") ? Config["EventsWorkItemTemplateFilter"] : string.Empty; }
        }

        public static int MaxBackupDatabases
        {
            get { return Config.ContainsKey("MaxBackupDatabases") ? Convert.ToInt32(Config["MaxBackupDatabases"]) : 4; }
        }

        public static bool HideStartOnWinMo65
        {
            get { return !Config.ContainsKey("HideStartOnWinMo65") || Convert.ToBoolean(Config["HideStartOnWinMo65"]); }
        }

        public static string BackupDBPath
        {
            // If no backup path is set, backups default to the application directory.
            get { return Config.ContainsKey("BackupDBPath") ? Config["BackupDBPath"] : ApplicationStartupPath; }
        }

        public static int WebRequestTimeout
        {
            get { return Config.ContainsKey("WebRequestTimeout") ? Convert.ToInt32(Config["WebRequestTimeout"]) : 160000; }
        }

        /// <summary>
        /// Null until first computed; the check below runs once per process.
        /// </summary>
        private static bool? isDesignTime = null;
        public static bool IsDesignTime
        {
            get
            {
                if (!isDesignTime.HasValue)
                {
                    Assembly a = typeof(int).Assembly;
                    // True only when the assembly that holds int has a full name ending, after
                    // ToUpper, with a fixed suffix, and the Mono.Runtime type cannot be found.
                    // Upper-casing the name makes the match case-insensitive against the
                    // upper-case suffix.
                    if (a != null && a.FullName.ToUpper().EndsWith(@"B77A5C561934E089") && Type.GetType("Mono.Runtime") == null)
                    {
                        isDesignTime = true;
                    }
                    // Reached whether or not the branch above set the value. It fills in false
                    // only when that branch did not, so the cache always has a value before the
                    // return.
                    if (!isDesignTime.HasValue)
                    {
                        isDesignTime = false;
                    }
                }
                return isDesignTime.Value;
            }
        }

        private static string logFileNameFullPath;
        public static string LogFileNameFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(logFileNameFullPath))
                {
                    // Path.Combine inserts the directory separator itself, unlike the backslash
                    // concatenation used for App.config and the database. The result is cached
                    // like the other paths.
                    logFileNameFullPath = Path.Combine(ApplicationStartupPath, LogFileName);
                }
                return logFileNameFullPath;
            }
        }

        public static bool EnableLogging
        {
            get { return Config.ContainsKey("EnableLogging") && Convert.ToBoolean(Config["EnableLogging"]); }
        }

        public static string DeviceDependenciesFolder
        {
            get { return Config.ContainsKey("DeviceDependenciesFolder") ? Convert.ToString(Config["DeviceDependenciesFolder"]) : @"/Content/Dependencies/Default/"; }
        }

        public static string ClientConfigKey
        {
            get { return Config.ContainsKey("ClientConfigKey") ? Config["ClientConfigKey"] : null; }
        }

        public static int BackgroundCheckUpdatesInterval
        {
            get
            {
                return Config.ContainsKey("BackgroundCheckUpdatesInterval") ? Convert.ToInt32(Config["BackgroundCheckUpdatesInterval"]) : 5;
            }
        }

        public static int MaxExecutePerConnection
        {
            get { return Config.ContainsKey("MaxExecutePerConnection") ? Convert.ToInt32(Config["MaxExecutePerConnection"]) : 30; }
        }

        public static int RebootOnSyncButtonTimeout
        {
            get { return Config.ContainsKey("RebootOnSyncButtonTimeout") ? Convert.ToInt32(Config["RebootOnSyncButtonTimeout"]) : 180; }
        }

        public static bool IgnoreWebExceptions
        {
            get { return !Config.ContainsKey("IgnoreWebExceptions") || Convert.ToBoolean(Config["IgnoreWebExceptions"]); }
        }

        /// <summary>
        /// Gives callers a three-way answer for any key: null when it is missing, otherwise the
        /// parsed boolean. An empty or non-boolean value throws FormatException rather than
        /// returning null.
        /// </summary>
        public static bool? IsTrue(string config)
        {
            if (Config.ContainsKey(config))
            {
                return Convert.ToBoolean(Config[config]);
            }
            return null;
        }

        /// <summary>
        /// Only the dictionary is reloaded. Values cached in their own fields keep what they held
        /// before: NextDelay, NextDelay_ReadOnly, AllowedUserTypes once parsed,
        /// NumPadMappingLookup, the path and connection-string fields, and IsDesignTime.
        /// </summary>
        public static void ResetConfig()
        {
            // The field is cleared outside the lock, so a reader on another thread may still be
            // holding the previous dictionary.
            _config = null;    // Reset current config.
            // Reading Config right away performs the reload here, so an exception from a malformed
            // file reaches the caller of ResetConfig. If it throws, the empty dictionary stays
            // assigned, as the Config getter describes.
            var _ = Config;    // Reload the config.
        }
    }
}
