/*
 * Shows the customer's collection documents with a single signature page, then applies that
 * signature to every document. Load reads the visit's reference, fills the control with one
 * CollectionDocument per matching row, and prepares the signature control. DoWork shows the form
 * and cancels the work item unless the user confirms with OK. Save writes a signature, a
 * completion status and a location row for each document's own work item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using System.Windows.Forms;
using ZenroLin.Shared;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(Shared.Enums.enumWorkItemTypes.CollectionSummarySign)]
    public class CollectionSummarySignWorkItem : WorkItemBase
    {
        protected CollectionSummarySign collectConsignmentsCtrl;
        WorkItemForm<CollectionSummarySign> wi;
        protected string referenceID;

        /// <summary>
        /// Prefers the root work item when RootPersist is set. Otherwise it uses the parent, and
        /// falls back to this work item when there is no parent.
        /// </summary>
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                if (RootPersist)
                    return DataAccess.GetRootWorkItem(WorkItemGuid);
                else if (ParentWorkItemGuid != Guid.Empty)
                    return ParentWorkItemGuid;
                else
                    return WorkItemGuid;
            }
        }

        public bool RootPersist { get; set; }

        /// <summary>
        /// The value is cached once it is non-empty. A null or empty result is queried again on
        /// every read.
        /// </summary>
        public virtual string ReferenceID
        {
            get
            {
                if (string.IsNullOrEmpty(referenceID))
                    referenceID = DataAccess.ExecuteScalar<string>(string.Format("SELECT ReferenceID FROM CustomerVisits WHERE WorkItemGuid = '{0}'", PersistanceWorkItemGuid));
                return referenceID;
            }
        }

        /// <summary>
        /// Reads visit documents of type 1 or 3, or with no type, together with their work item
        /// description. Any failure goes to HandleException and is not rethrown, so DoWork still
        /// goes on to show the form.
        /// </summary>
        protected virtual void Load()
        {
            try
            {
                collectConsignmentsCtrl = new CollectionSummarySign();

                foreach (object[] objDoc in DataAccess.ExecuteObjectArrayList(string.Format(
@"select d.[WorkItemGuid], d.[DocumentID], d.[DocumentTypeID], d.[QuantityOrdered], d.[QuantityDelivered], d.[DocumentStatusCode], w.[WorkItemDescription], d.FlagID, d.DocumentBarcode FROM CustomerVisitDocuments d
	            INNER JOIN WorkItems w  
		        ON w.WorkItemGuid = d.WorkItemGuid
	            where  d.ReferenceID = '{0}'
                AND (d.[DocumentTypeID] in ({1}) or d.[DocumentTypeID] is null)
            ", ReferenceID, "1,3")))
                {
                    CollectionDocument collDoc = new CollectionDocument();

                    collDoc.WorkItemGuid = CoreConvert.ToNullableGuid(objDoc[0]).GetValueOrDefault();
                    collDoc.DocumentID = Convert.ToString(objDoc[1]).TrimEnd("_c");
                    collDoc.DocumentType = CoreConvert.ToInt32(objDoc[2]);
                    collDoc.Ordered = CoreConvert.ToInt32(objDoc[3]);
                    collDoc.Collected = CoreConvert.ToInt32(objDoc[4]);
                    collDoc.DocumentStatus = Convert.ToString(objDoc[5]);
                    collDoc.WorkItemDescription = Convert.ToString(objDoc[6]);
                    collDoc.Flag = (Shared.Enums.enumCustomerVisitDocumentFlag)CoreConvert.ToInt32(objDoc[7]);
                    collDoc.DocumentBarCode = Convert.ToString(objDoc[8]);
                    collDoc.SetStatus();

                    // IsDirty is cleared after all fields and SetStatus are applied, so a freshly
                    // loaded document starts unchanged.
                    collDoc.IsDirty = false;

                    collectConsignmentsCtrl.Documents.Add(collDoc);
                }

                collectConsignmentsCtrl.signatureControl.Load(Style.StyleManager.GetXmlRenderDocument("ZenroLin.Mobile.WorkItems.Signature.Signature.xml"));
                collectConsignmentsCtrl.signatureControl.SignatureDataControl.Height -= 20; //account for collection reference
                collectConsignmentsCtrl.signatureControl.SignatureDataControl.Width -= 10; //account for collection reference
                collectConsignmentsCtrl.signatureControl.SignatureByControl.Width -= 10; //account for collection reference
            }
            catch (Exception e)
            {
                Exceptions.ExceptionHandling.HandleException(e);
            }
        }

        protected override void DoWork()
        {
            Load();

            wi = WorkItemForm.GetWIForm<CollectionSummarySign>(this, collectConsignmentsCtrl);

            if (wi.ShowDialog() != DialogResult.OK)
                Cancel = true;
        }

        /// <summary>
        /// A failed signature sets ValidationError only if the user is already on tab 1. From
        /// another tab, the first failure just switches to tab 1 and leaves ValidationError as it
        /// was.
        /// </summary>
        public override bool IsValid()
        {
            if (collectConsignmentsCtrl.signatureControl.Validate())
                return true;

            if (collectConsignmentsCtrl.tabs.SelectedIndex == 1)
                ValidationError = collectConsignmentsCtrl.signatureControl.ValidationError;

            collectConsignmentsCtrl.tabs.SelectedIndex = 1;

            return false;
        }

        /// <summary>
        /// The signature is copied onto every document first, and each document is then saved to
        /// its own work item. The wait cursor is restored on both success and failure, and the
        /// exception is rethrown.
        /// </summary>
        public override void Save()
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                collectConsignmentsCtrl.SaveSignatureToDocuments();

                var typedDocuments = collectConsignmentsCtrl.Documents.Cast<CollectionDocument>();
                foreach (var d in typedDocuments)
                {
                    DataAccess.SaveWorkItemData(d.WorkItemGuid, "Signatures",
                                                new KeyValuePair<string, object>("SignatureBy", d.SignatureBy),
                                                new KeyValuePair<string, object>("SignatureData", d.SignatureData));


                    // DateTime.MinValue marks a document that was never completed, so it gets the
                    // current UTC time. An existing completion time is kept.
                    if (d.DateCompleted == DateTime.MinValue)
                        d.DateCompleted = DateTimeUtil.DateTimeUtcNow;

                    DataAccess.ExecuteNonQuery(string.Format(QueryHelper.WorkItemComplete, d.WorkItemGuid, (int)Shared.Enums.enumWorkItemStatusses.Completed, string.Format("convert(datetime, '{0}')", d.DateCompleted.ToString("yyyy/MM/dd HH:mm:ss"))));

                    // The completion time is used for LocationDate, DateLogged and CreationDate.
                    // The row is marked as not triangulated.
                    DataAccess.SaveWorkItemData(d.WorkItemGuid, "Locations",
                    new KeyValuePair<string, object>("UserGuid", GlobalData.CurrentUser.UserGuid),
                    new KeyValuePair<string, object>("Longitude", d.Longitude),
                    new KeyValuePair<string, object>("Latitude", d.Latitude),
                    new KeyValuePair<string, object>("LocationDate", d.DateCompleted),
                    new KeyValuePair<string, object>("Triangulated", false),
                    new KeyValuePair<string, object>("DateLogged", d.DateCompleted),
                    new KeyValuePair<string, object>("CreationDate", d.DateCompleted));
                }
                Cursor.Current = Cursors.Default;
            }
            catch
            {
                Cursor.Current = Cursors.Default;
                throw;
            }
        }

        public override void Delete()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the value formatted as "yyyy-MM-dd HH:mm:ss", or the default text when the value
        /// is null, and passes either through SQLStringFormat.
        /// </summary>
        private string DefaultTimeIsNull(DateTime? val, string defaultVal)
        {
            if (val != null)
            {
                return ((DateTime)val).ToString("yyyy-MM-dd HH:mm:ss").SQLStringFormat();

            }
            else
                return defaultVal.SQLStringFormat();
        }
    }
}
