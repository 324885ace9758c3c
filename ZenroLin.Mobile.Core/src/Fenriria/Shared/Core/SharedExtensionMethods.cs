using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Fenriria.Shared.Core
{
    /// <summary>
    /// Extension methods of the Fenriria shared core library.
    /// </summary>
    public static class SharedExtensionMethods
    {
        private static readonly Regex guidRegex = new Regex(@"^[{(]?[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}[)}]?$");
        private static readonly Regex tokenRegex = new Regex(@"\{([^{}]+)\}");

        /// <summary>
        /// True for a GUID in the hyphenated form, with or without braces or parentheses; null and
        /// empty text are not GUIDs.
        /// </summary>
        public static bool IsGuid(this string value)
        {
            return !String.IsNullOrEmpty(value) && guidRegex.IsMatch(value.Trim());
        }

        /// <summary>
        /// Replaces every {Property} token in the text with that property of the source.
        /// </summary>
        public static string ExtractAndReplace(this object source, string text)
        {
            return ExtractAndReplace(source, text, null, null);
        }

        /// <summary>
        /// Replaces every {prefix.Property} token in the text with that property of the source,
        /// e.g. "{CurrentUser.UserName}" with the prefix "CurrentUser".
        /// </summary>
        public static string ExtractAndReplace(this object source, string text, string prefix)
        {
            return ExtractAndReplace(source, text, prefix, null);
        }

        /// <summary>
        /// Replaces tokens with the properties of the given type, static or of the source. Without
        /// a prefix the tokens of an explicit type carry its name, e.g. "{AppConfig.PushServerIP}"
        /// for typeof(AppConfig). Tokens naming no property are left as they are; a null value
        /// gives an empty text. Only the properties named in the text are read.
        /// </summary>
        public static string ExtractAndReplace(this object source, string text, string prefix, Type type)
        {
            if (String.IsNullOrEmpty(text))
                return text;

            if (String.IsNullOrEmpty(prefix) && type != null)
                prefix = type.Name;
            if (type == null)
            {
                if (source == null)
                    return text;
                type = source.GetType();
            }
            string tokenStart = String.IsNullOrEmpty(prefix) ? String.Empty : prefix + ".";

            return tokenRegex.Replace(text, match =>
            {
                string name = match.Groups[1].Value;
                if (!name.StartsWith(tokenStart))
                    return match.Value;

                PropertyInfo property = type.GetProperty(name.Substring(tokenStart.Length), BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
                if (property == null || property.GetIndexParameters().Length > 0)
                    return match.Value;

                MethodInfo getter = property.GetGetMethod();
                if (getter == null || (!getter.IsStatic && !type.IsInstanceOfType(source)))
                    return match.Value;

                object value = property.GetValue(getter.IsStatic ? null : source, null);
                return value == null ? String.Empty : value.ToString();
            });
        }
    }
}
