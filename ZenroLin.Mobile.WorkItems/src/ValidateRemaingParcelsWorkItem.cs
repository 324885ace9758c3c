/*
 * Lists the products on collection documents under a work item that still have quantity left to
 * account for, and waits for the user to confirm them in a dialog. Load runs the query below with
 * the persistence guid, which is the root work item while RootPersist is on (the constructor turns
 * it on). It merges the rows by product code and hands them to the control. DoWork then shows the
 * form and cancels the work item unless the dialog returns OK. Save and Delete do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls;
using System.Data.SqlServerCe;
using ZenroLin.Shared.Enums;
using ZenroLin.Exceptions;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.ValidateRemaingParcels)]
    public class ValidateRemaingParcelsWorkItem : WorkItemBase
    {
        /// <summary>
        /// The control is rebuilt on each Load, replacing any earlier instance.
        /// </summary>
        protected ValidateRemaingParcelsControl validateRemaingParcelsControl;
        private WorkItemForm<ValidateRemaingParcelsControl> wi = null;
        
        /// <summary>
        /// The field is public, so the query can be replaced before DoWork runs; Load reads its
        /// columns by position.
        /// </summary>
        public string ValidateRemaingParcels_Select;

        public ValidateRemaingParcelsWorkItem() : base()
        {
            // Each product on a child's collection document (ID ending in _c) is paired with the
            // same product on the delivery document whose ID ends in _d instead. The status is the
            // collection's status, or the delivery's when that is null. QuantityRemaining adds up
            // to three terms: ordered minus delivered when the collection status starts with *,
            // collection minus delivery delivered when the delivery status doesn't start with *,
            // and the whole collected quantity when no delivery row exists or its work item status
            // is 6, 7 or 8. Only positive totals are kept.
            ValidateRemaingParcels_Select =
@"SELECT *
            FROM (SELECT CollectionProducts.[ProductCode], 
                    CASE WHEN CollectionProducts.[QuantityStatusCode] is null THEN DeliveryProducts.[QuantityStatusCode] ELSE CollectionProducts.[QuantityStatusCode] END as QuantityStatusCode,
                    CollectionProducts.[ProductDescription], 
                    CollectionProducts.[ProductBarcode],
                    CASE WHEN CollectionProducts.QuantityStatusCode like '[*]%' THEN CollectionProducts.[QuantityOrdered] - CollectionProducts.[QuantityDelivered] ELSE 0 END +
                    --CASE WHEN CHARINDEX('_x_c', CollectionProducts.DocumentID, LEN(CollectionProducts.DocumentID) - 4)  > 0 AND CollectionProducts.[QuantityOrdered] > 0 THEN CollectionProducts.[QuantityDelivered] ELSE 0 END +
                    CASE WHEN DeliveryProducts.QuantityStatusCode not like '[*]%' THEN CollectionProducts.[QuantityDelivered] - DeliveryProducts.QuantityDelivered ELSE 0 END +
                    CASE WHEN DeliveryProducts.QuantityDelivered is null OR DeliveryWorkItems.WorkItemStatusID in (6, 7, 8) THEN CollectionProducts.[QuantityDelivered] ELSE 0 END
                        as QuantityRemaining
                    FROM WorkItems
                        INNER JOIN CustomerVisits
	                        ON WorkItems.WorkItemGuid = CustomerVisits.WorkItemGuid
                        INNER JOIN CustomerVisitDocuments as CollectionDocs
	                        ON CustomerVisits.ReferenceID = CollectionDocs.ReferenceID 
		                        AND SUBSTRING(CollectionDocs.DocumentID, len(CollectionDocs.DocumentID) - 1, len(CollectionDocs.DocumentID)) = '_c'
                        INNER JOIN CustomerVisitDocumentProducts as CollectionProducts
	                        ON CollectionDocs.DocumentID = CollectionProducts.DocumentID 
                        LEFT JOIN [CustomerVisitDocumentProducts] DeliveryProducts 
	                        ON DeliveryProducts.DocumentID = SUBSTRING(CollectionProducts.DocumentID, 1, len(CollectionProducts.DocumentID) -2) + '_d' AND DeliveryProducts.ProductCode = CollectionProducts.ProductCode
                        LEFT JOIN CustomerVisitDocuments as DeliveryDocs
                            ON DeliveryProducts.DocumentID = DeliveryDocs.DocumentID 
                        LEFT JOIN CustomerVisits as DeliveryCustomerVisits
                            ON DeliveryDocs.ReferenceID = DeliveryCustomerVisits.ReferenceID
                                --AND SUBSTRING(DeliveryDocs.DocumentID, len(DeliveryDocs.DocumentID) - 1, len(DeliveryDocs.DocumentID)) = '_d'
                        LEFT JOIN WorkItems as DeliveryWorkItems
                            ON DeliveryCustomerVisits.WorkItemGuid = DeliveryWorkItems.WorkItemGuid
                    WHERE WorkItems.ParentWorkItemGuid = @PersistanceWorkItemGuid 
                        AND WorkItems.WorkItemStatusID not in (6, 7, 8)) as remaining
            WHERE remaining.QuantityRemaining > 0";
            // With RootPersist on, PersistanceWorkItemGuid resolves to the root work item.
            RootPersist = true;
        }

        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                if (RootPersist)
                {
                    // The root is looked up in the database on every read; it is not cached.
                    return DataAccess.GetRootWorkItem(WorkItemGuid);
                }
                // Without root persistence, the parent is used when set, otherwise this work
                // item's own guid.
                return ParentWorkItemGuid != Guid.Empty ? ParentWorkItemGuid : WorkItemGuid;
            }
        }

        public bool RootPersist { get; set; }
        
        protected virtual void Load()
        {
            try
            {
                validateRemaingParcelsControl = new ValidateRemaingParcelsControl();

                var remainingList = new List<RemainingProduct>();
                // Example: ordered 10 and collected 8 with status *A, delivery 5 with status B,
                // gives (10 - 8) + (8 - 5) + 0 = 5 remaining.
                var query =
                        ValidateRemaingParcels_Select;

                //Load the Products
                foreach (var row in DataAccess.ExecuteObjectArrayList(query,
                    new SqlCeParameter("PersistanceWorkItemGuid", PersistanceWorkItemGuid)))
                {
                    // Columns are read by position in the query's select order: code, status,
                    // description, barcode, quantity remaining.
                    var p = new RemainingProduct
                    {
                        ProductCode = CoreConvert.ToString(row[0]),
                        StatusCode = CoreConvert.ToString(row[1]),
                        ProductDescription = CoreConvert.ToString(row[2]),
                        ProductBarCode = CoreConvert.ToString(row[3]),
                        QuantityRemaining = CoreConvert.ToInt32(row[4])
                    };
                    remainingList.Add(p);
                }

                // Rows for one product from several documents merge into one row. Quantities are
                // summed and each text field takes its largest string; for example, P1 rows of 3
                // and 2 become a single P1 with 5.
                validateRemaingParcelsControl.Products.AddRange(
                    remainingList.GroupBy(p => p.ProductCode).Select(p =>
                        new RemainingProduct
                        {
                            ProductCode = p.Key,
                            StatusCode = p.Max(s => s.StatusCode),
                            ProductDescription = p.Max(s => s.ProductDescription),
                            ProductBarCode = p.Max(s => s.ProductBarCode),
                            QuantityRemaining = p.Sum(s => s.QuantityRemaining)
                        }).ToArray());
            }
            catch(Exception ex)
            {
                // After a failure the error is handled, and DoWork still shows whatever control
                // was built, possibly with partial or no products.
                ExceptionHandling.HandleException(ex);
            }
        }

        protected override void DoWork()
        {
            Load();
            wi = WorkItemForm.GetWIForm<ValidateRemaingParcelsControl>(this, validateRemaingParcelsControl);
            // Any result other than OK, including closing the form, marks the work item as
            // cancelled.
            if (wi.ShowDialog() !=  System.Windows.Forms.DialogResult.OK)
            {
                this.Cancel = true;
            }
        }

        public override bool IsValid()
        {
            // There is nothing to check, so the work item is always valid.
            return true;
        }

        public override void Save()
        {
            //do nothing
        }

        public override void Delete()
        {
        }
    }
}
