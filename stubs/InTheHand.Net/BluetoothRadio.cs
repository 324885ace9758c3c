// Stand-in for 32feet.NET's InTheHand.Net.Bluetooth.BluetoothRadio and RadioMode: the device's
// Bluetooth radio. This machine has none unless the environment variable ZENROLIN_BT_DEVICES lists
// the devices in range (see BluetoothClient): PrimaryRadio is null when that variable is unset or
// empty, else the one radio. Its Mode is kept as set.
using System;

namespace InTheHand.Net.Bluetooth
{
    public enum RadioMode
    {
        Connectable
    }

    public class BluetoothRadio
    {
        internal const string DevicesVariable = "ZENROLIN_BT_DEVICES";

        private static readonly BluetoothRadio primary = new BluetoothRadio();

        private BluetoothRadio()
        {
        }

        public static BluetoothRadio PrimaryRadio
        {
            get { return string.IsNullOrEmpty(Environment.GetEnvironmentVariable(DevicesVariable)) ? null : primary; }
        }

        public RadioMode Mode { get; set; }
    }
}
