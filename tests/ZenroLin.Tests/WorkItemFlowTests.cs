using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using static ZenroLin.Tests.WorkItemRunner;

namespace ZenroLin.Tests
{
    // Where the controller goes from a work item and what the item leaves behind: the menus of a
    // container's list, the item a repeat or a new trip adds, the change of driver, the route
    // number, the assistance note.
    public class WorkItemFlowTests
    {
        // The work list as the driver sees it by default: the next item runs straight on.
        private static readonly KeyValuePair<string, string> RunOn = new KeyValuePair<string, string>("ShowWorkListOnWorkItemCompletion", "false");

        [Theory]
        [InlineData(44)] // Collections
        [InlineData(144)] // Ad-hoc work
        public void AContainersListOffersAddDeleteAndComplete(int item)
        {
            Assert.Equal(3, Run(Item(item)).Status);
            using (var list = new WorkItemListForm())
            {
                var texts = list.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>()).Select(m => m.Text).ToList();
                Assert.True(texts.Contains("Add") && texts.Contains("Delete") && texts.Contains("Complete"), string.Join(", ", texts));
            }
        }

        [Fact]
        public void ARepeatAnsweredYesRunsTheNewItemNext()
        {
            // Damage / condition repeats with a Rest Break: Yes, and the Rest Break opens next.
            var opened = new List<string>();
            Run(Item(31), form =>
            {
                opened.Add(((IWorkItemForm)form).WorkItem.GetType().Name);
                if (opened.Count == 1) return Fill(form);
                ((IWorkItemForm)form).Cancel();
                return true;
            }, RunOn);
            Assert.Equal(new[] { "DynamicFormWorkItem", "RestBreakWorkItem" }, opened);
        }

        [Fact]
        public void ANewTripFromTheWeighbridgeCompletesTheTicket()
        {
            var r = Run(Item(46), form =>
            {
                Find<BarcodeScannerTextBox>(form).Text = "10301-CA123456-SWIFT PARCELS-20580-2026/01/01 10:00-56140-2026/01/01 11:00-35560";
                return Fill(form);
            });
            Assert.Contains("Create new Trip?", r.Messages);
            r.AssertCompleted("Weighbridges");
        }

        [Fact]
        public void ChangeDriverWithNoDriverChosenAsksForOne()
        {
            int tries = 0;
            var r = Run(Item(55), form =>
            {
                if (tries++ == 0) ((IWorkItemForm)form).Next();
                else ((IWorkItemForm)form).Cancel();
                return tries > 1;
            });
            Assert.Contains("Please select a driver to hand over to", r.Messages);
            Assert.True(r.Errors.Count == 0 && !r.Stuck, r.ToString());
        }

        [Fact]
        public void RouteDetailsKeepTheTripsRouteNumber()
        {
            // The driver corrects the trip's vehicle.
            Run(Item(18), form =>
            {
                Find<TextBox>(form, "VehicleRegNo").Text = "CA 999-999";
                return Fill(form);
            }).AssertCompleted("Routes");
            Assert.Equal("TRP-0001 CA 999-999", DataAccess.ExecuteScalar<string>("SELECT RouteNumber + ' ' + VehicleRegNo FROM Routes WHERE WorkItemGuid = '22222222-0000-4000-8000-000000000001'"));
        }

        [Fact]
        public void TheAssistanceNotePrintsTheBatterySale()
        {
            // From the battery sale (two Battery 652 at 1450, the old one kept: -150) on to the
            // note, a printer in range.
            string output = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("ZENROLIN_PRINTER_OUTPUT", output);
            Environment.SetEnvironmentVariable("ZENROLIN_BT_DEVICES", "PR3 Printer=00:11:22:33:44:55");
            try
            {
                Run(Item(64), form =>
                {
                    Descendants(form).OfType<NumericUpDown>().Where(n => n.Name == "ProductQuantity").ToList().ForEach(n => n.Value = 2);
                    return !Descendants(form).OfType<FindBTPrinter>().Any() || Find<Label>(form, "lblStatus").Text == "Done." ? Fill(form) : false;
                }, RunOn).AssertCompleted("Diagnoses");
                string printed = File.ReadAllText(output, Encoding.GetEncoding(28591));
                Assert.Contains("Battery 652", printed);
                Assert.Contains("Amount: 2750", printed);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ZENROLIN_PRINTER_OUTPUT", null);
                Environment.SetEnvironmentVariable("ZENROLIN_BT_DEVICES", null);
                File.Delete(output);
            }
        }
    }
}
