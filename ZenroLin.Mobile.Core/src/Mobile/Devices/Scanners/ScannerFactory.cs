using System;
using System.Linq;
using System.Reflection;
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.Devices.Scanners
{
    /// <summary>
    /// Handles the mounting of the scanner provider of the device assembly.
    /// </summary>
    public static class ScannerFactory
    {
        private static readonly object lockObject = new object();
        private static IScannerProvider provider;

        /// <summary>
        /// Determines whether the device assembly provides scanners.
        /// </summary>
        public static bool HasScanner
        {
            get
            {
                try
                {
                    // Without a configured assembly nothing is loaded; any failure while loading
                    // the provider reports no scanner instead of throwing.
                    return string.IsNullOrEmpty(AppConfig.DeviceAssembly) ? false : GetProviderType() != null;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the scanner provider.
        /// </summary>
        private static IScannerProvider GetProviderType()
        {
            lock (lockObject)
            {
                if (provider == null)
                {
                    if (string.IsNullOrEmpty(AppConfig.DeviceAssembly))
                        throw new ConfigurationException("Device Scanner Assembly not specified.");
                    var lib = Assembly.LoadFrom(AppConfig.DeviceAssembly);
                    Type type = null;

                    if (!string.IsNullOrEmpty(AppConfig.ScannerProviderType))
                    {
                        type = lib.GetType(AppConfig.ScannerProviderType, true);
                    }
                    else
                    {
                        type = lib.GetTypes().Where(t => typeof(IScannerProvider).IsAssignableFrom(t)).FirstOrDefault();
                        if (type == null)
                            throw new ConfigurationException("A scanner provider was not found in the Device Assembly specified.");
                    }

                    provider = (IScannerProvider)lib.CreateInstance(type.FullName);
                }
            }

            return provider;
        }

        /// <summary>
        /// Gets the scanner provider.
        /// </summary>
        public static IScannerProvider GetScannerProvider()
        {
            return GetProviderType();
        }
    }
}
