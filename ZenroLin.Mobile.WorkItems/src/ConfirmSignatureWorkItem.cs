/*
 * Signature work item that, before the signature step runs, turns its own description into a
 * summary of the quantities delivered by sibling work items and stores that text in the WorkItems
 * table. Complete is guarded so a work item already marked Completed is not completed a second
 * time.
 */
using System.Collections.Generic;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controller;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems {
    [WorkItemType(ZenroLin.Shared.Enums.enumWorkItemTypes.ConfirmSignatureWorkItem)]
    public class ConfirmSignatureWorkItem : SignatureWorkItem
    {
        public string WorkItemDescriptionSql { get; set; }

        public ConfirmSignatureWorkItem()
        {
            // The query labels the result with the current item's template description and sums
            // QuantityDelivered, counting nulls as zero, over items that share this item's parent
            // and belong to one fixed template item; for example deliveries of 3, null and 4 give
            // 'Description : 7'.
            WorkItemDescriptionSql =
@"SELECT WorkItemTemplateItems.Description + ' : ' + CONVERT(nvarchar(255),SUM(CASE WHEN QuantityDelivered is null THEN 0 ELSE QuantityDelivered END))
FROM CustomerVisitDocumentProducts
	INNER JOIN WorkItems
		ON  CustomerVisitDocumentProducts.WorkItemGuid = WorkItems.WorkItemGuid
	INNER JOIN WorkItems as currWI
		ON WorkItems.ParentWorkItemGuid = currWI.ParentWorkItemGuid
			AND currWI.WorkItemGuid = @WorkItemGuid
	INNER JOIN WorkItemTemplateItems
		ON currWI.WorkItemTemplateItemGuid = WorkItemTemplateItems.WorkItemTemplateItemGuid
WHERE WorkItems.ParentWorkItemGuid = @ParentWorkItemGuid
	AND WorkItems.WorkItemTemplateItemGuid = 'C2E82059-6324-47A0-98BD-2B00FE8EF2EC'
GROUP BY WorkItemTemplateItems.Description";
        }

        protected override void DoWork()
        {
            if (!string.IsNullOrEmpty(WorkItemDescriptionSql))
            {
                // Description is set in memory and written to WorkItemDescription, so both are
                // updated before base.DoWork runs.
                Description = Core.DataAccess.ExecuteScalarParams<string>(WorkItemDescriptionSql, 
                    new System.Data.SqlServerCe.SqlCeParameter("WorkItemGuid", WorkItemGuid), 
                    new System.Data.SqlServerCe.SqlCeParameter("ParentWorkItemGuid", ParentWorkItemGuid), 
                    new System.Data.SqlServerCe.SqlCeParameter("RootWorkItemGuid", WIController.Current.RootWorkItemGuid));

                List<KeyValuePair<string, object>> columnValuesColl = new List<KeyValuePair<string, object>>();
		        columnValuesColl.Add("WorkItemDescription".ToKeyValuePair(Description));
		        
                // Update the work item.
		        Core.DataAccess.Update(
                    columnValuesColl,
			        "WorkItems",
			        "WorkItemGuid".ToKeyValuePair(this.WorkItemGuid));
            }

            base.DoWork();
        }

        public override void Complete()
        {
            if (this.WorkItemStatus != enumWorkItemStatusses.Completed)
                base.Complete();
        }
    }
}
