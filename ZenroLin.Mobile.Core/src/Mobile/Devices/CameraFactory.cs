/*
 * Loads a camera provider lazily from the assembly named in AppConfig.DeviceAssembly and caches
 * that one instance in a static field under a lock. HasCamera and GetCameraProvider both go
 * through GetProviderType, so whichever runs first does the loading. HasCamera returns false
 * instead of throwing when no assembly is set or loading fails.
 */
using System;
using System.Reflection;
using ZenroLin.Mobile.Configuration;
using System.Linq;

namespace ZenroLin.Mobile.Devices
{
    /// <summary>
    /// Handles the mounting of the camera provider.
    /// </summary>
    public static class CameraFactory
    {
        private static readonly object lockObject = new object();
        private static ICameraProvider provider;

        /// <summary>
        /// Determines whether there is a camera present.
        /// </summary>
        public static bool HasCamera
        {
            get
            {
                try
                {
                    return string.IsNullOrEmpty(AppConfig.DeviceAssembly) ? false : GetProviderType().HasCamera;
                }
                catch
                {
                    // Any failure while loading or querying the provider, ConfigurationException
                    // included, is reported as no camera.
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the camera provider.
        /// </summary>
        private static ICameraProvider GetProviderType()
        {
            lock (lockObject)
            {
                // The check is inside the lock so concurrent first calls create one provider; if
                // loading throws, provider stays null and the next call tries again.
                if (provider == null)
                {
                    if (string.IsNullOrEmpty(AppConfig.DeviceAssembly))
                        throw new ConfigurationException("Device Printer Assembly not specified.");
                    var lib = Assembly.LoadFrom(AppConfig.DeviceAssembly);
                    Type type = null;

                    if (!string.IsNullOrEmpty(AppConfig.ScannerProviderType))
                    {
                        // With throwOnError set to true, an unknown type name throws instead of
                        // returning null. A type that does not implement ICameraProvider falls
                        // through to the scan below, which takes the first match.
                        type = lib.GetType(AppConfig.ScannerProviderType, true);
                    }
                    if (type == null || !typeof(ICameraProvider).IsAssignableFrom(type))
                    {
                        type = lib.GetTypes().Where(t => typeof(ICameraProvider).IsAssignableFrom(t)).FirstOrDefault();
                        if (type == null)
                            throw new ConfigurationException("A printer provider was not found in the Printer Assembly specified.");
                    }

                    provider = (ICameraProvider)lib.CreateInstance(type.FullName);
                }
            }

            return provider;
        }

        /// <summary>
        /// Gets the camera provider.
        /// </summary>
        public static ICameraProvider GetCameraProvider()
        {
            return GetProviderType();
        }
    }
}
