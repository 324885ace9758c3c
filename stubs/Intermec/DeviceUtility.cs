// Stand-in for the Intermec Developer Library's Intermec.Communication.Bluetooth.DeviceUtility:
// pairs the device with a Bluetooth printer. The printer stand-in (LinePrinter) writes to a file,
// so which device is added, default or active changes nothing and those calls only return; the
// settings file given to Initialize is not read. Bonding is remembered for the life of the process:
// IsBondWithDeviceNeeded is true for an address until BondWithDevice was called for it.
using System;
using System.Collections.Generic;

namespace Intermec.Communication.Bluetooth
{
    public class DeviceUtility : IDisposable
    {
        private static readonly HashSet<string> bonded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public void Initialize(string configPath)
        {
        }

        public void AddDevice(string deviceName, string deviceType, string address)
        {
        }

        public bool IsBondWithDeviceNeeded(string address)
        {
            lock (bonded)
                return !bonded.Contains(address);
        }

        public void BondWithDevice(string address)
        {
            lock (bonded)
                bonded.Add(address);
        }

        public void SetDefaultDevice(string deviceName, string deviceType, string address)
        {
        }

        public void SetActiveDevice(string deviceName, string deviceType, string address)
        {
        }

        public void Dispose()
        {
        }
    }
}
