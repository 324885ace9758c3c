/*
 * Loads rows from a configurable select into a checkbox list, shows them in a work item dialog,
 * and writes changed checks back with configurable insert and update statements. DoWork calls Load
 * before it builds the form, and Save reads the same lookupCheckboxes list, so Load must run
 * first. Subclasses supply the SQL and parameters directly or through the EnsureSelect and
 * EnsureInsertAndUpdate hooks, each called just before its statements run.
 */
using System;
using System.Data.SqlServerCe;
using System.Linq;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.WorkItems {
  public class BaseMultiSelectWorkItem : WorkItemBase {

    protected CheckBoxList lookupCheckboxes;

    protected WorkItemForm<CheckBoxList> wi;

    /// <summary>
    /// When true, the stored value is the opposite of the box, so a ticked box is written as false.
    /// </summary>
    public bool InvertUnchecked { get; set; } 

    public string InsertSql { get; set; }
    public string UpdateSql { get; set; }
    public string SelectSql { get; set; }

    public virtual SqlCeParameter[] InsertParameters { get; set; }
    public virtual SqlCeParameter[] UpdateParameters { get; set; }
    public virtual SqlCeParameter[] SelectParameters { get; set; }

    public override Guid PersistanceWorkItemGuid {
      get { return WorkItemGuid; }
    }

    public virtual void EnsureSelect() { }

    public virtual void EnsureInsertAndUpdate() { }

    public virtual void Load() {
      lookupCheckboxes = new CheckBoxList();

      EnsureSelect();
      // A null result leaves Items unset on the new list.
      var lookupValues = ZenroLin.Mobile.Core.DataAccess.ExecuteObjectArrayList(SelectSql, SelectParameters);
      if (lookupValues != null) {
        var theItems = new System.Collections.Generic.List<IListItem>();
        lookupValues.ForEach(item => {
          // Rows need name, text and checked columns. An optional fourth column sets HasDbValue,
          // and without it the row counts as stored, so Save can update it but never insert it.
          theItems.Add(new CheckBoxListItem {
            Name = item[0].ChangeType<string>(),
            Text = item[1].ChangeType<string>(),
            Checked = item[2].ChangeType<bool>(),
            HasDbValue = item.Length >= 4 ? item[3].ChangeType<bool>() : true,
            DbChecked = item[2].ChangeType<bool>()
          });
        });

        lookupCheckboxes.Items = theItems;
      }
    }

    protected override void DoWork() {
      Load();

      wi = WorkItemForm.GetWIForm(this, lookupCheckboxes);

      if (wi.ShowDialog() != DialogResult.OK) {
        Cancel = true;
      }
    }

    public override void Save() {
      if (lookupCheckboxes.IsDirty) {

        EnsureInsertAndUpdate();

        // Each Name must parse as a Guid, and the configured parameter arrays must be set, since
        // ID and Checked are unioned onto them. For an unstored ticked item with InvertUnchecked
        // false, (true == false) is false, so the item is inserted, while an unticked one is
        // skipped.
        foreach (CheckBoxListItem item in lookupCheckboxes.Items) {
          // Rows already stored are updated only when their state changed; rows not yet stored are
          // inserted when their effective checked value is true.
          if (item.HasDbValue && item.Checked != item.DbChecked) {
            //update
            ZenroLin.Mobile.Core.DataAccess.ExecuteNonQueryParams(UpdateSql, UpdateParameters.Union(new[] {
              new SqlCeParameter("ID", new Guid(item.Name)),
              new SqlCeParameter("Checked", (item.Checked == InvertUnchecked) ? false : true)
            }).ToArray());
          } else if (!item.HasDbValue && (item.Checked == InvertUnchecked) == false)
          {
            //insert
            DataAccess.ExecuteNonQueryParams(InsertSql, InsertParameters.Union(new[] {
              new SqlCeParameter("NewGuid", Guid.NewGuid()),
              new SqlCeParameter("ID", new Guid(item.Name)),
              new SqlCeParameter("Checked", (item.Checked == InvertUnchecked) ? false : true)
            }).ToArray());
          }
        }
      }
    }

    public override void Delete() {
      throw new NotSupportedException();
    }
  }

}
