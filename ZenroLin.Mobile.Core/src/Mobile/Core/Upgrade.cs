/*
 * Keeps the device's configuration files, upgrade packages and dependency DLLs in step with the
 * license server. CheckConfigs merges server-side config changes into local files and into the
 * in-memory AppConfig and StyleConfig dictionaries, and records each file's timestamp in
 * Upgrade.config. DoUpgrades downloads any pending packages into a timestamped folder and writes
 * an upgrade.xml manifest for Config.exe to apply. CheckDependencies re-downloads DLLs that are
 * missing or whose MD5 does not match. Ensure runs these three in order in the foreground, and
 * BackgroundUpgrade runs the same sequence on a worker thread. The static flags keep the two paths
 * from overlapping and stop further checks while an installer run is still pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core.DeviceSetup;
using ZenroLin.Mobile.WinApi;
using ZenroLin.Exceptions;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Data;

namespace ZenroLin.Mobile.Core
{
    public class Upgrade
    {
        /// <summary>
        /// Holds only the most recently started background thread, and each BackgroundUpgrade call
        /// that passes its checks replaces it.
        /// </summary>
        private static Thread upgradeThread;

        /// <summary>
        /// Path of the upgrade.xml manifest written by DoUpgrades, which RunUpgradePackageInstaller
        /// hands to Config.exe.
        /// </summary>
        public static string LastDownloadedPackage { get; set; }

        public static bool Upgrading { get; set; }
        public static bool BackgroundUpgrading { get; set; }
        public static bool NeedToRunInstaller { get; set; }
        public static bool NeedToUpdateDependencies { get; set; }
        public static bool NeedToLogout { get; set; }

        /// <summary>
        /// Starts at DateTime.MinValue, so the first BackgroundUpgrade call always passes its
        /// interval check.
        /// </summary>
        public static DateTime LastUpgradeCheck { get; set; }

        public static bool CheckDependencies(Action<int> progressAmount, Action<string> progressStatus)
        {
            return CheckDependencies(progressAmount, progressStatus, true);
        }

        public static bool CheckDependencies(Action<int> progressAmount, Action<string> progressStatus, bool upgrade)
        {
            progressStatus("Checking Dependencies...");
            // When the app domain name ends in ".Test.exe", the whole check is skipped and the
            // method returns false.
            if (!AppDomain.CurrentDomain.FriendlyName.EndsWith(".Test.exe"))
            {
                Dependency[] dependencies = DataAccess.ZenroLinSetup.GetDependencies(AppConfig.DeviceDependenciesFolder, AppConfig.ClientConfigKey, WinHelper.GetDeviceString());

                // Maps each dependency Url to a local DLL name, so "deps/Foo.dlldep" becomes
                // "<startup path>\Foo.dll". It keeps only files that are missing or whose MD5
                // differs. The query is deferred, so both Count() and the foreach evaluate it and
                // hash the files.
                var list =
                    from d in dependencies select new { Dependency = d, FileName = AppConfig.ApplicationStartupPath + "\\" + Path.GetFileName(d.Url).Replace(".dlldep", ".dll") }
                            into deps
                            where (!File.Exists(deps.FileName)) || (File.Exists(deps.FileName) && ComputeMD5Hash(deps.FileName) != deps.Dependency.MD5Checksum)
                            select deps;

                int idx = 0;
                int cnt = list.Count();

                foreach (var depFile in list)
                {
                    idx++;

                    // Removing the leading slash lets the join below produce exactly one '/'
                    // between the server base and the relative Url. Note that this step also
                    // writes the shortened Url back onto the Dependency object.
                    if (depFile.Dependency.Url.StartsWith("/"))
                    {
                        depFile.Dependency.Url = depFile.Dependency.Url.Substring(1);
                    }

                    string Url = AppConfig.LicenseServerUrl.TrimEnd('/')+'/'+depFile.Dependency.Url;

                    progressStatus("Downloading (" + idx + "/" + cnt + ")...");

                    try
                    {
                        // Progress for each file is reported through progressAmount, while the
                        // overall "n/cnt" position goes through progressStatus.
                        DownloadHelper.Download(Url, depFile.FileName, progressAmount);
                    }
                    catch (IOException)
                    {
                        // The first IOException stops the loop and returns true, leaving any
                        // remaining dependencies not downloaded. Callers read true as locked files
                        // and offer RunDependencyInstaller, and any other exception type
                        // propagates to them.
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool DoUpgrades(Action<int> progressAmount, Action<string> progressStatus, bool runInstaller)
        {
            // The check time is stamped before any network work, so BackgroundUpgrade's throttle
            // counts from this attempt even if the attempt then throws.
            LastUpgradeCheck = DateTime.UtcNow;
            progressStatus("Checking Updates...");

            List<UpgradeItem> upgradeItems = UpgradeConfig.GetUpgradeItems();

            // Takes the DeviceUpgradeGuid of the newest-dated recorded item, but only if that item
            // has an AppliedDate. If the newest item was never applied, no row matches and the
            // result is null.
            Guid? upgradeGuid = (from i in upgradeItems where i.UpgradeDate == upgradeItems.Max(u => u.UpgradeDate) && i.AppliedDate != null select i.DeviceUpgradeGuid).FirstOrDefault();

            // An empty Guid is treated the same as "no applied upgrade", so the server receives
            // null in both cases.
            if (upgradeGuid == Guid.Empty)
            {
                upgradeGuid = null;
            }

            DeviceSetup.Upgrade[] upgrades = DataAccess.ZenroLinSetup.GetDeviceUpgrades(AppConfig.ClientConfigKey, upgradeGuid, DataAccess.AppVersion.ToString(), WinHelper.GetDeviceString());
            string basePath = AppConfig.ApplicationStartupPath+"\\Upgrades\\";

            if (!Directory.Exists(basePath)){
                Directory.CreateDirectory(basePath);
            }

            if (upgrades.Length > 0)
            {
                progressStatus("Upgrades Available...");

                // Each batch gets its own subfolder, named by the newest CreationDate in
                // yyyyMMddHHmmss format.
                basePath += upgrades.Max(u => u.CreationDate).ToString("yyyyMMddHHmmss")+"\\";

                if (!Directory.Exists(basePath))
                {
                    Directory.CreateDirectory(basePath);
                }

                List<UpgradeItem> downloadedUpgrades = new List<UpgradeItem>();

                int idx = 0;
                foreach (DeviceSetup.Upgrade upgrade in upgrades)
                {
                    idx++;

                    // A server upgrade that matches an already-applied local item is only logged;
                    // it is still downloaded and packaged.
                    if ((from i in upgradeItems where i.DeviceUpgradeGuid == upgrade.DeviceUpgradeGuid && i.AppliedDate != null select i).Count() > 0)
                    {
                        ExceptionHandling.LogException("System.Exception", "Upgrade issue. The server is returning upgrades that have been completed already.");
                    }

                    string uci = upgrade.UpgradeFileLocation;

                    // Only a Url that starts with '/' is made absolute against LicenseServerUrl.
                    // Any other value is passed to the downloader unchanged.
                    if (uci.StartsWith("/"))
                    {
                        uci = uci.Substring(1);
                        uci = AppConfig.LicenseServerUrl.TrimEnd('/') + '/' + uci;
                    }

                    // The package file name is the upgrade Guid without hyphens plus ".upg", so a
                    // rerun for the same batch finds the same path.
                    string outputFilename = basePath + upgrade.DeviceUpgradeGuid.ToString().Replace("-", "") + ".upg";

                    // ComputeMD5Hash returns uppercase hex, which is compared to MD5Checksum as an
                    // exact string. A file whose hash matches is reused instead of downloaded
                    // again.
                    if (!File.Exists(outputFilename) || (File.Exists(outputFilename) && ComputeMD5Hash(outputFilename) != upgrade.MD5Checksum))
                    {
                        progressStatus("Downloading (" + idx + "/" + upgrades.Count() + ")...");

                        DownloadHelper.Download(uci, outputFilename, progressAmount);
                    }

                    // AppliedDate is left unset here; UpgradeTempLocation points Config.exe at the
                    // downloaded file.
                    downloadedUpgrades.Add(new UpgradeItem {
                        DeviceUpgradeGuid = upgrade.DeviceUpgradeGuid,
                        DoNotOverwrite = upgrade.DoNotOverwrite,
                        ExecuteFile = upgrade.ExecuteFile,
                        UpgradeDate = upgrade.CreationDate,
                        UpgradeFileDestination = upgrade.UpgradeFileDestination,
                        UpgradeFileLocation = upgrade.UpgradeFileLocation,
                        Reboot = upgrade.Reboot,
                        Version = upgrade.Version,
                        UpgradeTempLocation = outputFilename
                    });
                }

                progressStatus("Packaging...");

                // The manifest is the serialized list of every upgrade in this batch, including
                // packages that were reused rather than downloaded.
                using (StreamWriter file = File.CreateText(basePath + "upgrade.xml"))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(List<UpgradeItem>));
                    ser.Serialize(file, downloadedUpgrades);

                    file.Close();

                    LastDownloadedPackage = basePath + "upgrade.xml";

                    if (runInstaller)
                    {
                        progressStatus("Running Installer...");
                        RunUpgradePackageInstaller();
                    }

                    // Returns true whenever a package was written, whether or not the installer
                    // was started.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Upgrading is set for the whole run so that BackgroundUpgrade and BackgroundUpgradeRun
        /// return at once while it lasts.
        /// </summary>
        public static void Ensure(Action<int> progressAmount, Action<string> progressStatus)
        {
            Upgrading = true;

            try
            {
                CheckConfigs();
                // Runs with runInstaller true, so any packages found are handed straight to
                // Config.exe before dependencies are checked.
                DoUpgrades(progressAmount, progressStatus, true);
                if (CheckDependencies(progressAmount, progressStatus))
                {
                    if (MessageBox.Show("Some files are locked and needs to be updated. Update now?", "Update or Continue", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        RunDependencyInstaller();
                    }
                    else
                    {
                        // Choosing No defers the update. The flag also blocks every later
                        // background upgrade run.
                        NeedToUpdateDependencies = true;
                    }
                }
                Upgrading = false;
            }
            catch (Exception ex)
            {
                // Upgrading is reset on both the success and the failure paths, so a failed run
                // does not block background upgrades for good.
                Upgrading = false;
                ExceptionHandling.HandleException(ex, false);
            }
        }

        public static void CheckConfigs()
        {
            // Only config changes newer than the latest LastUpdated recorded in Upgrade.config are
            // requested from the server.
            DateTime lastUpdateTimestamp = UpgradeConfig.GetLastConfigFileUpdate();
            XmlDocument upgradeConfigDoc = UpgradeConfig.GetUpgradeConfigDoc();
            bool hasChanges = false;

            DeviceConfigFile[] configFiles = DataAccess.ZenroLinSetup.GetDeviceConfigChanges(AppConfig.ClientConfigKey, WinHelper.GetDeviceString(), lastUpdateTimestamp);

            foreach (var configFile in configFiles) {
                // Each config file is handled in its own try block, so one bad file is reported
                // and the rest are still merged.
                try
                {
                    XmlDocument serverConfig = new XmlDocument();
                    serverConfig.LoadXml(configFile.Body);

                    string cfgPath = GetConfigFilePath(configFile.FileName);

                    XmlDocument cfgDoc = new XmlDocument();
                    cfgDoc.Load(cfgPath);

                    bool hasAttributes = false;

                    // The server document is expected to have a root, then section nodes, then
                    // elements carrying key and value attributes. Each section is looked up by
                    // name anywhere in the local file.
                    foreach (XmlNode typeNode in serverConfig.DocumentElement.ChildNodes)
                    {
                        XmlNode parent = cfgDoc.SelectSingleNode("//" + typeNode.Name);

                        foreach (XmlElement elem in typeNode.ChildNodes)
                        {
                            // Builds a selector of the form name[@key='k'] to find the matching
                            // local element inside that section.
                            string elemSelector = elem.Name + (elem.GetAttribute("key") != null ? ("[@key='" + elem.GetAttribute("key") + "']") : "");

                            XmlElement real = (XmlElement)parent.SelectSingleNode(elemSelector);

                            // An element missing from the local file is created with the server's
                            // key and then gets its value on the next step.
                            if (real == null)
                            {
                                real = cfgDoc.CreateElement(elem.Name);
                                real.SetAttribute("key", elem.GetAttribute("key"));
                                parent.AppendChild(real);
                            }

                            // The server value always overwrites the local value.
                            real.SetAttribute("value", elem.GetAttribute("value"));

                            // add it to the current in-memory config
                            if (elem.GetAttribute("key") != null)
                            {
                                hasAttributes = true;

                                // Copies the value into the live dictionary as well, so the
                                // running app sees it without reloading the file. Adding a key
                                // that is not present, or overwriting one that is, keeps the
                                // dictionary free of duplicate keys.
                                if (configFile.FileName.Equals("app.config", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (!AppConfig.Config.ContainsKey(elem.GetAttribute("key")))
                                        AppConfig.Config.Add(elem.GetAttribute("key"), elem.GetAttribute("value"));
                                    else
                                        AppConfig.Config[elem.GetAttribute("key")] = elem.GetAttribute("value");
                                }
                                else if (configFile.FileName.Equals("style.config", StringComparison.OrdinalIgnoreCase))
                                {
                                    // For style.config, only the iconSettings, soundSettings and
                                    // styleSettings sections are mirrored in memory; other
                                    // sections change only the file.
                                    if (typeNode.Name == "iconSettings")
                                    {
                                        if (!StyleConfig.Icons.ContainsKey(elem.GetAttribute("key")))
                                            StyleConfig.Icons.Add(elem.GetAttribute("key"), elem.GetAttribute("value"));
                                        else
                                            StyleConfig.Icons[elem.GetAttribute("key")] = elem.GetAttribute("value");
                                    }
                                    else if (typeNode.Name == "soundSettings")
                                    {
                                        if (!StyleConfig.Sounds.ContainsKey(elem.GetAttribute("key")))
                                            StyleConfig.Sounds.Add(elem.GetAttribute("key"), elem.GetAttribute("value"));
                                        else
                                            StyleConfig.Sounds[elem.GetAttribute("key")] = elem.GetAttribute("value");
                                    }
                                    else if (typeNode.Name == "styleSettings")
                                    {
                                        if (!StyleConfig.Config.ContainsKey(elem.GetAttribute("key")))
                                            StyleConfig.Config.Add(elem.GetAttribute("key"), elem.GetAttribute("value"));
                                        else
                                            StyleConfig.Config[elem.GetAttribute("key")] = elem.GetAttribute("value");
                                    }
                                }
                            }
                        }
                    }

                    if (hasAttributes)
                    {
                        try
                        {
                            // Need to reset any properties that aren't explicitely set
                            foreach (FieldInfo f in typeof(AppConfig).GetFields(BindingFlags.NonPublic|BindingFlags.Static).Where(f => f.Name != "_config" && !f.IsInitOnly))
                            {
                                try
                                {
                                    if (!f.IsLiteral || f.IsInitOnly || !f.IsStatic)
                                    {
                                        object dflt = DefaultForType(f.FieldType);
                                        f.SetValue(null, dflt);
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                        catch
                        { 
                                
                        }
                    }

                    // The local file is saved before it is recorded in Upgrade.config, so a
                    // failure at any earlier step leaves its recorded timestamp unchanged.
                    cfgDoc.Save(cfgPath);
                    hasChanges = true;

                    // Upgrade.config keeps one configFile element per file name, and
                    // GetLastConfigFileUpdate reads the LastUpdated values back on the next run.
                    XmlElement configFileElem = (XmlElement)upgradeConfigDoc.SelectSingleNode("//configFile[@Name='" + configFile.FileName + "']");

                    if (configFileElem == null)
                    {
                        configFileElem = upgradeConfigDoc.CreateElement("configFile");
                        // This relies on a configFiles element existing, which the default
                        // document from GetUpgradeConfigDoc always has.
                        upgradeConfigDoc.DocumentElement.SelectNodes("configFiles")[0].AppendChild(configFileElem);
                    }

                    configFileElem.SetAttribute("Name", configFile.FileName);
                    configFileElem.SetAttribute("LastUpdated", configFile.LastUpdated.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                catch (Exception ex)
                {
                    ExceptionHandling.HandleException(ex, true);
                }
            }

            // Upgrade.config is written only when at least one config file was saved.
            if (hasChanges)
                upgradeConfigDoc.Save(AppConfig.ApplicationStartupPath + "\\Upgrade.config");
        }

        public static void RunUpgradePackageInstaller()
        {
            // Passes the manifest path in quotes after -u, with -s, and then calls
            // ApplicationExitHandler.Exit.
            Process.Start(AppConfig.ApplicationStartupPath + "\\Config.exe", "-u \"" + LastDownloadedPackage + "\" -s");
            ApplicationExitHandler.Exit();
        }

        public static void RunDependencyInstaller()
        {
            // Same launch as RunUpgradePackageInstaller but with -d and no manifest path.
            Process.Start(AppConfig.ApplicationStartupPath + "\\Config.exe", "-u -d -s");
            ApplicationExitHandler.Exit();
        }

        // Hash an input file and return the hash as a string.
        static string ComputeMD5Hash(string filePath)
        {
            // Opening with FileShare.ReadWrite lets the hash be taken even when another handle has
            // the file open for writing.
            FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            byte[] hash = null;

            using (fs)
            {
                MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();
                hash = hasher.ComputeHash(fs);
                fs.Close();
            }

            // Each of the 16 MD5 bytes becomes two uppercase hex characters, so the result is
            // always 32 characters long.
            StringBuilder sb = new StringBuilder(hash.Length * 2);

            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }

            return sb.ToString();
        }

#region BackgroundUpgrade

        public static void BackgroundUpgrade()
        {
            // The method does nothing while any upgrade is running or any installer action is
            // pending.
            if (BackgroundUpgrading || Upgrading || NeedToRunInstaller || NeedToUpdateDependencies) return;

            // Only check every X minutes since last check..  
            if ((DateTime.UtcNow - Upgrade.LastUpgradeCheck).TotalMinutes < AppConfig.BackgroundCheckUpdatesInterval)
            {
                return; 
            }

            // BackgroundUpgrading is set only inside the new thread, so BackgroundUpgradeRun
            // repeats the flag checks when it starts.
            upgradeThread = new Thread(BackgroundUpgradeRun);

            upgradeThread.Start();
        }

        private static void BackgroundUpgradeRun()
        {
            if (BackgroundUpgrading || Upgrading || NeedToRunInstaller || NeedToUpdateDependencies) return;

            try
            {
                BackgroundUpgrading = true;

                // Progress callbacks are no-ops because this path has no progress UI.
                Action<int> progress = delegate(int a) { };
                Action<string> progressStatus = delegate(string status) { };

                try
                {
                    // A config failure is reported on its own, so the package and dependency
                    // checks still run.
                    CheckConfigs();
                }
                catch(Exception ex)
                {
                    ExceptionHandling.HandleException(ex, true);
                }

                // Runs with runInstaller false, so the user chooses whether to start Config.exe
                // now. Choosing No sets NeedToRunInstaller, which stops later background runs.
                if (DoUpgrades(progress, progressStatus, false))
                {
                    if (MessageBox.Show("Upgrades have been downloaded and need to be applied. Apply now?", "Apply or Continue", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        RunUpgradePackageInstaller();
                    }
                    else
                    {
                        NeedToRunInstaller = true;
                    }
                }

                if (CheckDependencies(progress, progressStatus, false)) 
                { 
                    if (MessageBox.Show("Some files are locked and needs to be updated. Update now?", "Update or Continue", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes) 
                    { 
                        RunDependencyInstaller(); 
                    }
                    else
                    {
                        NeedToUpdateDependencies = true;
                    }
                }
                // BackgroundUpgrading is cleared on both the normal and the exception paths, so a
                // later call can start a new run.
                BackgroundUpgrading = false;
            }
            catch (Exception ex) 
            {
                 BackgroundUpgrading = false;
                 ExceptionHandling.HandleException(ex, true);
            }
        }
#endregion
        private static object DefaultForType(Type targetType)
        {
            // Activator.CreateInstance on a value type gives its zero value, such as 0, false or
            // DateTime.MinValue, while reference types get null.
            return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
        }

        private static string GetConfigFilePath(string fileName)
        {
            // Rejects empty names, rooted paths and any name containing ':' before the name is
            // joined to the startup path.
            if (String.IsNullOrEmpty(fileName) || Path.IsPathRooted(fileName) || fileName.IndexOf(':') >= 0)
                throw new ArgumentException("Invalid config file name: " + fileName);

            foreach (string part in fileName.Split('\\', '/'))
            {
                // Any path segment of two or more characters that is only dots and spaces is
                // rejected, such as ".." or ". .". A single "." passes this check.
                if (part.Length > 1 && part.TrimEnd(' ', '.').Length == 0)
                    throw new ArgumentException("Invalid config file name: " + fileName);
            }

            return AppConfig.ApplicationStartupPath + "\\" + fileName;
        }
    }
}
