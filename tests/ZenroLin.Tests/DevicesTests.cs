/*
 * Loads the Intermec device plug-in through the factories and checks one scan and one print end to
 * end. UseDeviceSettings writes the assembly and provider type names into AppConfig.Config and
 * returns an action that undoes them; each test runs that action in finally, together with
 * deleting its temp file. The environment variables are set before the settings change, so the
 * scanner and printer the factories create read from and write to the test's temp files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Devices.Printers;

namespace ZenroLin.Tests
{
    // The Intermec device plug-in (003) as the program loads it: the factories read the device
    // settings App.config gives and load the assembly with Assembly.LoadFrom (the file name is
    // found in the working folder: bin/ for the program, the test output folder here); the Intermec
    // stand-in takes scans from the ZENROLIN_SCANNER_INPUT file and prints to the
    // ZENROLIN_PRINTER_OUTPUT file.
    public class DevicesTests
    {
        private static readonly Dictionary<string, string> DeviceSettings = new Dictionary<string, string>
        {
            { "DeviceAssembly", "ZenroLin.Mobile.Devices.Intermec.dll" },
            { "PrinterProviderType", "ZenroLin.Mobile.Devices.Intermec.PrinterProvider" },
            { "ScannerProviderType", "ZenroLin.Mobile.Devices.Intermec.ScannerProvider" },
            { "DeviceDetailProviderType", "ZenroLin.Mobile.Devices.Intermec.SerialNumberProvider" },
        };

        // Sets the device settings in the live configuration and gives back a restore action.
        private static Action UseDeviceSettings()
        {
            // Only keys that already existed are saved, so the restore removes the others rather
            // than leaving the test values behind.
            var saved = new Dictionary<string, string>();
            foreach (var setting in DeviceSettings)
            {
                if (AppConfig.Config.ContainsKey(setting.Key))
                    saved[setting.Key] = AppConfig.Config[setting.Key];
                AppConfig.Config[setting.Key] = setting.Value;
            }
            return () =>
            {
                foreach (var key in DeviceSettings.Keys)
                {
                    if (saved.ContainsKey(key))
                        AppConfig.Config[key] = saved[key];
                    else
                        AppConfig.Config.Remove(key);
                }
            };
        }

        [Fact]
        public void ABarcodeFedToTheScannerLandsInTheFocusedBarcodeScannerTextBox()
        {
            string input = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("ZENROLIN_SCANNER_INPUT", input);
            Action restore = UseDeviceSettings();
            try
            {
                using (var form = new Form())
                {
                    // With OnlyScanWithFocus set, the box takes scans only while focused, so it is
                    // focused and messages are pumped before the barcode is fed.
                    var box = new BarcodeScannerTextBox { OnlyScanWithFocus = true };
                    form.Controls.Add(box);
                    form.Show();
                    box.Focus();
                    Application.DoEvents();

                    // Appending one newline-terminated line feeds one scan. It arrives through the
                    // message loop, so messages are pumped until the text shows up or 10 seconds
                    // pass.
                    File.AppendAllText(input, "ZR0042137\n");
                    var waited = Stopwatch.StartNew();
                    while (box.Text != "ZR0042137" && waited.ElapsedMilliseconds < 10000)
                        Application.DoEvents();

                    Assert.Equal("ZR0042137", box.Text);
                }
            }
            finally
            {
                restore();
                File.Delete(input);
            }
        }

        [Fact]
        public void APrintJobWritesItsTextToThePrinterOutputFile()
        {
            string output = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("ZENROLIN_PRINTER_OUTPUT", output);
            Action restore = UseDeviceSettings();
            try
            {
                // The first printer the provider lists is the one with ID FilePrinter.
                PrinterDetail printer = PrinterFactory.GetPrinterProvider().GetPrinters()[0];
                IPrinter job = PrinterFactory.GetPrinter(printer);
                job.Open();
                job.SetStyleOn(PrintStyle.DblWide);
                job.WriteLine("Delivery {0}", 42);
                job.SetStyleOff(PrintStyle.DblWide);
                job.Close();

                Assert.Equal("FilePrinter", printer.ID);
                // Setting and clearing the double-wide style adds nothing to the file, which holds
                // only the formatted line and its CRLF.
                Assert.Equal("Delivery 42\r\n", File.ReadAllText(output, Encoding.GetEncoding(28591)));
            }
            finally
            {
                restore();
                File.Delete(output);
            }
        }
    }
}
