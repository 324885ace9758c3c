/*
 * Runs a document-delivery step and also acts as a photo data table. Load builds a
 * DeliverDocumentsControl from an embedded XML metadata form and from the documents linked to
 * child work items of PersistanceWorkItemGuid. DoWork shows it in a modal work-item form, and
 * IsValid defers to the control's DoNext. Save writes each document's status, plus its signature
 * and metadata when a signature was captured. NewRow runs a modal camera capture, moves the image
 * into a cache folder beside the assembly (emptied in the constructor), and adds a row to the
 * lazily loaded Photos table. Load must run before OriginalDocuments or GetDocumentMetaData is
 * read, because both go through deliverDocumentsCtrl.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Microsoft.Synchronization.Data;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.WinApi;
using ZenroLin.Shared;
using ZenroLin.Shared.Core;
using ZenroLin.Shared.Enums;
using System;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Devices;
using ZenroLin.Mobile.Style;
using WorkItemCameraControl = ZenroLin.Mobile.Controls.WorkItemControls.CameraControl;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;
using System.Linq;
using ZenroLin.Mobile.Controller;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.DeliverDocuments)]
    public class DeliverDocumentsWorkItem : WorkItemBase, IDataTable
    {
        /// <summary>
        /// Full path of the folder that captured photos are moved into. cameraInit sets it, and it
        /// stays empty if that setup throws before the path is built.
        /// </summary>
        string cameraCacheFolder = String.Empty;

        public string DocumentMetaDataXmlFile { get; set; }
        public string DocumentMetaDataTableName { get; set; }
        public string DocumentMetaDataName { get; set; }

        public DeliverDocumentsWorkItem()
        {
            // The same table name is passed to the metadata control's GetValues and to
            // SaveWorkItemData, so document metadata is read from and written to one table.
            DocumentMetaDataTableName = "WorkItemValues";
            // Embedded XML form resource that Load renders through StyleManager into the metadata
            // control.
            DocumentMetaDataXmlFile = "ZenroLin.Mobile.WorkItems.DeliverDocuments.DamageCondition.xml";
            // Load uses this as the caption of the tabPayment tab.
            DocumentMetaDataName = "Details";

            this.DisableSync = true;
            // Camera setup also deletes every file already in the cache folder, so each new
            // instance starts with an empty cache.
            cameraInit();
        }

        private void cameraInit()
        {
            try
            {
                // A device camera provider is preferred when one exists; otherwise the built-in
                // work-item camera control is used.
                if (CameraFactory.HasCamera)
                    cameraControl = CameraFactory.GetCameraProvider().GetCameraControl();

                if (cameraControl == null)
                    cameraControl = new WorkItemCameraControl();

                if (cameraControl == null)
                    MessageBox.Show(null, "Cannot Open Camera.", "Camera not found", MessageBoxIcon.Error);

                // The cache folder is <assembly folder>\Cache\DeliverDocWi. CreateDirectory leaves
                // an existing folder as it is, so this is repeatable.
                cameraCacheFolder = System.IO.Path.GetDirectoryName(this.GetType().Assembly.ManifestModule.FullyQualifiedName);
                cameraCacheFolder = System.IO.Path.Combine(cameraCacheFolder, "Cache");

                Directory.CreateDirectory(cameraCacheFolder);
                cameraCacheFolder = System.IO.Path.Combine(cameraCacheFolder, "DeliverDocWi");
                Directory.CreateDirectory(cameraCacheFolder);

                //Clear the Cache
                string[] files = System.IO.Directory.GetFiles(cameraCacheFolder,"*.*");
                // Each delete has its own try, so a file that cannot be removed is reported and
                // the rest are still cleared.
                foreach(string file in files)
                {
                    try
                    {
                        System.IO.File.Delete(file);
                    }
                    catch(Exception ex)
                    {
                        ExceptionHandling.HandleException(ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any setup failure is reported and not rethrown, so construction still completes.
                ExceptionHandling.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Hosts the shared camera control in a fresh modal sub form. On OK it moves the file the
        /// camera wrote into the cache folder, named after a new guid with the original extension.
        /// Returns true only after that move succeeds. It returns false on cancel, a missing file,
        /// no usable control, or a reported exception. On cancel or a missing file both outputs
        /// remain Guid.Empty and empty.
        /// </summary>
        private bool cameraCaptureImage(out Guid photoId, out string fileName)
        {

            photoId = Guid.Empty;
            fileName = string.Empty;

            Control ctrlCamera = cameraControl as Control;
            try
            {

                // Disposes any leftover sub form before a new one is created.
                if (cameraForm != null)
                    cameraForm.Dispose();

                cameraForm = new WorkItemSubForm();

                if (ctrlCamera != null)
                {
                    // The control is reparented into the new form each time. The finally block
                    // detaches it again, because disposing a WinForms container disposes its
                    // children, and this one control is reused for later captures.
                    ctrlCamera.Parent = cameraForm.ControlHost;
                    ctrlCamera.Dock = DockStyle.Fill;

                    if (cameraForm.ShowDialog() != DialogResult.OK)
                        return false;

                    string cameraFileName = cameraControl.FileName;

                    if(!System.IO.File.Exists(cameraFileName))
                    {
                        MessageBox.Show(null, "Camera Image file missing.", "Image not found", MessageBoxIcon.Error);
                        return false;
                    }

                    //Move file to Cache Folder
                    photoId = Guid.NewGuid();
                    // Only the extension of the camera file is kept. For example, a camera file
                    // ending in .jpg becomes "<new guid>.jpg"; the ".xxx" is just a placeholder
                    // for ChangeExtension to replace.
                    fileName = Path.ChangeExtension(photoId + ".xxx", Path.GetExtension(cameraFileName));
                    fileName = System.IO.Path.Combine(cameraCacheFolder, fileName);

                    System.IO.File.Move(cameraFileName, fileName);

                    return true;
                }
                else
                    MessageBox.Show(null, "Cannot Activate Camera.", "Camera not found", MessageBoxIcon.Error);


            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex, true);
            }
            finally
            {
                if (ctrlCamera != null)
                    ctrlCamera.Parent = null;

                if (cameraForm != null)
                {
                    cameraForm.Dispose();
                    cameraForm = null;
                }
            }

            // Reached after the "Cannot Activate Camera" message or after a reported exception.
            return false;
        }

        #region PersistanceWorkItemGuid
        public override Guid PersistanceWorkItemGuid
        {
            // When a parent guid is set, documents and photos are read and stored under the
            // parent; otherwise under this work item's own guid.
            get { return ParentWorkItemGuid == Guid.Empty ? WorkItemGuid : ParentWorkItemGuid; }
        }
        #endregion

        #region Properties
        private WorkItemForm<DeliverDocumentsControl> wi;
        protected DeliverDocumentsControl deliverDocumentsCtrl;

        //For camera
        ICameraControl cameraControl;
        WorkItemSubForm cameraForm;

        /// <summary>
        /// Loaded once, then cached. The query returns one document per row for every child work
        /// item of PersistanceWorkItemGuid. Because of the LEFT JOIN, a document without a
        /// signature gets empty SignatureBy and SignatureData (Convert.ToString turns null and
        /// DBNull into ""). A child with two Signatures rows yields two entries. Each entry also
        /// pulls its metadata from deliverDocumentsCtrl, so the control and its XML must already be
        /// loaded.
        /// </summary>
        protected virtual List<DeliverDocumentsControl.Document> OriginalDocuments
        {
            get
            {
                if (originalDocuments == null)
                {
                    originalDocuments = new List<DeliverDocumentsControl.Document>();

                    DataAccess.ExecuteObjectArrayList(@"SELECT colDoc.WorkItemGuid, colDoc.DocumentID, colDoc.DocumentStatusCode, s.SignatureBy, s.SignatureData 
		from WorkItems wiDoc
	    INNER JOIN CustomerVisitDocuments colDoc
		    ON wiDoc.WorkItemGuid = colDoc.WorkItemGuid	  
	    LEFT JOIN Signatures s
			ON wiDoc.WorkItemGuid = s.WorkItemGuid
		where  wiDoc.ParentWorkItemGuid = '{0}'".FormatString(PersistanceWorkItemGuid)).ForEach(
            p => originalDocuments.Add(new DeliverDocumentsControl.Document()
            {
                WorkItemGuid = p[0].ToGuid(),
                DocumentID = Convert.ToString(p[1]),
                DocumentStatus = Convert.ToString(p[2]),
                SignatureBy = Convert.ToString(p[3]),
                SignatureData = Convert.ToString(p[4]),
                DocumentMetaData = GetDocumentMetaData(p[0].ToGuid())
            })
        );
                }
                return originalDocuments;
            }
        }
        #endregion
        List<DeliverDocumentsControl.Document> originalDocuments;

        /// <summary>
        /// Returns the metadata values stored for one document's work item, read through the
        /// control's XML metadata form from DocumentMetaDataTableName.
        /// </summary>
        public Dictionary<string, object> GetDocumentMetaData(Guid workItemGuid)
        {
            return deliverDocumentsCtrl.xmlDocumentMetaData.GetValues(DocumentMetaDataTableName, workItemGuid);
        }

        #region LoadTest
        /// <summary>
        /// Builds the control with its parameterless constructor and its own test data, without
        /// loading the metadata XML or any documents.
        /// </summary>
        public virtual void LoadTest()
        {
            //Build up
            deliverDocumentsCtrl = new DeliverDocumentsControl();
            deliverDocumentsCtrl.LoadTest();

        }
        #endregion

        #region Load
        /// <summary>
        /// The order matters. The control is created and its metadata XML loaded before Items is
        /// assigned, because reading OriginalDocuments calls GetDocumentMetaData on that XML. The
        /// tab caption is set after the control's own Load.
        /// </summary>
        protected virtual void Load()
        {
            //Build up
            deliverDocumentsCtrl = new DeliverDocumentsControl(this);
            deliverDocumentsCtrl.xmlDocumentMetaData.ParentWorkItem = this;
            deliverDocumentsCtrl.xmlDocumentMetaData.LoadXml(StyleManager.GetXmlRenderDocument(this.DocumentMetaDataXmlFile));

            deliverDocumentsCtrl.Items = OriginalDocuments;
            deliverDocumentsCtrl.cboDeclineReason.PopulateFromLookupItems("CustomerVisitDocumentReasonCodes");

            deliverDocumentsCtrl.ShowQuantities = false;

            deliverDocumentsCtrl.Load();

            deliverDocumentsCtrl.tabPayment.Text = this.DocumentMetaDataName;
        }
        #endregion

        #region DoWork
        protected override void DoWork()
        {
            Load();

            // Any result other than OK marks the work item as cancelled.
            wi = WorkItemForm.GetWIForm(this, deliverDocumentsCtrl);

            //Show the form
            if (wi.ShowDialog() != DialogResult.OK)
                Cancel = true;
        }
        #endregion
        #region IsValid
        public override bool IsValid()
        {
            // DoNext decides. Done means valid. Handled means invalid, with no error set here
            // because the control already dealt with it. Anything else becomes a confirmation
            // question naming the configured document term.
            NextResult nr = deliverDocumentsCtrl.DoNext();

            if (nr.Done)
                return true;
            if (nr.Handled)
                return false;

            this.ValidationError = "Not all the {0} has been delivered. Do you want to continue?".FormatString(AppConfig.DocumentName);
            this.ValidationConfirm = true;
            return false;
        }
        #endregion
        #region Save
        /// <summary>
        /// For each item, the status is written by DocumentID. When signature data is present, the
        /// signature and metadata are also saved under the document's own work item guid. Any
        /// failure is rethrown as a plain Exception that carries only the original message.
        /// </summary>
        public override void Save()
        {
            foreach (DeliverDocumentsControl.Document document in deliverDocumentsCtrl.Items)
            {
                try
                {
                    if (!(string.IsNullOrEmpty(document.SignatureData)))
                    {
                        DataAccess.SaveWorkItemData(document.WorkItemGuid, "Signatures",
                            new KeyValuePair<string, object>("SignatureBy", document.SignatureBy),
                            new KeyValuePair<string, object>("SignatureData", document.SignatureData));
                        DataAccess.ExecuteNonQuery(string.Format("UPDATE CustomerVisitDocuments SET [DocumentStatusCode] = '{1}' WHERE DocumentID = '{0}'", SqlEscape(document.DocumentID), SqlEscape(document.DocumentStatus)));
                        // The cast expects a Dictionary<string, object>, which is what
                        // GetDocumentMetaData returns for documents loaded through
                        // OriginalDocuments.
                        DataAccess.SaveWorkItemData(document.WorkItemGuid, this.DocumentMetaDataTableName, (Dictionary<string, object>)document.DocumentMetaData);
                    }
                    else
                    {
                        DataAccess.ExecuteNonQuery(string.Format("UPDATE CustomerVisitDocuments SET [DocumentStatusCode] = '{1}' WHERE DocumentID = '{0}'", SqlEscape(document.DocumentID), SqlEscape(document.DocumentStatus)));
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("Error in DeliverDocumentsWorkItem.Save : {0}", ex.Message));
                }

            }
        }

        /// <summary>
        /// Doubles each single quote for use inside a quoted SQL literal, so it's becomes it''s.
        /// Null is passed through, and string.Format renders a null argument as empty text.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion


        #region IDataTable Members
        /// <summary>
        /// Captures a photo, then adds a row with guid, file name, empty text and empty metadata,
        /// in the column order of the DataTable query. Returns null on cancel or failure. Touching
        /// DataTable loads the Photos rows first if that has not happened yet.
        /// </summary>
        public DataRow NewRow()
        {
            Guid photoId;
            string fileName;

            try
            {
                if (!cameraCaptureImage(out photoId, out fileName))
                    return null;

                return this.DataTable.Rows.Add(photoId, fileName, "", "");
            }
            catch(Exception ex)
            {
                ExceptionHandling.HandleException(ex);
                return null;
            }
        }

        DataTable dataTable;
        public DataTable DataTable
        {
            get
            {
                if (dataTable == null)
                {
                    // Loaded once per instance, filtered by PersistanceWorkItemGuid passed as a
                    // parameter.
                    dataTable = DataAccess.ExecuteDataTable(string.Format(@"select 
                    PhotoGuid,
                    FileName,
                    PhotoText,
                    Metadata                    
                    FROM {0}
                    WHERE WorkItemGuid = @WorkItemGuid", "Photos")
                    , new System.Data.SqlServerCe.SqlCeParameter("WorkItemGuid", this.PersistanceWorkItemGuid)
                    );

                    // PhotoGuid is made the primary key, so Rows.Add throws a ConstraintException
                    // for a duplicate guid.
                    dataTable.PrimaryKey = new DataColumn[] { dataTable.Columns[0] };
                    dataTable.TableName = "Photos";
                }
                return dataTable;
            }
        }
        #endregion

        public override void Delete()
        {
        }
    }
}
