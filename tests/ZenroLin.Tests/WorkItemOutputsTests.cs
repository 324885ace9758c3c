/*
 * Runs seeded work items through WorkItemRunner, with callbacks playing the driver, and checks
 * what each item produced. That output can be printed text, rows in the local database, prompts
 * shown, or tables listed in Changed. Printing is captured by pointing the app at a temp output
 * file and a single listed Bluetooth device. Helpers build the callbacks: NextWhenPrinted,
 * AddProductLine, Tap and ChooseAcme. The static devices field carries what the printer search
 * listed from NextWhenPrinted to the test that asserts on it.
 */
using System;
using System.Data.SqlServerCe;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;
using static ZenroLin.Tests.WorkItemRunner;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Tests
{
    // Work items whose job shows in their output: the printed text, the product lines, contacts,
    // ticked boxes, the customer visit, the weighbridge ticket and the navigation run.
    public class WorkItemOutputsTests
    {
        /// <summary>
        /// Written by NextWhenPrinted, read by PrinterSearchFindsThePrinter, which clears it first
        /// because the field lives for the whole class.
        /// </summary>
        private static string devices;

        /// <summary>Runs the item with a Bluetooth printer in range; what it printed.</summary>
        private static string Printed(string item, Func<Form, bool> user, out WorkItemRunner.Result r)
        {
            // Both variables are cleared and the output file deleted in finally. The device entry
            // has the form name=address.
            string output = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("ZENROLIN_PRINTER_OUTPUT", output);
            Environment.SetEnvironmentVariable("ZENROLIN_BT_DEVICES", "PR3 Printer=00:11:22:33:44:55");
            try
            {
                // item is the last three digits of the guid: for example "030" gives
                // 22222222-0000-4000-8000-000000000030.
                r = WorkItemRunner.Run(new Guid("22222222-0000-4000-8000-000000000" + item), user);
                // Read as code page 28591, a single-byte encoding, so each printed byte becomes
                // one character.
                return File.ReadAllText(output, Encoding.GetEncoding(28591));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ZENROLIN_PRINTER_OUTPUT", null);
                Environment.SetEnvironmentVariable("ZENROLIN_BT_DEVICES", null);
                File.Delete(output);
            }
        }

        // The printer search screen: Next once it has found the printer and printed ("Done.").
        private static bool NextWhenPrinted(Form form)
        {
            // Only the printer search screen waits, returning false until its status reads "Done."
            // and then recording the listed devices joined by commas. Every other screen is just
            // filled.
            if (WorkItemRunner.Descendants(form).OfType<FindBTPrinter>().Any())
            {
                if (WorkItemRunner.Find<Label>(form, "lblStatus").Text != "Done.") return false;
                devices = string.Join(",", WorkItemRunner.Find<ListBox>(form, "lstDevices").Items.Cast<object>());
            }
            return WorkItemRunner.Fill(form);
        }

        // Picks the item the driver chooses from an auto-complete box's list.
        private static void Choose(AutoCompleteTextBox box, string display) =>
            typeof(AutoCompleteTextBox).GetMethod("OnSelected", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(box, new object[] { box.AutoCompleteItems.First(i => i.Display == display) });

        // Adds a product line on the grid (Add New), chooses the product and quantity, then Next.
        private static bool AddProductLine(Form form)
        {
            var grid = WorkItemRunner.Find<XmlDataGridControl>(form);
            // Add appends a row, so the last row of the DataTable is the new one that gets the
            // product guid and quantity 3.
            grid.btnAdd.PerformClick();
            grid.DataTable.Rows[grid.DataTable.Rows.Count - 1]["ProductGuid"] = new Guid("44444444-0000-4000-8000-000000000001");
            grid.DataTable.Rows[grid.DataTable.Rows.Count - 1]["Quantity"] = 3;
            return WorkItemRunner.Fill(form);
        }

        /// <summary>
        /// Shared by stock take, collect and deliver, which differ only in the Modifier they must
        /// store: 0, 1 and -1. Exactly one matching row for customer C001 is required.
        /// </summary>
        private static void AssertProductLine(string item, int modifier)
        {
            var r = WorkItemRunner.Run(new Guid("22222222-0000-4000-8000-000000000" + item), AddProductLine);
            r.AssertCompleted("ProductEntries");
            Assert.Equal(1, DataAccess.ExecuteScalar<int>("SELECT count(*) FROM ProductEntries WHERE WorkItemGuid = '22222222-0000-4000-8000-000000000" + item
                + "' AND ProductGuid = '44444444-0000-4000-8000-000000000001' AND Quantity = 3 AND Modifier = " + modifier + " AND CustomerID = 'C001'"));
        }

        // Taps the boxes of the check box list (a tap sets CheckState), then Next.
        private static Func<Form, bool> Tap(CheckState state, params string[] texts) => form =>
        {
            // Matches boxes by text prefix and sets CheckState on each one. Boxes whose text
            // matches none of the prefixes are left alone.
            WorkItemRunner.Descendants(form).OfType<CheckBoxListItem>().Where(c => texts.Any(t => c.Text.StartsWith(t))).ToList().ForEach(c => c.CheckState = state);
            return WorkItemRunner.Fill(form);
        };

        [Fact]
        public void PrintCustomerVisitNotePrintsTheDeliveryNotes()
        {
            // Prints two delivery notes and the customer line for item 030; NextWhenPrinted moves
            // past the printer screen once printing is done.
            string printed = Printed("030", NextWhenPrinted, out var r);
            r.AssertCompleted();
            Assert.Contains("DELIVERY NOTE INV-5001_d", printed);
            Assert.Contains("DELIVERY NOTE INV-5002_d", printed);
            Assert.Contains("Customer: Acme Retail", printed);
        }

        [Fact]
        public void PrintPickupDropoffAssistancePrintsTheMembersNote()
        {
            string printed = Printed("067", NextWhenPrinted, out var r);
            r.AssertCompleted();
            Assert.Contains("ROADSIDE ASSISTANCE VR-0001", printed);
            Assert.Contains("Member: Pieter Naidoo", printed);
        }

        [Fact]
        public void PrinterSearchFindsThePrinter()
        {
            devices = null;
            Printed("138", NextWhenPrinted, out var r);
            r.AssertCompleted();
            // The search must list exactly the one device given in ZENROLIN_BT_DEVICES, shown by
            // its name.
            Assert.Equal("PR3 Printer", devices);
        }

        [Fact]
        public void PickListPrintsTheProductsFromItsMenu()
        {
            string printed = Printed("023", form =>
            {
                // Print lives under the first top-level menu and is clicked before Fill moves on.
                form.Menu.MenuItems[0].MenuItems.Cast<MenuItem>().First(m => m.Text == "&Print").PerformClick();
                return WorkItemRunner.Fill(form);
            }, out var r);
            r.AssertCompleted();
            Assert.Contains("Pick list", printed);
            Assert.Contains("Small parcel", printed);
        }

        [Fact]
        public void StockTakeAddsAProductLine() => AssertProductLine("145", 0);

        [Fact]
        public void CollectProductsAddsAProductLine() => AssertProductLine("039", 1);

        [Fact]
        public void DeliverProductsAddsAProductLine() => AssertProductLine("033", -1);

        [Fact]
        public void CustomerContactsAddsAContact()
        {
            var r = WorkItemRunner.Run(Item(40), form =>
            {
                Choose(WorkItemRunner.Find<SmartFilterAutoCompleteTextBox>(form), "Bongani Motors");
                var grid = WorkItemRunner.Find<XmlDataGridControl>(form);
                grid.btnAdd.PerformClick();
                grid.DataTable.Rows[grid.DataTable.Rows.Count - 1]["ContactName"] = "Sipho Ndlovu";
                grid.DataTable.Rows[grid.DataTable.Rows.Count - 1]["ContactNumber"] = "+27215550123";
                return WorkItemRunner.Fill(form);
            });
            r.AssertCompleted("Contacts");
            Assert.Equal(1, DataAccess.ExecuteScalar<int>("SELECT count(*) FROM Contacts WHERE CustomerID = 'C002' AND ContactName = 'Sipho Ndlovu' AND ContactNumber = '+27215550123'"));
        }

        [Fact]
        public void WeighbridgeTicketIsReadAndStored()
        {
            // YesNoAnswer is shared by all tests. It is set to No to decline the trip prompt and
            // put back to Yes in finally.
            TestHost.YesNoAnswer = DialogResult.No; // "Create new Trip?"
            try
            {
                var r = WorkItemRunner.Run(Item(46), form =>
                {
                    // The ticket is a dash-separated line. The test expects NettMass 35560, its
                    // last field, to be stored for item 046.
                    WorkItemRunner.Find<BarcodeScannerTextBox>(form).Text = "10301-CA123456-SWIFT PARCELS-20580-2026/01/01 10:00-56140-2026/01/01 11:00-35560";
                    return WorkItemRunner.Fill(form);
                });
                r.AssertCompleted();
                Assert.Contains("Create new Trip?", r.Messages);
                Assert.Contains("Weighbridges", r.Changed);
                Assert.Equal(35560, DataAccess.ExecuteScalar<int>("SELECT NettMass FROM Weighbridges WHERE WorkItemGuid = '22222222-0000-4000-8000-000000000046'"));
            }
            finally
            {
                TestHost.YesNoAnswer = DialogResult.Yes;
            }
        }

        [Fact]
        public void SygicNavigationStartsTheNavigatorAndCompletes()
        {
            string navigator = Path.GetTempFileName();
            // The navigator is a shell script that sleeps 2 s, made executable with chmod and set
            // as SygicNavExecutable. ZENROLIN_GPS gives the position.
            File.WriteAllText(navigator, "#!/bin/sh\nsleep 2\n");
            System.Diagnostics.Process.Start("chmod", "+x " + navigator).WaitForExit();
            Environment.SetEnvironmentVariable("ZENROLIN_GPS", "-33.9249,18.4241");
            try
            {
                // No callback: the item must reach status 5 by itself, with no errors and no
                // messages.
                var r = WorkItemRunner.Run(Item(61), null, new KeyValuePair<string, string>("SygicNavExecutable", navigator));
                Assert.True(r.Status == 5 && r.Errors.Count == 0 && r.Messages.Count == 0, r.ToString());
            }
            finally
            {
                Environment.SetEnvironmentVariable("ZENROLIN_GPS", null);
                File.Delete(navigator);
            }
        }

        [Fact]
        public void LookupItemMultiSelectStoresTheTickedItems()
        {
            // Ticks two items by prefix; exactly two Checked rows must then be stored in that
            // group.
            var r = WorkItemRunner.Run(Item(92), Tap(CheckState.Checked, "Warning triangle", "Reflective vest"));
            r.AssertCompleted();
            Assert.Equal(2, DataAccess.ExecuteScalar<int>("SELECT count(*) FROM WorkItemLookupItems WHERE GroupName = 'SafetyEquipment' AND Checked = 1"));
            Assert.Contains("WorkItemLookupItems", r.Changed);
        }

        [Fact]
        public void GenericMultiSelectCompletesOnlyWithEverySpareOnBoard()
        {
            int taps = 0;
            // The first call unticks the spare and returns the negation of Fill's result. The
            // second call ticks it and returns Fill's result. Exactly one "Missing Spare" message
            // is expected over the whole run.
            var r = WorkItemRunner.Run(Item(111), form =>
                taps++ == 0 ? !Tap(CheckState.Unchecked, "Battery 652")(form) : Tap(CheckState.Checked, "Battery 652")(form));
            r.AssertCompleted();
            Assert.Equal(new[] { "Missing Spare" }, r.Messages);
        }

        /// <summary>The user of Select customer: types part of the name and takes the first suggestion (Down, Enter).</summary>
        internal static bool ChooseAcme(Form form)
        {
            // Focuses the box, types a partial name, and feeds Down then Enter to the non-public
            // OnKeyDown through reflection before calling Next. It always returns true.
            var name = WorkItemRunner.Find<AutoCompleteTextBox>(form);
            name.Focus();
            name.Text = "Acme";
            foreach (Keys key in new[] { Keys.Down, Keys.Enter })
                typeof(AutoCompleteTextBox).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(name, new object[] { new KeyEventArgs(key) });
            ((IWorkItemForm)form).Next();
            return true;
        }

        [Fact]
        public void SelectCustomerStartsTheVisitOfTheChosenCustomer()
        {
            // A new visit on trip TRP-0001: the driver types part of the name and takes the
            // first suggestion (Down, Enter).
            var r = WorkItemRunner.Run(Item(7001), ChooseAcme);
            // The visit row is keyed by item 7000's guid, not by the Select customer item 7001
            // that was run.
            r.AssertCompleted("CustomerVisits");
            Assert.Equal("C001", DataAccess.ExecuteScalarParams<string>("SELECT CustomerID FROM CustomerVisits WHERE WorkItemGuid = @WorkItemGuid",
                new SqlCeParameter("WorkItemGuid", Item(7000))));
        }

        [Fact]
        public void SelectCustomerConfirmsTheVisitsCustomer()
        {
            // Its parent (Bongani Motors) already has its customer visit CV-1002: the screen shows
            // that customer read-only instead of a list to choose from, and nothing is written.
            string shown = null;
            var r = WorkItemRunner.Run(Item(35), form =>
            {
                // txtName is read before Fill, to see which customer the screen shows.
                shown = WorkItemRunner.Find<TextBox>(form, "txtName").Text;
                return WorkItemRunner.Fill(form);
            });
            r.AssertCompleted();
            Assert.Equal("Bongani Motors", shown);
            // Completion must not list CustomerVisits among the changed tables, since the visit
            // already has its customer.
            Assert.DoesNotContain("CustomerVisits", r.Changed);
        }
    }
}
