/*
 * Shows a read-only grid of the documents recorded under a customer visit. The IDataTable members
 * supply the data: DataTable loads barcode and status for each CustomerVisitDocuments row whose
 * work item is a child of this one, and caches the result after the first load. BeforeDialog moves
 * the grid to the top, hides its add and delete buttons and disables it.
 */
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls;
using System.Data;

namespace ZenroLin.Mobile.WorkItems {
    [WorkItemType(ZenroLin.Shared.Enums.enumWorkItemTypes.CustomerVisitSummaryDynamicFormWorkItem)]
    public class CustomerVisitSummaryDynamicFormWorkItem : DynamicFormWorkItem, IDataTable
    {
        private XmlDataGridControl grid;
        private DataTable dataTable;

        public override string TableName
        {
            get
            {
                return "CustomerVisits";
            }
        }

        public CustomerVisitSummaryDynamicFormWorkItem()
        {
            SelfPersist = false;

            XmlForm = "ZenroLin.Mobile.WorkItems.CustomerVisit.CustomerVisitSummaryDynamicFormWorkItem.xml";
        }

        public override void BeforeDialog()
        {
            base.BeforeDialog();
            // A null result, from a missing control or one that is not a grid, skips the layout
            // changes.
            this.grid = this.xmlRenderControl.Controls.Find("CustomerVisitDocuments") as XmlDataGridControl;
            if (grid != null)
            {
                this.grid.dataGrid1.Top = grid.btnAdd.Top;
                
                this.grid.dataGrid1.Location = new System.Drawing.Point(0, 0);
                this.grid.btnAdd.Visible = false;
                this.grid.btnDelete.Visible = false;
                this.grid.dataGrid1.Enabled = false;
            }
        }

        #region IDataTable Members

        public DataTable DataTable
        {
            get
            {
                // The table is loaded only on first access; later calls return the same table, so
                // database changes made after that are not seen.
                if (dataTable == null)
                {
                    dataTable =
                        Core.DataAccess.ExecuteDataTable(
@"select 
doc.DocumentBarcode,
doc.DocumentStatusCode
FROM CustomerVisitDocuments doc
	INNER JOIN WorkItems wi
		ON wi.WorkItemGuid = doc.WorkItemGuid
		AND wi.ParentWorkItemGuid = @WorkItemGuid", 
                        new System.Data.SqlServerCe.SqlCeParameter("WorkItemGuid", this.PersistanceGuid));

                    // The barcode is the key only when it is unique and present among the child
                    // documents.
                    try
                    {
                        dataTable.PrimaryKey = new DataColumn[] { dataTable.Columns[0] };
                    }
                    catch (System.ArgumentException)
                    {
                    }
                    catch (DataException)
                    {
                        // Either exception leaves the table without a primary key, and the rows
                        // stay usable.
                        dataTable.PrimaryKey = null;
                    }

                    // The name matches the grid control looked up in BeforeDialog.
                    this.dataTable.TableName = "CustomerVisitDocuments";
                }

                return dataTable;
            }
        }

        /// <summary>
        /// Returns no row; the grid's add button is hidden in BeforeDialog.
        /// </summary>
        public DataRow NewRow()
        {
            return null;
        }

        #endregion
    }
}
