/*
 * Loads the delivery documents and their product lines that belong to a parent work item from the
 * local SQL CE database, shows them for editing in a DeliverDocumentsParcelsControl inside a modal
 * work item form, checks that every document is resolved or signed, and writes edited documents
 * back. A document may be stored as a pair of rows whose IDs end in "_c" and "_d", holding
 * collected and delivered quantities; IsOneLine decides whether the queries read that pair or a
 * single row. DoWork must run first, because Load creates the control that IsValid and Save read.
 * Save writes only documents and lines flagged dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls;
using System.Data.SqlClient;
using ZenroLin.Shared.Enums;
using ZenroLin.Shared;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.WinApi;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.DeliverDocumentsAndParcels)]
    public class DeliverDocumentsAndParcelsWorkItem : WorkItemBase, ISupportSaveDirty
    {
        public DeliverDocumentsAndParcelsWorkItem()
        {
            // Default signature resource name. Load passes it to the control's Initialize, so a
            // value set before DoWork replaces it.
            SignatureXmlFile = "ZenroLin.Mobile.WorkItems.Signature.Signature.xml";
        }

        /// <summary>
        /// These nullable options, like AutoSelectSingleDocument, reach the control only when set:
        /// Load copies non-null values and otherwise leaves the control's own defaults in place.
        /// </summary>
        public bool? AllowIncreaseProductQuantity { get; set; }

        public bool? NoReasonCodes { get; set; }

        public bool? PreventEditAfterSignature { get; set; }

        public string SignatureXmlFile { get; set; }
        
        /// <summary>
        /// Backing field for RemoveProductGroupName. Null and empty both mean "use the default
        /// group".
        /// </summary>
        string removeProductGroupName;
        /// <summary>
        /// The getter returns "ProductReasonCodes" when nothing, or an empty string, was set. Load
        /// passes the result to Initialize as the product reason-code group.
        /// </summary>
        public string RemoveProductGroupName
        {
            get
            {
                return string.IsNullOrEmpty(removeProductGroupName) ? "ProductReasonCodes" : removeProductGroupName;
            }
            set
            {
                removeProductGroupName = value;
            }
        }

        /// <summary>
        /// Backing field for RemoveDocumentGroupName, with the same empty-means-default rule.
        /// </summary>
        string removeDocumentGroupName;
        /// <summary>
        /// The getter falls back to "CustomerVisitDocumentReasonCodes" when unset or empty. It is
        /// handed to Initialize as the document reason-code group.
        /// </summary>
        public string RemoveDocumentGroupName
        {
            get
            {
                return string.IsNullOrEmpty(removeDocumentGroupName) ? "CustomerVisitDocumentReasonCodes" : removeDocumentGroupName;
            }
            set
            {
                removeDocumentGroupName = value;
            }
        }

        /// <summary>
        /// A child work item reads and writes under its parent's guid. Only a top-level item, whose
        /// ParentWorkItemGuid is Guid.Empty, uses its own WorkItemGuid. Every query in this class
        /// that filters on PersistanceWorkItemGuid follows this choice.
        /// </summary>
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                return ParentWorkItemGuid != Guid.Empty ? ParentWorkItemGuid : WorkItemGuid;
            }
        }

        /// <summary>
        /// Replaced by a new control on each Load. IsValid and Save dereference it without a check,
        /// so they depend on DoWork having run.
        /// </summary>
        protected DeliverDocumentsParcelsControl deliverDocumentsCtrl;

        /// <summary>
        /// Holds the form that DoWork shows for the control.
        /// </summary>
        WorkItemForm<DeliverDocumentsParcelsControl> wi;

        /// <summary>
        /// Cache for ReferenceID. Subclasses can preset it to skip the lookup.
        /// </summary>
        protected string referenceID;
        /// <summary>
        /// Read lazily from CustomerVisits for the persistence guid. The cache is tested with
        /// IsNullOrEmpty, so a null or empty result leads to a new query on every get. Save stores
        /// the value in new document rows, using an empty string when it is null.
        /// </summary>
        public virtual string ReferenceID
        {
            get
            {
                if (string.IsNullOrEmpty(referenceID))
                    referenceID = ZenroLin.Mobile.Core.DataAccess.ExecuteScalar<string>(string.Format("SELECT ReferenceID FROM CustomerVisits WHERE WorkItemGuid = '{0}'",
                                                                PersistanceWorkItemGuid));
                return referenceID;
            }
        }

        /// <summary>
        /// Null until IsOneLine is first read. After that it holds the computed answer for the life
        /// of this instance.
        /// </summary>
        private bool? isOneLine;

        /// <summary>
        /// The SQL strips the last two characters of each child document's ID and looks for both
        /// suffixed partners. For "A1_d", it checks for "A1_c" and "A1_d". The query yields 1 when
        /// either partner is missing, and Convert.ToBoolean turns that into true. The value is
        /// cached, so documents added later in the session do not change the single-row or
        /// paired-row choice made by GetParcels and Load.
        /// </summary>
        protected virtual bool IsOneLine
        {
            get
            {
                if (isOneLine == null)
                    isOneLine = Convert.ToBoolean(ZenroLin.Mobile.Core.DataAccess.ExecuteScalar<int>
                        (
                        @"
        SELECT CASE WHEN c.DocumentID IS NULL OR d.DocumentID IS NULL THEN 1 ELSE 0 END FROM [CustomerVisitDocuments] i
        LEFT JOIN WorkItems wi on i.WorkItemGuid = wi.WorkItemGuid
	            	           
        LEFT JOIN [CustomerVisitDocuments] c ON c.DocumentID = SUBSTRING(i.DocumentID,1,len(i.DocumentID) -2) + '_c'
        LEFT JOIN [CustomerVisitDocuments] d ON d.DocumentID = SUBSTRING(i.DocumentID,1,len(i.DocumentID) -2) + '_d'
        WHERE (wi.ParentWorkItemGuid =  '{0}')"
                        , PersistanceWorkItemGuid));
                return (bool)isOneLine;
            }
        }

        /// <summary>
        /// When set, Load copies it onto the control's AutoSelectSingleDocument.
        /// </summary>
        public bool? AutoSelectSingleDocument { get; set; }

        /// <summary>
        /// Returns the product lines of one document, grouped by each DeliveryProduct's Key.
        /// DocumentID may arrive with or without a suffix. IncomingParts and
        /// UnAuthorisedOutgoingParts are redirected to the "_c" row and OutgoingParts and
        /// CollectParts to the "_d" row, so "B7_d" of type IncomingParts is read as "B7_c". Any
        /// other type keeps the ID as passed.
        /// </summary>
        protected Dictionary<string,List<DeliveryProduct>> GetParcels(string DocumentID, int documentType)
        {
            if (documentType == (int)enumCustomerVisitDocumentType.IncomingParts  || 
                documentType == (int)enumCustomerVisitDocumentType.UnAuthorisedOutgoingParts)
                DocumentID = DocumentID.TrimEnd("_d").TrimEnd("_c") + "_c";
            else if (
                documentType == (int)enumCustomerVisitDocumentType.OutgoingParts ||
                documentType == (int)enumCustomerVisitDocumentType.CollectParts
                )
                DocumentID = DocumentID.TrimEnd("_d").TrimEnd("_c") + "_d";
                
            var result = new Dictionary<string,List<DeliveryProduct>>();

            // Both queries skip "Carton" lines. The single-row form reports QuantityOrdered as the
            // collected quantity. The paired form joins the "_c" and "_d" lines on LineNumber,
            // takes collected from "_c" and delivered from "_d", and keeps only lines with a
            // positive collected quantity and a non-zero ordered quantity. Apostrophes in the ID
            // are doubled before it is formatted into the SQL. Column 6 is LineNumber and column 7
            // is the description, which is why the mapping below reads them out of order.
            var productLines = DataAccess.ExecuteObjectArrayList
                (
                string.Format(IsOneLine ?
        @"
        SELECT i.[ProductCode], i.[QuantityOrdered] AS QuantityCollected, i.[QuantityOrdered], i.[QuantityDelivered], i.[QuantityStatusCode], i.[ProductBarcode], i.LineNumber, i.[ProductDescription]
        FROM [CustomerVisitDocumentProducts] i
        WHERE i.DocumentID = '{0}' AND i.[ProductCode] <> 'Carton'
        ORDER BY i.[ProductCode]"
                : @"
        SELECT DISTINCT i.[ProductCode], c.[QuantityDelivered] AS QuantityCollected, i.[QuantityOrdered], d.[QuantityDelivered], i.[QuantityStatusCode], i.[ProductBarcode], i.LineNumber, i.[ProductDescription]
        FROM [CustomerVisitDocumentProducts] i
        LEFT JOIN [CustomerVisitDocumentProducts] c ON c.DocumentID = SUBSTRING(i.DocumentID,1,len(i.DocumentID) -2) + '_c' AND c.LineNumber = i.LineNumber
        LEFT JOIN [CustomerVisitDocumentProducts] d ON d.DocumentID = SUBSTRING(i.DocumentID,1,len(i.DocumentID) -2) + '_d' AND d.LineNumber = i.LineNumber
        WHERE i.DocumentID = '{0}' AND i.[ProductCode] <> 'Carton' 
            AND c.[QuantityDelivered] is not null and c.[QuantityDelivered] > 0 AND i.QuantityOrdered != 0
        ORDER BY i.[ProductCode]"
            , (DocumentID ?? string.Empty).Replace("'", "''"))).Select(
                p => new DeliveryProduct
                         {
                             ProductCode = Convert.ToString(p[0]),                             
                             QuantityCollected = p[1].ToInt32(),
                             QuantityOrdered = p[2].ToInt32(),
                             QuantityDelivered = p[3].ToInt32(),
                             StatusCode = Convert.ToString(p[4]),
                             ProductBarCode = CoreConvert.ToString(p[5]),
                             ProductDescription = CoreConvert.ToString(p[7]),
                             LineNumber = Convert.ToDecimal(p[6]),
                             IsDirty = false
                         }).ToList();

            // Builds the groups. A line that DeliveryProduct's equality finds already in its Key's
            // list is skipped, so duplicate rows produced by the DISTINCT-less single-row query
            // collapse here.
            foreach (var pl in productLines)
            {
                if (result.ContainsKey(pl.Key))
                {
                    if (!result[pl.Key].Contains(pl))
                        result[pl.Key].Add(pl);
                }
                else
                    result.Add(pl.Key, new List<DeliveryProduct> { pl });
            }

            return result;
        }

        /// <summary>
        /// Builds a fresh control, applies the nullable options, fills Documents from the database,
        /// initialises the control, applies the read-only rule and finally passes on IsOneLine.
        /// Calling it again discards any edits held in the previous control.
        /// </summary>
        protected virtual void Load()
        {
            deliverDocumentsCtrl = new DeliverDocumentsParcelsControl();

            if (AutoSelectSingleDocument != null)
                deliverDocumentsCtrl.AutoSelectSingleDocument = AutoSelectSingleDocument.Value;
            if (AllowIncreaseProductQuantity != null)
                deliverDocumentsCtrl.AllowIncreaseProductQuantity = AllowIncreaseProductQuantity.Value;

            if (NoReasonCodes != null)
                deliverDocumentsCtrl.NoReasonCodes = NoReasonCodes.Value;
            if (PreventEditAfterSignature != null)
                deliverDocumentsCtrl.PreventEditAfterSignature = PreventEditAfterSignature.Value;

            // Each returned row becomes one DeliveryDocument. GetParcels runs once per document,
            // which issues one product query each. In the single-row form, the row's own
            // QuantityDelivered fills both Collected and Delivered. In the paired form, Collected
            // comes from "_c" and Delivered from "_d". The paired form also admits type-3 rows
            // that have no "_d" partner whatever their parent, and drops documents whose "_c" row
            // has a collected quantity of zero or less. The displayed DocumentID has its suffix
            // trimmed. Added is true only for UnAuthorisedOutgoingParts. WorkItemValues is loaded
            // only for flagged documents.
            DataAccess.ExecuteObjectArrayList(string.Format(IsOneLine ?
                            @"SELECT i.WorkItemGuid, i.DocumentID, i.QuantityDelivered as QuantityCollected, i.QuantityOrdered, i.QuantityDelivered, i.DocumentStatusCode, s.SignatureBy, s.SignatureData, i.DocumentTypeID, i.FlagID, i.DocumentBarcode, wi.WorkItemDescription
		from CustomerVisitDocuments i
		LEFT JOIN WorkItems wi on 
	           i.WorkItemGuid = wi.WorkItemGuid	            	           
	   	LEFT JOIN Signatures s
			ON i.WorkItemGuid = s.WorkItemGuid
        WHERE i.DocumentTypeID in (2, 4) AND (wi.ParentWorkItemGuid =  '{0}')
        ORDER BY i.DocumentID "
                            : @"SELECT i.WorkItemGuid, i.DocumentID, c.QuantityDelivered as QuantityCollected, i.QuantityOrdered, d.QuantityDelivered, i.DocumentStatusCode, s.SignatureBy, s.SignatureData, i.DocumentTypeID, i.FlagID, i.DocumentBarcode, wi.WorkItemDescription
		from CustomerVisitDocuments i
		LEFT JOIN CustomerVisitDocuments c 
			ON c.DocumentID = SUBSTRING(i.DocumentID,1,len(i.DocumentID) -2) + '_c'
		LEFT JOIN CustomerVisitDocuments d
			ON d.DocumentID = SUBSTRING(i.DocumentID,1,len(i.DocumentID) -2) + '_d'
		LEFT JOIN WorkItems wi on 
	           i.WorkItemGuid = wi.WorkItemGuid	            	           
	   	LEFT JOIN Signatures s
			ON i.WorkItemGuid = s.WorkItemGuid
        WHERE i.DocumentTypeID in (2, 4) AND (wi.ParentWorkItemGuid =  '{0}' or (i.DocumentTypeID = 3 AND d.DocumentID IS NULL)) 
            AND (c.QuantityDelivered is null OR (c.QuantityDelivered IS NOT null AND c.QuantityDelivered > 0))
        ORDER BY i.DocumentID ", PersistanceWorkItemGuid)).ForEach(
                            p =>
                            deliverDocumentsCtrl.Documents.Add(new DeliveryDocument
                            {                                
                                Products = GetParcels((Convert.ToString(p[1])), p[8].ToInt32()),
                                WorkItemGuid = p[0].ToWhenNullNewGuid(),
                                DocumentID = Convert.ToString(p[1]).TrimEnd("_d").TrimEnd("_c"),
                                Collected = p[2].ToInt32(),
                                Ordered = p[3].ToInt32(),
                                Delivered = p[4].ToInt32(),
                                DocumentStatusCode = Convert.ToString(p[5]),
                                SignatureBy = Convert.ToString(p[6]),
                                SignatureData = Convert.ToString(p[7]),
                                DocumentType = (enumCustomerVisitDocumentType)p[8].ToInt32(),
                                Flag = (enumCustomerVisitDocumentFlag)p[9].ToInt32(),
                                DocumentBarCode = Convert.ToString(p[10]),
                                Added = p[8].ToInt32() == (int)enumCustomerVisitDocumentType.UnAuthorisedOutgoingParts,
                                WorkItemValues = GetWorkItemValues(p[0].ToNullableGuid(),(enumCustomerVisitDocumentFlag)p[9].ToInt32()),
                                WorkItemDescription = Convert.ToString(p[11]),
                                IsDirty = false
                            }));

            // Runs after Documents is filled, handing the control both reason-code group names and
            // the signature resource.
            deliverDocumentsCtrl.Initialize(RemoveDocumentGroupName, RemoveProductGroupName, SignatureXmlFile);


            // Unless this flag is set, a parent work item whose status reads Completed opens the
            // control read-only. The status is looked up by ParentWorkItemGuid directly, not by
            // PersistanceWorkItemGuid.
            if (!IgnoreReadOnlyOnParentComplete)
            {
                var status = DataAccess.ExecuteScalar<int>(string.Format(QueryHelper.WorkItem_Select_WorkItemStatus, base.ParentWorkItemGuid));
                if ((enumWorkItemStatusses)status == enumWorkItemStatusses.Completed)
                    deliverDocumentsCtrl.ReadOnly = true;
            }

            deliverDocumentsCtrl.IsOneLine = IsOneLine;
        }

        /// <summary>
        /// When true, Load skips the parent-status lookup, so the control stays editable even under
        /// a completed parent.
        /// </summary>
        public bool IgnoreReadOnlyOnParentComplete
        {
            get;
            set;
        }
        
        /// <summary>
        /// Returns null for documents flagged None or rows without a work item guid. Otherwise it
        /// fetches the five listed WorkItemValues columns for that guid. Save writes the same
        /// dictionary back through SaveWorkItemData.
        /// </summary>
        public Dictionary<string, object> GetWorkItemValues(Guid? workItemGuid, enumCustomerVisitDocumentFlag flag)
        {
            if (flag == enumCustomerVisitDocumentFlag.None || !workItemGuid.HasValue)
                return null;

            return DataAccess.GetValues("WorkItemValues", workItemGuid.Value, "Varchar1","Varchar2","Varchar3","Text1","Bit1");
        }

        /// <summary>
        /// Any dialog result other than OK, including closing the form, marks the work item as
        /// cancelled. OK leaves Cancel unchanged.
        /// </summary>
        protected override void DoWork()
        {
            Load();

            wi = WorkItemForm.GetWIForm<DeliverDocumentsParcelsControl>(this, deliverDocumentsCtrl);

            if (((Form)wi).ShowDialog() != DialogResult.OK)
            {
                Cancel = true;
            }
        }

        /// <summary>
        /// A document passes when it has a status code, or when it has both SignatureBy and
        /// SignatureData, or when AppConfig.SignaturePerDeliveryDocument is off. In that last case
        /// every document passes. Example: two documents, one with status code "X" and one with
        /// neither code nor signature, give a count of 1 against 2, so validation fails. On the
        /// signature tab, SignatureOK is called instead of reporting an error. Either way the
        /// method returns false.
        /// </summary>
        public override bool IsValid()
        {
            if (deliverDocumentsCtrl.Documents.Where(p => !string.IsNullOrEmpty(p.DocumentStatusCode) || 
                string.IsNullOrEmpty(p.DocumentStatusCode) && (!string.IsNullOrEmpty(p.SignatureBy) && !string.IsNullOrEmpty(p.SignatureData) || !AppConfig.SignaturePerDeliveryDocument)
                ).Count()
                != deliverDocumentsCtrl.Documents.Count)
            {
                if (deliverDocumentsCtrl.IsOnSignatureTab())
                {
                    deliverDocumentsCtrl.SignatureOK();
                }
                else
                {
                    ValidationError = string.Format("Not all the {0} has been delivered and Signed for.", AppConfig.DocumentName);
                    ValidationConfirm = true;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes back every dirty document. A document whose DeliveryDocumentID has no
        /// CustomerVisitDocuments row is first created with its own work item, product lines and
        /// signature. Then, for all dirty documents, it saves values, signature or status,
        /// completion state, location and product quantities in that order.
        /// </summary>
        public override void Save()
        {
            try
            {
                foreach (DeliveryDocument document in deliverDocumentsCtrl.Documents.Cast<DeliveryDocument>().Where(d => d.IsDirty))
                {
                    // The existence check uses DeliveryDocumentID, with apostrophes doubled,
                    // rather than the trimmed DocumentID shown in the list.
                    int exists = ZenroLin.Mobile.Core.QueryHelper.GetCount("CustomerVisitDocuments", "DocumentID = '" + (document.DeliveryDocumentID ?? string.Empty).Replace("'", "''") + "'");

                    if (exists == 0)
                    {
                        // The new row hangs under ParentWorkItemGuid as a completed ad-hoc item.
                        // The guid is written into document.WorkItemGuid, so all later steps in
                        // this loop target the new item.
                        var nWiGUid = Guid.NewGuid();

                        DataAccess.SaveWorkItemData(nWiGUid, "WorkItems", new KeyValuePair<string, object>("ParentWorkItemGuid", ParentWorkItemGuid),
                            new KeyValuePair<string, object>("WorkItemName", document.DeliveryDocumentID),
                            new KeyValuePair<string, object>("UserGuid", ZenroLin.Mobile.Core.GlobalData.CurrentUser.UserGuid),
                            new KeyValuePair<string, object>("OrderIndex", 0),
                            new KeyValuePair<string, object>("WorkItemTypeID", (int)enumWorkItemTypes.AddAdhocItemsCustomerVisit),
                            new KeyValuePair<string, object>("WorkItemStatusID", (int)enumWorkItemStatusses.Completed),
                            new KeyValuePair<string, object>("WorkItemSystemTypeID", (int)enumWorkItemSystemTypes.Standard),
                            new KeyValuePair<string, object>("IsAdHoc", true),
                            new KeyValuePair<string, object>("NotifyOnStatusChanged", true));
                        document.WorkItemGuid = nWiGUid;
                        // The new document row is stored as CollectParts. Its QuantityDelivered is
                        // the sum over all product lines, dirty or not. For example, lines
                        // delivering 2 and 3 give 5.
                        DataAccess.ExecuteNonQueryParams(
@"INSERT INTO CustomerVisitDocuments ([WorkItemGuid],[ReferenceID],[DocumentID],[NumberOfPages],[Collect],[COD], [QuantityOrdered], [QuantityDelivered], [DocumentTypeID], [DocumentStatusCode]) VALUES (@WorkItemGuid,@ReferenceID,@DocumentID,0,1,0,@QuantityOrdered,@QuantityDelivered,@DocumentTypeID,@DocumentStatusCode)"
                            , new[] { new SqlCeParameter() { ParameterName = "@WorkItemGuid", Value = nWiGUid },
                                      new SqlCeParameter() { ParameterName = "@ReferenceID", Value = ReferenceID ?? string.Empty },
                                      new SqlCeParameter() { ParameterName = "@DocumentID", Value = document.DeliveryDocumentID ?? string.Empty },
                                      new SqlCeParameter() { ParameterName = "@QuantityOrdered", Value = document.Ordered },
                                      new SqlCeParameter() { ParameterName = "@QuantityDelivered", Value = document.Products.AllProductLines().Sum(p => p.QuantityDelivered) },
                                      new SqlCeParameter() { ParameterName = "@DocumentTypeID", Value = (int)enumCustomerVisitDocumentType.CollectParts },
                                      new SqlCeParameter() { ParameterName = "@DocumentStatusCode", Value = document.DocumentStatusCode ?? string.Empty }
                            });
                        
                        // New product rows are numbered 1, 2, 3… in the order the dirty lines are
                        // enumerated. Their loaded LineNumber values are not used here.
                        int lineNumberCount = 1;

                        document.Products.AllProductLines().Where(p => p.IsDirty == true).ForEach(p =>
                        {                            
                            DataAccess.ExecuteNonQueryParams(
                            @"INSERT INTO CustomerVisitDocumentProducts ([WorkItemGuid],[DocumentID],[LineNumber],[ProductCode],[QuantityOrdered], [QuantityDelivered],[QuantityStatusCode]) VALUES (@WorkItemGuid,@DocumentID,@LineNumber,@ProductCode,@QuantityOrdered,@QuantityDelivered,@QuantityStatusCode)",
                            new[] { new SqlCeParameter() { ParameterName = "@WorkItemGuid", Value = nWiGUid },
                                    new SqlCeParameter() { ParameterName = "@DocumentID", Value = document.DeliveryDocumentID ?? string.Empty },
                                    new SqlCeParameter() { ParameterName = "@LineNumber", Value = lineNumberCount++ },
                                    new SqlCeParameter() { ParameterName = "@ProductCode", Value = p.ProductCode ?? string.Empty },
                                    new SqlCeParameter() { ParameterName = "@QuantityOrdered", Value = p.QuantityOrdered },
                                    new SqlCeParameter() { ParameterName = "@QuantityDelivered", Value = p.QuantityDelivered },
                                    new SqlCeParameter() { ParameterName = "@QuantityStatusCode", Value = p.StatusCode ?? string.Empty }
                            });
                        });

                        // Signature row for the new work item. When SignatureBy is set, the step
                        // further down writes it again with the employee number and designation.
                        DataAccess.SaveWorkItemData(nWiGUid, "Signatures", new KeyValuePair<string, object>("SignatureBy", document.SignatureBy), new KeyValuePair<string, object>("SignatureData", document.SignatureData));
                    }
                    // Runs for every dirty document, including ones whose WorkItemValues are null
                    // because they carry no flag.
                    DataAccess.SaveWorkItemData(document.WorkItemGuid, "WorkItemValues", document.WorkItemValues);

                    // A signed document saves its signature. An unsigned one instead has only its
                    // status code written to every CustomerVisitDocuments row with that
                    // DocumentID.
                    if (!string.IsNullOrEmpty(document.SignatureBy))
                    {
                        DataAccess.SaveWorkItemData(document.WorkItemGuid, "Signatures", 
                            new KeyValuePair<string, object>("SignatureBy", document.SignatureBy), 
                            new KeyValuePair<string, object>("SignatureData", document.SignatureData),
                            new KeyValuePair<string, object>("EmployeeNumber", document.EmployeeNumber),
                            new KeyValuePair<string, object>("Designation", document.Designation));
                    }
                    else
                    {
                        DataAccess.ExecuteNonQueryParams(@"UPDATE CustomerVisitDocuments SET [DocumentStatusCode] = @DocumentStatusCode WHERE DocumentID = @DocumentID",
                            new[] { new SqlCeParameter() { ParameterName = "@DocumentStatusCode", Value = document.DocumentStatusCode ?? string.Empty },
                                    new SqlCeParameter() { ParameterName = "@DocumentID", Value = document.DeliveryDocumentID ?? string.Empty } });
                    }

                    // DateTime.MinValue means no completion time was recorded yet, so the current
                    // UTC time is used. The same value feeds the completion query and the location
                    // row.
                    if (document.DateCompleted == DateTime.MinValue)
                        document.DateCompleted = DateTimeUtil.DateTimeUtcNow;

                    var workItemStatus = enumWorkItemStatusses.Completed; 
                    // No status code means a successful delivery. The WorkItemComplete query
                    // receives DateCompleted as text in "yyyy/MM/dd HH:mm:ss" form, wrapped in a
                    // SQL convert(datetime, …).
                    if (string.IsNullOrEmpty(document.DocumentStatusCode))
                    {
                        workItemStatus = enumWorkItemStatusses.Completed;
                        DataAccess.ExecuteNonQuery(string.Format(QueryHelper.WorkItemComplete, document.WorkItemGuid.ToString(), (int)workItemStatus, string.Format("convert(datetime, '{0}')", document.DateCompleted.ToString("yyyy/MM/dd HH:mm:ss"))));
                    }
                    else
                    {
                        // A status code marks the item ResolvedUnsucessfully. Its DateCompleted is
                        // stamped with the current UTC time, not with document.DateCompleted.
                        workItemStatus = enumWorkItemStatusses.ResolvedUnsucessfully;

                        string updateWorkItemStatus = QueryHelper.WorkItem_Update_WorkItemStatus_DateCompleted;
                        SqlCeParameter[] parameters = new[] {new SqlCeParameter() { ParameterName = "WorkItemGuid", Value = document.WorkItemGuid},
                                                             new SqlCeParameter() { ParameterName = "DateCompleted", Value = DateTimeUtil.DateTimeUtcNow},
                                new SqlCeParameter() { ParameterName = "WorkItemStatusID", Value = (int)workItemStatus  }                         
                        };
                        DataAccess.ExecuteNonQueryParams(updateWorkItemStatus, parameters);
                    }

                    // Logs one location per saved document with its coordinates and resulting
                    // status. DateCompleted fills LocationDate, DateLogged and CreationDate alike.
                    DataAccess.SaveWorkItemData(document.WorkItemGuid, "Locations", ZenroLin.Shared.ZenroLinExtensionMethods.ToKeyValuePair("UserGuid", GlobalData.CurrentUser.UserGuid)
                                                                    , ZenroLin.Shared.ZenroLinExtensionMethods.ToKeyValuePair("Longitude", document.Longitude)
                                                                    , ZenroLin.Shared.ZenroLinExtensionMethods.ToKeyValuePair("Latitude", document.Latitude)
                                                                    , ZenroLin.Shared.ZenroLinExtensionMethods.ToKeyValuePair("LocationDate", document.DateCompleted)
                                                                    , ZenroLin.Shared.ZenroLinExtensionMethods.ToKeyValuePair("Triangulated", false)
                                                                    , ZenroLin.Shared.ZenroLinExtensionMethods.ToKeyValuePair("WorkItemStatusID", (int)workItemStatus)
                                                                    , ZenroLin.Shared.ZenroLinExtensionMethods.ToKeyValuePair("DateLogged", document.DateCompleted)
                                                                    , ZenroLin.Shared.ZenroLinExtensionMethods.ToKeyValuePair("CreationDate", document.DateCompleted));


                    // Dirty lines delivered in full with no status code are collected here for one
                    // bulk update. Every other dirty line is updated on its own with its delivered
                    // quantity and status code, matched on DocumentID and LineNumber.
                    var lineNumbers = new List<string>();

                    foreach (DeliveryProduct product in document.Products.AllProductLines().Where(p => p.IsDirty == true))
                    {
                        if (product.QuantityOrdered == product.QuantityDelivered && string.IsNullOrEmpty(product.StatusCode))
                        {
                                lineNumbers.Add(product.LineNumber.ToString());
                        }
                        else
                        {
                            List<KeyValuePair<string, object>> parms = new List<KeyValuePair<string, object>>();
                            parms.Add(ZenroLin.Shared.ZenroLinExtensionMethods.ToKeyValuePair("QuantityDelivered", product.QuantityDelivered));
                            parms.Add(ZenroLin.Shared.ZenroLinExtensionMethods.ToKeyValuePair("QuantityStatusCode", product.StatusCode));

                            DataAccess.Update(parms, "CustomerVisitDocumentProducts",
                                ZenroLin.Shared.ZenroLinExtensionMethods.ToKeyValuePair("DocumentID", document.DeliveryDocumentID), 
                                ZenroLin.Shared.ZenroLinExtensionMethods.ToKeyValuePair("LineNumber", product.LineNumber)
                                );
                        }
                    }

                    // The batches pass line numbers in groups of 500 into the IN list. For each
                    // matching row, the stored QuantityOrdered is copied into QuantityDelivered
                    // instead of sending each value.
                    lineNumbers.BatchProcess(500, p =>
                            DataAccess.ExecuteNonQueryParams(string.Format(@"UPDATE CustomerVisitDocumentProducts SET [QuantityDelivered] = [QuantityOrdered] WHERE [LineNumber] in ({0}) AND DocumentID = @DocumentID", p.Join(",")),
                                new[] { new SqlCeParameter() { ParameterName = "@DocumentID", Value = document.DeliveryDocumentID ?? string.Empty } }));
                }
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a plain Exception that carries only a fixed prefix
                // and the original message.
                throw new Exception(string.Format("Error in DeliverDocumentsWorkItem.Save : {0}", e.Message));
            }
        }

        /// <summary>
        /// Satisfies ISupportSaveDirty by running the full Save, which already limits itself to
        /// dirty documents and lines.
        /// </summary>
        public void SaveDirty()
        {
            Save();
        }

        /// <summary>
        /// Deleting this work item leaves its document, product, signature and location rows as
        /// they are.
        /// </summary>
        public override void Delete()
        {
        }
    }
}
