using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using static ZenroLin.Tests.WorkItemRunner;

namespace ZenroLin.Tests
{
    // The barcode boxes' scanner and timer threads, and the drawn lists (work list, Create New) with
    // no rows or more than one.
    public class ScannerAndListTests
    {
        // What the scanner reads: lines of this file (the reader follows the file it first opened).
        private static readonly string scannerInput = Path.Combine(Path.GetTempPath(), "zenrolin-zenrolin_scanner_input");

        private static Result RunScanning(int item, Func<Form, bool> user)
        {
            File.WriteAllText(scannerInput, "");
            Environment.SetEnvironmentVariable("ZENROLIN_SCANNER_INPUT", scannerInput);
            try { return Run(Item(item), user); }
            finally { Environment.SetEnvironmentVariable("ZENROLIN_SCANNER_INPUT", null); }
        }

        // The scanning timeout falls due after its screen was closed (Menu > Close): the timer calls
        // back as it does then (the test host, unlike the program, outlives an exception on the
        // timer's thread). Scan check point's barcode box; Refuel's vehicle list.
        [Theory]
        [InlineData(98, typeof(BarcodeScannerTextBox))]
        [InlineData(12, typeof(BarcodeScannerComboBox))]
        public void AScanningTimeoutAfterItsScreenClosedEndsNothing(int item, Type box)
        {
            Control scanning = null;
            Result r = RunScanning(item, form =>
            {
                scanning = Descendants(form).First(c => c.GetType() == box);
                ((IWorkItemForm)form).Cancel();
                return true;
            });
            Assert.Equal(3, r.Status);
            box.GetMethod("TimeOutCallback", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(scanning, new object[] { null });
        }

        [Fact]
        public void AnUnknownVehicleScannedAtRefuelOffersToEnrolIt()
        {
            // Refuel: the scan; Yes (enrol); the Add Vehicle screen that opens then: Menu > Close
            int screens = 0;
            Result r = RunScanning(12, form =>
            {
                if (screens++ == 0) File.AppendAllText(scannerInput, "NOSUCHVEHICLE\n");
                else ((IWorkItemForm)form).Cancel();
                return true;
            });
            Assert.Contains("Vehicle not found. Do you want to enroll this vehicle?", r.Messages);
            Assert.True(screens == 2 && !r.Stuck && r.Errors.Count == 0, r.ToString());
        }

        [Fact]
        public void AnEditableWorkListWithNothingAddedOpensAsAnEmptyList()
        {
            // Device tools > Ad-hoc work, as the main menu shows the work list and a tap opens a row
            TestHost.LoggedInDriver1();
            using (var form = new WorkItemListForm())
            {
                WIController.Current.Reload(string.Empty, true, false, Guid.Empty);
                form.Show();
                var list = Find<WorkItemsControl>(form);
                TestHost.TakeUiErrors();
                foreach (Guid row in new[] { Item(130), Item(144) })
                {
                    list.SelectedIndex = list.Items.FindIndex(i => ((WorkItemsControlItem)i).WorkItemGuid == row);
                    Assert.True(list.DoNextItem());
                }
                Application.DoEvents();
                Assert.Empty(list.Items);
                Assert.Empty(TestHost.TakeUiErrors());
                WIController.Current.Reload(null, true, false, Guid.Empty);
            }
        }

        [Fact]
        public void CreateNewListsEveryTemplateAndATapOnARowSelectsIt()
        {
            TestHost.LoggedInDriver1();
            using (TestHost.Setting("WorkItemListSingleClick", "false"))
            using (var form = new TemplateItemListForm())
            {
                form.Show();
                Application.DoEvents();
                var list = Find<TemplateItemsControl>(form);
                TestHost.TakeUiErrors();
                int rowHeight = StyleConfig.TemplateItemHeight, last = list.Items.Count - 1;
                Assert.True(last >= 5); // six templates
                foreach (int row in new[] { 0, last })
                {
                    Cursor.Position = list.PointToScreen(new Point(20, row * rowHeight + rowHeight / 2));
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
                    Application.DoEvents();
                    Assert.Equal(row, list.currentTemplateItem);
                }
                Assert.Empty(TestHost.TakeUiErrors());
            }
        }
    }
}
