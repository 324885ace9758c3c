// Stand-in for 32feet.NET's InTheHand.Net.Bluetooth.BluetoothService: the service class ids that
// the project asks devices for (the Bluetooth SIG's Serial Port Profile UUID).
using System;

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothService
    {
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }
}
