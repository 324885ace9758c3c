/*
 * Lets the user review the customer-visit documents held under a work item, then validates them
 * and writes their quantities, statuses and signatures back. DoWork loads the documents from the
 * cached OriginalDocuments query into a ReviewDocumentsControl and shows it in a dialog. If the
 * dialog does not return OK, the work item is marked cancelled. IsValid and Save read the
 * control's Items, so DoWork or LoadTest must have created the control first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.ReviewDocuments)]
    public class ReviewDocumentsWorkItem : WorkItemBase
    {
        protected ReviewDocumentsControl reviewDocumentsCtrl;
        private WorkItemForm<ReviewDocumentsControl> wi;
        private List<ZenroLin.Mobile.Controls.ReviewDocumentsControl.Document> originalDocuments;

        #region Persistance
        /// <summary>
        /// Child work items use their parent's key, so documents are looked up under the parent
        /// guid. The item's own WorkItemGuid is used only when no parent is set.
        /// </summary>
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                return this.ParentWorkItemGuid != Guid.Empty ? this.ParentWorkItemGuid : this.WorkItemGuid;
            }
        }

        protected virtual List<ZenroLin.Mobile.Controls.ReviewDocumentsControl.Document> OriginalDocuments
        {
            get
            {
                // The query runs only once. Later reads return the same cached list, even if the
                // database has changed since.
                if (this.originalDocuments == null)
                {
                    this.originalDocuments = new List<ZenroLin.Mobile.Controls.ReviewDocumentsControl.Document>();
                    var sql = string.Format(@"SELECT d.WorkItemGuid, d.DocumentID, d.QuantityOrdered as Ordered, d.QuantityDelivered, d.DocumentStatusCode from WorkItems wiDoc
	        INNER JOIN CustomerVisitDocuments d
		        ON wiDoc.ParentWorkItemGuid = '{0}'
		        AND d.WorkItemGuid = wiDoc.WorkItemGuid", this.PersistanceWorkItemGuid);

                    // Each row is read by position, so the column order in the SELECT must match
                    // indices 0 to 4 here.
                    DataAccess.ExecuteObjectArrayList(sql)
                        .ForEach(p => this.originalDocuments.Add(new ZenroLin.Mobile.Controls.ReviewDocumentsControl.Document
                        {
                            WorkItemGuid = CoreConvert.ToGuid(p[0]),
                            DocumentID = Convert.ToString(p[1]),
                            Ordered = CoreConvert.ToInt32(p[2]),
                            Delivered = CoreConvert.ToInt32(p[3]),
                            DocumentStatus = Convert.ToString(p[4])
                        }));
                }
                return this.originalDocuments;
            }
        }
        #endregion

        public virtual void LoadTest()
        {
            this.reviewDocumentsCtrl = new ReviewDocumentsControl();
            this.reviewDocumentsCtrl.LoadTest();
        }

        protected virtual void Load()
        {
            this.reviewDocumentsCtrl = new ReviewDocumentsControl();
            this.reviewDocumentsCtrl.Items = this.OriginalDocuments;
            this.reviewDocumentsCtrl.cboEditReasons.PopulateFromLookupItems("CustomerVisitDocumentReasonCodes");
        }
        
        protected override void DoWork()
        {
            this.Load();
            
            this.wi = WorkItemForm.GetWIForm(this, this.reviewDocumentsCtrl);
            var result = wi.ShowDialog();
            if (result != DialogResult.OK)
            {
                base.Cancel = true;
            }
            
            return;
        }

        public override bool IsValid()
        {
            // A document counts as handled once it has either a signature or a status. For
            // example, a signed document with no status passes, but a single document with neither
            // fails the whole check.
            if (this.reviewDocumentsCtrl.Items.FirstOrDefault(p => string.IsNullOrEmpty(p.SignatureData) && string.IsNullOrEmpty(p.DocumentStatus)) != null)
            {
                this.ValidationError = "Please accept or decline all documents";
                return false;
            }
            
            return true;
        }

        public override void Save()
        {
            foreach (var doc in this.reviewDocumentsCtrl.Items)
            {
                try
                {
                    // Signatures are stored only for documents that were signed. The document row
                    // is updated either way.
                    if (!string.IsNullOrEmpty(doc.SignatureData))
                        DataAccess.SaveWorkItemData(doc.WorkItemGuid, "Signatures",
                             new KeyValuePair<string, object>("SignatureBy", doc.SignatureBy),
                             new KeyValuePair<string, object>("SignatureData", doc.SignatureData));

                    // Rows are matched by DocumentID. The text values pass through SqlEscape so
                    // that embedded quotes stay inside the quoted literals, and string.Format
                    // writes a null status as an empty string.
                    DataAccess.ExecuteNonQuery(string.Format("UPDATE CustomerVisitDocuments SET [QuantityOrdered] = {1}, [QuantityDelivered] = {2}, [DocumentStatusCode] = '{3}' WHERE [DocumentID] = '{0}'", SqlEscape(doc.DocumentID), doc.Ordered, doc.Delivered, SqlEscape(doc.DocumentStatus)));
                }
                catch (Exception ex)
                {
                    // The first failing document stops the loop, and only the original error's
                    // message is carried into the new exception.
                    throw new Exception(string.Format("Error in ReviewDocumentsWorkItem.Save: {0}", ex.Message));
                }
            }
        }

        private static string SqlEscape(string value)
        {
            // Doubling each single quote is how SQL writes a literal quote inside a quoted string.
            // A null value is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        public override void Delete()
        {
        }
    }
}
