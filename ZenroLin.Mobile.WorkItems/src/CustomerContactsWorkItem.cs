/*
 * Lets the user pick a customer on a dynamic form and edit that customer's contact rows in a grid.
 * BeforeDialog finds the customer picker and the contacts grid and keeps the grid locked until a
 * customer is chosen. Picking one clears the cached table, so the DataTable getter queries the
 * Contacts table again for that customer and binds the result to the grid. NewRow adds blank rows
 * with a fresh key, and Save writes every cached row before the base save, then drops the cache so
 * the next read reloads.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.CustomerContactsWorkItem)]
    public class CustomerContactsWorkItem : DynamicFormWorkItem, IDataTable
    {
        public const string _XmlFormFile = "ZenroLin.Mobile.WorkItems.Customer.CustomerContacts.xml";

        public const string c_Contacts = "Contacts";

        public SmartFilterAutoCompleteTextBox cboCustomer;
        private XmlDataGridControl grid;

        private DataTable dataTable;

        public CustomerContactsWorkItem()
            : base()
        {
            this.XmlForm = _XmlFormFile;
        }

        public string CustomerID
        {
            get
            {
                // With no picker on the form, the empty string is passed to the contacts query as
                // the customer.
                return cboCustomer == null ? "" : cboCustomer.SelectedItem.Value;
            }
        }
        
        public override void BeforeDialog()
        {
            // Controls are looked up by name, and either may be absent; each later use checks for
            // null before touching it.
            cboCustomer = xmlRenderControl.Controls.Find("Varchar1") as SmartFilterAutoCompleteTextBox;
            if(cboCustomer != null)
                cboCustomer.Selected += new EventHandler(cboCustomer_Selected);

            grid = xmlRenderControl.Controls.Find(c_Contacts) as XmlDataGridControl;
            if (grid != null)
            {
                // Rows can't be deleted from the grid, and the grid stays disabled until a
                // customer is selected.
                grid.btnDelete.Visible = false;
                grid.dataGrid1.Enabled = false;
            }

            base.BeforeDialog();
        }

        void cboCustomer_Selected(object sender, EventArgs e)
        {
            // Clearing the cache makes the next DataTable read run the query again for the newly
            // selected customer.
            dataTable = null;
            
            if (grid != null && cboCustomer.SelectedItem != null)
            {
                grid.btnAdd.Enabled = true;
                grid.dataGrid1.Enabled = true;

                // The grid's table and the inner grid's data source are set to the same cached
                // instance, so rows added through NewRow appear in the grid.
                grid.DataTable = this.DataTable;
                grid.dataGrid1.DataSource = this.DataTable;
                grid.ReloadValues();
            }
        }

        #region IDataTable Members

        public DataTable DataTable
        {
            get
            {
                // The query runs once per cache lifetime; a new customer selection or a Save
                // resets the cache.
                if (dataTable == null)
                {
                    dataTable = DataAccess.ExecuteDataTable(@"select 
                    ContactGuid,
                    CustomerID,
                    ContactName,
                    ContactNumber
                    FROM " + c_Contacts + @"
                    WHERE CustomerID = @CustomerID",
                        new SqlCeParameter("CustomerID", CustomerID));
                    // ContactGuid, the first selected column, becomes the primary key, so adding a
                    // row with a guid already in the table throws.
                    dataTable.PrimaryKey = new DataColumn[] { dataTable.Columns[0] };
                    dataTable.TableName = c_Contacts;
                }

                return dataTable;
            }
        }

        public DataRow NewRow()
        {
            try
            {
                // Values follow the select's column order: a new guid, the current customer, and
                // an empty name and number. Reading DataTable here loads it first if it isn't
                // cached.
                return DataTable.Rows.Add(new Object[]{Guid.NewGuid(),
                    CustomerID,
                    "",
                    ""});
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
                // Any failure is handled and null is returned, so callers must check the result.
                return null;
            }
        }

        public override void Save()
        {
            try
            {
                try
                {
                    // Rows are written only when wi is set, while base.Save runs either way.
                    if (this.wi != null)
                    {
                        // Every row is re-stamped with the chosen customer and written; the base
                        // save writes the form's own fields.
                        var v = xmlRenderControl.Values.ContainsKey("Varchar1") ? 
                            xmlRenderControl.Values["Varchar1"] : 
                                xmlRenderControl.Values["CustomerID"];
                        foreach (DataRow r in DataTable.Rows)
                        {
                            r.SetField("CustomerID", v);

                            // Each row is saved with ContactGuid as its key column.
                            DataAccess.SaveWorkItemData("ContactGuid", r);
                        }
                    }
                    base.Save();
                }
                catch (Exception dbex)
                {
                    // Any failure is handled and the user is told to redo the form; the finally
                    // block still discards the cached table.
                    ExceptionHandling.HandleException(dbex, true);
                    MessageBox.Show(string.Format("Save Failed: {0}. Please recomplete the form and try again.", dbex));
                }
            }
            finally
            {
                try
                {
                    // Disposing and nulling the cache after every save, whether it succeeded or
                    // failed, makes the next DataTable read query the database again; errors while
                    // disposing are ignored.
                    if (dataTable != null)
                    {
                        dataTable.Dispose();
                        dataTable = null;
                    }
                }
                catch { }
            }
        }

        #endregion
    }
}
