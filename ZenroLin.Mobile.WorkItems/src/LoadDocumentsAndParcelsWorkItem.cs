/*
 * Loads the documents and parcels tied to one load, shows them in a collection dialog, checks the
 * result and writes the changes back to the local tables. DoWork calls Load, which builds a
 * CollectDocumentsParcelsControl and copies the optional settings onto it. Load then fills the
 * control with customers (when ad hoc entry is on), documents and grouped product lines, and shows
 * it in a WorkItemForm. IsValid and Save both read the documents held by that control, so they
 * depend on Load having run first. ReferenceID is found on first use from the Loads row of
 * PersistanceWorkItemGuid and kept in referenceID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.WorkItems;
using ZenroLin.Mobile.Controls;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.WorkItems
{
    /// <summary>
    /// Work item that can be used to collect documents and parcels
    /// </summary>
    [WorkItemType(enumWorkItemTypes.LoadDocumentsAndParcels)]
    public class LoadDocumentsAndParcelsWorkItem : WorkItemBase, ISupportSaveDirty
    {
        /// <summary>
        /// The right name used for a parcel
        /// that has to remove after collect.
        /// </summary>
        private string removeProductGroupName;

        /// <summary>
        /// The right name used for a document
        /// that has to remove after collect.
        /// </summary>
        private string removeDocumentGroupName;

        /// <summary>
        /// Flag that determines whether one is allowed to modifiy 
        /// (add edit and or remove) documents and parcels.
        /// </summary>
        private bool? allowAddEditDocumentsAndParcels;

        /// <summary>
        /// The collect consignments ctrl
        /// </summary>
        protected CollectDocumentsParcelsControl collectConsignmentsCtrl;

        /// <summary>
        /// The user control that hosts the collecting consignments control
        /// </summary>
        private WorkItemForm<CollectDocumentsParcelsControl> wi;

        /// <summary>
        /// The reference ID.
        /// </summary>
        protected string referenceID;

        /// <summary>
        /// Gets or sets the remove product group name.
        /// </summary>
        /// <value>The name of the remove.</value>
        public string RemoveProductGroupName
        {
            // When the setting is null or empty, the lookup group "ProductReasonCodes" is used
            // instead; Load uses this value to fill the control's endorse reason combo box.
            get { return string.IsNullOrEmpty(removeProductGroupName) ? "ProductReasonCodes" : removeProductGroupName; }
            set
            {
                removeProductGroupName = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the remove document group.
        /// </summary>
        /// <value>The name of the remove document group.</value>
        public string RemoveDocumentGroupName
        {
            // When the setting is null or empty, "CustomerVisitDocumentReasonCodes" is used
            // instead; Load copies the result to the control's RemoveDocumentGroupName.
            get { return string.IsNullOrEmpty(removeDocumentGroupName) ? "CustomerVisitDocumentReasonCodes" : removeDocumentGroupName; }
            set
            {
                removeDocumentGroupName = value;
            }
        }

        /// <summary>
        /// Backing field for the supervisor authorization flag that is passed on to the control.
        /// </summary>
        private bool supervisorAuthorization = true;

        /// <summary>
        /// Gets or sets a value indicating whether [supervisor authorization].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [supervisor authorization]; otherwise, <c>false</c>.
        /// </value>
        public bool SupervisorAuthorization
        {
            // Starts as true and is copied to the control in Load, after the customers are loaded
            // and before the documents are read.
            get { return supervisorAuthorization; }
            set { supervisorAuthorization = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [supervisor authorization select all].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [supervisor authorization select all]; otherwise, <c>false</c>.
        /// </value>
        public bool SupervisorAuthorizationSelectAll { get; set; }

        /// <summary>
        /// Gets or sets a flag that determines whether one is allowed to modifiy 
        /// (add edit and or remove) documents and parcels.
        /// </summary>
        /// <value>The allow add edit documents and parcels.</value>
        public bool? AllowAddEditDocumentsAndParcels
        {
            // A null value leaves the control's own AllowAddEditParcels and
            // AllowAdhocDocumentAndParcels unchanged; a set value goes to both.
            get { return allowAddEditDocumentsAndParcels; }
            set { allowAddEditDocumentsAndParcels = value; }
        }

        /// <summary>
        /// The post fix
        /// </summary>
        private string postFix = "_l";

        /// <summary>
        /// Gets or sets the post fix.
        /// </summary>
        /// <value>The post fix.</value>
        public string PostFix
        {
            // Starts as "_l". Load passes it to each CollectionDocument constructor and trims it
            // from the end of each displayed document ID.
            get { return postFix; }
            set { postFix = value; }
        }

        /// <summary>
        /// Gets or sets a flag that determines whether a single document is selected automatically.
        /// </summary>
        /// <value>The auto select single document flag.</value>
        public bool? AutoSelectSingleDocument { get; set; }

        /// <summary>
        /// Gets or sets a flag that determines whether removing is prevented.
        /// </summary>
        /// <value>The prevent remove flag.</value>
        public bool? PreventRemove { get; set; }

        /// <summary>
        /// Gets or sets a flag that determines whether increasing quantities is prevented.
        /// </summary>
        /// <value>The prevent increase flag.</value>
        public bool? PreventIncrease { get; set; }

        /// <summary>
        /// Override to make the it possible to persist the collected parcel data
        /// in a document status change
        /// </summary>
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                // A work item with a parent persists under the parent's GUID, so collected parcel
                // data lands where the parent's status change can find it. A top-level item uses
                // its own GUID. For example, a non-empty parent GUID wins even when this item has
                // its own GUID.
                if (this.ParentWorkItemGuid != Guid.Empty)
                    return base.ParentWorkItemGuid;

                return base.WorkItemGuid;
            }
        }

        /// <summary>
        /// Gets the reference ID.
        /// </summary>
        /// <value>The reference ID.<see cref="System.String"/> instance.</value>
        public virtual string ReferenceID
        {
            get
            {
                // The Loads lookup runs only while the cached value is null or empty. A lookup
                // that finds nothing is repeated on every access, and a non-empty result is reused
                // afterwards.
                if (string.IsNullOrEmpty(this.referenceID))
                    referenceID = DataAccess.ExecuteScalar<string>(string.Format("SELECT LoadNumber FROM Loads WHERE WorkItemGuid = '{0}'", PersistanceWorkItemGuid));

                return referenceID;
            }
        }

        /// <summary>
        /// Escapes a value for use inside a quoted SQL string literal.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The escaped value.</returns>
        private static string EscapeSql(string value)
        {
            // Doubles every single quote so the value stays inside a quoted SQL literal; for
            // example, it's becomes it''s. A null input returns null, which string.Format writes
            // as nothing.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Gets the parcels.
        /// </summary>
        /// <param name="DocumentNumber">The document number.</param>
        /// <returns>
        /// a list of <see cref="ZenroLin.Mobile.Controls.CollectionProduct"/> instances.
        ///   <see cref="System.Collections.Generic.List{T}"/> instance.
        /// </returns>
        protected List<CollectionProduct> GetParcels(string DocumentNumber)
        {
            // Reads the product lines stored for the given document ID, leaving out lines whose
            // code is 'Carton' or null, sorted by product code. QuantityDelivered becomes
            // QuantityCollected. Each line starts with IsDirty false, so lines that are only
            // loaded do not count as changes in Save.
            return

                (from p in (List<object[]>)DataAccess.ExecuteObjectArrayList(
                        string.Format(
                        @"
        SELECT p.[LineNumber], p.[ProductCode], p.[QuantityOrdered], p.[QuantityDelivered], p.[QuantityStatusCode], p.[ProductDescription], p.[ProductBarcode], p.[ProductInfo], p.[ProductUnitPrice], p.[ProductWeight], p.[ProductWeight] * p.[QuantityOrdered], p.[ProductUnitPrice] * p.[QuantityOrdered]
        FROM [CustomerVisitDocumentProducts] p
        WHERE p.DocumentID = '{0}' AND p.[ProductCode] <> 'Carton' and p.[ProductCode] is not null
        ORDER BY p.[ProductCode]", EscapeSql(DocumentNumber)))
                 select new CollectionProduct
                 {
                     LineNumber = Convert.ToDecimal(p[0]),
                     ProductCode = CoreConvert.ToString(p[1]),
                     QuantityOrdered = CoreConvert.ToInt32(p[2]),
                     QuantityCollected = CoreConvert.ToInt32(p[3]),
                     StatusCode = CoreConvert.ToString(p[4]),
                     ProductDescription = CoreConvert.ToString(p[5]),
                     ProductBarCode = CoreConvert.ToString(p[6]),
                     IsDirty = false
                 }).ToList();
        }

        /// <summary>
        /// Gets the work item values of a flagged document.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> GetWorkItemValues(Guid? workItemGuid, enumCustomerVisitDocumentFlag flag)
        {
            // Returns null for an unflagged document or a missing GUID. Otherwise it reads
            // Varchar1–3, Text1 and Bit1 from WorkItemValues for that GUID. When called from Load,
            // the GUID always has a value (possibly Guid.Empty), so only the flag decides.
            if ((flag == enumCustomerVisitDocumentFlag.None) || !workItemGuid.HasValue)
                return null;

            return DataAccess.GetValues("WorkItemValues", workItemGuid.Value,
              new string[] { "Varchar1", "Varchar2", "Varchar3", "Text1", "Bit1" });
        }

        /// <summary>
        /// Loads this instance.
        /// </summary>
        protected virtual void Load()
        {
            // Any exception is passed to ExceptionHandling and not rethrown. A failure partway
            // through leaves the control only partly filled, and DoWork still goes on to show it.
            try
            {
                // A new control is created on every call, so running Load again replaces the
                // control and the documents that IsValid and Save read.
                collectConsignmentsCtrl = new CollectDocumentsParcelsControl();

                // Each optional setting is applied only when it is not null; otherwise the control
                // keeps its own default.
                if (this.AllowAddEditDocumentsAndParcels != null)
                {
                    collectConsignmentsCtrl.AllowAddEditParcels = this.AllowAddEditDocumentsAndParcels.Value;
                    collectConsignmentsCtrl.AllowAdhocDocumentAndParcels = this.AllowAddEditDocumentsAndParcels.Value;
                }

                if (this.AutoSelectSingleDocument != null)
                    collectConsignmentsCtrl.AutoSelectSingleDocument = this.AutoSelectSingleDocument.Value;

                if (this.PreventRemove != null)
                    collectConsignmentsCtrl.PreventRemove = this.PreventRemove.Value;

                if (this.PreventIncrease != null)
                    collectConsignmentsCtrl.PreventIncrease = this.PreventIncrease.Value;

                // Called after the overrides are copied and before AllowAdhocDocumentAndParcels is
                // read below, so the ad hoc check sees whatever value remains after configuration.
                collectConsignmentsCtrl.SetConfiguration();

                if (collectConsignmentsCtrl.AllowAdhocDocumentAndParcels)
                {
                    // Customers are only loaded when ad hoc documents are allowed. When the
                    // current user has a PrincipalID, a WHERE clause limits the rows to that
                    // principal; otherwise the format slot is filled with an empty string and the
                    // query has no filter. Columns are read by position 0–9, and DBNull times and
                    // coordinates become null.
                    var cus = (from c in DataAccess.ExecuteObjectArrayList(
                          string.Format(QueryHelper.CustomersByPrincipal_Select, string.IsNullOrEmpty(GlobalData.CurrentUser.PrincipalID) ? string.Empty : string.Format("WHERE PrincipalID = '{0}'", EscapeSql(GlobalData.CurrentUser.PrincipalID))))
                               select new
                               {
                                   Name = Convert.ToString(c[0]),
                                   ContactName = Convert.ToString(c[1]),
                                   ContactNumber = Convert.ToString(c[2]),
                                   StreetName = Convert.ToString(c[3]),
                                   TimeFrom = (c[4] == DBNull.Value) ? null : (DateTime?)c[4],
                                   TimeTo = (c[5] == DBNull.Value) ? null : (DateTime?)c[5],
                                   Longitude = (c[6] == DBNull.Value) ? (decimal?)null : (decimal?)c[6],
                                   Latitude = (c[7] == DBNull.Value) ? (decimal?)null : (decimal?)c[7],
                                   PrincipalID = Convert.ToString(c[8]),
                                   CustomerID = Convert.ToString(c[9])
                               }).ToList();

                    // StreetName is mapped to Address1; every other field keeps its name.
                    collectConsignmentsCtrl.LoadCustomers(
                        cus.Select(c => new ZenroLin.Mobile.Controls.Customer()
                        {
                            Name = c.Name,
                            ContactName = c.ContactName,
                            ContactNumber = c.ContactNumber,
                            Address1 = c.StreetName,
                            TimeFrom = c.TimeFrom,
                            TimeTo = c.TimeTo,
                            Longitude = c.Longitude,
                            Latitude = c.Latitude,
                            PrincipalID = c.PrincipalID,
                            CustomerID = c.CustomerID
                        }).ToArray());
                }

                collectConsignmentsCtrl.SupervisorAuthorization = this.SupervisorAuthorization;
                collectConsignmentsCtrl.SupervisorAuthorizationSelectAll = this.SupervisorAuthorizationSelectAll;
                collectConsignmentsCtrl.RemoveDocumentGroupName = this.RemoveDocumentGroupName;
                // The combo box is filled from the product lookup group, while the document group
                // name is only handed to the control to use later.
                collectConsignmentsCtrl.cboEndorseReason.PopulateFromLookupItems(this.RemoveProductGroupName);

                // Selects documents whose ReferenceID equals this load's reference and whose
                // DocumentTypeID is 5, joined to WorkItems for the description. Reading
                // ReferenceID here may trigger the Loads lookup.
                foreach (var d in (List<object[]>)
                    DataAccess.ExecuteObjectArrayList(
                    string.Format(
                    @"SELECT d.[WorkItemGuid], d.[DocumentID], d.[DocumentTypeID], d.[QuantityOrdered], d.[QuantityDelivered], d.[DocumentStatusCode], w.[WorkItemDescription], d.FlagID, d.DocumentBarcode FROM CustomerVisitDocuments d
	          INNER JOIN WorkItems w ON w.WorkItemGuid = d.WorkItemGuid
	          WHERE d.ReferenceID = '{0}' AND d.[DocumentTypeID] = 5
            ", EscapeSql(ReferenceID))))
                {
                    // The postfix is handed to the document as well, so the document and this loop
                    // use the same suffix.
                    var document = new CollectionDocument(PostFix);
                    // A null or unreadable GUID becomes Guid.Empty.
                    document.WorkItemGuid = CoreConvert.ToNullableGuid(d[0]).GetValueOrDefault();
                    // The displayed ID has the "_c" ending and then the PostFix ending trimmed
                    // off. The parcel query below still uses the untrimmed stored ID, which is the
                    // value the product rows are keyed on.
                    document.DocumentID = Convert.ToString(d[1]).TrimEnd("_c").TrimEnd(this.PostFix);
                    document.DocumentType = CoreConvert.ToInt32(d[2]);
                    document.Ordered = CoreConvert.ToInt32(d[3]);
                    document.Collected = CoreConvert.ToInt32(d[4]);
                    document.DocumentStatus = Convert.ToString(d[5]);
                    document.WorkItemDescription = Convert.ToString(d[6]);
                    // The stored integer is cast straight to the flag enum. GetWorkItemValues and
                    // Save both compare it with None.
                    document.Flag = (enumCustomerVisitDocumentFlag)CoreConvert.ToInt32(d[7]);

                    var parcels = GetParcels(Convert.ToString(d[1]));

                    // Groups the product lines by Key and skips null lines and lines with empty
                    // Text. A line already in its group's list, as judged by List.Contains, is not
                    // added twice. For example, two distinct lines with the same Key give one
                    // entry holding both.
                    var prodGroup = new Dictionary<string, List<CollectionProduct>>();

                    foreach (CollectionProduct p in parcels.Where(p1 => p1 != null && !string.IsNullOrEmpty(p1.Text)))
                    {
                        if (!prodGroup.ContainsKey(p.Key))
                            prodGroup.Add(p.Key, new List<CollectionProduct>() { p });
                        else
                            if (!prodGroup[p.Key].Contains(p))
                                prodGroup[p.Key].Add(p);
                    }

                    document.Products = prodGroup;
                    // IsDirty is reset after every property is assigned, so a freshly loaded
                    // document is skipped by Save until the control changes it.
                    document.WorkItemValues = GetWorkItemValues(document.WorkItemGuid, document.Flag);
                    document.IsDirty = false;

                    collectConsignmentsCtrl.Documents.Add(document);
                }

                // Initialize runs only after every document has been added, so the control starts
                // with the full list.
                collectConsignmentsCtrl.Initialize();
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Does the work.
        /// Override this method to peform the actual request
        /// </summary>
        protected override void DoWork()
        {
            // Load must run before the form is built, because the form hosts the control that Load
            // creates.
            Load();

            wi = this.GetWIForm<CollectDocumentsParcelsControl>(collectConsignmentsCtrl);

            // Any dialog result other than OK, including closing the form, marks the work item as
            // cancelled.
            if (wi.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                this.Cancel = true;
            }
        }

        /// <summary>
        /// Validates that all documents have been collected or endorsed with a status.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the work item instance is valid; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValid()
        {
            // The control's own OK check runs first; the document check below runs only when that
            // passes. A document fails when its products are not valid and it has no status. For
            // example, an incomplete document that has an endorsement status still passes.
            var valid = collectConsignmentsCtrl.OK(true);

            if (valid)
            {
                if (collectConsignmentsCtrl.Documents.Cast<CollectionDocument>().Where(p => !p.ProductsValid()
                    && string.IsNullOrEmpty(p.DocumentStatus)).Count() > 0)
                {
                    // ValidationConfirm is set together with the message, so the caller receives a
                    // confirmable validation error rather than a plain rejection.
                    this.ValidationError = string.Format("Not all the {0} has been collected and Signed for.", AppConfig.DocumentName);
                    this.ValidationConfirm = true;
                    return false;
                }
            }

            return valid;
        }

        /// <summary>
        /// Performs the actions necessary to save the work item
        /// </summary>
        public override void Save()
        {
            // A deferred query, so every loop below filters the current dirty documents again.
            // Documents that are not dirty are never written.
            var docsControl = from d in collectConsignmentsCtrl.Documents.Cast<CollectionDocument>()
                              where d.IsDirty == true
                              select d;

            // Each added document gets a new in-progress, ad hoc WorkItems row under
            // ParentWorkItemGuid, plus a CustomerVisitDocuments row under that new GUID. Its
            // delivered quantity is the sum of TotalCollected over all its product lines, and its
            // status code is written as an empty string.
            foreach (CollectionDocument document in docsControl.Where((d) => d.Added == true))
            {
                // Added new documents here

                //========================================================
                //SAVING A NEW PARENT WORKITEM INHERIT PARENTWORKITEMGUID
                Guid newWorkItemGuid = Guid.NewGuid();

                DataAccess.SaveWorkItemData(newWorkItemGuid, "WorkItems",
                        ZenroLinExtensionMethods.ToKeyValuePair("ParentWorkItemGuid", ParentWorkItemGuid),
                        ZenroLinExtensionMethods.ToKeyValuePair("WorkItemName", document.CollectionDocumentID),
                        ZenroLinExtensionMethods.ToKeyValuePair("UserGuid", GlobalData.CurrentUser.UserGuid),
                        ZenroLinExtensionMethods.ToKeyValuePair("OrderIndex", 0),
                        ZenroLinExtensionMethods.ToKeyValuePair("WorkItemTypeID", (int)enumWorkItemTypes.CollectDocumentsAndParcels),
                        ZenroLinExtensionMethods.ToKeyValuePair("WorkItemStatusID", (int)enumWorkItemStatusses.InProgress),
                        ZenroLinExtensionMethods.ToKeyValuePair("WorkItemSystemTypeID", (int)enumWorkItemSystemTypes.MobileAndServer),
                        ZenroLinExtensionMethods.ToKeyValuePair("IsAdHoc", true),
                        ZenroLinExtensionMethods.ToKeyValuePair("NotifyOnStatusChanged", true));

                //========================================================
                //CREATE NEW DOCUMENT FOR CONSIGNMENT
                DataAccess.ExecuteNonQuery(
                    string.Format(
                    @"INSERT INTO CustomerVisitDocuments ([WorkItemGuid],[ReferenceID],[DocumentID],[NumberOfPages],[Collect],[COD], [QuantityOrdered], [QuantityDelivered], [DocumentTypeID], [DocumentStatusCode]) VALUES ('{0}','{1}','{2}',0,1,0,{3},{4},{5},'{6}')",
                    newWorkItemGuid, EscapeSql(ReferenceID), EscapeSql(document.CollectionDocumentID), document.Ordered, document.Products.AllProductLines().Sum(p => p.TotalCollected), document.DocumentType, string.Empty));
            }

            // Only added documents that contain at least one added line are handled here, and
            // every line of such a document is inserted. Line numbers continue from the current
            // maximum for that document ID; for example, a maximum of 3 gives 4, 5 and 6. The
            // lines are stored under PersistanceWorkItemGuid, not the new document's GUID.
            foreach (CollectionDocument Document in docsControl.Where((p) => p.Added == true && p.Products.AllProductLines().Count(p1 => p1.Added) > 0))
            {
                // Added new parcels here

                int lineNumber = DataAccess.ExecuteScalar<int>("SELECT Max(LineNumber) FROM CustomerVisitDocumentProducts Where DocumentID = '{0}' ", EscapeSql(Document.CollectionDocumentID));

                foreach (CollectionProduct p in Document.Products.AllProductLines())
                {
                    DataAccess.ExecuteNonQuery(
                    string.Format(
                    @"INSERT INTO CustomerVisitDocumentProducts ([WorkItemGuid],[DocumentID],[LineNumber],[ProductCode],[QuantityOrdered], [QuantityDelivered],[QuantityStatusCode]) VALUES ('{0}','{1}',{2},'{3}',{4},{5},'{6}')",
                    PersistanceWorkItemGuid, EscapeSql(Document.CollectionDocumentID), ++lineNumber, EscapeSql(p.ProductCode), p.QuantityOrdered, p.TotalCollected, EscapeSql(p.StatusCode)));
                }
            }

            // Runs for every dirty document that has a status, added or existing, and matches the
            // row on DocumentID alone. Every row with that ID gets the status.
            foreach (CollectionDocument document in docsControl.Where((d) => !string.IsNullOrEmpty(d.DocumentStatus)))
            {
                DataAccess.ExecuteNonQuery(string.Format(
                "UPDATE CustomerVisitDocuments SET [DocumentStatusCode] = '{1}' WHERE DocumentID = '{0}'", EscapeSql(document.CollectionDocumentID), EscapeSql(document.DocumentStatus)));
            }

            //UPDATE HEADER AND DETAIL
            foreach (CollectionDocument document in docsControl.Where((d) => d.Added == false))
            {
                //get consignment 
                Guid consignmentWIGuid = DataAccess.ExecuteScalar<Guid>(
                string.Format(
                "SELECT CustomerVisitDocuments.WorkItemGuid FROM CustomerVisitDocuments INNER JOIN WorkItems ON CustomerVisitDocuments.WorkItemGuid = WorkItems.WorkItemGuid WHERE WorkItems.ParentWorkItemGuid = '{0}' AND CustomerVisitDocuments.DocumentID = '{1}'", ParentWorkItemGuid, EscapeSql(document.CollectionDocumentID)));

                // When any line is dirty, the delivered total is also written to the row whose
                // work item is a child of ParentWorkItemGuid and that has this document ID.
                if (document.Products.AllProductLines().Count(p => p.IsDirty) > 0)
                {
                    DataAccess.ExecuteNonQuery(string.Format(
                    "UPDATE CustomerVisitDocuments SET [QuantityDelivered] = {2} WHERE CustomerVisitDocuments.WorkItemGuid = '{0}' AND CustomerVisitDocuments.DocumentID = '{1}'",
                    consignmentWIGuid, EscapeSql(document.CollectionDocumentID), document.Products.AllProductLines().Sum(p => p.TotalCollected)));
                }

                // Always rewrites the ordered and delivered totals on the document's own row,
                // keyed by its WorkItemGuid and ID. Delivered is the sum of TotalCollected over
                // all lines.
                DataAccess.ExecuteNonQuery(string.Format(
                "UPDATE CustomerVisitDocuments SET [QuantityOrdered] = {2}, [QuantityDelivered] = {3} WHERE [WorkItemGuid] = '{0}' AND [DocumentID] = '{1}'",
                document.WorkItemGuid, EscapeSql(document.CollectionDocumentID), document.Ordered, document.Products.AllProductLines().Sum(p => p.TotalCollected)));

                // count starts at the highest stored line number for this document and is
                // increased before each insert below.
                int count = DataAccess.ExecuteScalar<int>("SELECT Max(LineNumber) FROM CustomerVisitDocumentProducts Where DocumentID = '{0}' ", EscapeSql(document.CollectionDocumentID));

                // Inserts only the lines added in the control, each under PersistanceWorkItemGuid
                // with the next line number.
                document.Products.AllProductLines().
                    Where(p => p.Added == true).
                    ForEach(p => DataAccess.ExecuteNonQuery(string.Format(
                            "INSERT INTO CustomerVisitDocumentProducts ([WorkItemGuid],[DocumentID],[LineNumber],[ProductCode],[QuantityOrdered], [QuantityDelivered],[QuantityStatusCode]) VALUES ('{0}','{1}',{2},'{3}',{4},{5},'{6}')",
                            PersistanceWorkItemGuid, EscapeSql(document.CollectionDocumentID), ++count, EscapeSql(p.ProductCode), p.QuantityOrdered, p.TotalCollected, EscapeSql(p.StatusCode))));

                // Existing dirty lines are matched by product code and document ID, so every
                // stored line with that code in the document receives the same quantities, status
                // and ProductInfo.
                document.Products.AllProductLines().
                    Where(p => p.IsDirty == true && p.Added == false).
                    ForEach(
                    p => DataAccess.ExecuteNonQuery(string.Format(
                    "UPDATE CustomerVisitDocumentProducts SET [QuantityOrdered] = {2}, [QuantityDelivered] = {3}, QuantityStatusCode = '{4}', ProductInfo = '{5}' WHERE [ProductCode] = '{1}' AND DocumentID = '{0}'",
                    EscapeSql(document.CollectionDocumentID), EscapeSql(p.ProductCode), p.QuantityOrdered, p.TotalCollected, EscapeSql(p.StatusCode), EscapeSql(p.ProductInfo)))
                    );
            }

            // Runs for dirty documents with any flag other than None, and writes the values read
            // by GetWorkItemValues back under the document's own work item GUID.
            foreach (CollectionDocument document in docsControl.Where(d => d.Flag != enumCustomerVisitDocumentFlag.None))
            {
                DataAccess.SaveWorkItemData(document.WorkItemGuid, "WorkItemValues", document.WorkItemValues);
            }
        }

        /// <summary>
        /// Saves the dirty.
        /// </summary>
        public void SaveDirty()
        {
            // Calls the full Save, which already writes only dirty documents.
            Save();
        }

        public override void Delete()
        {
        }
    }
}
