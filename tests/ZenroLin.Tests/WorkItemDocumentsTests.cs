using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static ZenroLin.Tests.WorkItemRunner;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Tests
{
    public class WorkItemDocumentsTests
    {
        /// <summary>Signs the signature pad and name box in view (the first of each not yet filled).</summary>
        private static void Sign(Control owner)
        {
            foreach (Control c in WorkItemRunner.Descendants(owner))
            {
                if (c is DrawControl pad && !pad.HasValue) pad.Load(new[] { new[] { new Point(5, 5), new Point(40, 30), new Point(80, 10) } });
                else if (c is TextBox box && c.Name == "SignatureBy" && box.Text == "") box.Text = "John Petersen";
            }
        }

        // What the barcode reader reads: lines appended to this file while the screen shows (the
        // reader stand-in follows the file it first opened, and drops reads nobody listens to).
        private static readonly string scannerInput = Path.Combine(Path.GetTempPath(), "zenrolin-scan-" + Guid.NewGuid() + ".txt");

        private static WorkItemRunner.Result RunScanning(int item, Func<Form, bool> user)
        {
            File.AppendAllText(scannerInput, "");
            string old = Environment.GetEnvironmentVariable("ZENROLIN_SCANNER_INPUT");
            Environment.SetEnvironmentVariable("ZENROLIN_SCANNER_INPUT", scannerInput);
            try { return WorkItemRunner.Run(Item(item), user); }
            finally { Environment.SetEnvironmentVariable("ZENROLIN_SCANNER_INPUT", old); }
        }

        private static void Scan(params string[] codes) => File.AppendAllLines(scannerInput, codes);

        /// <summary>Taps the entry of the list's context menu.</summary>
        private static void Menu(Control list, string text) =>
            list.ContextMenu.MenuItems.Cast<MenuItem>().First(m => m.Text == text).PerformClick();

        /// <summary>Ticks every box of the screen's check list, then Next.</summary>
        private static bool TickAll(Form form)
        {
            // as a tap does (Mono's Checked setter, unlike a tap, raises no CheckStateChanged)
            foreach (var box in WorkItemRunner.Descendants(form).OfType<CheckBoxListItem>()) box.CheckState = CheckState.Checked;
            ((IWorkItemForm)form).Next();
            return true;
        }

        [Fact]
        public void DeliverDocumentsDeliversEachDocumentAndSigns()
        {
            bool doneUnsigned = true;
            var r = WorkItemRunner.Run(Item(24), form =>
            {
                var list = WorkItemRunner.Find<ListView>(form, "lstDocuments");
                var documents = WorkItemRunner.Find<DeliverDocumentsControl>(form);
                foreach (ListViewItem document in list.Items) // each delivered, its signature cancelled
                {
                    document.Selected = true;
                    Menu(list, "Deliver");
                    typeof(DeliverDocumentsControl).GetMethod("btnSignatureCancel_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(documents, new object[] { null, EventArgs.Empty });
                }
                doneUnsigned = documents.IsCompleted();
                for (int i = 0; i < list.Items.Count && !form.IsDisposed; i++) // INV-5001, INV-5002
                {
                    list.Items[i].Selected = true;
                    Menu(list, "Deliver");
                    ((IWorkItemForm)form).Next(); // Details, then the signature
                    Sign(form);
                    ((IWorkItemForm)form).Next(); // the last signature closes the screen
                }
                return true;
            });
            r.AssertCompleted("Signatures", "CustomerVisitDocuments");
            Assert.False(doneUnsigned);
        }

        [Fact]
        public void DeliverDocumentsAndParcelsDeliversAllParcelsAndSigns()
        {
            var r = WorkItemRunner.Run(Item(5), form =>
            {
                var documents = WorkItemRunner.Find<ListView>(form, "lstDocuments");
                for (int i = 0; i < documents.Items.Count; i++)
                {
                    documents.Items[i].Selected = true;
                    Menu(documents, "Deliver");
                    Menu(WorkItemRunner.Find<ListView>(form, "lstParcels"), "Deliver All");
                }
                Menu(documents, "Sign");
                Sign(form);
                ((IWorkItemForm)form).Next(); // signs the delivered documents
                ((IWorkItemForm)form).Next();
                return true;
            });
            r.AssertCompleted("Signatures", "CustomerVisitDocumentProducts");
        }

        [Fact]
        public void CollectDocumentsAndParcelsCollectsAllParcels()
        {
            var r = WorkItemRunner.Run(Item(10), form =>
            {
                // WB-7001, the only document, opens by itself on its parcels
                Menu(WorkItemRunner.Find<ListView>(form, "lstParcels"), "Select All");
                ((IWorkItemForm)form).Next();
                return true;
            });
            r.AssertCompleted("CustomerVisitDocumentProducts");
        }

        [Fact]
        public void ReviewDocumentsAcceptsAndSignsEachDocument()
        {
            var r = WorkItemRunner.Run(Item(25), form =>
            {
                var list = WorkItemRunner.Find<ListView>(form, "lstDocuments");
                foreach (ListViewItem item in list.Items)
                {
                    item.Selected = true;
                    Menu(list, "Accept");
                    Sign(form);
                    WorkItemRunner.Find<Button>(form, "btnOK").PerformClick();
                }
                ((IWorkItemForm)form).Next();
                return true;
            });
            r.AssertCompleted("Signatures", "CustomerVisitDocuments");
        }

        [Fact]
        public void ScanOffloadProductsScansEveryCarton()
        {
            bool scanned = false;
            var r = RunScanning(26, form =>
            {
                var products = WorkItemRunner.Find<ListView>(form, "lstProducts");
                if (!scanned) Scan("PARCEL-S", "PARCEL-L", "PARCEL-S"); // INV-5001's two cartons, INV-5002's one
                scanned = true;
                if (!products.Items[0].Checked || !products.Items[1].Checked) return false;
                // a scan marks the first carton of its code only: INV-5002's PARCEL-S is ticked by hand
                products.Items[2].Checked = true;
                ((IWorkItemForm)form).Next();
                return true;
            });
            r.AssertCompleted("CustomerVisitDocumentProducts");
            // each carton's own count, not its document's (INV-5001 has two)
            Assert.Equal(1, DataAccess.ExecuteScalar<int>("SELECT QuantityDelivered FROM CustomerVisitDocumentProducts WHERE DocumentID = 'INV-5001_d' AND ProductCode = 'PARCEL-L'"));
        }

        [Fact]
        public void LoadDocumentsAndParcelsLoadsAllParcels()
        {
            var r = WorkItemRunner.Run(Item(16), form =>
            {
                // LD-0001-1, the only document, opens by itself on its parcels
                Menu(WorkItemRunner.Find<ListView>(form, "lstParcels"), "Select All");
                ((IWorkItemForm)form).Next();
                return true;
            });
            r.AssertCompleted("CustomerVisitDocumentProducts");
        }
    
        [Fact]
        public void CheckInvoicesChecksEveryInvoice()
        {
            var r = WorkItemRunner.Run(Item(45), TickAll);
            r.AssertCompleted("WorkItemLookupItems");
        }

        [Fact]
        public void GenericAbsentItemCheckFindsEveryItemPresent()
        {
            var r = WorkItemRunner.Run(Item(112), form =>
            {
                var items = WorkItemRunner.Find<ListView>(form, "lstItems");
                foreach (ListViewItem item in items.Items)
                {
                    item.Selected = true;
                    Menu(items, "Select"); // the jump starter and the tow rope are on board
                    item.Selected = false;
                }
                ((IWorkItemForm)form).Next();
                return true;
            });
            r.AssertCompleted("BootStock");
        }

        [Fact]
        public void CheckingItemsSummaryIsTickedComplete()
        {
            var r = WorkItemRunner.Run(Item(91), form =>
            {
                // no checking item answered against the ideal: "Is Safe.", ticked Complete
                WorkItemRunner.Find<CheckBox>(form, "Bit1").CheckState = CheckState.Checked;
                ((IWorkItemForm)form).Next();
                return true;
            });
            r.AssertCompleted("WorkItemValues");
        }

        [Fact]
        public void ScanItemsInKeepsTheScannedCodes()
        {
            bool scanned = false;
            var r = RunScanning(132, form =>
            {
                if (!scanned) Scan("6001234000011", "6001234000028"); // a small and a large parcel
                scanned = true;
                if (WorkItemRunner.Find<ListView>(form, "listView1").Items.Count < 2) return false;
                ((IWorkItemForm)form).Next();
                return true;
            });
            r.AssertCompleted("ScanItems");
        }
    }
}
