/*
 * Exception subclass that only passes its message to the base Exception.
 */
using System;

namespace ZenroLin.Mobile.Configuration
{
    public class ConfigurationException : System.Exception 
    {
        public ConfigurationException(string message) : base(message) { }
    }
}
