/*
 * Reflects over enum types. GetValues lists an enum's members by reading its public static fields.
 * FlagDescriptions builds a map, on first read, from each enumCustomerVisitDocumentFlag member to
 * its Description attribute text, or to its name when it has no Description attribute.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace ZenroLin.Shared.Enums
{
    public static class EnumHelper
    {
        public static IEnumerable<Enum> GetValues(Type enumeration)
        {
            var enumerations = new List<Enum>();

            // An enum's public static fields are exactly its named members; GetValue ignores its
            // argument for static fields.
            foreach (var field in enumeration.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                enumerations.Add((Enum)field.GetValue(enumeration));
            }

            return enumerations;
        }

        private static Dictionary<enumCustomerVisitDocumentFlag, string> flagDescriptions = null;
        public static Dictionary<enumCustomerVisitDocumentFlag, string> FlagDescriptions
        {
            get
            {
                // Built on first read and reused after that.
                if (flagDescriptions == null)
                {
                    flagDescriptions = new Dictionary<enumCustomerVisitDocumentFlag,string>();
                    foreach (var flag in EnumHelper.GetValues(typeof(enumCustomerVisitDocumentFlag)))
                    {
                        var description = (DescriptionAttribute)typeof(enumCustomerVisitDocumentFlag)
                                                                    .GetField(flag.ToString())
                                                                    .GetCustomAttributes(typeof(DescriptionAttribute), true)
                                                                    .FirstOrDefault();
                        // Two members that share one value give the same key, and Dictionary.Add
                        // then throws ArgumentException.
                        if (description == null)
                        {
                            flagDescriptions.Add((enumCustomerVisitDocumentFlag)flag, flag.ToString());
                        }
                        else
                        {
                            flagDescriptions.Add((enumCustomerVisitDocumentFlag)flag, description.Description);
                        }
                    }
                }
                return flagDescriptions;
            }
        }
    }
}
