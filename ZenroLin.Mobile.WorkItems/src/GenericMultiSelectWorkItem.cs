/*
 * Builds the SQL for a checkbox list whose meaning is chosen by WorkItemDataType. The list can
 * cover boot stock on the user's resource, or case products on the user's cases. EnsureSelect and
 * EnsureInsertAndUpdate set the select, insert and update statements and their parameters for the
 * base multi-select work item. IsValid adds a rule that every case product must be ticked. Any
 * WorkItemDataType other than the two handled values leaves the SQL properties unchanged and uses
 * the base validation.
 */
using System;
using System.Data.SqlServerCe;
using System.Linq;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.GenericMultiSelect)]
    public class GenericMultiSelectWorkItem : BaseMultiSelectWorkItem
    {
        #region Constructor
        public GenericMultiSelectWorkItem(): base()
        {
            
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Must be set to "AbsentBootStock" or "AbsentCaseProducts" before EnsureSelect or
        /// EnsureInsertAndUpdate run, for them to set any SQL.
        /// </summary>
        public String WorkItemDataType { get; set; } 
        #endregion Properties

        #region Methods
        public override void EnsureSelect()
        {
            switch (WorkItemDataType)
            {
                case "AbsentBootStock":
                    InvertUnchecked = true;
                    // The columns are ID, display text, a flag and a second flag. The first flag
                    // is 1 when this work item has no absent row or its row is inactive. The
                    // second flag is 1 whenever an absent row exists. An item with an active
                    // absent row therefore gives 0 and 1.
                    SelectSql = @"SELECT BootStock.BootStockGuid, Name + ' ' + Convert(nvarchar(20), Quantity) + ' ' + SerialNumber, CASE WHEN AbsentBootStock.AbsentBootStockGuid is null OR AbsentBootStock.Active = 0 THEN 1 ELSE 0 END, CASE WHEN AbsentBootStock.AbsentBootStockGuid is null THEN 0 ELSE 1 END
                            FROM BootStock 
                                INNER JOIN Resources 
                                    ON BootStock.AllocatedToResourceGuid = Resources.ResourceGuid 
                                LEFT JOIN AbsentBootStock 
                                    ON AbsentBootStock.BootStockGuid = BootStock.BootStockGuid 
                                        AND AbsentBootStock.WorkItemGuid = @WorkItemGuid
                            WHERE Resources.UserGuid = @UserGuid OR Resources.RegistrationSerialNumber = @RegistrationSerialNumber";
                    // Stock counts as the user's when its resource belongs to the current user or
                    // carries the current vehicle registration.
                    SelectParameters = new SqlCeParameter[]
                        {
                            new SqlCeParameter("WorkItemGuid", WorkItemGuid),
                            new SqlCeParameter("UserGuid", GlobalData.CurrentUser.UserGuid),
                            new SqlCeParameter("RegistrationSerialNumber", GlobalData.CurrentUser.VehicleRegNo)
                        };
                    break;
                case "AbsentCaseProducts":
                    InvertUnchecked = true;
                    // Follows the same four-column layout as the boot stock query, but only cases
                    // owned by the current user are listed.
                    SelectSql = @"SELECT CaseProducts.CaseProductGuid, CaseProducts.Title + ' ' + Convert(nvarchar(20), CaseProducts.Quantity), CASE WHEN AbsentCaseProducts.AbsentCaseProductGuid is null OR AbsentCaseProducts.Active = 0 THEN 1 ELSE 0 END, CASE WHEN AbsentCaseProducts.AbsentCaseProductGuid is null THEN 0 ELSE 1 END
                            FROM CaseProducts
                                INNER JOIN Cases 
                                    ON CaseProducts.CaseGuid = Cases.CaseGuid
                                LEFT JOIN AbsentCaseProducts 
                                    ON AbsentCaseProducts.CaseProductGuid = CaseProducts.CaseProductGuid 
                                        AND AbsentCaseProducts.WorkItemGuid = @WorkItemGuid
                            WHERE Cases.UserGuid = @UserGuid";
                    SelectParameters = new SqlCeParameter[]
                        {
                            new SqlCeParameter("WorkItemGuid", WorkItemGuid),
                            new SqlCeParameter("UserGuid", GlobalData.CurrentUser.UserGuid)
                        };
                    break;
            }
        }

        public override void EnsureInsertAndUpdate()
        {
            switch (WorkItemDataType)
            {
                case "AbsentBootStock":
                    //The SQL is not affected by invert unchecked
                    InsertSql = @"INSERT INTO AbsentBootStock 
                        (
                            AbsentBootStockGuid, 
                            BootStockGuid,
                            DateAbsent,
                            WorkItemGuid,
                            CreationDate,
                            Active
                        )
                        VALUES
                        (
                            @NewGuid,
                            @ID, 
                            GetUTCDate(), 
                            @WorkItemGuid, 
                            GetUTCDate(), 
                            @Checked
                        )";
                    // This array holds only WorkItemGuid. The @NewGuid, @ID and @Checked
                    // placeholders used in the SQL are not in it.
                    InsertParameters = new SqlCeParameter[]
                        {
                            new SqlCeParameter("WorkItemGuid", WorkItemGuid)
                        };
                    // Updates only the row for this item and this work item, setting Active from
                    // @Checked, just as the insert does.
                    UpdateSql = @"UPDATE AbsentBootStock 
                                            SET Active = @Checked
                                        FROM AbsentBootStock
                                        WHERE [BootStockGuid] = @ID AND [WorkItemGuid] = @WorkItemGuid";
                    UpdateParameters = new SqlCeParameter[]
                        {
                            new SqlCeParameter("WorkItemGuid", WorkItemGuid)
                        };
                    break;
                case "AbsentCaseProducts":
                    // Absent case products follow the same insert and update pattern as boot
                    // stock, keyed on CaseProductGuid.
                    InsertSql = @"INSERT INTO AbsentCaseProducts 
                        (
                            AbsentCaseProductGuid, 
                            CaseProductGuid,
                            DateAbsent,
                            WorkItemGuid,
                            CreationDate,
                            Active
                        )
                        VALUES
                        (
                            @NewGuid,
                            @ID, 
                            GetUTCDate(), 
                            @WorkItemGuid, 
                            GetUTCDate(), 
                            @Checked
                        )";
                    InsertParameters = new SqlCeParameter[]
                        {
                            new SqlCeParameter("WorkItemGuid", WorkItemGuid)
                        };
                    UpdateSql = @"UPDATE AbsentCaseProducts
                                            SET Active = @Checked
                                        FROM AbsentCaseProducts
                                        WHERE [CaseProductGuid] = @ID AND [WorkItemGuid] = @WorkItemGuid";
                    UpdateParameters = new SqlCeParameter[]
                        {
                            new SqlCeParameter("WorkItemGuid", WorkItemGuid)
                        };
                    break;
            }
        }

        public override bool IsValid()
        {
            switch (WorkItemDataType)
            {
                case "AbsentCaseProducts":
                    // All items must be checked. For example, 3 ticked out of 4 gives "Missing
                    // Spare". An empty list passes because 0 equals 0.
                    if (lookupCheckboxes.Items.Count(p => p.Checked == true) != lookupCheckboxes.Items.Count())
                    {
                        ValidationError = "Missing Spare";
                        return false;
                    }
                    else
                        return true;
                // AbsentBootStock and any other type use only the base validation.
                default:
                    return base.IsValid();
            }
        }
        #endregion Methods
    }
}
