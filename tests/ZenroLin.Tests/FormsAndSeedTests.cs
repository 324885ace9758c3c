/*
 * Runs seeded work items through WorkItemRunner.Run and checks what their screens show and what
 * they write to the local database or the server store. Each callback given to Run receives the
 * open work item form, reads or sets its controls, and returns either WorkItemRunner.Fill's result
 * or false. AssertCompleted then names the table expected to receive the item's data. Screens that
 * open outside Run, such as the device acceptance shown at login or an item started from the
 * controller, are handled by FillScreens, a timer that fills every visible work item form until it
 * is disposed.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static ZenroLin.Tests.WorkItemRunner;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Tests
{
    // The seeded items and the forms the project added, run from the work list (WorkItemRunner).
    public class FormsAndSeedTests
    {
        [Fact]
        public void DeliverySummaryGridShowsTheVisitsDocuments()
        {
            string shown = null;
            var r = WorkItemRunner.Run(Item(27), form =>
            {
                // The grid's first table style gives the shown columns. Without one, the text "no
                // columns" makes the assertion fail with a readable value.
                var grid = WorkItemRunner.Find<XmlDataGridControl>(form);
                var style = grid.dataGrid1.TableStyles.Cast<DataGridTableStyle>().FirstOrDefault();
                // The result reads as the column names, a colon, then each row's DocumentBarcode,
                // so one string comparison checks both the columns and the rows.
                shown = style == null ? "no columns" : string.Join(",", style.GridColumnStyles.Cast<DataGridColumnStyle>().Select(c => c.MappingName))
                    + ": " + string.Join(",", ((DataTable)grid.dataGrid1.DataSource).Rows.Cast<DataRow>().Select(d => d["DocumentBarcode"]));
                return WorkItemRunner.Fill(form);
            });
            r.AssertCompleted();
            Assert.Equal("DocumentBarcode,DocumentStatusCode: INV-5001,INV-5002", shown);
        }

        /// <summary>
        /// A new GUID makes the scanner file name unique to this loading of the class.
        /// </summary>
        private static readonly string scannerInput = Path.Combine(Path.GetTempPath(), "zenrolin-scan-" + Guid.NewGuid() + ".txt");

        [Fact]
        public void ContactApprovalAsksForApprovalAtTheScannedGate()
        {
            // Appending an empty string creates the file if it is missing and leaves any existing
            // lines untouched.
            File.AppendAllText(scannerInput, "");
            // The previous value is kept so that the finally can put it back.
            string old = Environment.GetEnvironmentVariable("ZENROLIN_SCANNER_INPUT");
            Environment.SetEnvironmentVariable("ZENROLIN_SCANNER_INPUT", scannerInput);
            // Counts the member's cases on the server beforehand; exactly one more is expected
            // afterwards.
            int cases = Convert.ToInt32(TestHost.ServerStore("SELECT count(*) FROM __Cases WHERE MembershipNumber = '0001'"));
            Rectangle app = Rectangle.Empty, phone = Rectangle.Empty;
            WorkItemRunner.Result r;
            try
            {
                r = WorkItemRunner.Run(Item(41), form =>
                {
                    // The empty rectangle marks the first call, so the buttons are measured and
                    // the scan is written only once, however often the callback runs.
                    if (app.IsEmpty)
                    {
                        app = WorkItemRunner.Find<ImageButton>(form, "App-Auth").Bounds;
                        phone = WorkItemRunner.Find<ImageButton>(form, "Phone-Auth").Bounds;
                        // The scan is written after both buttons' bounds are read, so the overlap
                        // check sees the screen as it was before the scan.
                        File.AppendAllLines(scannerInput, new[] { "0001" }); // the Main Gate: app approval starts, the case opens
                    }
                    return false;
                });
            }
            finally { Environment.SetEnvironmentVariable("ZENROLIN_SCANNER_INPUT", old); }
            r.AssertCompleted("CustomerVisits");
            Assert.Equal(cases + 1, Convert.ToInt32(TestHost.ServerStore("SELECT count(*) FROM __Cases WHERE MembershipNumber = '0001'")));
            // The two approval buttons must not overlap on screen.
            Assert.False(app.IntersectsWith(phone), app + " covers " + phone);
        }

        [Fact]
        public void MemberDetailsSavesWhatIsTyped()
        {
            var r = WorkItemRunner.Run(Item(71), form =>
            {
                var details = WorkItemRunner.Find<CustomerDetailControl>(form);
                // The fields are set through the control's properties before Fill completes the
                // screen and taps Next.
                details.FirstName = "Piet";
                details.ContactTel = "+27825550199";
                return WorkItemRunner.Fill(form);
            });
            r.AssertCompleted("VehicleRecoveries");
            // Reads the two fields back from the stored recovery row, joined by one space.
            Assert.Equal("Piet +27825550199", DataAccess.ExecuteScalar<string>("SELECT FirstName + ' ' + ContactTel FROM VehicleRecoveries WHERE VehicleRecoveryID = 'VR-0001'"));
        }

        /// <summary>A user who fills each work item screen that opens and taps Next (WorkItemRunner.Fill),
        /// for screens opened outside WorkItemRunner.Run.</summary>
        private static IDisposable FillScreens() => new System.Threading.Timer(_ =>
        {
            // The timer first fires after 500 ms and then every second; disposing the returned
            // object stops it.
            try
            {
                // ToArray copies the open-form list before use. BeginInvoke runs Fill on each
                // form's own UI thread, and the check inside skips a form that was closed or
                // hidden before the call ran.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f is IWorkItemForm && f.Visible).ToArray())
                    f.BeginInvoke(new Action(() => { if (!f.IsDisposed && f.Visible) WorkItemRunner.Fill(f); }));
            }
            catch (Exception) { } // a form closed meanwhile
        }, null, 500, 1000);

        [Fact]
        public void WithTheAcceptanceTemplateSetTheLoginAsksForTheDevicesAcceptance()
        {
            // Clearing driver1's last acceptance date on the server, then marking the database
            // changed, means the next login asks for a fresh acceptance.
            TestHost.ServerStore("UPDATE Users SET LastDeviceAcceptanceDate = NULL WHERE UserGuid = @p0", TestHost.Driver1.ToString());
            TestHost.DatabaseChanged();
            TestHost.LoggedInDriver1();
            var login = TestHost.LoginForm();
            var user = FillScreens(); // signs the acceptance screen, Next
            try
            {
                // The acceptance template setting applies only while the login is clicked; the
                // work item counted below belongs to that template.
                using (TestHost.Setting("DeviceAcceptanceTemplateGuid", "77777777-0000-4000-8000-0000000000da"))
                {
                    login.Show();
                    login.Controls["txtUserName"].Text = "driver1";
                    login.Controls["txtPassword"].Text = "pass1";
                    login.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Login").PerformClick();
                }
                // The login got through to a visible main menu.
                Assert.Contains(StyledForm.GetStaticReferences(typeof(MainMenuForm)), f => !f.IsDisposed && f.Visible);
                // Exactly one work item of the acceptance template item is signed and has status
                // 5.
                Assert.Equal(1, DataAccess.ExecuteScalar<int>(@"SELECT count(*) FROM WorkItems w INNER JOIN Signatures s ON s.WorkItemGuid = w.WorkItemGuid
                    WHERE w.WorkItemTemplateItemGuid = '78787878-0000-4000-8000-0000000000da' AND w.WorkItemStatusID = 5"));
            }
            finally
            {
                // Stops the filling timer before the session ends, so it does not touch the forms
                // of later tests.
                user.Dispose();
                TestHost.EndSession(login);
                TestHost.DatabaseChanged();
            }
        }

        [Fact]
        public void CreateVisitDocumentsMakesOneLinkedWorkItemPerDocument()
        {
            WorkItemRunner.Run(Item(146)).AssertCompleted("CustomerVisitDocuments");
            // what it creates goes beside it, under Device tools
            var made = DataAccess.ExecuteObjectArrayList(@"SELECT w.WorkItemName, d.DocumentID FROM WorkItems w LEFT JOIN CustomerVisitDocuments d ON d.WorkItemGuid = w.WorkItemGuid
                WHERE w.ParentWorkItemGuid = '22222222-0000-4000-8000-000000000130' AND w.WorkItemTypeID = 41");
            // There must be one made item per document row. The counts have to match, and the LEFT
            // JOIN makes an item without a document fail the name check below.
            Assert.Equal(DataAccess.ExecuteScalar<int>("SELECT count(*) FROM CustomerVisitDocuments"), made.Count);
            // Each made item's name must equal its document's DocumentID.
            Assert.All(made, m => Assert.Equal(m[0], m[1]));
        }

        [Fact]
        public void TheCollectionDocumentOfANewVisitOpensOnTheProductsToCollect()
        {
            // Acme Retail, as SelectCustomerStartsTheVisitOfTheChosenCustomer chooses it
            WorkItemRunner.Run(Item(7001), WorkItemOutputsTests.ChooseAcme).AssertCompleted("CustomerVisits");
            // the visit's new document, tapped in the work list: trip, visit, document
            var document = DataAccess.ExecuteScalar<Guid>("SELECT WorkItemGuid FROM WorkItems WHERE ParentWorkItemGuid = '" + Item(7000) + "' AND WorkItemTypeID = 106");
            // Reloads the list from the top, then selects the trip, the visit and its document in
            // turn by GUID.
            WIController.Current.Reload(null, true, false, Guid.Empty);
            foreach (Guid row in new[] { TestHost.Trip, Item(7000), document })
            {
                // The trip is in the top level, so Down is taken only before the visit and the
                // document.
                if (row != TestHost.Trip) WIController.Current.Down();
                WorkItemsData list = WIController.Current.CurrentWorkItemsData;
                list.SetCurrentWorkItemDataIndex(list.WorkItems.FindIndex(w => w.WorkItemGuid == row), 0);
            }
            // The document must open as the product-collection work item, which is checked by its
            // full type name.
            Assert.Equal("ZenroLin.Mobile.WorkItems.CollectProductsWorkItem", WIController.Current.CurrentWorkItem.GetType().FullName);
            using (FillScreens()) WIController.Current.Work(); // the customer, no products yet, Next
            // After Work, the document's local status must be 5, the same value asserted for the
            // acceptance item.
            Assert.Equal(5, TestHost.LocalStatus(document));
        }
    }
}
