using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static ZenroLin.Tests.WorkItemRunner;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;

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
                var grid = WorkItemRunner.Find<XmlDataGridControl>(form);
                var style = grid.dataGrid1.TableStyles.Cast<DataGridTableStyle>().FirstOrDefault();
                shown = style == null ? "no columns" : string.Join(",", style.GridColumnStyles.Cast<DataGridColumnStyle>().Select(c => c.MappingName))
                    + ": " + string.Join(",", ((DataTable)grid.dataGrid1.DataSource).Rows.Cast<DataRow>().Select(d => d["DocumentBarcode"]));
                return WorkItemRunner.Fill(form);
            });
            r.AssertCompleted();
            Assert.Equal("DocumentBarcode,DocumentStatusCode: INV-5001,INV-5002", shown);
        }
    
        private static readonly string scannerInput = Path.Combine(Path.GetTempPath(), "zenrolin-scan-" + Guid.NewGuid() + ".txt");

        [Fact]
        public void ContactApprovalAsksForApprovalAtTheScannedGate()
        {
            File.AppendAllText(scannerInput, "");
            string old = Environment.GetEnvironmentVariable("ZENROLIN_SCANNER_INPUT");
            Environment.SetEnvironmentVariable("ZENROLIN_SCANNER_INPUT", scannerInput);
            int cases = Convert.ToInt32(TestHost.ServerStore("SELECT count(*) FROM __Cases WHERE MembershipNumber = '0001'"));
            Rectangle app = Rectangle.Empty, phone = Rectangle.Empty;
            WorkItemRunner.Result r;
            try
            {
                r = WorkItemRunner.Run(Item(41), form =>
                {
                    if (app.IsEmpty)
                    {
                        app = WorkItemRunner.Find<ImageButton>(form, "App-Auth").Bounds;
                        phone = WorkItemRunner.Find<ImageButton>(form, "Phone-Auth").Bounds;
                        File.AppendAllLines(scannerInput, new[] { "0001" }); // the Main Gate: app approval starts, the case opens
                    }
                    return false;
                });
            }
            finally { Environment.SetEnvironmentVariable("ZENROLIN_SCANNER_INPUT", old); }
            r.AssertCompleted("CustomerVisits");
            Assert.Equal(cases + 1, Convert.ToInt32(TestHost.ServerStore("SELECT count(*) FROM __Cases WHERE MembershipNumber = '0001'")));
            Assert.False(app.IntersectsWith(phone), app + " covers " + phone);
        }
    
        [Fact]
        public void MemberDetailsSavesWhatIsTyped()
        {
            var r = WorkItemRunner.Run(Item(71), form =>
            {
                var details = WorkItemRunner.Find<CustomerDetailControl>(form);
                details.FirstName = "Piet";
                details.ContactTel = "+27825550199";
                return WorkItemRunner.Fill(form);
            });
            r.AssertCompleted("VehicleRecoveries");
            Assert.Equal("Piet +27825550199", DataAccess.ExecuteScalar<string>("SELECT FirstName + ' ' + ContactTel FROM VehicleRecoveries WHERE VehicleRecoveryID = 'VR-0001'"));
        }
    }
}
