// Stand-in for 32feet.NET's InTheHand.Net.Sockets.BluetoothClient: device discovery. The devices
// in range are those that the environment variable ZENROLIN_BT_DEVICES lists as
// "Name=AA:BB:CC:DD:EE:FF;Name2=..." (the address in hex, ':' or '-' between the bytes optional;
// the name is everything before the last '='). Each listed device offers the serial port service,
// as the Bluetooth printers this app looks for do. An inquiry takes 2 seconds, as a radio's
// does, and then returns the devices listed at that moment; a malformed entry throws
// FormatException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using InTheHand.Net.Bluetooth;

namespace InTheHand.Net.Sockets
{
    public class BluetoothClient : IDisposable
    {
        private const int InquiryTime = 2000;

        public BluetoothDeviceInfo[] DiscoverDevices()
        {
            Thread.Sleep(InquiryTime);
            List<BluetoothDeviceInfo> devices = new List<BluetoothDeviceInfo>();
            string list = Environment.GetEnvironmentVariable(BluetoothRadio.DevicesVariable) ?? "";
            foreach (string entry in list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int split = entry.LastIndexOf('=');
                string hex = split < 0 ? "" : entry.Substring(split + 1).Replace(":", "").Replace("-", "").Trim();
                long address;
                if (split < 1 || hex.Length != 12 || !long.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out address))
                    throw new FormatException(BluetoothRadio.DevicesVariable + ": \"" + entry + "\" is not Name=AA:BB:CC:DD:EE:FF.");
                devices.Add(new BluetoothDeviceInfo(entry.Substring(0, split).Trim(), new BluetoothAddress(address)));
            }
            return devices.ToArray();
        }

        // Holds nothing.
        public void Dispose()
        {
        }
    }
}
