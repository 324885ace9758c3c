using System;
using System.Runtime.InteropServices;
using System.Text;
namespace ZenroLin.Mobile.Devices.Intermec
{
    /// <summary>
    /// Intermec Device Detail Provider implementation
    /// </summary>
    public class SerialNumberProvider : IDeviceDetailProvider
    {
        /// <summary>
        /// Get the Serial Number for this device
        /// </summary>
        /// <returns>String with serial number as returned from DLL.</returns>
        public string GetSerialNumber()
        {
            // The buffer holds twelve characters, including any terminator the native call writes.
            StringBuilder serialNumber = new StringBuilder(12);
            if (ITCGetSerialNumber(serialNumber, serialNumber.Capacity) >= 0)
            {
                return serialNumber.ToString();
            }
            else
            {
                // Any negative native result is returned as this fixed placeholder, not an error.
                return "00000000000";
            }
        }

        [DllImport("itc50.dll", EntryPoint = "ITCGetSerialNumber")]
        private static extern int ITCGetSerialNumber(StringBuilder buffer, int bufferSize);
    }
}
