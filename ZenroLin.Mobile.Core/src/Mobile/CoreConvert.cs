using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ZenroLin.Mobile
{
    /// <summary>
    /// Conversions for values as they come from the database, XML forms and controls: null,
    /// DBNull and (for anything but text) empty text convert to the type's empty value, and
    /// nullable types to their underlying type.
    /// </summary>
    public static class CoreConvert
    {
        public static T ChangeType<T>(this object value)
        {
            return (T)ChangeType(value, typeof(T));
        }

        /// <summary>
        /// Converts to the type: enums from their name or number, Guids from their text, booleans
        /// also from "1" and "0", anything else with Convert.ChangeType. A missing value gives null
        /// for reference and nullable types and the default for other value types.
        /// </summary>
        public static object ChangeType(this object value, Type type)
        {
            Type underlyingType = Nullable.GetUnderlyingType(type) ?? type;

            if (value == null || value == DBNull.Value || (value is string && ((string)value).Length == 0 && underlyingType != typeof(string)))
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }

            if (underlyingType.IsInstanceOfType(value))
                return value;

            if (underlyingType == typeof(string))
                return Convert.ToString(value);

            if (underlyingType == typeof(Guid))
                return value is byte[] ? new Guid((byte[])value) : new Guid(Convert.ToString(value));

            if (underlyingType.IsEnum)
            {
                if (value is string)
                    return Enum.Parse(underlyingType, (string)value, true);
                return Enum.ToObject(underlyingType, Convert.ChangeType(value, Enum.GetUnderlyingType(underlyingType)));
            }

            if (underlyingType == typeof(bool))
                return ToBoolean(value);

            return Convert.ChangeType(value, underlyingType);
        }

        /// <summary>
        /// True for true, a non-zero number, or the text "true", "1", "yes" or "on" (any case);
        /// false for anything else, null and DBNull included.
        /// </summary>
        public static bool ToBoolean(this object value)
        {
            if (value == null || value == DBNull.Value)
                return false;
            if (value is bool)
                return (bool)value;
            if (value is string)
            {
                string text = ((string)value).Trim().ToLower();
                return text == "true" || text == "1" || text == "yes" || text == "on";
            }
            return Convert.ToDecimal(value) != 0;
        }

        /// <summary>
        /// Null and DBNull give 0; text must be a number.
        /// </summary>
        public static int ToInt32(this object value)
        {
            if (value == null || value == DBNull.Value)
                return 0;
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Like ToInt32, but empty or blank text gives 0 as well.
        /// </summary>
        public static int ToInt32EmptyToZero(this string value)
        {
            if (string.IsNullOrEmpty(value) || value.Trim().Length == 0)
                return 0;
            return Convert.ToInt32(value);
        }

        public static int? ToNullableInt32(this object value)
        {
            return ChangeType<int?>(value);
        }

        public static Guid? ToNullableGuid(this object value)
        {
            return ChangeType<Guid?>(value);
        }

        /// <summary>
        /// A missing value gives Guid.Empty.
        /// </summary>
        public static Guid ToGuid(this object value)
        {
            return ChangeType<Guid>(value);
        }

        /// <summary>
        /// A missing value gives a new Guid.
        /// </summary>
        public static Guid ToWhenNullNewGuid(this object value)
        {
            return ToNullableGuid(value) ?? Guid.NewGuid();
        }

        public static float ToFloat(this int value)
        {
            return (float)value;
        }

        /// <summary>
        /// Null and DBNull give null.
        /// </summary>
        public static string ToString(object value)
        {
            return value == null || value == DBNull.Value ? null : Convert.ToString(value);
        }

        /// <summary>
        /// The image as Base64 text of its PNG encoding.
        /// </summary>
        public static string ToBase64String(Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public static bool TypeIsBoolOrNullableBool(Type type)
        {
            return type == typeof(bool) || type == typeof(bool?);
        }

        /// <summary>
        /// True when the value has at most two decimal places, e.g. 12.25 but not 12.255.
        /// </summary>
        public static bool LessThan2DecimalPlaces(double value)
        {
            decimal amount = (decimal)value;
            return decimal.Round(amount, 2) == amount;
        }
    }
}
