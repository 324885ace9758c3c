using System;

namespace ZenroLin.Mobile.Core
{
    public static class StringHelper
    {
        private const string cEllipsis = "...";

        /// <summary>
        /// Shortens the text so its total length never exceeds the given length, counting the
        /// ellipsis. With length 10, "Hello wonderful world" becomes the first 7 characters plus
        /// "...".
        /// </summary>
        public static string ToSummary(this string value, int length)
        {
            if (value.Length <= length)
            {
                return value;
            }
            else
            {
                // Assumes length is at least 3, otherwise Substring gets a negative count and
                // throws. A null value throws before this point.
                return string.Format("{0}{1}", value.Substring(0, length - cEllipsis.Length), cEllipsis);
            }
        }

        /// <summary>
        /// Returns a string containing an object surrounded by quotes to be used in a SQL string query.
        /// </summary>
        public static string SQLStringFormat(object toFormat)
        {
            return string.Format("'{0}'", Convert.ToString(toFormat).Replace("'", "''"));
        }
    }
}
