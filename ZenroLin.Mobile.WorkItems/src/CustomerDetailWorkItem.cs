using System;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.WorkItems
{
	/// <summary>
	/// CustomerDetail work item
	/// </summary>
	[WorkItemType(ZenroLin.Shared.Enums.enumWorkItemTypes.CustomerDetail)]
	public class CustomerDetailWorkItem : WorkItemBase
	{
		/// <summary>
		/// The work item associated with the control
		/// </summary>
		private WorkItemForm<CustomerDetailControl> wiForm = default(WorkItemForm<CustomerDetailControl>);

		/// <summary>
		/// Gets or sets the type controls.
		/// </summary>
		/// <value>
		/// The type controls.
		/// </value>
		private CustomerDetailControl TypedMainControl { get; set; }

		/// <summary>
		/// Gets or sets the name of the table.
		/// </summary>
		/// <value>
		/// The name of the table.
		/// </value>
		public override string TableName { get { return "VehicleRecoveries"; } set { } }

		/// <summary>
		/// Saves this instance.
		/// </summary>
		public override void Save()
		{
			try
			{
				// Free-text fields are quote-escaped because the update is built with
				// string.Format; the row is keyed by the parent work item.
				DataAccess.ExecuteNonQuery(string.Format(
					QueryHelper.ClientDetail_Update,
					new object[] {
								this.TableName,
								this.ParentWorkItemGuid,
								EscapeSql(this.TypedMainControl.FirstName),
								EscapeSql(this.TypedMainControl.Surname),
								EscapeSql(this.TypedMainControl.Address),
								EscapeSql(this.TypedMainControl.ContactTel),
							}));
				// The form is disposed only after a successful update; if the update fails the
				// form is kept.
				this.wiForm.Dispose();
				this.wiForm = null;
			}
			catch (Exception ex)
			{
				ZenroLin.Mobile.Core.MessageBox.Show(string.Format("Save Failed: {0}. Please recomplete the form and try again.", ex));
				ExceptionHandling.HandleException(ex);
			}
		}
		/// <summary>
		/// Escapes a value for use inside a quoted SQL string literal.
		/// </summary>
		private static string EscapeSql(string value)
		{
			// Doubling single quotes keeps a value inside its quoted SQL literal; null passes
			// through unchanged.
			return value == null ? null : value.Replace("'", "''");
		}
		public override void Delete()
		{
		}
		/// <summary>
		/// Internal work item entry point.
		/// </summary>
		protected override void DoWork()
		{
			wiForm = WorkItemForm.ShowControl<CustomerDetailControl>(this, new CustomerDetailControl(), false);

			// The fields show the row Save updates, the one keyed by the parent work item.
			bool hasdata = DataAccess.ExecuteScalar<bool>(string.Format(QueryHelper.HasData, this.TableName, this.ParentWorkItemGuid));

			if (hasdata)
			{
				var data = DataAccess.ExecuteObjectArrayList(
						string.Format(QueryHelper.CustomerDetailSelect,
							this.TableName,
							this.ParentWorkItemGuid));

				// Column order is first name, surname, address, phone; the indexing assumes at
				// least one row came back.
				wiForm.TypedMainControl.FirstName = data[0][0].ToString();
				wiForm.TypedMainControl.Surname = data[0][1].ToString();
				wiForm.TypedMainControl.Address = data[0][2].ToString();
				wiForm.TypedMainControl.ContactTel = data[0][3].ToString();
			}

			wiForm.ShowDialog();

			// The control is kept only on OK, because Save reads its fields; any other result
			// cancels the item.
			if (wiForm.DialogResult == DialogResult.OK) this.TypedMainControl = wiForm.TypedMainControl;
			else this.Cancel = true;
		}
	}
}
