/*
 * Lists the documents attached under this work item's grandchild work items, one checkbox each
 * with its stored check state, and fails validation until every box is ticked. Save is inherited,
 * so the checks go to WorkItemLookupItems under PersistanceWorkItemGuid, the
 * "CheckInvoiceDocuments" group and the document ID as code.
 */
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Windows.Forms;
namespace ZenroLin.Mobile.WorkItems
{
  [WorkItemType(enumWorkItemTypes.CheckInvoices)]
  public class CheckInvoicesWorkItem : LookupItemMultiSelectWorkItem
  {

    public override Guid PersistanceWorkItemGuid
    {
      // The parent guid is used when set, and Load's query filters both the child work items and
      // the stored checks by this same guid, so reads and writes meet on one key.
      get { return ParentWorkItemGuid == Guid.Empty ? WorkItemGuid : ParentWorkItemGuid; }
    }

    public CheckInvoicesWorkItem() {
      GroupName = "CheckInvoiceDocuments";
    }

    public override void Load() {

      lookupCheckboxes = new CheckBoxList();

      var items = new List<IListItem>();

      // The query takes children of the key guid, then their children, then those children's
      // documents and customer names. The LEFT JOIN yields a null Checked where no check is stored
      // yet.
      var mappedItemArrayList = DataAccess.ExecuteObjectArrayList(@"select DISTINCT c.CustomerName, d.[DocumentID], d.[NumberOfPages], W.Checked FROM WorkItems wi 
	            INNER JOIN WorkItems wiCV 
		            ON wi.ParentWorkItemGuid = @WorkItemGuid
		            AND wiCV.ParentWorkItemGuid = wi.WorkItemGuid
	            INNER JOIN CustomerVisitDocuments d
		            ON d.WorkItemGuid = wiCV.WorkItemGuid
                INNER JOIN CustomerVisits c
                    ON c.ReferenceID = d.ReferenceID
	            LEFT JOIN WorkItemLookupItems W ON W.[Code] = d.DocumentID AND W.[WorkItemGuid] = wi.ParentWorkItemGuid AND W.[GroupName] = @GroupName", new[] {
                new SqlCeParameter("WorkItemGuid", PersistanceWorkItemGuid),
                new SqlCeParameter("GroupName", GroupName ?? string.Empty)
              });
      foreach (object[] item in mappedItemArrayList) {
        var checkboxItem = new CheckBoxListItem();

        checkboxItem.Checked = item[3].ChangeType<bool>();
        // Only a non-null stored value marks the row as stored, so a row without one is inserted
        // on Save instead of updated.
        if (item[3] != System.DBNull.Value && item[3] != null)
        {
          checkboxItem.DbChecked = checkboxItem.Checked;
          checkboxItem.HasDbValue = true;
        }

        checkboxItem.Name = item[1].ToString();
        // The text reads as the shortened, trimmed customer name, " : ", the document ID, then the
        // page count in brackets.
        checkboxItem.Text = string.Format("{0} : {1} ({2})", item[0].ToString().Trim().ToSummary(20), item[1].ToString(), item[2].ToString());

        items.Add(checkboxItem);
      }
      lookupCheckboxes.Items = items;
    }

    public override bool IsValid() {
      // A single unticked item is enough to fail, and base validation then never runs.
      if (lookupCheckboxes.Items.Where(p => p.Checked == false).Count() > 0) {
        ValidationError = "Please check all Invoices.";
        return false;
      }
      return base.IsValid();
    }
  }
}
