/*
 * Holds one work item's product entries in a DataTable that is loaded lazily from ProductEntries
 * by WorkItemGuid. NewRow appends a default entry. Save writes every row back with the form's
 * CustomerID, then drops the cached table, so the next DataTable access reloads it from the
 * database. Subclasses change only the form and Modifier.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using ZenroLin.Shared.Enums;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;
namespace ZenroLin.Mobile.WorkItems
{
	[WorkItemType(enumWorkItemTypes.StockTakeProducts)]
	public class StockTakeProductsWorkItem : DynamicFormWorkItem, IDataTable
	{
		public const string _XmlFormFile = "ZenroLin.Mobile.WorkItems.ProductEntries.ProductEntries.xml";
		public const string _TableName = "ProductEntries";
		public StockTakeProductsWorkItem()
		{
			XmlForm = _XmlFormFile;
			TableName = _TableName;
		}

		/// <summary>
		/// Value written into the Modifier column of each new row; subclasses override it.
		/// </summary>
		public virtual int Modifier
		{
			get
			{
				return 0;
			}
		}

		private System.Data.DataTable dataTable;
		public System.Data.DataTable DataTable
		{
			get
			{
				if (dataTable == null)
				{
					dataTable = DataAccess.ExecuteDataTable(@"select 
ProductEntryGuid,
ProductGuid,
Quantity,
Modifier,
Comment,
ReferenceNumber,
WorkItemGuid,
CustomerID
FROM ProductEntries
WHERE WorkItemGuid = @WorkItemGuid", new SqlCeParameter("WorkItemGuid", WorkItemGuid));

					// The first column, ProductEntryGuid, becomes the key, so adding a row with a
					// repeated guid throws.
					dataTable.PrimaryKey = new System.Data.DataColumn[] { dataTable.Columns[0] };
					dataTable.TableName = _TableName;
				}
				return dataTable;
			}
		}

		public DataRow NewRow()
		{
			try
			{
				// Values follow the select's column order: a new entry guid, an empty product,
				// quantity 1, the current Modifier, a blank comment and reference, this work item,
				// and no customer until Save. Any failure is handled and yields null.
				return DataTable.Rows.Add(Guid.NewGuid(),
				                   Guid.Empty,
				                   1, // Quantity
				                   Modifier,
				                   "", // Comment
				                   "", // ReferenceNumber
				                   WorkItemGuid,
				                   null
				                   );
			}
			catch (Exception exc)
			{
				exc.HandleException();
				return null;
			}
		}

		public override void Save()
		{
			try
			{
            if (wi != null)
            {
               // One CustomerID read from the form is copied onto every row before it is saved, so
               // all entries of the item share one customer.
               object tempCustomerID = xmlRenderControl.Values["CustomerID"];
               foreach (DataRow row in DataTable.Rows)
               {
                  row.SetField("CustomerID", tempCustomerID);

                  DataAccess.SaveWorkItemData("ProductEntryGuid", row);
               }
            }
			}
			catch (Exception exc)
			{
				exc.HandleException(true);
				MessageBox.Show(string.Format("Save Failed: {0}. Please recomplete the form and try again.", exc));
			}
			finally
			{
				// The cache is cleared even when saving fails, so unsaved rows are discarded and
				// the next access reloads from the database.
				try
				{
					if (dataTable != null)
					{
						dataTable.Dispose();
						dataTable = null;
					}
				}
				catch
				{
				}
			}
		}
	}
}
