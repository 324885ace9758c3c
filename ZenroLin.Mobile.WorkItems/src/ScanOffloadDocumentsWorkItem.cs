/*
 * Lets the user edit the consignment documents stored for a customer visit, each a number and a
 * quantity, and writes the differences back to CustomerVisitDocuments. DoWork loads the stored
 * documents into a CollectDocumentsControl and shows it in a modal form, and IsValid defers to
 * that control. Save compares the control's items with the stored list by document number,
 * inserts, updates or deletes rows, then drops the cached list. Rows are keyed by
 * PersistanceWorkItemGuid, which is the parent work item whenever one is set.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems 
{
    [WorkItemType(enumWorkItemTypes.ScanOffloadDocuments)]
    public class ScanOffloadDocumentsWorkItem : WorkItemBase
    {
        protected CollectDocumentsControl collectConsignmentsCtrl;

        private WorkItemForm<CollectDocumentsControl> wi;

        public string DocumentName { get; set; }
        protected string referenceID;

        /// <summary>
        /// Cache behind OriginalConsignments; null means the next access reads the database again.
        /// </summary>
        private List<CollectDocumentsControl.Document> originalConsignments;

        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                // For example a child item that has a parent stores and reads its documents under
                // the parent's guid, while a work item with no parent uses its own.
                if (ParentWorkItemGuid != Guid.Empty) return ParentWorkItemGuid;
                return WorkItemGuid;
            }
        }

        public virtual string ReferenceID
        {
            get
            {
                // Only a non-empty result is cached, so a missing or empty ReferenceID is queried
                // again on every access.
                if (string.IsNullOrEmpty(referenceID))
                {
                    referenceID = Core.DataAccess.ExecuteScalar<string>(string.Format("SELECT ReferenceID FROM CustomerVisits WHERE WorkItemGuid = '{0}'", PersistanceWorkItemGuid));
                }
                return referenceID;
            }
        }

        protected virtual List<CollectDocumentsControl.Document> OriginalConsignments
        {
            get
            {
                if (originalConsignments == null)
                {
                    originalConsignments = new List<CollectDocumentsControl.Document>();

                    // Only rows with DocumentTypeID 3 for this guid are read, the same type that
                    // Save inserts; DocumentID becomes DocumentNumber and QuantityOrdered becomes
                    // Quantity.
                    Core.DataAccess.ExecuteObjectArrayList(string.Format(
                    @"select d.[DocumentID], d.[QuantityOrdered] FROM CustomerVisitDocuments d
	            where d.WorkItemGuid = '{0}'
                AND d.[DocumentTypeID] = 3", PersistanceWorkItemGuid)).ForEach(
                        p => originalConsignments.Add(
                        new CollectDocumentsControl.Document
                        {
                            DocumentNumber = Convert.ToString(p[0]),
                            Quantity = CoreConvert.ToInt32(p[1])
                        }));
                }
                return originalConsignments;
            }
        }

        /// <summary>
        /// Creates a control filled by its own LoadTest instead of from stored rows.
        /// </summary>
        public virtual void LoadTest()
        {
            // Create the user control
            collectConsignmentsCtrl = new CollectDocumentsControl();
            collectConsignmentsCtrl.LoadTest();
        }

        protected virtual void Load()
        {
            // Create the user control
            collectConsignmentsCtrl = new CollectDocumentsControl();
            collectConsignmentsCtrl.Items = OriginalConsignments;
        }


        protected override void DoWork()
        {
            // Load consignments etc. Create new user control and set it up.
            Load();

            // Cancel is set when the dialog closes with anything but OK; the form is kept in wi.
            wi = WorkItemForm.GetWIForm(this, collectConsignmentsCtrl);
            
            if (wi.ShowDialog() != DialogResult.OK)
            {
                Cancel = true;
            }
        }

        public override bool IsValid()
        {
            // Relies on DoWork having created the control; before that the field is null.
            return collectConsignmentsCtrl.OK();
        }

        public override void Save()
        {
            // Loop new items, compare to original and do the relavent updates.
            foreach (var consignment in collectConsignmentsCtrl.Items)
            {
                // Matching uses DocumentNumber only. For example, originals A with 2 and B with 5
                // against items A 2, B 3 and C 1 update B, insert C and delete nothing.
                CollectDocumentsControl.Document original =
                    OriginalConsignments.FirstOrDefault(
                        p => p.DocumentNumber == consignment.DocumentNumber);

                if (original == null)
                {
                    // New rows get fixed values: no pages, collect set, COD cleared, nothing
                    // delivered, document type 3 and an empty status code.
                    Core.DataAccess.ExecuteNonQueryParams(
@"INSERT INTO CustomerVisitDocuments ([WorkItemGuid],[ReferenceID],[DocumentID],[NumberOfPages],[Collect],[COD], [QuantityOrdered], [QuantityDelivered], [DocumentTypeID], [DocumentStatusCode]) VALUES (@WorkItemGuid,@ReferenceID,@DocumentID,0,1,0,@QuantityOrdered,0,3,'')",
                        new SqlCeParameter("WorkItemGuid", PersistanceWorkItemGuid.ToString()),
                        new SqlCeParameter("ReferenceID", ReferenceID ?? string.Empty),
                        new SqlCeParameter("DocumentID", consignment.DocumentNumber ?? string.Empty),
                        new SqlCeParameter("QuantityOrdered", consignment.Quantity));
                }
                else if (original.Quantity != consignment.Quantity)
                {
                    // This targets CustomerVisitDocuments, the table the originals were read
                    // from, so a quantity change is visible in the next OriginalConsignments load.
                    Core.DataAccess.ExecuteNonQueryParams(
@"UPDATE CustomerVisitDocuments SET [QuantityOrdered] = @QuantityOrdered, [QuantityDelivered] = 0 WHERE [WorkItemGuid] = @WorkItemGuid AND [DocumentID] = @DocumentID",
                        new SqlCeParameter("WorkItemGuid", PersistanceWorkItemGuid.ToString()),
                        new SqlCeParameter("DocumentID", consignment.DocumentNumber ?? string.Empty),
                        new SqlCeParameter("QuantityOrdered", consignment.Quantity));
                }
            }

            // Now remove original consignments that are no longer on the list.
            foreach (var original in OriginalConsignments)
            {
                CollectDocumentsControl.Document consignment =
                    collectConsignmentsCtrl.Items.FirstOrDefault(
                        p => p.DocumentNumber == original.DocumentNumber);

                // It was on the original so delete it
                if (consignment == null)
                {
                    // The delete also matches ReferenceID, so it removes a row only when the
                    // stored ReferenceID equals the one read for this visit.
                    Core.DataAccess.ExecuteNonQueryParams(
@"DELETE FROM CustomerVisitDocuments WHERE [WorkItemGuid] = @WorkItemGuid AND [ReferenceID]= @ReferenceID AND [DocumentID] = @DocumentID",
                        new SqlCeParameter("WorkItemGuid", PersistanceWorkItemGuid.ToString()),
                        new SqlCeParameter("ReferenceID", ReferenceID ?? string.Empty),
                        new SqlCeParameter("DocumentID", original.DocumentNumber ?? string.Empty));
                }
            }

            // Make sure we load a fresh copy.
            originalConsignments = null;
        }

        /// <summary>
        /// Nothing is removed here; the document rows stay when the work item is deleted.
        /// </summary>
        public override void Delete()
        {
        }
    }
}
