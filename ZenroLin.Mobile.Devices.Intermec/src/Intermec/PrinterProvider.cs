/*
 * Lists printers, hands out Printer wrappers, and stores or reads the bluetooth printer setting.
 * SetBluetoothPrinter writes the device name and a 12-digit hex address under an Intermec registry
 * key. It then uses DeviceUtility, initialised from ITC_CONFIG.xml beside the assembly, to add the
 * device, bond with it if needed, and make it default and active. It sets the static configured
 * flag, which Printer.Open clears on failure. GetCurrentBluetoothPrinterAddress parses the stored
 * hex string back into bytes.
 */
using System.Linq;
using ZenroLin.Mobile.Devices.Printers;
using Intermec.Print;
using Microsoft.Win32;
using Intermec.Communication.Bluetooth;
using System.Reflection;
using System.IO;

namespace ZenroLin.Mobile.Devices.Intermec
{

    /// <summary>
    /// Intermec line printer provider.
    /// </summary>
    public class PrinterProvider : IPrinterProvider
    {
        #region IPrinterProvider Members

        /// <summary>
        /// Static and shared with Printer, which sets it to false when Open fails. It is set to
        /// true only at the end of a successful SetBluetoothPrinter.
        /// </summary>
        internal static bool isBluetoothPrinterConfigured = false;

        public bool IsBluetoothPrinterConfigured { get { return isBluetoothPrinterConfigured; } }

        public PrinterDetailCollection GetPrinters()
        {
            // The raw two-dimensional list from the printer library is handed as it is to
            // PrinterDetailCollection for parsing.
            string[,] rawList = global::Intermec.Print.LinePrinter.EnumeratePrinters();

            return new PrinterDetailCollection(rawList);
        }

        public IPrinter GetPrinter(PrinterDetail printer)
        {
            return new Printer(printer);
        }

        public PageSetupCollection GetPages(PrinterDetail printer)
        {
            throw new System.NotSupportedException();
        }

        public PageSetupCollection GetPages()
        {
            // Not implemented in the Intermec device provider.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Sets the printer to the specified bluetooth printer details.
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="deviceAddress"></param>
        /// <remarks>
        /// Based on APS.SetPrinterConfiguration.
        /// </remarks>
        public void SetBluetoothPrinter(string deviceName, byte[] deviceAddress)
        {
            // Both arguments are required; an empty name or an address of any length is still
            // accepted.
            if (deviceAddress == null || deviceName == null)
            {
                throw new System.ArgumentException("deviceName and deviceAddress needs to be specified to set a printer.");
            }

            // The address is fitted to 6 bytes: shorter input is zero-padded at the end and extra
            // bytes are dropped.
            byte[] helper = new byte[6];
            for (int i = 0; i < deviceAddress.Length && i < helper.Length; i++) { helper[i] = deviceAddress[i]; }
            // The bytes are reversed and written as lowercase two-digit hex. For example, bytes 01
            // 02 03 04 05 06 become "060504030201".
            string formattedAddress = helper.Reverse().Select(b => string.Format("{0:X2}", b)).ToArray().Aggregate(string.Empty, (text, hex) => text + hex).ToLower();
            if (formattedAddress.Length > 12)
            {
                formattedAddress = formattedAddress.Substring(0, 12);
            }

            // The key is opened for writing. If it does not exist, the registry step is skipped
            // but the DeviceUtility steps below still run.
            using (var btKey = Registry.LocalMachine.OpenSubKey(@"Software\Intermec\Network\Bluetooth\Wireless Printing", true))
            {
                if (btKey != null)
                {
                    btKey.SetValue("RemoteDeviceName", deviceName, RegistryValueKind.String);
                    btKey.SetValue("RemoteDeviceAddress", formattedAddress, RegistryValueKind.String);
                    // The Devices subkey and a subkey named by the formatted address are created
                    // when missing, and the device name is recorded under that address.
                    using (var deviceKey = (btKey.OpenSubKey("Devices", true) ?? btKey.CreateSubKey("Devices")))
                    {
                        using (var keyItem = (deviceKey.OpenSubKey(formattedAddress, true) ?? deviceKey.CreateSubKey(formattedAddress)))
                        {
                            keyItem.SetValue("DeviceName", deviceName);
                        }
                    }
                }
            }

            // DeviceUtility is initialised from ITC_CONFIG.xml in the assembly's folder, so that
            // file must sit beside the assembly.
            using (var util = new DeviceUtility())
            {
                string config = new System.Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath;
                string path = System.IO.Path.GetDirectoryName(config);
                string configPath = path + @"\ITC_CONFIG.xml";
                util.Initialize(configPath);
                util.AddDevice(null, null, formattedAddress);
                // Bonding is attempted only when the utility reports it is needed, so calling this
                // again for an already bonded printer skips that step.
                if (util.IsBondWithDeviceNeeded(formattedAddress))
                {
                    util.BondWithDevice(formattedAddress);
                }
                util.SetDefaultDevice(string.Empty, string.Empty, formattedAddress);
                util.SetActiveDevice(string.Empty, string.Empty, formattedAddress);
                // Reached only if every utility call above completed without throwing.
                isBluetoothPrinterConfigured = true;
            }
        }

        /// <summary>
        /// Returns the current bluetooth printer address based
        /// on registry setting. If no bluetooth printer are configured null is returned.
        /// </summary>
        public byte[] GetCurrentBluetoothPrinterAddress()
        {
            // Opened read-only. A missing key or missing value leaves address null, so null is
            // returned.
            using (var btKey = Registry.LocalMachine.OpenSubKey(@"Software\Intermec\Network\Bluetooth\Wireless Printing", false))
            {
                string address = null;
                if (btKey != null)
                {
                    address = System.Convert.ToString(btKey.GetValue("RemoteDeviceAddress", null));
                    btKey.Close();
                }
                // A missing key or an empty stored value returns null rather than an all-zero
                // address.
                if (string.IsNullOrEmpty(address)) { return null; }
                // The hex string is parsed as a long and converted with BitConverter. On a
                // little-endian device, "060504030201" becomes bytes 01 02 03 04 05 06 00 00,
                // which undoes the reversal in SetBluetoothPrinter and leaves the last two bytes
                // zero.
                byte[] result = new byte[8];
                System.BitConverter.GetBytes(long.Parse(address, System.Globalization.NumberStyles.HexNumber)).CopyTo(result, 0);
                return result;
            }
        }
        #endregion
    }
}
