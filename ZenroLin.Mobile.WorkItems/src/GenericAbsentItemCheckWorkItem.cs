/*
 * Feeds an absent-item check control with boot stock and case product rows, switching its SQL by
 * WorkItemDataType among five names. EnsureSelect sets the seven-column query and its parameters.
 * EnsureInsertAndUpdate sets the UpdateSql that writes a row's edited values back by @ID. Before
 * each row update, PreUpdate keeps the two tables in step for the two Required names: a boot stock
 * usage creates, updates or deletes the linked case product, and a case product usage change is
 * pushed back into the boot stock it came from. The Absent names only record absent quantity, date
 * and reason.
 */
namespace ZenroLin.Mobile.WorkItems
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Data.SqlServerCe;
    using System.Linq;

    using ZenroLin.Mobile.Controls.Xml;
    using ZenroLin.Mobile.Core;
    using ZenroLin.Shared.Enums;

    using ZenroLin.Mobile.Controls;

    /// <summary>
    /// One work item type that serves five data sources, chosen by WorkItemDataType. EnsureSelect,
    /// EnsureInsertAndUpdate and PreUpdate must all handle the same set of names.
    /// </summary>
    [WorkItemType(enumWorkItemTypes.GenericAbsentItemCheck)]
    public class GenericAbsentItemCheckWorkItem : BaseAbsentItemCheckWorkItem
    {
        /// <summary>
        /// Adds nothing to the base constructor; all per-name state is built later from
        /// WorkItemDataType by the override methods below.
        /// </summary>
        public GenericAbsentItemCheckWorkItem() : base()
        {
        }

        /// <summary>
        /// Each SELECT returns the same seven columns in the same order: id, title, allocated,
        /// absent, used, reason, and the constant 1. The control reads them by position, so new
        /// cases must keep this shape.
        /// </summary>
        public override void EnsureSelect()
        {
            // Set before the switch, so every name, and any unlisted one, shows quantities as
            // plain number text.
            QuantityTagInfo = new TagInfo
            {
                FormatType = enumFormatType.NumberText
            };

            // There is no default branch, so an unlisted WorkItemDataType leaves SelectSql and
            // SelectParameters as they were. Names are matched exactly, including case.
            switch (WorkItemDataType)
            {
                // Lists every boot stock row allocated to the user's resource, with no inspection
                // filter. In PreUpdate, usage on these rows drives the linked case products.
                case "RequiredBootStock":
                    //We know that mode is delivery
                    control.Mode = enumAbsentItemCheckMode.Delivery;

                    #region Select
                    // Matches the current user's resource either by user or by vehicle
                    // registration, so van stock follows the vehicle even when another user is
                    // signed in.
                    SelectSql = @"SELECT BootStock.BootStockGuid
                                        , BootStock.Name
                                        , BootStock.QuantityAllocated
                                        , BootStock.QuantityAbsent
                                        , BootStock.QuantityUsed
                                        , BootStock.AbsentReasonCode
                                        , 1
                                    FROM BootStock 
                                        INNER JOIN Resources 
                                            ON BootStock.AllocatedToResourceGuid = Resources.ResourceGuid 
                                    WHERE Resources.UserGuid = @UserGuid OR Resources.RegistrationSerialNumber = @RegistrationSerialNumber";

                    // Parameter names carry no @ prefix here, while the SQL refers to @UserGuid
                    // and @RegistrationSerialNumber.
                    SelectParameters = new List<SqlCeParameter>
                                           {
                                               new SqlCeParameter("UserGuid", GlobalData.CurrentUser.UserGuid),
												new SqlCeParameter("RegistrationSerialNumber", GlobalData.CurrentUser.VehicleRegNo)
                                           };
                #endregion
                    // Ends the RequiredBootStock select setup.
                    break;
                // Case products whose usage is edited here also move boot stock counts back
                // through PreUpdate.
                case "RequiredCaseProducts":
                    //We know that mode is delivery
                    control.Mode = enumAbsentItemCheckMode.Delivery;
                    // Only in this mode is StatusLookupCode written back as "Delivered"; the
                    // RequiredCaseProducts update below expects @StatusLookupCode.
                    control.SelectUseStatusCode = "Delivered";

                    #region Select
                    // Rows come from the case whose ServiceActivities entry has the parent work
                    // item's guid, so the scope is one job, not the current user.
                    SelectSql = @"SELECT CaseProducts.CaseProductGuid
                                        , CaseProducts.Title
                                        , CaseProducts.QuantityAllocated
                                        , CaseProducts.QuantityAbsent
                                        , CaseProducts.QuantityUsed
                                        , CaseProducts.AbsentReasonCode
                                        , 1
                                    FROM CaseProducts
                                        INNER JOIN ServiceActivities 
                                            ON CaseProducts.CaseGuid = ServiceActivities.CaseGuid
                                    WHERE ServiceActivities.WorkItemGuid = @ParentWorkItemGuid";

                    // Scoped by the parent work item, as in CaseAbsentCaseProducts, rather than by
                    // the signed-in user.
                    SelectParameters = new List<SqlCeParameter>
                                           {
                                               new SqlCeParameter
                                                   {
                                                       // The object initializer sets the same name and
                                                       // value that the two-argument constructor sets in
                                                       // the other branches.
                                                       ParameterName
                                                           =
                                                           "ParentWorkItemGuid",
                                                       Value
                                                           =
                                                           ParentWorkItemGuid
                                                   }
                                           };
                #endregion
                    // Ends the RequiredCaseProducts select setup.
                    break;
                // Unlike the Required names, control.Mode is not set here, so the control keeps
                // whatever mode it already had.
                case "AbsentBootStock":
                    #region Select
                    // The parentheses make the inspection filter apply to both the user match and
                    // the vehicle match. Without them, AND would bind first, and every row matched
                    // by UserGuid would skip the IsInspectionItem check.
                    SelectSql = @"SELECT BootStock.BootStockGuid
                                        , BootStock.Name
                                        , BootStock.QuantityAllocated
                                        , BootStock.QuantityAbsent
                                        , BootStock.QuantityUsed
                                        , BootStock.AbsentReasonCode
                                        , 1
                                    FROM BootStock 
                                        INNER JOIN Resources 
                                            ON BootStock.AllocatedToResourceGuid = Resources.ResourceGuid 
                                    WHERE (Resources.UserGuid = @UserGuid OR Resources.RegistrationSerialNumber = @RegistrationSerialNumber)
                                        AND BootStock.IsInspectionItem = 1";

                    // Same two parameters as RequiredBootStock, because the resource match is the
                    // same.
                    SelectParameters = new List<SqlCeParameter>
                                           {
                                               new SqlCeParameter("UserGuid", GlobalData.CurrentUser.UserGuid),
												new SqlCeParameter("RegistrationSerialNumber", GlobalData.CurrentUser.VehicleRegNo)
                                           };
                #endregion
                    // Ends the AbsentBootStock select setup.
                    break;
                // The widest case product scope. It is not tied to one parent job.
                case "AbsentCaseProducts":
                    #region Select
                    // Covers every case linked through CaseWorkItems to any work item of the
                    // current user, limited by StatusLookupCode = 'Dispatched'. A case reached
                    // through several matching work items can appear more than once.
                    SelectSql = @"SELECT CaseProducts.CaseProductGuid
                                    , CaseProducts.Title
                                    , CaseProducts.QuantityAllocated
                                    , CaseProducts.QuantityAbsent
                                    , CaseProducts.QuantityUsed
                                    , CaseProducts.AbsentReasonCode
                                    , 1
                                FROM CaseProducts
                                    INNER JOIN CaseWorkItems
                                        ON CaseProducts.CaseGuid = CaseWorkItems.CaseGuid
                                    INNER JOIN WorkItems
                                        ON CaseWorkItems.WorkItemGuid = WorkItems.WorkItemGuid
                                WHERE WorkItems.UserGuid = @UserGuid AND StatusLookupCode = 'Dispatched'";

                    // Only the user guid is needed, since the dispatched filter is a literal in
                    // the SQL.
                    SelectParameters = new List<SqlCeParameter>
                                           {
                                               new SqlCeParameter("UserGuid", GlobalData.CurrentUser.UserGuid)
                            };
                #endregion
                    // Ends the AbsentCaseProducts select setup.
                    break;
                // Same columns as AbsentCaseProducts, but narrowed to the cases linked to the
                // parent work item.
                case "CaseAbsentCaseProducts":
                    #region Select
                    // Joins only CaseProducts and CaseWorkItems, so the parent work item must
                    // itself be the guid stored in CaseWorkItems.
                    SelectSql = @"SELECT CaseProducts.CaseProductGuid
                                    , CaseProducts.Title
                                    , CaseProducts.QuantityAllocated
                                    , CaseProducts.QuantityAbsent
                                    , CaseProducts.QuantityUsed
                                    , CaseProducts.AbsentReasonCode
                                    , 1
                                 FROM CaseProducts
                                    INNER JOIN CaseWorkItems
                                        ON CaseProducts.CaseGuid = CaseWorkItems.CaseGuid
                                    WHERE CaseWorkItems.WorkItemGuid = @ParentWorkItemGuid";

                    // The value is ParentWorkItemGuid, not WorkItemGuid, so the list follows the
                    // parent job.
                    SelectParameters = new List<SqlCeParameter>
                                           {
                                               new SqlCeParameter
                                                   {
                                                       // Must stay in step with @ParentWorkItemGuid in the
                                                       // SQL above.
                                                       ParameterName = "ParentWorkItemGuid",
                                                       Value = ParentWorkItemGuid
                                                   }
                                           };
                #endregion
                    // Ends the CaseAbsentCaseProducts select setup.
                    break;
            }
        }

        /// <summary>
        /// InsertParameters is only ever built here and is not used by any statement in this class.
        /// </summary>
        public override void EnsureInsertAndUpdate()
        {
            #region BaseCommands
            // Rebuilt on every call, so repeated calls replace the list rather than append to it.
            InsertParameters = new List<SqlCeParameter>
            {              
                new SqlCeParameter("WorkItemGuid", WorkItemGuid)
            };

            // None of the UpdateSql statements below refer to @WorkItemGuid. Per-row values such
            // as ID and QuantityUsed come in the parameter array that PreUpdate searches by name.
            UpdateParameters = new List<SqlCeParameter>
            {
                new SqlCeParameter("WorkItemGuid", WorkItemGuid)
            };
            #endregion

            // Matched exactly like EnsureSelect, so each name there needs a case here, or its rows
            // get no UpdateSql from this method.
            switch (WorkItemDataType)
            {
                // Usage edits only; allocated and absent values on boot stock are not written in
                // this mode.
                case "RequiredBootStock":
                    // GetUTCDate stamps the database's current UTC time as the modification time.
                    UpdateSql = @"UPDATE BootStock 
                                        SET QuantityUsed = @QuantityUsed,
                                            ModifiedDate = GetUTCDate()
                                        WHERE [BootStockGuid] = @ID";
                    // Ends the RequiredBootStock update setup.
                    break;
                // Writes the usage and the status passed in as @StatusLookupCode; ModifiedDate is
                // not touched for case products.
                case "RequiredCaseProducts":
                    // @ID here is a CaseProductGuid, which PreUpdate also uses to find the row's
                    // boot stock link.
                    UpdateSql = @"UPDATE CaseProducts
                                            SET QuantityUsed = @QuantityUsed,
                                                StatusLookupCode = @StatusLookupCode
                                        WHERE [CaseProductGuid] = @ID";
                    // Ends the RequiredCaseProducts update setup.
                    break;
                // Inspection rows record absence; QuantityUsed is not written in this mode.
                case "AbsentBootStock":
                    // @DateAbsent and @AbsentReasonCode are not built in this class and must be in
                    // the row's parameters.
                    UpdateSql = @"UPDATE BootStock 
                                        SET QuantityAbsent = @QuantityAbsent,
                                            DateAbsent = @DateAbsent,
                                            AbsentReasonCode = @AbsentReasonCode,
                                            ModifiedDate = GetUTCDate()
                                        WHERE [BootStockGuid] = @ID";
                    // Ends the AbsentBootStock update setup.
                    break;
                // Shares the update below with CaseAbsentCaseProducts.
                case "AbsentCaseProducts":
                // Both case-product absent modes share one update, since only their SELECT scope
                // differs.
                case "CaseAbsentCaseProducts":
                    // Unlike the boot stock absent update, no ModifiedDate is set here.
                    UpdateSql = @"UPDATE CaseProducts
                                            SET QuantityAbsent = @QuantityAbsent,
                                                DateAbsent = @DateAbsent,
                                                AbsentReasonCode = @AbsentReasonCode
                                        WHERE [CaseProductGuid] = @ID";
                    // Ends the shared case product absent update setup.
                    break;
            }
        }

        /// <summary>
        /// Keeps BootStock.QuantityUsed and the CaseProducts row allocated from that boot stock in
        /// line. It runs before the row's own UpdateSql, so the RequiredCaseProducts branch can
        /// still read the stored QuantityUsed as the old value.
        /// </summary>
        public override void PreUpdate(SqlCeParameter[] parameters)
        {
            // Base work runs first, before any of the sync statements below.
            base.PreUpdate(parameters);

            // Holds the incoming QuantityUsed parameter, which is passed as is into later
            // statements, so its name must stay QuantityUsed to match @QuantityUsed.
            SqlCeParameter parameter = null;
            // Read only by the RequiredBootStock branch.
            double? quantityUsed = null;

            // The Absent names have no case here, so for them PreUpdate does only the base work.
            switch (WorkItemDataType)
            {
                // Three outcomes follow. If a case product exists and the new usage is null or 0,
                // it is deleted. If a case product exists and the usage is 4, its allocated and
                // used values both become 4. If none exists and the usage is 3, a Delivered case
                // product is inserted with 3 allocated, 3 used and 0 absent.
                case "RequiredBootStock":
                    // Found by exact name; the array's parameters are named without @.
                    parameter = parameters.FirstOrDefault(p => p.ParameterName == "QuantityUsed");
                    // Reused directly as @ID in the lookup, delete, update and insert below, so
                    // its name must stay ID. For the insert, the CaseGuid is found by walking
                    // three ParentWorkItemGuid levels up from this work item to the case work
                    // item.
                    var bootStockIdParameter = parameters.FirstOrDefault(p => p.ParameterName == "ID");

                    // A missing QuantityUsed parameter makes parameter null, and this line throws.
                    quantityUsed = CoreConvert.ChangeType<double?>(parameter.Value);

                    //Get the related case product
                    var caseProductGuid = DataAccess.ExecuteScalarParams<Guid?>("SELECT CaseProductGuid FROM CaseProducts WHERE AllocatedFromBootStockGuid = @ID", bootStockIdParameter);

                    //Syncronise the caseProducts and Bootstock entries
                    //IF A CASEPRODUCT EXISTS
                    if (caseProductGuid.HasValue)
                    {
                        //IF THIS IS NOT USED, THEN DELETE THE CASEPRODUCT, OTHERWISE UPDATE THE CASE PRODUCT WITH THE NEW QUANTITIES.
                        if ((quantityUsed == null) || (quantityUsed <= 0))
                        {
                            //Remove the casePRoduct
                            DataAccess.ExecuteNonQueryParams("DELETE CaseProducts WHERE AllocatedFromBootStockGuid = @ID", bootStockIdParameter);
                        }
                        else
                        {
                            //Use it for the updates of case products
                            DataAccess.ExecuteNonQueryParams(
                                @"UPDATE CaseProducts 
                                SET QuantityAllocated = @QuantityUsed, 
                                    QuantityUsed = @QuantityUsed 
                                WHERE AllocatedFromBootStockGuid = @ID", bootStockIdParameter, parameter);
                        }
                    }
                    else
                    {
                        //IF THIS BOOTSTOCK IS USED THEN INSERT A NEW CASE PRODUCT ENTRY
                        if (quantityUsed > 0)
                        {
                            //Get the workitem and caseguid for the absent items signature
                            var parentWorkitemGuid = new SqlCeParameter
                            {
                                ParameterName = "WorkItemGuid",
                                Value = WorkItemGuid
                            };
                            //CaseGuid
                            var caseGuid = DataAccess.ExecuteScalarParams<Guid>(
                                        @"SELECT CaseWorkItems.CaseGuid
                            FROM WorkItems as requiredBootStockWI
	                            INNER JOIN WorkItems as activityWI
		                            ON requiredBootStockWI.ParentWorkItemGuid = activityWI.WorkItemGuid
	                            INNER JOIN WorkItems as serviceActivityWI
		                            ON activityWI.ParentWorkItemGuid = serviceActivityWI.WorkItemGuid
	                            INNER JOIN WorkItems as caseWI
		                            ON serviceActivityWI.ParentWorkItemGuid = caseWI.WorkItemGuid
                                INNER JOIN CaseWorkItems
		                            ON serviceActivityWI.ParentWorkItemGuid = CaseWorkItems.WorkItemGuid
                            WHERE requiredBootStockWI.WorkItemGuid = @WorkItemGuid", parentWorkitemGuid);
                            
                            //Get the boostock data to populate the caseproduct
                            var values = DataAccess.ExecuteObjectArray(
                                @"SELECT Name, ProductGuid
                            FROM BootStock
                            WHERE BootStockGuid = @ID", bootStockIdParameter);

                            //Insert the casePRoduct
                            DataAccess.ExecuteNonQueryParams(
                                @"
                        INSERT INTO CaseProducts 
                        (
                            CaseProductGuid,
                            CaseGuid,
                            Title,
                            ProductGuid,
                            QuantityAllocated,
                            QuantityUsed,
                            QuantityAbsent,
                            AbsentReasonCode,
                            DateAbsent,
                            StatusLookupCode,
                            UnitLookupCode,
                            Amount,
                            CreationDate,
                            StatusCodeReason,
                            AllocatedFromBootStockGuid
                        )
                        VALUES
                        (
                            @CaseProductGuid,
                            @CaseGuid,
                            @Name,
                            @ProductGuid,
                            @QuantityUsed,
                            @QuantityUsed,
                            0,
                            null,
                            null,
                            'Delivered',
                            null,
                            null,
                            @CreationDate,
                            null,
                            @ID
                        )",
                                new SqlCeParameter("CaseProductGuid", Guid.NewGuid()),
                                new SqlCeParameter("CaseGuid", caseGuid),
                                new SqlCeParameter("Name", values[0]),
                                new SqlCeParameter("ProductGuid", values[1]),
                                parameter, //Quantity
                                new SqlCeParameter("CreationDate", DateTimeUtil.DateTimeUtcNow.ToString("yyyy/MM/dd HH:mm:ss")),
                                bootStockIdParameter);
                        }
                    }
                    // Ends the boot stock to case product sync.
                    break;
                // Runs the other way from RequiredBootStock: a changed case product usage is
                // pushed back into the boot stock it was allocated from.
                case "RequiredCaseProducts":
                    // Used only to read the stored row before its own update runs.
                    var idParameter = parameters.FirstOrDefault(p => p.ParameterName == "ID");
                    // Its Value is read only when the row has a boot stock link.
                    parameter = parameters.FirstOrDefault(p => p.ParameterName == "QuantityUsed");

                    //Get the bootstockguid as well as the quantity used
                    var parentValues = DataAccess.ExecuteObjectArray("SELECT AllocatedFromBootStockGuid, QuantityUsed FROM CaseProducts WHERE CaseProductGuid = @ID", idParameter);

                    // The length check guards against a missing case product row; with no row
                    // nothing in boot stock is touched.
                    if (parentValues != null && parentValues.Length == 2)
                    {
                        // A case product with no AllocatedFromBootStockGuid gives null here and
                        // skips all boot stock changes.
                        var bootStockGuid = CoreConvert.ChangeType<Guid?>(parentValues[0]);

                        // Case products not drawn from boot stock are left to the row's own
                        // UpdateSql.
                        if (bootStockGuid != null)
                        {
                            // Named to match @AllocatedFromBootStockGuid in both the boot stock
                            // update and the delete.
                            var allocatedFromBootStockParameter = new SqlCeParameter
                            {
                                ParameterName = "AllocatedFromBootStockGuid",
                                Value = bootStockGuid
                            };
                            //Get the old quantity used
                            var oldQuantityUsed = CoreConvert.ChangeType<double?>(parentValues[1]);
                            // The value about to be written, taken from the pending update's
                            // parameters.
                            var newQuantityUsed = CoreConvert.ChangeType<double?>(parameter.Value);
                            // Delta is old minus new, and BootStock.QuantityUsed is then reduced
                            // by it. For example, old 5 and new 3 give a delta of 2, so a boot
                            // stock used of 7 becomes 5. If either side is null the delta is null
                            // and boot stock is left unchanged.
                            double? deltaQuantityUsed = (oldQuantityUsed - newQuantityUsed);

                            //Update the entry for the boot stock allocated to resource table
                            if (deltaQuantityUsed != null)
                            {
                                // A rise in usage gives a negative delta, so boot stock usage goes
                                // up. For example, old 2 and new 5 give a delta of -3, and a boot
                                // stock used of 7 becomes 10.
                                DataAccess.ExecuteNonQueryParams(
                                    "UPDATE BootStock SET QuantityUsed = QuantityUsed - @DeltaQuantityUsed, ModifiedDate = GetUTCDate() WHERE BootStockGuid = @AllocatedFromBootStockGuid", new SqlCeParameter { ParameterName = "DeltaQuantityUsed", Value = deltaQuantityUsed }, allocatedFromBootStockParameter);
                            }

                            //Delete the case product if necessary
                            if ((newQuantityUsed <= 0) && (newQuantityUsed != null))
                            {
                                // Deletes by boot stock link, so it removes every case product
                                // allocated from that boot stock, not just this ID. The row's own
                                // UpdateSql then has no row left to change.
                                DataAccess.ExecuteNonQueryParams("DELETE CaseProducts WHERE AllocatedFromBootStockGuid = @AllocatedFromBootStockGuid", allocatedFromBootStockParameter);
                            }
                        }
                    }
                    // Ends the case product to boot stock sync.
                    break;
            }
        }

        /// <summary>
        /// The name test ignores case, unlike the switch statements, which match names exactly.
        /// </summary>
        public override bool IsValid()
        {
            // RequiredBootStock always passes validation, skipping the base absent-item rules,
            // because used quantities there may all be zero.
            if(string.Equals(WorkItemDataType, "RequiredBootStock", StringComparison.InvariantCultureIgnoreCase))
                return true;

            // All other names, including unlisted ones, go through the base absent-item
            // validation.
            return base.IsValid();
        }
    }
}
