/*
 * Validates and saves a cash-on-delivery collection form. IsValid requires both the amount
 * collected and the amount owed. Save compares the two and, when the collection covers the amount
 * owed, marks the matching COD-at-delivery work item Skipped before the normal root save. Any
 * failure in Save is shown to the user and passed to the exception handler.
 */
using System;
using System.Data.SqlServerCe;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;

namespace ZenroLin.Mobile.WorkItems {
    
    [WorkItemType(ZenroLin.Shared.Enums.enumWorkItemTypes.CODAtCollection)]
    public class CODAtCollection : RootPersistableDynamicFormWorkItem {
        public override bool IsValid()
        {
            // The base form's checks come first, then the two COD fields.
            if (!base.IsValid()) return false;

            if (xmlRenderControl == null) return false;

            bool bRet = 
                xmlRenderControl.Values["CODAmountAtCollection"].ToString() != string.Empty &&
                xmlRenderControl.Values["CODAmount"].ToString() != string.Empty;
           
            if (!bRet) ValidationError = "Please enter a valid COD amount";

            return bRet;            
        }

        public override void Save()
        {
            try
            {
                double valueAtCol = Convert.ToDouble(xmlRenderControl.Values["CODAmountAtCollection"]);
                double CODAmount = Convert.ToDouble(xmlRenderControl.Values["CODAmount"]);

                // For example 500 collected against 500 owed skips the delivery item, while 400
                // against 500 leaves it pending. Both values must parse as numbers, or the
                // conversion throws into the catch below and base.Save is not reached.
                if (valueAtCol >= CODAmount)
                {
                    DeleteCODAtDelivery();
                }

                base.Save();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Save Failed: {0}. Please recomplete the form and try again.", ex));
                ExceptionHandling.HandleException(ex);
            }
        }
        
        /// <summary>
        /// Finds the delivery inspection whose recovery ID is this recovery's ID with a '_d'
        /// suffix, then that inspection's child work item of the COD-at-delivery type, and sets its
        /// status to Skipped instead of removing it.
        /// </summary>
        public void DeleteCODAtDelivery()
        {
            Guid CODAtDeliveryGuid = Core.DataAccess.ExecuteScalar<Guid>(string.Format(@"SELECT wi.WorkItemGuid
	    FROM VehicleRecoveries vr 
		    INNER JOIN VehicleRecoveryInspections vi on vr.VehicleRecoveryID + '_d' = vi.VehicleRecoveryID 
		    AND vr.WorkItemGuid = '{1}'
		    INNER JOIN WorkItems wi
			    ON wi.ParentWorkItemGuid = vi.WorkItemGuid
			    AND wi.WorkItemTypeID = {0}", (int)ZenroLin.Shared.Enums.enumWorkItemTypes.CODAtDelivery, ParentWorkItemGuid)); 
            
            Core.DataAccess.ExecuteNonQueryParams(QueryHelper.WorkItem_Update_WorkItemStatus, 
                new SqlCeParameter("WorkItemGuid", CODAtDeliveryGuid),
                new SqlCeParameter("WorkItemStatusID", 
                    (int)ZenroLin.Shared.Enums.enumWorkItemStatusses.Skipped));
        }
    }
}
