using System;

namespace ZenroLin.Mobile.Configuration
{
    /// <summary>
    /// Base of the Default*Config markers on enum fields: carries the default setting text that
    /// StyleConfig falls back to when the config file has no entry.
    /// </summary>
    public abstract class DefaultConfigAttributeBase : Attribute
    {
        protected DefaultConfigAttributeBase(string value)
        {
            this.Value = value;
        }

        public string Value { get; private set; }
    }
}
