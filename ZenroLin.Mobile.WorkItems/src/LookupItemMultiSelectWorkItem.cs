/*
 * Shows lookup items for one group as checkboxes and saves ticks straight to WorkItemLookupItems,
 * keyed by PersistanceWorkItemGuid, GroupName and item code. Its Save ignores the base class's SQL
 * properties, parameter arrays, hooks and InvertUnchecked.
 */
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.WorkItems {
  public class LookupItemMultiSelectWorkItem : BaseMultiSelectWorkItem {

    /// <summary>
    /// A null group becomes an empty string, both in the formatted select and in the save
    /// parameters.
    /// </summary>
    public string GroupName { get; set; }

    public override void Load() {

      lookupCheckboxes = new CheckBoxList();

      var items = new List<IListItem>();

      // The guid and group are formatted into the query text, and each row is read as code,
      // display text and stored checked value.
      var mappedItemArrayList = DataAccess.ExecuteObjectArrayList(string.Format(QueryHelper.CheckboxLookupItemsSelect, PersistanceWorkItemGuid, GroupName));
      foreach (object[] item in mappedItemArrayList) {
        var checkboxItem = new CheckBoxListItem();
        
        checkboxItem.Checked = item[2].ChangeType<bool>();
        // A null stored value leaves HasDbValue false, which makes Save insert the row.
        if (item[2] != System.DBNull.Value && item[2] != null)
        {
          checkboxItem.DbChecked = checkboxItem.Checked;
          checkboxItem.HasDbValue = true;
        }

        checkboxItem.Name  = item[0].ToString();
        checkboxItem.Text = item[1].ToString();

        items.Add(checkboxItem);
      }

      lookupCheckboxes.Items = items;
    }

    /// <summary>
    /// Unlike the base Save, an unstored item is inserted whether ticked or not, with Checked 1 or
    /// 0, so after one save every item has a stored row.
    /// </summary>
    public override void Save()
    {
      if (lookupCheckboxes.IsDirty)
      {
        foreach (CheckBoxListItem item in lookupCheckboxes.Items)
        {
          // For example, a row loaded as 0 and now ticked is updated to 1. A stored row left as
          // loaded is skipped.
          if (item.HasDbValue && item.Checked != item.DbChecked)
          {
            //update
            DataAccess.ExecuteNonQueryParams(
              string.Format("UPDATE WorkItemLookupItems SET Checked = {0} WHERE [WorkItemGuid] = @WorkItemGuid AND [GroupName] = @GroupName AND [Code] = @Code",
              item.Checked ? "1" : "0"),
              new[] {
                new SqlCeParameter("WorkItemGuid", PersistanceWorkItemGuid),
                new SqlCeParameter("GroupName", GroupName ?? string.Empty),
                new SqlCeParameter("Code", item.Name)
              }
            );
          }
          else if (!item.HasDbValue)
          {
            //insert
            DataAccess.ExecuteNonQueryParams(
              string.Format(@"INSERT INTO WorkItemLookupItems (
                        WorkItemLookupItemGuid, 
                        WorkItemGuid,
                        GroupName,
                        Code,
                        Checked,
                        LastEditDate,
                        CreationDate)
                        VALUES(@NewGuid,@WorkItemGuid,@GroupName,@Code,{0}, GetUTCDate(), GetUTCDate())",
              item.Checked ? "1" : "0"),
              new[] {
                new SqlCeParameter("NewGuid", System.Guid.NewGuid()),
                new SqlCeParameter("WorkItemGuid", PersistanceWorkItemGuid),
                new SqlCeParameter("GroupName", GroupName ?? string.Empty),
                new SqlCeParameter("Code", item.Name)
              });
          }
        }
      }
    }

  }

}
