// Stand-in for 32feet.NET's InTheHand.Net.Sockets.BluetoothDeviceInfo: a device that discovery
// found (see BluetoothClient), with its name, address and service records. Every device offers one
// serial port service record, whose record handle is 0x10000.
using System;
using InTheHand.Net.Bluetooth;

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        private const uint SerialPortRecordHandle = 0x10000;

        internal BluetoothDeviceInfo(string name, BluetoothAddress address)
        {
            DeviceName = name;
            DeviceAddress = address;
        }

        public string DeviceName { get; private set; }
        public BluetoothAddress DeviceAddress { get; private set; }

        public ServiceRecord[] GetServiceRecords(Guid service)
        {
            return service == BluetoothService.SerialPort ? new[] { new ServiceRecord(SerialPortRecordHandle) } : new ServiceRecord[0];
        }
    }
}
