/*
 * Turns each row of CustomerVisitDocuments into its own work item. For every document it creates a
 * work item from a fixed template, placed in order directly after this item, names it after the
 * document ID and describes it by page count. It then writes the new work item's GUID back onto
 * the document row. Save and Delete do nothing, and any failure is logged and shown to the user
 * while rows handled before it keep their changes.
 */
using System;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls.WorkItemControls;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.WorkItems;
using ZenroLin.Shared.Enums;
using System.Data;
using System.Data.SqlServerCe;
using ZenroLin.Exceptions;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.CreateCustomerVisitDocumentsWorkItem)]
    public class CreateCustomerVisitDocumentsWorkItem : WorkItemBase
    {
        /// <summary>
        /// Template from which each per-document work item is created.
        /// </summary>
        public static Guid CustomerVisitDocumentTemplateGuid = new Guid("278D8932-0770-4D58-82DB-2B714F6EB9E0");

        protected override void DoWork()
        {
            try
            {
                using (var reader = DataAccess.ExecuteReader(string.Format("SELECT DocumentID, ReferenceID, NumberOfPages FROM CustomerVisitDocuments")))
                {
                    // Documents get consecutive order indexes after this item: if this item has
                    // OrderIndex 4, the first document's work item gets 5 and the next gets 6.
                    int orderIndex = DataAccess.ExecuteScalar<int>(string.Format("SELECT OrderIndex FROM WorkItems WHERE WorkItemGuid = '{0}'", WorkItemGuid)) + 1;
                    while (reader.Read())
                    {                        
                        var origDocumentId = reader.GetString(0);
                        var referenceId = reader.GetString(1);
                        var numPages = reader.GetInt32(2);              
                        // Only the first GUID returned from the template is used, and it is
                        // renamed below.
                        var newWorkItemGuid = DataAccess.CreateWorkItemsFromTemplate(CustomerVisitDocumentTemplateGuid, false, orderIndex, ParentWorkItemGuid)[0];                       
                        DataAccess.ExecuteNonQueryParams("UPDATE WorkItems SET WorkItemName = @WorkItemName, WorkItemDescription = @WorkItemDescription WHERE WorkItemGuid = @WorkItemGuid",
                            new SqlCeParameter("WorkItemName", origDocumentId),
                            new SqlCeParameter("WorkItemDescription", numPages + " Pages"),
                            new SqlCeParameter("WorkItemGuid", newWorkItemGuid));
                        // Links the document row to its new work item by DocumentID.
                        DataAccess.ExecuteNonQueryParams("UPDATE CustomerVisitDocuments SET WorkItemGuid = @WorkItemGuid WHERE DocumentID = @DocumentID",
                            new SqlCeParameter("WorkItemGuid", newWorkItemGuid),
                            new SqlCeParameter("DocumentID", origDocumentId));
                        orderIndex++;
                    }                  
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
                MessageBox.Show(ex.Message);                 
            }                        
        }
        public override void Save()
        {

        }
        public override void Delete()
        {

        }
    }
}
