/*
 * Finds a Bluetooth printer and then prints the attached work item, with the slow radio work on a
 * background thread. The constructor, the Rescan button, a double-click on the tower image and the
 * Retry menu item each start Run on a new thread stored in the shared thread field. Run repeats
 * device discovery, checks whether the configured printer is in range, pairs with a newly found
 * printer if needed, then prints on the UI thread. Every UI change from Run goes through a helper
 * that re-enters itself through Invoke and swallows exceptions. The FormMainMenu setter hooks a
 * Retry item and the second top-level item, which stay disabled while a search runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;

using InTheHand.Net.Sockets;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Bluetooth.AttributeIds;

using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Devices.Printers;

namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    public partial class FindBTPrinter : UserControl, IRemoveHandlers, IWorkItemMainControl
    {
        /// <summary>
        /// Set when each search starts; the discovery loop runs until a printer is found or 10
        /// seconds have passed since this moment.
        /// </summary>
        DateTime startSearching = DateTime.MinValue;

        public FindBTPrinter()
        {
            InitializeComponent();

            // With no radio, Run skips discovery entirely.
            if (BluetoothRadio.PrimaryRadio != null)
            {
                BluetoothRadio.PrimaryRadio.Mode = RadioMode.Connectable;
            }

            // The search starts as soon as the control is built and runs off the UI thread. Every
            // UI update from Run therefore goes through the Invoke helpers below, which need the
            // window a CF control has from construction; Mono's WinForms creates it only now.
            CreateControl();
            thread = new Thread(Run);
            thread.Start();
        }

        void Run()
        {
            try
            {
                // Both menu items stay disabled until the search ends, whichever way it ends.
                EnableDisableRMenu(false);

                nextEnabled = false;
                EnableDisableNextMenu();

                Application.DoEvents();

                startSearching = DateTimeUtil.DateTimeUtcNow;

                SetStatus("Seaching for devices ...");

                // Get all bluetooth devices
                bool done = false;

                String printerName = null;

                if (BluetoothRadio.PrimaryRadio != null)
                {
                    using (BluetoothClient bc = new BluetoothClient())
                    {
                        // The loop stops once done is set, or after 10 seconds have passed. Each
                        // DiscoverDevices call can take a while, so one pass can overrun the
                        // limit.
                        while (!done && (DateTimeUtil.DateTimeUtcNow - startSearching).TotalSeconds <= 10)
                        {
                            // The list is rebuilt on every pass, so it shows only the devices from
                            // the latest discovery.
                            ClearList();

                            List<BluetoothDeviceInfo> devices = new List<BluetoothDeviceInfo>(bc.DiscoverDevices());

                            SetStatus(String.Format("Found {0} devices ...", devices.Count));

                            IPrinterProvider pp = PrinterFactory.GetPrinterProvider();

                            byte[] btPrinterAddress = null;

                            try
                            {
                                // A failure to read the stored address is treated the same as
                                // having no printer configured.
                                btPrinterAddress = pp.GetCurrentBluetoothPrinterAddress();
                            }
                            catch 
                            { 
                            }

                            // Addresses are compared as 64-bit numbers. The stored array needs at
                            // least 8 bytes, otherwise BitConverter throws and the outer catch
                            // ends the search.
                            BluetoothDeviceInfo curprinter = btPrinterAddress != null ? devices.Where(d => d.DeviceAddress.ToInt64() == BitConverter.ToInt64(btPrinterAddress, 0)).FirstOrDefault() : null;

                            // printer in range - no need to do anything
                            if (curprinter != null && pp.IsBluetoothPrinterConfigured)
                            {
                                // Only a configured printer whose address turned up in this
                                // discovery counts as in range. Otherwise every device found is
                                // listed and probed.
                                SetStatus(String.Format("Printer in Range.", curprinter.DeviceName));

                                printerName = curprinter.DeviceName;

                                done = true;
                            }
                            // try to find printer
                            else
                            {
                                foreach (BluetoothDeviceInfo d in devices)
                                {
                                    ListAdd(d.DeviceName);

                                    bool isPrinter = false;

                                    // Each serial-port record overwrites isPrinter, so the last
                                    // record that parses decides. A record whose attribute cannot
                                    // be read keeps the previous value. A device counts as a
                                    // printer when that record handle equals 65536.
                                    foreach (var service in d.GetServiceRecords(BluetoothService.SerialPort))
                                    {
                                        try
                                        {
                                            isPrinter = Convert.ToInt32(service.GetAttributeById(UniversalAttributeId.ServiceRecordHandle).Value.Value) == 65536;
                                        }
                                        catch { }

                                    }

                                    if (isPrinter)
                                    {
                                        SetStatus(string.Format("Found new Printer", d.DeviceName));

                                        Thread.Sleep(500);

                                        SetStatus(String.Format("Pairing with {0} ...", d.DeviceName));

                                        try
                                        {                             
                                            // Success ends both loops. On failure the error is
                                            // reported, the status stays for 2 seconds and the
                                            // next device is tried. If none pairs, discovery
                                            // repeats until the time limit.
                                            pp.SetBluetoothPrinter(d.DeviceName, d.DeviceAddress.ToByteArray());

                                            done = true;

                                            printerName = d.DeviceName;

                                            break;
                                        }
                                        catch (Exception exception)
                                        {
                                            ExceptionHandling.HandleException(exception, true);

                                            SetStatus(String.Format("Connection Failed: {0}", d.DeviceName));

                                            Thread.Sleep(2000);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // No radio counts as done, so Run goes straight to printing with printerName
                    // still null.
                    done = true;
                }

                if (!done)
                {
                    // Reached after the time limit with no match. This panel offers Rescan.
                    SwitchToErrorPanel();
                }
                else
                {
                    // Without a work item the search only reports completion.
                    if (WorkItem != null)
                    {
                        try
                        {
                            SetPrinting();

                            SetStatus(string.Format("Printing to {0}", printerName));
                        }
                        catch (Exception exception)
                        {
                            ExceptionHandling.HandleException(exception);

                            SwitchToErrorPanel();
                        }

                        // This still runs after SetPrinting or SetStatus fails and the error panel
                        // is shown. It runs on the UI thread: the printer dialog it may open is a
                        // form, and Mono's WinForms hangs on a form shown from this thread.
                        Invoke(new Action(WorkItem.Print));

                        SetStatus("Done.");
                    }
                    else
                    {
                        SetStatus("Done.");
                    }
                }

                // The next item is re-enabled on every normal ending, including the error-panel
                // case.
                nextEnabled = true;
                EnableDisableNextMenu();

                EnableDisableRMenu(true);
            }
            catch (Exception x)
            {
                // Each UI step is guarded on its own, so a failing status update cannot leave the
                // menus disabled.
                ExceptionHandling.HandleException(x, true);

                try
                {
                    SetStatus(x.Message);
                }
                catch { }

                try
                {
                    nextEnabled = true;
                    EnableDisableNextMenu();
                }
                catch { }

                try
                {
                    EnableDisableRMenu(true);
                }
                catch { }
            }
        }

        private void SetPrinting()
        {
            try
            {
                // Pattern shared by every helper below. On a worker thread the method calls itself
                // again through Invoke, which blocks until the UI thread has run it, and that
                // second call takes the direct branch.
                if (!InvokeRequired)
                {
                    pcbSearch.Visible = false;
                }
                else
                {
                    Action method = delegate
                    {
                        SetPrinting();
                    };

                    Invoke(method);
                }
            }
            catch { }
        }

        private void SetStatus(string status)
        {
            try
            {
                if (!InvokeRequired)
                {
                    lblStatus.Text = status;
                }
                else
                {
                    Action method = delegate
                    {
                        SetStatus(status);
                    };

                    Invoke(method);
                }
            }
            catch { }
        }

        private void ClearList()
        {
            try
            {
                if (!InvokeRequired)
                {
                    lstDevices.Items.Clear();
                }
                else
                {
                    Action method = delegate
                    {
                        ClearList();
                    };

                    Invoke(method);
                }
            }
            catch { }
        }

        private void SwitchToErrorPanel()
        {
            try
            {
                if (!InvokeRequired)
                {
                    pnlSearch.Visible = false;
                    pnlMakePrinterDiscoverable.Visible = true;
                }
                else
                {
                    Action method = delegate
                    {
                        SwitchToErrorPanel();
                    };

                    Invoke(method);
                }
            }
            catch { }
        }

        private void ListAdd(string deviceName)
        {
            try
            {
                if (!InvokeRequired)
                {
                    lstDevices.Items.Add(deviceName);
                }
                else
                {
                    Action method = delegate
                    {
                        ListAdd(deviceName);
                    };

                    Invoke(method);
                }
            }
            catch { }
        }

        private void EnableDisableRMenu(bool enabled)
        {
            try
            {
                if (!InvokeRequired)
                {
                    // Does nothing until OverrideMenu has created the Retry item.
                    if (rPrintItem != null)
                    {
                        rPrintItem.Enabled = enabled;
                    }
                }
                else
                {
                    Action method = delegate
                    {
                        EnableDisableRMenu(enabled);
                    };

                    Invoke(method);
                }
            }
            catch { }
        }

        private void EnableDisableNextMenu()
        {
            try
            {
                if (!InvokeRequired)
                {
                    if (rPrintItem != null)
                    {
                        nextItem.Enabled = nextEnabled;
                    }
                }
                else
                {
                    Action method = delegate
                    {
                        EnableDisableNextMenu();
                    };

                    Invoke(method);
                }
            }
            catch { }
        }

        #region IRemoveHandlers Members

        public void RemoveHandlers()
        {
            running = false;
        }

        #endregion

        private void FindBTPrinter_Click(object sender, EventArgs e)
        {

        }

        Thread thread;
        bool running;

        MenuItem rPrintItem;
        MenuItem nextItem;
        MainMenu formMainMenu;

        /// <summary>
        /// Returns to the search panel and starts a fresh search. The thread field now points at
        /// the new thread.
        /// </summary>
        private void btnRetry_Click(object sender, EventArgs e)
        {
            pnlAdmin.Visible = false;
            pnlMakePrinterDiscoverable.Visible = false;
            pnlSearch.Visible = true;

            thread = new Thread(Run);
            thread.Start();
        }

        /// <summary>
        /// Shows the discoverable-printer panel and aborts the most recently started search thread.
        /// Any exception from Abort is ignored.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            pnlAdmin.Visible = false;
            pnlMakePrinterDiscoverable.Visible = true;
            pnlSearch.Visible = false;

            try
            {
                thread.Abort();
            }
            catch { }
        }

        private void pcbTower_DoubleClick(object sender, EventArgs e)
        {
            // The admin panel shows the device list while the new search fills it.
            pnlAdmin.Visible = true;
            pnlMakePrinterDiscoverable.Visible = false;
            pnlSearch.Visible = false;

            thread = new Thread(Run);
            thread.Start();
        }

        public IPrintWorkItem WorkItem { get; set; }

        /// <summary>
        /// Assigning the menu also sets NoDelay to true.
        /// </summary>
        public MainMenu FormMainMenu
        {
            set
            {
                formMainMenu = value;

                OverrideMenu();

                this.NoDelay = true;
            }
            get
            {
                return formMainMenu;
            }
        }

        public System.Windows.Forms.Form WorkItemForm { get; set; }

        public bool NoDelay { get; set; }

        /// <summary>
        /// Needs a menu with at least two top-level items, and WorkItemForm set beforehand.
        /// Otherwise the exception is swallowed, possibly after the Retry item was already added.
        /// The Retry item starts disabled, and the next item takes the current nextEnabled value.
        /// </summary>
        private void OverrideMenu()
        {
            try
            {
                if (!InvokeRequired)
                {
                    if (formMainMenu != null)
                    {
                        rPrintItem = new MenuItem() { Text = "Retry..." };
                        rPrintItem.Click += new System.EventHandler(rPrintItem_Click);
                        rPrintItem.Enabled = false;
                        formMainMenu.MenuItems[0].MenuItems.Add(rPrintItem);

                        // next menu
                        nextItem = formMainMenu.MenuItems[1];
                        nextItem.Enabled = nextEnabled;

                        WorkItemForm.Menu = formMainMenu;
                    }
                }
                else
                {
                    Action method = delegate
                    {
                        OverrideMenu();
                    };

                    Invoke(method);
                }
            }
            catch { }
        }

        /// <summary>
        /// Starts another search like Rescan, without changing which panel is visible.
        /// </summary>
        private void rPrintItem_Click(object sender, EventArgs e)
        {
            thread = new Thread(Run);
            thread.Start();
        }

        /// <summary>
        /// Shared by Run and EnableDisableNextMenu. Run sets it on the worker thread, and the
        /// helper copies it to the next item on the UI thread.
        /// </summary>
        bool nextEnabled;
    }
}
