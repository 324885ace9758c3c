/*
 * Loads a list of check items through SelectSql into an AbsentItemCheckControl, shows it as a
 * modal dialog, and writes each item back through UpdateSql or InsertSql. DoWork runs Load first,
 * which creates the control, so Save and IsValid depend on it. Subclasses fill the SQL and
 * parameter lists in EnsureSelect, which runs before the select, and in EnsureInsertAndUpdate,
 * which runs before any row is written. They can then adjust each row's values in PreUpdate or
 * PreInsert.
 */
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.Core;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Windows.Forms;

namespace ZenroLin.Mobile.WorkItems
{
    /// <summary>
    /// Records absent and used quantities with reason codes per item; subclasses supply the SQL and
    /// parameters via the Ensure and Pre hooks.
    /// </summary>
    public class BaseAbsentItemCheckWorkItem : WorkItemBase
    {

        public string WorkItemDataType { get; set; }
        /// <summary>
        /// Load passes this group to PopulateFromLookupItems to fill the control's reason choices.
        /// </summary>
        public string ReasonCodeGroup { get; set; }
        /// <summary>
        /// Read in Save only after EnsureInsertAndUpdate has run, so a subclass can assign it
        /// there.
        /// </summary>
        public string InsertSql { get; set; }
        public string UpdateSql { get; set; }
        /// <summary>
        /// Read in Load right after EnsureSelect, so an override of that hook can supply it.
        /// </summary>
        public string SelectSql { get; set; }

        /// <summary>
        /// Created by Load; Save and IsValid dereference it, so calling them before Load throws.
        /// </summary>
        protected AbsentItemCheckControl control;

        /// <summary>
        /// Rows are stored under this work item's own guid, with no redirect to another one.
        /// </summary>
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                return WorkItemGuid;
            }
        }



        /// <summary>
        /// Subclasses must set these lists before use; Load and Save call ToArray and Union on them
        /// without a null check.
        /// </summary>
        public virtual List<SqlCeParameter> InsertParameters { get; set; }

        public virtual List<SqlCeParameter> UpdateParameters { get; set; }

        public virtual List<SqlCeParameter> SelectParameters { get; set; }

        /// <summary>
        /// Runs in Load before SelectSql and SelectParameters are read.
        /// </summary>
        public virtual void EnsureSelect()
        {
        }

        /// <summary>
        /// Called once per Save, and only when the control is dirty, before any item is written.
        /// </summary>
        public virtual void EnsureInsertAndUpdate()
        {
        }

        /// <summary>
        /// Copied onto the control during Load.
        /// </summary>
        public TagInfo QuantityTagInfo { get; set; }

        protected WorkItemForm<AbsentItemCheckControl> wi;

        /// <summary>
        /// Receives six parameters: ID, QuantityUsed, QuantityAbsent, AbsentReasonCode, DateAbsent
        /// and StatusLookupCode.
        /// </summary>
        public virtual void PreUpdate(SqlCeParameter[] parameters)
        {
        }

        /// <summary>
        /// Receives five parameters: ID, NewGuid, QuantityAbsent, AbsentReasonCode and DateAbsent.
        /// </summary>
        public virtual void PreInsert(SqlCeParameter[] parameters)
        {
        }

        public void Load()
        {
            // A fresh control is made on each call, so edits made in an earlier control are
            // dropped.
            control = new AbsentItemCheckControl();
            EnsureSelect();
            control.PopulateFromLookupItems(ReasonCodeGroup);
            control.QuantityTagInfo = QuantityTagInfo;
            // SelectSql columns by position: 0 id, 1 text, 2 allocated, 3 absent, 4 used, 5 reason
            // code, 6 whether a row already exists.
            List<object[]> items = DataAccess.ExecuteObjectArrayList(SelectSql, SelectParameters.ToArray());
            // If the query returns null, control.Items is left unassigned.
            if (items != null)
            {
                List<CheckItem> listItem = new List<CheckItem>();
                items.ForEach(item =>
                {
                    listItem.Add(new CheckItem()
                    {
                        ParentControl = control,
                        ID = item[0].ChangeType<Guid>(),
                        Text = item[1].ChangeType<string>(),
                        QuantityAllocated = item[2].ChangeType<double?>(),
                        QuantityAbsent = item[3].ChangeType<double?>(),
                        QuantityUsed = item[4].ChangeType<double?>(),
                        ReasonCode = item[5].ChangeType<string>(),
                        HasDbValue = item[6].ChangeType<bool>()
                    });
                });
                // Items appear in the order the query returned them.
                control.Items = listItem;
            }
        }
        protected override void DoWork()
        {
            Load();
            wi = WorkItemForm.GetWIForm<AbsentItemCheckControl>(this, control);
            // Any result other than OK, such as closing the dialog, marks the work item as
            // cancelled.
            if (wi.ShowDialog() != DialogResult.OK)
            {
                Cancel = true;
            }
        }

        public override void Save()
        {
            // Nothing is written unless the user changed something in the control.
            if (control.IsDirty)
            {
                EnsureInsertAndUpdate();
                SqlCeParameter[] addParams = null;
                foreach (var item in control.Items)
                {
                    // Items with an existing row are updated; new rows are inserted only where an
                    // absent quantity was entered.
                    if (item.HasDbValue)
                    {
                        // Null quantities and empty reason or status codes are sent as DBNull.
                        // DateAbsent is set only for an absent quantity above zero: absent 2 gives
                        // the current UTC time as text "yyyy/MM/dd HH:mm:ss", while absent 0 or
                        // null gives DBNull.
                        addParams = new SqlCeParameter[]{
                        new SqlCeParameter("ID",item.ID),
                        new SqlCeParameter()
                        {
                            ParameterName = "QuantityUsed", 
                            DbType =  System.Data.DbType.Double, 
                            IsNullable = true,
                            Value = item.QuantityUsed.HasValue ? (object)item.QuantityUsed : DBNull.Value
                        },new SqlCeParameter()
                        {
                            ParameterName = "QuantityAbsent", 
                            DbType =  System.Data.DbType.Double, 
                            IsNullable = true,
                            Value = item.QuantityAbsent.HasValue ? (object)item.QuantityAbsent : DBNull.Value
                        },new SqlCeParameter()
                        {
                            ParameterName = "AbsentReasonCode", 
                            DbType =  System.Data.DbType.String, 
                            IsNullable = true,
                            Value = string.IsNullOrEmpty(item.ReasonCode)? DBNull.Value:(object)item.ReasonCode
                        },new SqlCeParameter()
                        {
                            ParameterName = "DateAbsent", 
                            DbType =  System.Data.DbType.DateTime, 
                            IsNullable = true,
                            Value = item.QuantityAbsent.HasValue && item.QuantityAbsent.Value > 0.0 ? DateTimeUtil.DateTimeUtcNow.ToString("yyyy/MM/dd HH:mm:ss"):(object)DBNull.Value,
                        },new SqlCeParameter()
                        {
                            ParameterName = "StatusLookupCode", 
                            DbType =  System.Data.DbType.String, 
                            IsNullable = true,
                            Value =string.IsNullOrEmpty(item.StatusCode)? DBNull.Value:(object)item.StatusCode,
                        }};
                        // The hook can change addParams values before the Union, which joins them
                        // to UpdateParameters.
                        PreUpdate(addParams);
                        // The joined array holds the subclass's UpdateParameters followed by this
                        // row's values, and a separate statement runs for each item.
                        DataAccess.ExecuteNonQueryParams(UpdateSql, (from p in UpdateParameters
                                                                     select p).Union(from p in addParams
                                                                                     select p).ToArray());
                    }
                    else if(item.QuantityAbsent!=null)
                    {
                        // NewGuid gives the inserted row its own key, while ID carries the item's
                        // id. Because this branch requires QuantityAbsent to be non-null,
                        // DateAbsent is always stamped here, even for an absent quantity of 0,
                        // unlike on the update path.
                        addParams = new SqlCeParameter[]{
                        new SqlCeParameter("ID",item.ID),
                        new SqlCeParameter("NewGuid",Guid.NewGuid()),
                        new SqlCeParameter()
                        {
                            ParameterName = "QuantityAbsent", 
                            DbType =  System.Data.DbType.Double, 
                            IsNullable = true,
                            Value = item.QuantityAbsent.HasValue ? (object)item.QuantityAbsent : DBNull.Value
                        },new SqlCeParameter()
                        {
                            ParameterName = "AbsentReasonCode", 
                            DbType =  System.Data.DbType.String, 
                            IsNullable = true,
                            Value = string.IsNullOrEmpty(item.ReasonCode)? DBNull.Value:(object)item.ReasonCode,
                        },new SqlCeParameter()
                        {
                            ParameterName = "DateAbsent", 
                            DbType =  System.Data.DbType.DateTime, 
                            IsNullable = true,
                            Value = item.QuantityAbsent.HasValue ? DateTimeUtil.DateTimeUtcNow.ToString("yyyy/MM/dd HH:mm:ss"):(object)DBNull.Value,
                        }};
                        PreInsert(addParams);
                        // InsertParameters come first, then this row's values, so the SQL sees
                        // both sets.
                        DataAccess.ExecuteNonQueryParams(InsertSql, (from p in InsertParameters
                                                                     select p).Union(from p in addParams
                                                                                     select p).ToArray());
                    }
                }
            }
        }

        public override bool IsValid()
        {
            // Each item must have a non-zero Status before the step can be completed.
            if (control.Items.Count(p => p.Status() == 0) != 0)
            {
                ValidationError = "Please check all items.";
                return false;
            }
            // The base checks run only after every item has a non-zero status.
            return base.IsValid();
        }

        /// <summary>
        /// Saved rows are left in place when the work item is deleted.
        /// </summary>
        public override void Delete()
        {
        }
    }
}
