using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using ZenroLin.Mobile;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Shared
{
    /// <summary>
    /// Extension methods of the ZenroLin shared code: key/value pairs, Guids, colours, text, the
    /// barcode texts of licence discs, ready-mix loads and weighbridge tickets, and a timer.
    /// </summary>
    public static class ZenroLinExtensionMethods
    {
        private static readonly Regex emailValidationRegEx = new Regex(@"^[A-Za-z0-9._%+\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}$");
        private static readonly Random random = new Random();

        /// <summary>
        /// Matches one e-mail address, e.g. "driver@example.com".
        /// </summary>
        public static Regex EmailValidationRegEx
        {
            get { return emailValidationRegEx; }
        }

        public static KeyValuePair<string, object> ToKeyValuePair(this string key, object value)
        {
            return new KeyValuePair<string, object>(key, value);
        }

        /// <summary>
        /// True for Guid.Empty, the Guid of something not stored yet.
        /// </summary>
        public static bool IsNew(this Guid guid)
        {
            return guid == Guid.Empty;
        }

        public static bool NotNew(this Guid guid)
        {
            return !guid.IsNew();
        }

        public static T As<T>(this object value)
        {
            return (T)value;
        }

        public static string FormatString(this string format, params object[] args)
        {
            return String.Format(format, args);
        }

        /// <summary>
        /// The text quoted for SQL, e.g. O'Brien gives 'O''Brien'.
        /// </summary>
        public static string SQLStringFormat(this string value)
        {
            return StringHelper.SQLStringFormat(value);
        }

        /// <summary>
        /// Removes the ending once if the text ends with it, e.g. "1234_d" less "_d" gives "1234".
        /// </summary>
        public static string TrimEnd(this string value, string ending)
        {
            if (value != null && !String.IsNullOrEmpty(ending) && value.EndsWith(ending))
                return value.Substring(0, value.Length - ending.Length);
            return value;
        }

        /// <summary>
        /// The value under the key converted to T, or default(T) when the key is missing.
        /// </summary>
        public static T GetValue<T>(this Dictionary<string, object> values, string key)
        {
            return values.ContainsKey(key) ? values[key].ChangeType<T>() : default(T);
        }

        /// <summary>
        /// Moves each value from the first key of a pair to its second key; missing keys are
        /// skipped.
        /// </summary>
        public static void RenameKeys(this Dictionary<string, object> values, params KeyValuePair<string, string>[] keys)
        {
            foreach (KeyValuePair<string, string> key in keys)
            {
                if (values.ContainsKey(key.Key))
                {
                    object value = values[key.Key];
                    values.Remove(key.Key);
                    values[key.Value] = value;
                }
            }
        }

        /// <summary>
        /// Runs the action on the list in batches of at most batchSize items, in order.
        /// </summary>
        public static void BatchProcess<T>(this List<T> list, int batchSize, Action<List<T>> action)
        {
            for (int index = 0; index < list.Count; index += batchSize)
            {
                action(list.GetRange(index, Math.Min(batchSize, list.Count - index)));
            }
        }

        /// <summary>
        /// True when every bit of the flag is set in the value; the two may be of different enum
        /// types.
        /// </summary>
        public static bool HasEnum(this Enum value, Enum flag)
        {
            long flagBits = Convert.ToInt64(flag);
            return (Convert.ToInt64(value) & flagBits) == flagBits;
        }

        /// <summary>
        /// "#RRGGBB", e.g. "#0099FF".
        /// </summary>
        public static Color HexToColor(this string hexColor)
        {
            return StyleConfig.HexStringToColor(hexColor);
        }

        /// <summary>
        /// A "#RRGGBB" value or the name of a Color, e.g. "Red"; Color.Empty for an empty text.
        /// </summary>
        public static Color ColorFromName(this string color)
        {
            return StyleConfig.GetColorFromColor(color) ?? Color.Empty;
        }

        /// <summary>
        /// Black text on a light background, white text on a dark one.
        /// </summary>
        public static Color GetTextColorContrast_Color(this Color background)
        {
            int brightness = (background.R * 299 + background.G * 587 + background.B * 114) / 1000;
            return brightness >= 128 ? Color.Black : Color.White;
        }

        /// <summary>
        /// The lookup items as a dynamic form: one control per item, named by its Code and titled
        /// by its Name, in the item's group. An item without a Description is a check box; an item
        /// with one is a text field that shows the Description until a value is typed.
        /// </summary>
        public static XmlDocument ToXmlDocument(this List<XmlLookupItem> items)
        {
            XmlDocument document = new XmlDocument();
            XmlElement form = document.CreateElement("Form");
            document.AppendChild(form);
            foreach (XmlLookupItem item in items)
            {
                XmlElement control = document.CreateElement("Control");
                control.SetAttribute("Name", item.Code);
                control.SetAttribute("Title", item.Name);
                control.SetAttribute("GroupName", item.GroupName);
                if (String.IsNullOrEmpty(item.Description))
                {
                    control.SetAttribute("Type", "System.Windows.Forms.CheckBox");
                }
                else
                {
                    control.SetAttribute("Type", "System.Windows.Forms.TextBox");
                    control.SetAttribute("NullText", item.Description);
                }
                form.AppendChild(control);
            }
            return document;
        }

        /// <summary>
        /// The fields of a South African vehicle licence disc barcode, '%'-separated:
        /// LicenseNumber, RegNo (also as VehicleRegNo), Registernumber, VehicleDescription, Make,
        /// Model, Colour, VehicleIdentificationNumber, EngineNum and ExpiryDate. Text that is not
        /// such a barcode gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> SplitLicenseString(this string value)
        {
            var result = new Dictionary<string, string>();
            string[] fields = (value ?? String.Empty).Split('%');
            if (fields.Length < 15)
                return result;

            result["LicenseNumber"] = fields[5].Trim();
            result["RegNo"] = fields[6].Trim();
            result["VehicleRegNo"] = fields[6].Trim();
            result["Registernumber"] = fields[7].Trim();
            result["VehicleDescription"] = fields[8].Trim();
            result["Make"] = fields[9].Trim();
            result["Model"] = fields[10].Trim();
            result["Colour"] = fields[11].Trim();
            result["VehicleIdentificationNumber"] = fields[12].Trim();
            result["EngineNum"] = fields[13].Trim();
            result["ExpiryDate"] = fields[14].Trim();
            return result;
        }

        /// <summary>
        /// The fields of a weighbridge ticket, '-'-separated in this order: TicketNumber,
        /// VehicleRegNo, Transporter, TareMass, TareDate, GrossMass, GrossDate, NettMass. A
        /// shorter ticket gives the fields it has.
        /// </summary>
        public static Dictionary<string, string> SplitWeighBridge(this string value)
        {
            string[] names = { "TicketNumber", "VehicleRegNo", "Transporter", "TareMass", "TareDate", "GrossMass", "GrossDate", "NettMass" };
            var result = new Dictionary<string, string>();
            string[] fields = (value ?? String.Empty).Split('-');
            for (int i = 0; i < names.Length && i < fields.Length; i++)
            {
                result[names[i]] = fields[i].Trim();
            }
            return result;
        }

        /// <summary>
        /// The fields of a ready-mix load ticket: "Name=Value" pairs separated by ';', e.g.
        /// "TicketNumber=RM1234;VehicleCode=TRUCK12;Product=25MPa/19mm;Quantity=6.0".
        /// </summary>
        public static Dictionary<string, string> SplitReadyMixLoad(this string value)
        {
            var result = new Dictionary<string, string>();
            foreach (string pair in (value ?? String.Empty).Split(';'))
            {
                int separator = pair.IndexOf('=');
                if (separator > 0)
                    result[pair.Substring(0, separator).Trim()] = pair.Substring(separator + 1).Trim();
            }
            return result;
        }

        /// <summary>
        /// A ready-mix load ticket for testing, with a random ticket number and quantity, loaded
        /// now on the current user's vehicle.
        /// </summary>
        public static string GetRandomReadyMixTestString()
        {
            lock (random)
            {
                return String.Format(CultureInfo.InvariantCulture, "TicketNumber=RM{0};VehicleCode={1};Product=25MPa/19mm;Quantity={2:0.0};LoadDate={3:yyyy/MM/dd HH:mm:ss}",
                    random.Next(100000, 999999), GlobalData.CurrentUser != null ? GlobalData.CurrentUser.UserName : String.Empty,
                    random.Next(10, 90) / 10.0, DateTime.Now);
            }
        }

        /// <summary>
        /// Runs actions later on a timer thread.
        /// </summary>
        public static class At
        {
            private static readonly List<Timer> activeTimers = new List<Timer>();

            /// <summary>
            /// Runs the action once, after the delay.
            /// </summary>
            public static void Do(Action action, TimeSpan delay)
            {
                Timer timer = null;
                timer = new Timer(state =>
                {
                    lock (activeTimers)
                    {
                        if (!activeTimers.Remove(timer))
                            return;
                    }
                    timer.Dispose();
                    action();
                }, null, Timeout.Infinite, Timeout.Infinite);

                lock (activeTimers)
                {
                    activeTimers.Add(timer);
                }
                timer.Change(delay, TimeSpan.FromMilliseconds(-1));
            }

            /// <summary>
            /// Cancels every action that has not run yet.
            /// </summary>
            public static void DisposeActiveTimes()
            {
                lock (activeTimers)
                {
                    activeTimers.ForEach(t => t.Dispose());
                    activeTimers.Clear();
                }
            }
        }
    }
}
