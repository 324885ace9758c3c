using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static ZenroLin.Tests.WorkItemRunner;
using ZenroLin.Mobile.Controls;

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
    }
}
