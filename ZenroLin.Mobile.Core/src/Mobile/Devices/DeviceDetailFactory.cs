/*
 * Loads a device assembly named in configuration, finds or names a type implementing
 * IDeviceDetailProvider in it, and creates one shared instance on first use. HasDetail and
 * GetDeviceDetailProvider both go through the same locked lazy loader. Whichever is called first
 * does the loading, and later calls reuse the cached provider. HasDetail turns every loading error
 * into false, while GetDeviceDetailProvider lets those errors reach the caller.
 */
using System;
using System.Linq;
using System.Reflection;
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.Devices
{
    /// <summary>
    /// Handles the mounting of the device detail provider (serial number) of the device assembly.
    /// </summary>
    public static class DeviceDetailFactory
    {
        /// <summary>
        /// Guards the check-and-create of provider so two threads can't both load and instantiate
        /// it.
        /// </summary>
        private static readonly object lockObject = new object();
        private static IDeviceDetailProvider provider;

        /// <summary>
        /// Determines whether the device assembly provides device details.
        /// </summary>
        public static bool HasDetail
        {
            get
            {
                try
                {
                    // Evaluating this runs the loader, so a true result also leaves the provider
                    // created and cached.
                    return string.IsNullOrEmpty(AppConfig.DeviceAssembly) ? false : GetProviderType() != null;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the device detail provider.
        /// </summary>
        private static IDeviceDetailProvider GetProviderType()
        {
            lock (lockObject)
            {
                if (provider == null)
                {
                    if (string.IsNullOrEmpty(AppConfig.DeviceAssembly))
                        throw new ConfigurationException("Device Detail Assembly not specified.");
                    var lib = Assembly.LoadFrom(AppConfig.DeviceAssembly);
                    Type type = null;

                    if (!string.IsNullOrEmpty(AppConfig.DeviceDetailProviderType))
                    {
                        // With throwOnError set to true, a name missing from the assembly throws
                        // instead of returning null.
                        type = lib.GetType(AppConfig.DeviceDetailProviderType, true);
                    }
                    else
                    {
                        type = lib.GetTypes().Where(t => typeof(IDeviceDetailProvider).IsAssignableFrom(t)).FirstOrDefault();
                        if (type == null)
                            throw new ConfigurationException("A device detail provider was not found in the Device Assembly specified.");
                    }

                    // Assembly.CreateInstance returns null when the name can't be resolved. Then
                    // provider stays null and the next call tries the whole load again.
                    provider = (IDeviceDetailProvider)lib.CreateInstance(type.FullName);
                }
            }

            return provider;
        }

        /// <summary>
        /// Gets the device detail provider.
        /// </summary>
        public static IDeviceDetailProvider GetDeviceDetailProvider()
        {
            return GetProviderType();
        }
    }
}
