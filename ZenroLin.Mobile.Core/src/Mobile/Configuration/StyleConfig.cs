/*
 * Reads an XML Style.config from the application startup folder once and turns it into three
 * static key/value tables for style settings, icons and sounds. It then exposes typed look-ups
 * over those tables, each with a built-in default. The static constructor fills the tables through
 * LoadConfigInto, which replays add, remove and clear elements in document order. Each getter
 * checks its key and otherwise falls back to a hard-coded value, to another property, or to a
 * default declared as an attribute on an enum member, found through GetEnumDefault. Values are
 * converted on every read by Convert, GetPoint or the colour helpers, so a malformed value throws
 * at the caller rather than at load time. The one exception is BatteryPercColor, which is resolved
 * once and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Drawing;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Enums;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.Configuration
{
    public class StyleConfig
    {
        /// <summary>
        /// Holds entries from the styleSettings section; read by most properties, by
        /// GetMainMenuBackGround and by GetDynamicConfig.
        /// </summary>
        private static Dictionary<string, string> _config = new Dictionary<string, string>();
        /// <summary>
        /// Holds entries from the iconSettings section; read by the icon look-ups only.
        /// </summary>
        private static Dictionary<string, string> _icons = new Dictionary<string, string>();
        /// <summary>
        /// Maps a sound key from the soundSettings section to a file path that PlaySound uses.
        /// </summary>
        private static Dictionary<string, string> _sounds = new Dictionary<string, string>();

        /// <summary>
        /// Runs once, on first use of the class. At design time, or when Style.config is missing,
        /// all three tables stay empty and every member returns its fallback. An exception from
        /// XDocument.Load surfaces as a TypeInitializationException on that first use.
        /// </summary>
        static StyleConfig()
        {
            if (!AppConfig.IsDesignTime)
            {
                if (File.Exists(AppConfig.ApplicationStartupPath + @"\Style.config"))
                {
                    XDocument doc = XDocument.Load(AppConfig.ApplicationStartupPath + @"\Style.config");
                    XElement root = doc.Root;

                    // Each section is loaded into its own table, so the same key can appear in
                    // different sections without clashing.
                    LoadConfigInto(root, "styleSettings", ref _config);
                    LoadConfigInto(root, "iconSettings", ref _icons);
                    LoadConfigInto(root, "soundSettings", ref _sounds);

                    root = null;
                    doc = null;
                }
            }
        }

        /// <summary>
        /// Applies the child elements of the named section in order, in the style of appSettings.
        /// For example, add A=1, then clear, then add B=2 leaves only B. A missing section leaves
        /// the table untouched, and elements with any other name are skipped.
        /// </summary>
        private static void LoadConfigInto(XElement root, string configElement, ref Dictionary<string, string> dict)
        {
            if (root.Element(configElement) != null)
            {
                foreach (XElement elm in root.Element(configElement).Elements())
                {
                    switch (elm.Name.LocalName)
                    {
                        case "add":
                            // A repeated key overwrites the earlier value. An add with no value
                            // attribute stores an empty string. An add or remove with no key
                            // attribute throws NullReferenceException, because Attribute("key") is
                            // null.
                            dict[elm.Attribute("key").Value] = (elm.Attribute("value") != null ? elm.Attribute("value").Value : string.Empty);
                            break;

                        case "remove":
                            if (dict.ContainsKey(elm.Attribute("key").Value))
                            {
                                dict.Remove(elm.Attribute("key").Value);
                            }
                            break;

                        case "clear":
                            dict.Clear();
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live table itself, so a change a caller makes is seen by every getter
        /// afterwards.
        /// </summary>
        public static Dictionary<string, string> Config
        {
            get { return _config; }
        }

        public static Dictionary<string, string> Icons
        {
            get { return _icons; }
        }

        public static Dictionary<string, string> Sounds
        {
            get { return _sounds; }
        }

        /// <summary>
        /// Private constructor, so the class is only used through its static members.
        /// </summary>
        private StyleConfig()
        {
        }

        public static string CoreStyleAssembly
        {
            get 
            {
                if (Config.ContainsKey("CoreStyleAssembly"))
                {
                    return Config["CoreStyleAssembly"];
                }
                // Used when no CoreStyleAssembly key is configured.
                return "ZenroLin.Mobile.Style.dll"; 
            }
        }

        public static string ClientStyleAssembly
        {
            get 
            {
                if (Config.ContainsKey("ClientStyleAssembly"))
                {
                    return Config["ClientStyleAssembly"];
                }
                // Null tells callers that no client style assembly is configured.
                return null; 
            }
        }

        public static string ClientStyleDefaultNamespace
        {
            get
            {
                if (Config.ContainsKey("ClientStyleDefaultNamespace"))
                {
                    return Config["ClientStyleDefaultNamespace"];
                }
                return null;
            }
        }

        public static bool CaculateHeaderControlBackColor
        {
            get
            {
                if (Config.ContainsKey("CaculateHeaderControlBackColor"))
                {
                    // Convert.ToBoolean accepts only "True" or "False", in any case. An add with
                    // no value attribute stores an empty string, which makes this throw
                    // FormatException.
                    return Convert.ToBoolean(Config["CaculateHeaderControlBackColor"]);
                }
                return true;
            }
        }

        public static string WorkItemRejectButtonImage
        {
            get
            {
                if (Config.ContainsKey("WorkItemRejectButtonImage"))
                {
                    return Config["WorkItemRejectButtonImage"];
                }
                return "ZenroLin.Mobile.Style.Icons.Delete.png";
            }
        }

        public static string SynchronizeImage
        {
            get
            {
                if (Config.ContainsKey("SynchronizeImage"))
                {
                    return Config["SynchronizeImage"];
                }
                return "ZenroLin.Mobile.Style.Images.Synchronize.png";
            }
        }

        public static string WorkItemBackgroundImage
        {
            get
            {
                if (Config.ContainsKey("WorkItemBackgroundImage"))
                {
                    return Config["WorkItemBackgroundImage"];
                }
                return "ZenroLin.Mobile.Style.Images.SubItem.png";
            }
        }

        public static string WorkItemIssuedBackgroundImage
        {
            get
            {
                if (Config.ContainsKey("WorkItemIssuedBackgroundImage"))
                {
                    return Config["WorkItemIssuedBackgroundImage"];
                }
                return "ZenroLin.Mobile.Style.Images.SubItemIssued.png";
            }
        }

        public static string WorkItemAcceptedBackgroundImage
        {
            get
            {
                if (Config.ContainsKey("WorkItemAcceptedBackgroundImage"))
                {
                    return Config["WorkItemAcceptedBackgroundImage"];
                }
                return "ZenroLin.Mobile.Style.Images.SubItemIssued.png";
            }
        }

        public static string WorkItemCompletedBackgroundImage
        {
            get
            {
                if (Config.ContainsKey("WorkItemCompletedBackgroundImage"))
                {
                    return Config["WorkItemCompletedBackgroundImage"];
                }
                return "ZenroLin.Mobile.Style.Images.SubItemCompleted.png";
            }
        }

        public static string WorkItemClosedBackgroundImage
        {
            get
            {
                if (Config.ContainsKey("WorkItemClosedBackgroundImage"))
                {
                    return Config["WorkItemClosedBackgroundImage"];
                }
                // Falls back to the WorkItemBackgroundImage property, not to a literal, so a
                // configured WorkItemBackgroundImage also changes closed items.
                return WorkItemBackgroundImage;
            }
        }

        public static string WorkItemRejectedBackgroundImage
        {
            get
            {
                if (Config.ContainsKey("WorkItemRejectedBackgroundImage"))
                {
                    return Config["WorkItemRejectedBackgroundImage"];
                }
                return "ZenroLin.Mobile.Style.Images.SubItemRejected.png";
            }
        }

        public static string WorkItemTemplateBackgroundImage
        {
            get
            {
                if (Config.ContainsKey("WorkItemTemplateBackgroundImage"))
                {
                    return Config["WorkItemTemplateBackgroundImage"];
                }
                return "ZenroLin.Mobile.Style.Images.SubItemAdhoc.png";
            }
        }

        public static string WorkItemListDefaultIcon
        {
            get
            {
                // The config key here differs from the property name.
                if (Config.ContainsKey("WorkItemsControl.DefaultWorkItemImage"))
                {
                    return Config["WorkItemsControl.DefaultWorkItemImage"];
                }
                return "ZenroLin.Mobile.Style.Icons.WorkItemSmall.png";
            }
        }

        public static string MenuItemBackgroundImage
        {
            get
            {
                if (Config.ContainsKey("MenuItemBackgroundImage"))
                {
                    return Config["MenuItemBackgroundImage"];
                }
                return "ZenroLin.Mobile.Style.Images.MenuItemBG.png";
            }
        }

        public static string HeaderBackgroundImage
        {
            get
            {
                if (Config.ContainsKey("HeaderBackgroundImage"))
                {
                    return Config["HeaderBackgroundImage"];
                }
                return "http://{AppConfig.PushServerIP}/content/Images/{AppConfig.ClientCode}/Header.png";
            }
        }

        public static string SyncHeaderBackgroundImage
        {
            get
            {
                if (Config.ContainsKey("SyncHeaderBackgroundImage"))
                {
                    return Config["SyncHeaderBackgroundImage"];
                }
                return "http://{AppConfig.PushServerIP}/content/Images/{AppConfig.ClientCode}/SyncHeader.png";
            }
        }

        public static string DisconnectedHeaderBackgroundImage
        {
            get
            {
                if (Config.ContainsKey("DisconnectedHeaderBackgroundImage"))
                {
                    return Config["DisconnectedHeaderBackgroundImage"];
                }
                return "ZenroLin.Mobile.Style.Images.DisconnectedHeader.png";
            }
        }

        public static bool NoHeaderIcons
        {
            get
            {
                if (Config.ContainsKey("NoHeaderIcons"))
                {
                    // Read with the same Convert.ToBoolean rules as
                    // CaculateHeaderControlBackColor. It defaults to true when the key is absent.
                    return Convert.ToBoolean(Config["NoHeaderIcons"]);
                }
                return true;
            }
        }

        public static int WorkListItemHeight
        {
            get
            {
                if (Config.ContainsKey("WorkListItemHeight"))
                {
                    // The value must be a plain integer string. Otherwise Convert.ToInt32 throws
                    // FormatException on every read.
                    return Convert.ToInt32(Config["WorkListItemHeight"]);
                }
                return 40;
            }
        }

        public static int TemplateItemHeight
        {
            get
            {
                if (Config.ContainsKey("TemplateItemHeight"))
                {
                    return Convert.ToInt32(Config["TemplateItemHeight"]);
                }
                return 40;
            }
        }

        public static Point HeaderPadding
        {
            get
            {
                if (Config.ContainsKey("HeaderPadding"))
                {
                    // Expects an "x,y" string; for example, "50, 0" gives the same Point as the
                    // default below.
                    return GetPoint(Config["HeaderPadding"]);
                }
                return new Point(50, 0);
            }
        }

        public static Point WorkListItemPadding
        {
            get
            {
                if (Config.ContainsKey("WorkListItemPadding"))
                {
                    return GetPoint(Config["WorkListItemPadding"]);
                }
                return new Point(34, 0);
            }
        }

        public static Point MainItemPadding
        {
            get
            {
                if (Config.ContainsKey("MainItemPadding"))
                {
                    return GetPoint(Config["MainItemPadding"]);
                }
                return new Point(35, 0);
            }
        }

        public static int ParcelsWidth
        {
            get
            {
                if (Config.ContainsKey("ParcelsWidth"))
                {
                    return Convert.ToInt32(Config["ParcelsWidth"]);
                }
                return 30;
            }
        }

        public static int DocumentWidth
        {
            get
            {
                if (Config.ContainsKey("DocumentWidth"))
                {
                    return Convert.ToInt32(Config["DocumentWidth"]);
                }
                return 30;
            }
        }

        #region Icons

        /// <summary>
        /// Looks the key up in three steps: the exact key in Icons, then
        /// Icons["WorkItemType.Default"], then the icon attribute declared on
        /// enumMainMenuItem.NotSpecified. The last step returns null if that member has no such
        /// attribute.
        /// </summary>
        public static string GetWorkItemIcon(string typeFullName)
        {
            if (Icons.ContainsKey(typeFullName))
            {
                return Icons[typeFullName];
            }
            else if (Icons.ContainsKey("WorkItemType.Default"))
            {
                return Icons["WorkItemType.Default"];
            }
            else
            {
                return GetEnumDefault(typeof(DefaultStyleConfigIconAttribute), enumMainMenuItem.NotSpecified);
            }
        }

        public static string GetWorkItemIcon(enumWorkItemTypes type)
        {
            // Builds the key from the enum member's name, giving "WorkItemType." followed by that
            // name, and then uses the string overload's fallback chain.
            return GetWorkItemIcon(String.Format("WorkItemType.{0}", type));
        }

        /// <summary>
        /// Tries four sources in order: the member's own key, the shared "MainMenuItem.Default"
        /// icon, the icon attribute on this enum member, and finally the attribute on NotSpecified.
        /// A match at the third step runs the reflection twice.
        /// </summary>
        public static string GetMainMenuIcon(enumMainMenuItem type)
        {
            string key = String.Format("MainMenuItem.{0}", type);
            if (Icons.ContainsKey(key))
            {
                return Icons[key];
            }
            else if (Icons.ContainsKey("MainMenuItem.Default"))
            {
                return Icons["MainMenuItem.Default"];
            }
            else if (GetEnumDefault(typeof(DefaultStyleConfigIconAttribute), type) != null)
            {
                return GetEnumDefault(typeof(DefaultStyleConfigIconAttribute), type);
            }
            else
            {
                return GetEnumDefault(typeof(DefaultStyleConfigIconAttribute), enumMainMenuItem.NotSpecified);
            }
        }

        #endregion

        /// <summary>
        /// Reads the default string from the first attribute of the given kind on the enum member's
        /// field. It returns null when the member has none, and inherited attributes are not
        /// searched. A value that is not a single named member, such as an undefined number, gives
        /// a ToString result that names no field. GetField then returns null and the next call
        /// throws NullReferenceException.
        /// </summary>
        private static string GetEnumDefault(Type defaultConfigAttributeType, Enum value)
        {         
            // Rejects any attribute type whose Value cannot be read through
            // DefaultConfigAttributeBase.
            if (!typeof(DefaultConfigAttributeBase).IsAssignableFrom(defaultConfigAttributeType))
                throw new ArgumentException("Please provide a type that derives from DefaultConfigAttributeBase for parameter defaultConfigAttributeType");

            Type type = value.GetType();
            var fi = type.GetField(value.ToString());
               var attributes = fi.GetCustomAttributes(defaultConfigAttributeType, false).Cast<DefaultConfigAttributeBase>().ToArray();
            if (attributes.Length > 0)
            {
                return attributes[0].Value;
            }
            else
            {
                return null;
            }
        }

        #region Backgrounds

        /// <summary>
        /// Uses the same fallback chain as GetMainMenuIcon but reads the styleSettings table and
        /// DefaultStyleConfigAttribute. The "MainMenuItem.Default" key here is separate from the
        /// one in Icons.
        /// </summary>
        public static string GetMainMenuBackGround(enumMainMenuItem type)
        {
            string key = String.Format("MainMenuItem.{0}", type);
            if (Config.ContainsKey(key))
            {
                return Config[key];
            }
            else if (Config.ContainsKey("MainMenuItem.Default"))
            {
                return Config["MainMenuItem.Default"];
            }
            else if (GetEnumDefault(typeof(DefaultStyleConfigAttribute), type) != null)
            {
                return GetEnumDefault(typeof(DefaultStyleConfigAttribute), type);
            }
            else
            {
                return GetEnumDefault(typeof(DefaultStyleConfigAttribute), enumMainMenuItem.NotSpecified);
            }
        }

        #endregion

        #region Battery

        /// <summary>
        /// Has no shared "Battery.Default" step. When neither Icons nor the enum attribute provides
        /// a value, callers get null.
        /// </summary>
        public static string GetBatteryIcon(enumBatteryLevel type)
        {
            string key = String.Format("Battery.{0}", type);
            if (Icons.ContainsKey(key))
            {
                return Icons[key];
            }
            else if (GetEnumDefault(typeof(DefaultStyleConfigIconAttribute), type) != null)
            {
                return GetEnumDefault(typeof(DefaultStyleConfigIconAttribute), type);
            }
            else
            {
                return null;
            }
        }

        public static bool ShowBatteryPerc
        {
            get
            {
                if (Config.ContainsKey("ShowBatteryPerc"))
                {
                    return Convert.ToBoolean(Config["ShowBatteryPerc"]);
                }
                return true;
            }
        }

        /// <summary>
        /// Caches the resolved colour for the life of the process, so changes to Config after the
        /// first read of BatteryPercColor are not picked up.
        /// </summary>
        private static Color? batteryPercColor;

        public static Color BatteryPercColor
        {
            get
            {
                // Resolves only once. A configured colour wins, and anything else, including
                // GetColor returning null, ends as black.
                if (!batteryPercColor.HasValue)
                {
                    if (Config.ContainsKey("BatteryPercColor"))
                    {
                        batteryPercColor = GetColor("BatteryPercColor");
                    }

                    if (!batteryPercColor.HasValue)
                    {
                        batteryPercColor = Color.Black;
                    }
                }

                return batteryPercColor.Value;
            }
        }



        #endregion

        #region Coverage

        public static string GetCoverageIcon(bool inRange)
        {
            // The key is "Coverage.Yes" when inRange is true and "Coverage.No" otherwise.
            string key = String.Format("Coverage.{0}", inRange ? "Yes" : "No");
            if (Icons.ContainsKey(key))
            {
                return Icons[key];
            }
            else
            {
                if (inRange)
                    return "ZenroLin.Mobile.Style.Icons.CoverageYes.png";
                else
                    return "ZenroLin.Mobile.Style.Icons.CoverageNo.png";
            }
        }

        #endregion

        /// <summary>
        /// Does nothing, without error, when the key is unknown or the file at the configured path
        /// does not exist. The async flag only chooses between Play and PlaySync.
        /// </summary>
        public static void PlaySound(string key, bool async)
        {
            if (Sounds.ContainsKey(key))
            {
                string path = Sounds[key];
                if (File.Exists(path))
                {
                    var sound = new Sound(path);

                    if (async)
                        sound.Play();
                    else
                        sound.PlaySync();
                    sound = null;
                }
            }
        }

        /// <summary>
        /// Splits on commas and trims each part, so "34 , 0" gives (34, 0). Parts after the second
        /// are ignored. A string with no comma throws IndexOutOfRangeException, and a part that is
        /// not numeric throws FormatException.
        /// </summary>
        private static Point GetPoint(string pointXY)
        {
            string[] pt = pointXY.Split(',');
            int x = Convert.ToInt32(pt[0].Trim());
            int y = Convert.ToInt32(pt[1].Trim());

            return new Point(x, y);
        }

        public static string CustomMenuControlType
        {
            get
            {
                if (Config.ContainsKey("CustomMenuControlType"))
                {
                    return Convert.ToString(Config["CustomMenuControlType"]);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns null for a missing key. An add with no value attribute returns an empty string
        /// instead.
        /// </summary>
        public static string GetDynamicConfig(string name)
        {
            return Config.ContainsKey(name) ? Config[name] : null;
        }

        /// <summary>
        /// A value starting with '#' is parsed as hex. Any other value is treated as the name of a
        /// static Color property, so "Red" gives Color.Red. The name is matched case-sensitively;
        /// an unknown name makes GetProperty return null and throws NullReferenceException. A
        /// missing or empty value gives null.
        /// </summary>
        public static Color? GetColor(string key)
        {
            string colorName = GetDynamicConfig(key);
            if (!string.IsNullOrEmpty(colorName))
            {
                return colorName.StartsWith("#") ? HexStringToColor(colorName) : (Color)typeof(Color).GetProperty(colorName).GetValue(null, null);
            }
            return null;
        }

        /// <summary>
        /// Applies the same parsing as GetColor to a colour string passed in directly, rather than
        /// to a config key.
        /// </summary>
        public static Color? GetColorFromColor(string color)
        {
            if (!string.IsNullOrEmpty(color))
            {
                return color.StartsWith("#") ? HexStringToColor(color) : (Color)typeof(Color).GetProperty(color).GetValue(null, null);
            }
            return null;
        }

        /// <summary>
        /// Accepts exactly six hex digits after an optional leading '#', and the result is always
        /// fully opaque. For example, "#FF8000" becomes "FF8000" and gives r=255, g=128, b=0.
        /// Three- or eight-digit forms fail the length check, and non-hex characters are rethrown
        /// as the same ArgumentException.
        /// </summary>
        public static Color HexStringToColor(string hexColor)
        {
            if (hexColor.StartsWith("#"))
                hexColor = hexColor.Remove(0, 1);

            if (hexColor.Length != 6)
                throw new ArgumentException("The specified hexColor is not a valid hex color value.");

            string rs = hexColor.Substring(0, 2);
            string gs = hexColor.Substring(2, 2);
            string bs = hexColor.Substring(4, 2);

            Color color = Color.Empty;

            try
            {
                int r = int.Parse(rs, System.Globalization.NumberStyles.HexNumber);
                int g = int.Parse(gs, System.Globalization.NumberStyles.HexNumber);
                int b = int.Parse(bs, System.Globalization.NumberStyles.HexNumber);
                color = Color.FromArgb(r, g, b);
            }
            catch
            {
                throw new ArgumentException("The specified hexColor is not a valid hex color value.");
            }

            return color;
        }
    }
}
