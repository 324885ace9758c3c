/*
 * Reads the Upgrade.config file in the startup folder. Each method loads the file on its own, and
 * when the file is missing each returns an empty result: an empty list, DateTime.MinValue, or a
 * skeleton document. CheckConfigs edits that skeleton and saves it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using ZenroLin.Mobile.Configuration;
using System.Reflection;

namespace ZenroLin.Mobile.Core
{
    public static class UpgradeConfig
    {
        public static List<UpgradeItem> GetUpgradeItems()
        {
            XmlDocument upgradeConfig = new XmlDocument();

            if(File.Exists(AppConfig.ApplicationStartupPath+ "\\Upgrade.config"))
                upgradeConfig.Load(AppConfig.ApplicationStartupPath+ "\\Upgrade.config");
            else 
                return new List<UpgradeItem>();

            List<UpgradeItem> ret = new List<UpgradeItem>();

            XmlNodeList upgrades = upgradeConfig.SelectNodes("//upgrades/upgrade");

            // Each upgrade element becomes an UpgradeItem. An attribute is copied onto the public
            // property with the same name after CoreConvert.ChangeType converts it to the
            // property's type.
            foreach (XmlElement elem in upgrades)
            {
                UpgradeItem up = new UpgradeItem();
                PropertyInfo[] infos = up.GetType().GetProperties();

                foreach (PropertyInfo pi in infos.Where(p => !(elem.GetAttribute(p.Name) == null)))
                {
                    pi.SetValue(up, CoreConvert.ChangeType(elem.GetAttribute(pi.Name), pi.PropertyType), null);
                }

                ret.Add(up);
            }

            return ret;
        }

        public static DateTime GetLastConfigFileUpdate()
        {
            XmlDocument upgradeConfig = new XmlDocument();

            if (File.Exists(AppConfig.ApplicationStartupPath + "\\Upgrade.config"))
                upgradeConfig.Load(AppConfig.ApplicationStartupPath + "\\Upgrade.config");
            else
                return DateTime.MinValue;

            List<DateTime> ret = new List<DateTime>();

            XmlNodeList configFiles = upgradeConfig.SelectNodes("//configFiles/configFile");

            foreach (XmlElement elem in configFiles)
            {
                // Each LastUpdated value is parsed with Convert.ToDateTime, reading back the
                // "yyyy-MM-dd HH:mm:ss" text that CheckConfigs writes.
                ret.Add(Convert.ToDateTime(elem.GetAttribute("LastUpdated")));
            }

            // Returns the latest timestamp across all files. DateTime.MinValue is returned when no
            // configFile entries exist.
            return ret.Count > 0 ? ret.Max() : DateTime.MinValue;
        }

        public static XmlDocument GetUpgradeConfigDoc()
        {
            XmlDocument upgradeConfig = new XmlDocument();

            if (File.Exists(AppConfig.ApplicationStartupPath + "\\Upgrade.config"))
                upgradeConfig.Load(AppConfig.ApplicationStartupPath + "\\Upgrade.config");
            else 
                upgradeConfig.LoadXml("<data><configFiles></configFiles><upgrades></upgrades></data>");

            return upgradeConfig;
        }
    }
}
