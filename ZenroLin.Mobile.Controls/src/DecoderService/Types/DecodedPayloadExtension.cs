using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;

namespace ZenroLin.Mobile.DecoderService.Types
{
    /// <summary>
    /// Reads a decoded payload as a list of fields: one per public readable property, in
    /// declaration order.
    /// </summary>
    public static class DecodedPayloadExtension
    {
        /// <summary>
        /// One field of a decoded payload. FieldName is the property name, FieldDisplayLabel its
        /// DisplayName or, without one, the name split into words ("DocumentExpiryDate" gives
        /// "Document Expiry Date"). A property marked [Browsable(false)] is not for display.
        /// </summary>
        public class FieldInformation
        {
            public string FieldName { get; set; }
            public string FieldDisplayLabel { get; set; }
            public object FieldValue { get; set; }
            public bool CanDisplay { get; set; }
        }

        public static List<FieldInformation> GetFields(this object payload)
        {
            List<FieldInformation> fields = new List<FieldInformation>();
            if (payload == null)
            {
                return fields;
            }

            foreach (PropertyInfo property in payload.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                object[] browsable = property.GetCustomAttributes(typeof(BrowsableAttribute), true);
                object[] displayName = property.GetCustomAttributes(typeof(DisplayNameAttribute), true);

                fields.Add(new FieldInformation
                {
                    FieldName = property.Name,
                    FieldDisplayLabel = displayName.Length > 0 ? ((DisplayNameAttribute)displayName[0]).DisplayName : SplitWords(property.Name),
                    FieldValue = property.GetValue(payload, null),
                    CanDisplay = browsable.Length == 0 || ((BrowsableAttribute)browsable[0]).Browsable
                });
            }

            return fields;
        }

        private static string SplitWords(string name)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (name[i] == '_')
                {
                    sb.Append(' ');
                    continue;
                }

                if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1]))
                {
                    sb.Append(' ');
                }

                sb.Append(name[i]);
            }

            return sb.ToString();
        }
    }
}
