// Stand-in for the product's configuration program Config.exe, which the program (Application.exe)
// starts from its own folder and then ends or returns. Only the modes its callers use:
//   -r                      ZenroLinApplication.RestartZenroLin: start the program again
//   ""                      ZenroLinApplication.Run without App.config or Style.config: write the
//                           missing one(s), the settings of Application/App.config and Style.config
//                           (the server stand-in on 127.0.0.1), then start the program
//   -u "<upgrade.xml>" -s   Upgrade.RunUpgradePackageInstaller: apply the package Upgrade.DoUpgrades
//                           wrote, record it in Upgrade.config, start the program again
//   -u -d -s                Upgrade.RunDependencyInstaller: start the program again (its start
//                           downloads the dependencies that were locked)
// Each mode first waits until the running program has ended (a process run by mono whose program is
// Application.exe, as the coredll stand-in names processes), so that the new one is not refused by
// the named event the old one still holds.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace ZenroLin.Config
{
    /// <summary>An entry of the package (List&lt;UpgradeItem&gt; serialized), as the core part's UpgradeItem.</summary>
    public class UpgradeItem
    {
        public Guid DeviceUpgradeGuid { get; set; }
        public string UpgradeFileDestination { get; set; }
        public string UpgradeFileLocation { get; set; }
        public bool ExecuteFile { get; set; }
        public bool DoNotOverwrite { get; set; }
        public bool Reboot { get; set; }
        public String Version { get; set; }
        public DateTime UpgradeDate { get; set; }
        public String UpgradeTempLocation { get; set; }
        public DateTime? AppliedDate { get; set; }
    }

    static class Program
    {
        // The program starts it as "<folder>\Config.exe"
        static readonly string Folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location.Replace('\\', '/'));

        static void Main(string[] args)
        {
            while (ProgramRuns())
                Thread.Sleep(500);

            if (args.Length == 0)
            {
                WriteMissing("App.config");
                WriteMissing("Style.config");
            }
            else if (args[0] == "-u" && args.Length > 1 && args[1] != "-d")
                ApplyUpgrades(args[1]);

            Process.Start(new ProcessStartInfo(Path.Combine(Folder, "Application.exe")) { WorkingDirectory = Folder, UseShellExecute = false });
        }

        static bool ProgramRuns()
        {
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                string[] argv;
                try { argv = File.ReadAllText(dir + "/cmdline").Split('\0'); }
                catch (Exception) { continue; } // not a process, or it ended meanwhile
                if (Path.GetFileName(argv[0]).StartsWith("mono") &&
                    Path.GetFileName(argv.FirstOrDefault(a => a.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) ?? "") == "Application.exe")
                    return true;
            }
            return false;
        }

        static void WriteMissing(string name)
        {
            string file = Path.Combine(Folder, name);
            if (!File.Exists(file))
                using (Stream settings = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                using (Stream output = File.Create(file))
                    settings.CopyTo(output);
        }

        /// <summary>
        /// Copies each downloaded file to its destination in the program's folder (an existing file
        /// stays when DoNotOverwrite) and adds it to Upgrade.config's upgrades, one attribute per
        /// property, as UpgradeConfig.GetUpgradeItems reads them; the configFiles entries stay.
        /// </summary>
        static void ApplyUpgrades(string package)
        {
            List<UpgradeItem> items;
            using (Stream file = File.OpenRead(package.Replace('\\', '/')))
                items = (List<UpgradeItem>)new XmlSerializer(typeof(List<UpgradeItem>)).Deserialize(file);

            string configFile = Path.Combine(Folder, "Upgrade.config");
            XmlDocument config = new XmlDocument();
            if (File.Exists(configFile))
                config.Load(configFile);
            else
                config.LoadXml("<data><configFiles></configFiles><upgrades></upgrades></data>");
            XmlNode upgrades = config.SelectSingleNode("//upgrades") ?? config.DocumentElement.AppendChild(config.CreateElement("upgrades"));

            foreach (UpgradeItem item in items)
            {
                string destination = Path.Combine(Folder, item.UpgradeFileDestination.Replace('\\', '/'));
                if (!item.DoNotOverwrite || !File.Exists(destination))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.Copy(item.UpgradeTempLocation.Replace('\\', '/'), destination, true);
                }
                item.AppliedDate = DateTime.Now;

                XmlElement upgrade = config.CreateElement("upgrade");
                foreach (PropertyInfo property in typeof(UpgradeItem).GetProperties())
                {
                    object value = property.GetValue(item, null);
                    upgrade.SetAttribute(property.Name, value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture) : Convert.ToString(value));
                }
                upgrades.AppendChild(upgrade);
            }

            config.Save(configFile);
        }
    }
}
