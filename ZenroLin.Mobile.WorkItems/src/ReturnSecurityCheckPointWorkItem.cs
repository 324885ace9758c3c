/*
 * Implements a return security checkpoint whose form asks for a cylinder count, validated by SQL
 * that compares it with the quantity still held. The validation SQL is assembled lazily from a
 * select part and a totals query, both set in the constructor. IsValid runs the base validation
 * and records the totals and entered count in Data for diagnostics. When validation passes and the
 * retry counter is positive, it also sets status 6 on sibling work items from one template.
 */
using System;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Controls.Xml;
using System.Windows.Forms;
using ZenroLin.Mobile.WorkItems;
using ZenroLin.Shared.Enums;
using System.Data.SqlServerCe;
using ZenroLin.Exceptions;


namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.ReturnSecurityCheckPoint)]
    public class ReturnSecurityCheckPointWorkItem : RootPersistableDynamicFormWorkItem
    {
        /// <summary>
        /// Select and query parts combined by ValidateWorkItemSQL; they must be set before its
        /// first read, because the combined text is cached after that.
        /// </summary>
        public string ReturnSecurityCheckPoint_Select = null;
        public string ReturnSecurityCheckPoint_Query = null;
        
       

        /// <summary>
        /// Built once: while the base value is empty it becomes Select + " FROM (" + Query + ") as
        /// x", and later reads return that cached text. Assigning throws, so the SQL can only be
        /// changed through the two fields.
        /// </summary>
        public override string ValidateWorkItemSQL
        {
            get
            {
                if (string.IsNullOrEmpty(base.ValidateWorkItemSQL))
                {
                    base.ValidateWorkItemSQL = ReturnSecurityCheckPoint_Select +
                    @"
                        FROM (" + ReturnSecurityCheckPoint_Query + ") as x ";
                }
                return base.ValidateWorkItemSQL;
            }
            set
            {
                throw new Exception("Set ReturnSecurityCheckPoint_Query and/or ReturnSecurityCheckPoint_Select");
            }
        }
        

        public ReturnSecurityCheckPointWorkItem()
        {
            // Yields null when collected minus delivered equals the entered count, and the
            // mismatch message otherwise: 10 collected and 7 delivered with a count of 3 gives
            // null, while a count of 2 gives the message. An empty count becomes null, and
            // comparing with null is not true, so an empty count also gives the message.
            ReturnSecurityCheckPoint_Select = @"SELECT CASE WHEN (TotalCollected - TotalDelivered) = 
                CASE WHEN LEN(@ReturnSecurityParcelLoadCount) = 0 THEN null ELSE Convert(int, @ReturnSecurityParcelLoadCount) END THEN null 
                    ELSE 'Cylinder Count must match the quantity remaining' END ";

            // Produces one row of TotalCollected and TotalDelivered, with nulls turned to 0, over
            // child work items of @PersistanceWorkItemGuid whose status is not 6, 7 or 8. Delivery
            // documents end in "_d" and collection documents in "_c"; each delivery product is
            // paired with the same product on the document with the suffix swapped, e.g. "X1_d" to
            // "X1_c". Only a non-empty status code not starting with "*" makes delivered use the
            // delivery quantity; otherwise the paired collection quantity is used. A "*" code
            // makes collected use the ordered quantity. Both sums carry ID 1, so the join yields
            // one row.
            ReturnSecurityCheckPoint_Query = @"SELECT CASE WHEN c.TotalCollected IS NULL THEN 0 ELSE c.TotalCollected END as TotalCollected, 
                CASE WHEN d.TotalDelivered IS NULL THEN 0 ELSE d.TotalDelivered END as TotalDelivered
        FROM (
	        SELECT 1 as ID, SUM(
		        CASE 
			        WHEN DeliveryProducts.QuantityDelivered IS NULL THEN 0 
			        ELSE 
				        CASE 
					        WHEN LEN(DeliveryProducts.QuantityStatusCode) > 0 AND DeliveryProducts.QuantityStatusCode like '[*]%' THEN CollectionProducts.QuantityDelivered 
					        WHEN LEN(DeliveryProducts.QuantityStatusCode) > 0 AND DeliveryProducts.QuantityStatusCode not like '[*]%' THEN DeliveryProducts.QuantityDelivered  
					        ELSE CollectionProducts.QuantityDelivered 
				        END 
		        END) as TotalDelivered 
	        FROM WorkItems 
		        INNER JOIN CustomerVisits 
			        ON WorkItems.WorkItemGuid = CustomerVisits.WorkItemGuid 
		        INNER JOIN CustomerVisitDocuments as DeliveryDocs  
			        ON CustomerVisits.ReferenceID = DeliveryDocs.ReferenceID 
				        AND SUBSTRING(DeliveryDocs.DocumentID, len(DeliveryDocs.DocumentID) - 1, len(DeliveryDocs.DocumentID)) = '_d' 
		        INNER JOIN CustomerVisitDocumentProducts as DeliveryProducts 
			        ON DeliveryDocs.DocumentID = DeliveryProducts.DocumentID 
		        LEFT JOIN CustomerVisitDocumentProducts as CollectionProducts 
			        ON CollectionProducts.DocumentID = SUBSTRING(DeliveryProducts.DocumentID, 1, len(DeliveryProducts.DocumentID) -2) + '_c' 
				        AND CollectionProducts.ProductCode = DeliveryProducts.ProductCode 
		        WHERE WorkItems.ParentWorkItemGuid = @PersistanceWorkItemGuid 
			        AND WorkItems.WorkItemStatusID not in (6, 7, 8)
	        ) as d 
	        INNER JOIN (
	        SELECT 1 as ID, SUM(
		        CASE 
			        WHEN CollectionProducts.QuantityDelivered IS NULL THEN 0 
			        ELSE 
				          CASE 
					        --WHEN CollectionProducts.QuantityStatusCode = 'M' THEN 0 
					        WHEN LEN(CollectionProducts.QuantityStatusCode) > 0 AND CollectionProducts.QuantityStatusCode like '[*]%' THEN CollectionProducts.QuantityOrdered 
					        ELSE CollectionProducts.QuantityDelivered 
				        END 
		        END) as TotalCollected 
	        FROM WorkItems 
		        INNER JOIN CustomerVisits 
			        ON WorkItems.WorkItemGuid = CustomerVisits.WorkItemGuid 
		        INNER JOIN CustomerVisitDocuments as CollectionDocs 
			        ON CustomerVisits.ReferenceID = CollectionDocs.ReferenceID 
				        AND SUBSTRING(CollectionDocs.DocumentID, len(CollectionDocs.DocumentID) - 1, len(CollectionDocs.DocumentID)) = '_c' 
		        INNER JOIN CustomerVisitDocumentProducts as CollectionProducts 
			        ON CollectionDocs.DocumentID = CollectionProducts.DocumentID 
	        WHERE WorkItems.ParentWorkItemGuid = @PersistanceWorkItemGuid 
		        AND WorkItems.WorkItemStatusID not in (6, 7, 8)
	        ) as c ON d.ID = c.ID";

            XmlForm = "ZenroLin.Mobile.WorkItems.SecurityCheckPoint.ReturnSecurityCheckPoint.xml";
            TableName = "Routes";
            // Read by IsValid: the sibling status update runs only while this is above zero.
            ValidateWorkItemSQLRetryCounter = 3;
            SupervisorAuthorization = true;
        }

        public override bool IsValid()
        {
            bool ret = base.IsValid();
            try
            {
                // Data collects a diagnostic trace, e.g. "PersistanceWorkItemGuid: G
                // TotalCollected: 10 TotalDelivered: 7 ReturnSecurityParcelLoadCount: 3".
                Data = string.Format("PersistanceWorkItemGuid: {0} ", PersistanceWorkItemGuid);
                // Runs only the totals query, not the combined validation SQL, to record the two
                // sums.
                object[] totals = DataAccess.ExecuteObjectArrayParams(ReturnSecurityCheckPoint_Query, new SqlCeParameter("PersistanceWorkItemGuid", PersistanceWorkItemGuid));
                if (totals.Length == 2)
                {
                    // The object array is passed as the params array of string.Format, so its two
                    // elements fill the two placeholders.
                    Data += string.Format("TotalCollected: {0} TotalDelivered: {1} ", totals);
                }
                if (xmlRenderControl.Values.ContainsKey("ReturnSecurityParcelLoadCount"))
                {
                    Data += string.Format("ReturnSecurityParcelLoadCount: {0}", xmlRenderControl.Values["ReturnSecurityParcelLoadCount"]);
                }
            }
            catch (Exception exc)
            {
                // Diagnostic failures are logged and do not change the result taken from
                // base.IsValid.
                ExceptionHandling.HandleException(exc, true);
            }
            if (ret)
            {
                //fleet admin
                if (ValidateWorkItemSQLRetryCounter > 0 )
                {
                    // Sets status 6 on work items under the same parent that were created from the
                    // template with this fixed GUID; runs only after validation passed.
                    string q = @"UPDATE WorkItems SET WorkItemStatusID = 6 WHERE WorkItems.ParentWorkItemGuid = @ParentWorkItemGuid AND WorkItems.WorkItemTemplateItemGuid = '4C2D7048-364A-4FD3-84F6-31B044C71461'";
                    DataAccess.ExecuteNonQueryParams(q, new SqlCeParameter() { ParameterName = "ParentWorkItemGuid", Value = base.ParentWorkItemGuid });
                }
            }
            return ret;
        }

    }
}
