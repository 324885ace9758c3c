/*
 * Holds data describing one device upgrade: the source, temporary and destination file locations,
 * whether to run the file, overwrite or reboot, its version and dates. AppliedDate stays null
 * until it is set.
 */
using System;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.Core
{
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
}
