/*
 * Attribute that attaches one text description to any code element, at most once per element.
 */
using System;

namespace ZenroLin.Shared.Enums
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class DescriptionAttribute : Attribute
    {
        public DescriptionAttribute(string value)
        {
            this.Description = value;
        }

        /// <summary>
        /// Holds the constructor argument unchanged, including null, and can be reassigned later.
        /// </summary>
        public string Description { get; set; }
    }
}
