/*
 * Loads the configured device assembly once and keeps a single IPrinterProvider that every printer
 * request goes through. The provider type is AppConfig.PrinterProviderType when that is set, else
 * the first type in the assembly assignable to IPrinterProvider. ShowPrinterDialog skips the
 * dialog when a printer is locked in configuration.
 */
using System;
using System.Data.SqlServerCe;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.Devices.Printers
{
    public static class PrinterFactory
    {
        private readonly static object lockObject = new object();
        private static IPrinterProvider provider;

        /// <summary>
        /// The lock makes concurrent first calls build only one provider. Any exception leaves
        /// provider null, so the next call tries again.
        /// </summary>
        private static IPrinterProvider GetProviderType()
        {
            lock (lockObject)
            {
                if (provider == null)
                {
                    if (String.IsNullOrEmpty(AppConfig.DeviceAssembly)) throw new ConfigurationException("Device Printer Assembly not specified.");

                    Assembly assembly = Assembly.LoadFrom(AppConfig.DeviceAssembly);

                    // Check the specified printer type name of the specified assembly
                    Type type = null;
                    // With throwOnError true, a configured name that is not in the assembly throws
                    // instead of returning null.
                    if (!String.IsNullOrEmpty(AppConfig.PrinterProviderType)) type = assembly.GetType(AppConfig.PrinterProviderType, true);
                    else
                    {
                        type = assembly.GetTypes().Where(t => typeof(IPrinterProvider).IsAssignableFrom(t)).FirstOrDefault();
                        if (type == null) throw new ConfigurationException("A printer provider was not found in the Printer Assembly specified.");
                    }

                    // Assembly.CreateInstance with only a name needs a public parameterless
                    // constructor on the type.
                    provider = (IPrinterProvider)assembly.CreateInstance(type.FullName);
                }
            }

            return provider;
        }


        public static IPrinterProvider GetPrinterProvider()
        {
            return GetProviderType();
        }


        public static IPrinter ShowPrinterDialog()
        {
            // A locked printer is addressed by a PrinterDetail with only its ID set.
            if (string.IsNullOrEmpty(AppConfig.LockToPrinter) == false)
                return GetPrinter(new PrinterDetail { ID = AppConfig.LockToPrinter });

            PrinterDialog dialog = new PrinterDialog();
            // Returns null when the dialog is not confirmed.
            if (dialog.ShowDialog() == DialogResult.OK) return GetPrinter(dialog.SelectedPrinter);
            return null;
        }


        public static IPrinter GetPrinter(PrinterDetail printerDetail)
        {
            return GetPrinterProvider().GetPrinter(printerDetail);
        }


        public static PageSetupCollection GetPrinterPages(PrinterDetail printerDetail)
        {
            return GetPrinterProvider().GetPages(printerDetail);
        }
    }
}
