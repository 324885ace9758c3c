/*
 * Drives a refuel work item and the refuelling station's main menu through simulated scanner
 * input, then checks where the scans land and what reaches the server. A scan is a line appended
 * to a temp file. RunScanning gives that file's path to the app through the ZENROLIN_SCANNER_INPUT
 * variable, so Scan only has an effect while a RunScanning call is running. Each test's callback
 * is called once per screen. It returns false while the state it waits for has not appeared yet,
 * and true once it has acted. Station builds the station menu and always undoes its config and
 * session in finally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Sync;
using static ZenroLin.Tests.WorkItemRunner;

namespace ZenroLin.Tests
{
    // Scans reaching the screen open at the time; the refuelling station's refuels reaching the server.
    public class ScanAndRefuelTests
    {
        // What the scanner reads: lines appended to this file (the reader follows the file it first opened).
        private static readonly string scannerInput = Path.Combine(Path.GetTempPath(), "zenrolin-scan-" + Guid.NewGuid() + ".txt");

        /// <summary>
        /// Appending an empty string creates the file if it is missing and keeps any earlier lines,
        /// so the reader has a file to open before the variable points at it. The old value is
        /// restored in finally even when Run throws, so later tests see the variable as it was.
        /// </summary>
        private static Result RunScanning(int item, Func<Form, bool> user, params KeyValuePair<string, string>[] settings)
        {
            File.AppendAllText(scannerInput, "");
            string old = Environment.GetEnvironmentVariable("ZENROLIN_SCANNER_INPUT");
            Environment.SetEnvironmentVariable("ZENROLIN_SCANNER_INPUT", scannerInput);
            try { return Run(Item(item), user, settings); }
            finally { Environment.SetEnvironmentVariable("ZENROLIN_SCANNER_INPUT", old); }
        }

        /// <summary>
        /// One line per scan: each call delivers exactly one code to the reader.
        /// </summary>
        private static void Scan(string code) => File.AppendAllLines(scannerInput, new[] { code });

        [Fact]
        public void AScanReachesTheRefuelReopenedAfterAVehicleIsEnrolled()
        {
            // Refuel: V777 scanned, Yes (enrol); Add Vehicle filled in; Refuel again (the next item): V001 scanned
            int screen = 0;
            string chosen = null;
            // The screen counter only advances on calls that return true. Trace: call 0 scans the
            // unknown V777, call 1 fills Add Vehicle, and every later call belongs to the second
            // Refuel screen.
            Result r = RunScanning(12, form =>
            {
                if (screen == 0) Scan("V777");
                else if (screen == 1) Fill(form);
                else
                {
                    var vehicle = Find<BarcodeScannerComboBox>(form);
                    // Setting chosen to "" marks V001 as already scanned, so it is appended only
                    // once even though this branch runs again while the combo is still empty.
                    if (chosen == null) { chosen = ""; Scan("V001"); }
                    if (vehicle.SelectedIndex < 0) return false;
                    chosen = vehicle.SelectedComboBoxItem().Value;
                    ((IWorkItemForm)form).Cancel();
                }
                screen++;
                return true;
            }, new KeyValuePair<string, string>("ShowWorkListOnWorkItemCompletion", "false"));
            // r.ToString() is the failure message, so a failing run shows what the runner
            // recorded.
            Assert.True(chosen == "V001", r.ToString());
        }
        [Fact]
        public void ADocumentScannedOnTheConsignmentsTabOpensItsParcelsAndTheyCount()
        {
            // WB-7001 opens by itself on its parcels: back to the Consignments tab, WB-7001 scanned, the small parcel typed
            Thread ui = null, switched = null;
            int collected = -1;
            // Item 10 is opened. The first call records the UI thread, moves to tab 0 and only
            // then scans, so the scan has to cause a tab change of its own.
            Result r = RunScanning(10, form =>
            {
                var tabs = Find<TabControl>(form);
                if (ui == null)
                {
                    ui = Thread.CurrentThread;
                    tabs.SelectedIndex = 0;
                    // The handler is attached after SelectedIndex is set to 0, so the test's own
                    // switch is never recorded; only a switch made in response to the scan sets
                    // switched.
                    tabs.SelectedIndexChanged += (s, e) => switched = Thread.CurrentThread;
                    Scan("WB-7001");
                }
                if (switched == null) return false;
                Find<TextBox>(form, "txtParcelNumber").Text = "6001234000011";
                // Sums QuantityCollected over the CollectionProduct rows after the parcel number
                // is typed; exactly 1 means the typed parcel was counted once.
                collected = Find<ListView>(form, "lstParcels").Items.OfType<CollectionProduct>().Sum(p => p.QuantityCollected);
                ((IWorkItemForm)form).Cancel();
                return true;
            });
            // switched == ui requires the scan-driven tab change to run on the UI thread, not on
            // whatever thread reads the scanner file.
            Assert.True(switched == ui && collected == 1, r.ToString());
        }

        /// <summary>The main menu of the refuelling station, attendant1 logged in.</summary>
        private static void Station(Action<MainMenuForm> body)
        {
            // The user is provisioned and loaded before the menu exists, and the custom menu
            // control type is set before MainMenuForm is constructed.
            TestHost.Provision("attendant1", "pass6");
            DataAccess.PopulateCurrentUser();
            StyleConfig.Config["CustomMenuControlType"] = "ZenroLin.Mobile.Controls.RefuelingStationControl, ZenroLin.Mobile.WorkItems";
            try
            {
                var menu = new MainMenuForm();
                menu.Show();
                // Lets the shown form handle its pending messages before body looks up controls on
                // it.
                Application.DoEvents();
                body(menu);
            }
            finally
            {
                // Removing the key first restores the default menu control for later tests even if
                // EndSession or DatabaseChanged throws.
                StyleConfig.Config.Remove("CustomMenuControlType");
                TestHost.EndSession(null);
                TestHost.DatabaseChanged();
            }
        }

        [Fact]
        public void ARefuelWithNoAmountReachesTheServer()
        {
            Station(menu =>
            {
                // Picks the first vehicle and lets Fill supply the other fields, then clears
                // Amount afterwards, so the refuel is saved with no amount at all.
                Find<ComboBox>(menu, "cboVehicleBarcodes").SelectedIndex = 0;
                Fill(menu);
                Find<TextBox>(menu, "Amount").Text = "";
                menu.mnuNext.PerformClick();
                // The newest Refuelings row by CreationDate is taken as the one just saved by
                // Next.
                Guid refuel = DataAccess.ExecuteScalar<Guid>("SELECT TOP(1) WorkItemGuid FROM Refuelings ORDER BY CreationDate DESC");
                Assert.True(ClientSyncAgent.Current.SetupPushOrRequestSync());
                ClientSyncAgent.Current.SyncOrInitializeAndSync();
                // On the server the refuel must arrive with Amount NULL, not zero, and with both
                // of its child work items.
                Assert.Equal(1L, Convert.ToInt64(TestHost.ServerStore("SELECT count(*) FROM Refuelings WHERE WorkItemGuid = @p0 AND Amount IS NULL", refuel.ToString())));
                Assert.Equal(2L, Convert.ToInt64(TestHost.ServerStore("SELECT count(*) FROM WorkItems WHERE ParentWorkItemGuid = @p0", refuel.ToString())));
            });
        }

        [Fact]
        public void TheStationsVehicleListLiesClearOfTheUserAndDateLine()
        {
            Station(menu =>
            {
                // what a tap on the list's top row meets first
                var vehicles = Find<ComboBox>(menu, "cboVehicleBarcodes");
                // Takes a point 1 pixel below the list's top edge at half its width and converts
                // it from the combo's coordinates to the menu's. GetChildAtPoint then returns the
                // menu's direct child under that point, which must be pnlMain and not the user and
                // date line.
                Point top = menu.PointToClient(vehicles.PointToScreen(new Point(vehicles.Width / 2, 1)));
                Assert.Equal("pnlMain", menu.GetChildAtPoint(top).Name);
            });
        }
    }
}
