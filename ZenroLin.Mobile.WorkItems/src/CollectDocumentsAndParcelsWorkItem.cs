/*
 * Runs a collection step over the documents and parcel lines linked to one customer visit. The
 * data lives in the local SQL Server Compact database and is shown in a
 * CollectDocumentsParcelsControl. DoWork calls Load, which copies the configured options onto a
 * new control, optionally adds lookup products and customers, and then adds every matching
 * document with its product lines grouped by key. The dialog then runs, IsValid checks the result,
 * and Save writes back only the documents marked dirty. Save inserts added documents, updates
 * quantities and lines, suspends delivery visits that ended up with nothing collected, and can
 * create adhoc delivery visits. Load must run before IsValid, Save or SaveDirty, because all three
 * read the control that Load creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using DataAccess = ZenroLin.Mobile.Core.DataAccess;
using ZenroLin.Shared.Enums;
using ZenroLin.Shared;
using System.Windows.Forms;

namespace ZenroLin.Mobile.WorkItems
{
    /// <summary>
    /// Tags the class with the CollectDocumentsAndParcels work item type.
    /// </summary>
    [WorkItemType(enumWorkItemTypes.CollectDocumentsAndParcels)]
    public class CollectDocumentsAndParcelsWorkItem : WorkItemBase, ISupportSaveDirty
    {
        #region Fields

        /// <summary>
        /// Backing fields for the three reason-code group names. A null or empty value makes the
        /// matching property return its fallback, so clearing a setting restores the default
        /// instead of leaving the name blank.
        /// </summary>
        private string removeProductGroupName;
        private string removeUnknownProductGroupName;
        private string removeDocumentGroupName;       

        /// <summary>
        /// Backing field for SupervisorAuthorization. Load copies it to the control every time,
        /// unlike the nullable options.
        /// </summary>
        private bool supervisorAuthorization;
        #endregion

        #region Properties

        /// <summary>
        /// Adhoc delivery creation is on by default, so Save calls
        /// createAdhocDeliveriesFromCollections unless configuration turns it off.
        /// </summary>
        public CollectDocumentsAndParcelsWorkItem() { CreateAdhocDeliveriesFromCollections = true; }
        public bool CreateAdhocDeliveriesFromCollections { get; set; }
        /// <summary>
        /// When true, the document query in Load accepts only document type 3 plus rows with no
        /// type. Otherwise it accepts types 1 and 3.
        /// </summary>
        public bool IsAddHoc { get; set; }
        /// <summary>
        /// Reason-code group used to fill cboEndorseReason in Load. When unset it returns
        /// "ProductReasonCodes".
        /// </summary>
        public string RemoveProductGroupName
        {
            get
            {
                if (String.IsNullOrEmpty(removeProductGroupName))
                {
                    return "ProductReasonCodes";
                }

                return removeProductGroupName;
            }
            set
            {
                removeProductGroupName = value;
            }
        }
        /// <summary>
        /// Falls back to RemoveProductGroupName, which falls back in turn. With neither set, both
        /// return "ProductReasonCodes".
        /// </summary>
        public string RemoveUnknownProductGroupName
        {
            get
            {
                if (String.IsNullOrEmpty(removeUnknownProductGroupName))
                {
                    return RemoveProductGroupName;
                }

                return removeUnknownProductGroupName;
            }
            set
            {
                removeUnknownProductGroupName = value;
            }
        }
        /// <summary>
        /// Group name handed to the control for removing documents. When unset it returns
        /// "CustomerVisitDocumentReasonCodes".
        /// </summary>
        public string RemoveDocumentGroupName
        {
            get
            {
                if (String.IsNullOrEmpty(removeDocumentGroupName))
                {
                    return "CustomerVisitDocumentReasonCodes";
                }
                return removeDocumentGroupName;
            }
            set
            {
                removeDocumentGroupName = value;
            }
        }

        /// <summary>
        /// When non-empty, Load gives the control a new ComboBox filled from this lookup group.
        /// When empty, the control's cboProductCodes is left as it is.
        /// </summary>
        public string ProductCodesGroupName { get; set; }
        /// <summary>
        /// Each nullable option works as three states: null leaves the control's own default in
        /// place, and only a set value is copied over in Load.
        /// </summary>
        public bool? AutoSelectSingleDocument { get; set; }
        public bool? SelectUnknownProducts { get; set; }
        public bool? AllowAdhocDocumentAndParcels { get; set; }
        public bool? AllowAddEditParcels { get; set; }
        public bool? NoReasonOnRemove { get; set; }
        public bool? PreventRemove { get; set; }
        public bool? PreventIncrease { get; set; }
        public bool? SpecifyCustomerForAdhoc { get; set; }
        public bool? LookupAddedProducts { get; set; }
        public bool? OnlyLookupProducts { get; set; }
        public bool? AddDefaultDocument { get; set; }
        /// <summary>
        /// Passed to the control only when not null, so an empty string still overrides the
        /// control's value.
        /// </summary>
        public string ProductInfoXml { get; set; }

        public bool SupervisorAuthorization
        {
            get
            {
                return supervisorAuthorization;
            }
            set
            {
                supervisorAuthorization = value;
            }
        }

        /// <summary>
        /// Copied to the control unconditionally in Load, next to SupervisorAuthorization.
        /// </summary>
        public bool SupervisorAuthorizationSelectAll { get; set; }

        /// <summary>
        /// Work item whose CustomerVisits row holds the ReferenceID. With RootPersist set, it walks
        /// up to the root of the tree. Otherwise it uses the parent when there is one, and this
        /// item's own guid when ParentWorkItemGuid is Guid.Empty.
        /// </summary>
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                if (RootPersist)
                {
                    return DataAccess.GetRootWorkItem(WorkItemGuid);
                }

                if (ParentWorkItemGuid != Guid.Empty)
                {
                    return ParentWorkItemGuid;
                }

                return WorkItemGuid;
            }
        }

        /// <summary>
        /// Makes PersistanceWorkItemGuid resolve to the root work item instead of the parent.
        /// </summary>
        public bool RootPersist { get; set; }
        /// <summary>
        /// When false, Load makes the control read-only if the parent work item is already
        /// Completed.
        /// </summary>
        public bool IgnoreReadOnlyOnParentComplete { get; set; }

        /// <summary>
        /// Replaced with a new instance on every Load call. IsValid and Save dereference it
        /// directly, so calling them before Load throws a null reference exception.
        /// </summary>
        protected CollectDocumentsParcelsControl collectConsignmentsCtrl;
        
        /// <summary>
        /// Dialog that hosts the control. DoWork creates it after Load.
        /// </summary>
        private WorkItemForm<CollectDocumentsParcelsControl> wi;        
        /// <summary>
        /// Cache for ReferenceID. It is filled lazily on first read.
        /// </summary>
        protected string referenceID;

        /// <summary>
        /// Looks up the ReferenceID of the CustomerVisits row for PersistanceWorkItemGuid and
        /// caches it. A null or empty result is not cached, so the query runs again on the next
        /// read until a value is found.
        /// </summary>
        public virtual string ReferenceID
        {
            get
            {
                if (String.IsNullOrEmpty(referenceID))
                {
                    referenceID = DataAccess.ExecuteScalar<string>(String.Format(@"SELECT ReferenceID FROM CustomerVisits WHERE WorkItemGuid = '{0}'", PersistanceWorkItemGuid));
                }

                return referenceID;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Reads the product lines for one DocumentID, ordered by ProductCode, and skips rows whose
        /// code is null or 'Carton'. QuantityDelivered is mapped to QuantityCollected. IsDirty
        /// starts false, so Save only treats a loaded line as changed once it is edited. A null
        /// document number is queried as an empty string and returns no rows.
        /// </summary>
        protected List<CollectionProduct> GetParcels(string DocumentNumber)
        {
            var data = DataAccess.ExecuteObjectArrayList(@"
        SELECT p.[LineNumber], p.[ProductCode], p.[QuantityOrdered], p.[QuantityDelivered], p.[QuantityStatusCode], p.[ProductDescription], p.[ProductBarcode], p.[ProductInfo], p.[ProductUnitPrice], p.[ProductWeight], p.[ProductWeight] * p.[QuantityOrdered], p.[ProductUnitPrice] * p.[QuantityOrdered]
        FROM [CustomerVisitDocumentProducts] p
        WHERE p.DocumentID = @DocumentID AND p.[ProductCode] <> 'Carton' and p.[ProductCode] is not null
        ORDER BY p.[ProductCode]", new SqlCeParameter("@DocumentID", DocumentNumber ?? string.Empty))
                            .Select(p => new CollectionProduct
                            {
                                LineNumber  = Convert.ToDecimal(p[0]),
                                ProductCode = CoreConvert.ToString(p[1]),
                                QuantityOrdered   = CoreConvert.ToInt32(p[2]),
                                QuantityCollected = CoreConvert.ToInt32(p[3]),
                                StatusCode = CoreConvert.ToString(p[4]),
                                ProductDescription = CoreConvert.ToString(p[5]),
                                ProductBarCode = CoreConvert.ToString(p[6]),
                                ProductInfo       = CoreConvert.ToString(p[7]),
                                IsDirty         = false
                            });

            // Materialises the deferred Select so the rows are converted once, before Load groups
            // them.
            return data.ToList();
        }

        

        /// <summary>
        /// Returns the extra WorkItemValues columns only for flagged documents. Flag 0 or a null
        /// guid gives null. Load always passes a non-null guid, so in practice only the flag
        /// decides. IsValid and Save read these values only when the flag is non-zero.
        /// </summary>
        public  Dictionary<string, object> GetWorkItemValues(Guid? workItemGuid, enumCustomerVisitDocumentFlag flag)
        {
            if (flag != 0 && workItemGuid != null)
                return DataAccess.GetValues("WorkItemValues", workItemGuid.Value, "Varchar1", "Varchar2", "Varchar3", "Text1", "Bit1");

            return null;
        }

        /// <summary>
        /// Builds the control in a fixed order: options, reason groups, lookup products,
        /// SetConfiguration, customers, documents, Initialize, and then the read-only check. Every
        /// failure is passed to ExceptionHandling and swallowed. DoWork therefore still shows a
        /// control that may be only partly configured.
        /// </summary>
        protected virtual void Load()
        {
            try
            {
                collectConsignmentsCtrl = new CollectDocumentsParcelsControl();
                // Same pattern as the blocks below: a nullable option is copied only when it has a
                // value, so a null option keeps the control's default.
                if (AutoSelectSingleDocument != null)
                {
                    collectConsignmentsCtrl.AutoSelectSingleDocument = (bool)AutoSelectSingleDocument;
                }

                if (SelectUnknownProducts != null)
                {
                    collectConsignmentsCtrl.SelectUnknownProducts = (bool)SelectUnknownProducts;
                }

                if (SpecifyCustomerForAdhoc != null)
                {
                    collectConsignmentsCtrl.SpecifyCustomerForAdhoc = (bool)SpecifyCustomerForAdhoc;
                }

                if (LookupAddedProducts != null)
                {
                    collectConsignmentsCtrl.LookupAddedProducts = (bool)LookupAddedProducts;
                }

                if (OnlyLookupProducts != null)
                {
                    collectConsignmentsCtrl.OnlyLookupProducts = (bool)OnlyLookupProducts;
                }

                if (NoReasonOnRemove != null)
                {
                    collectConsignmentsCtrl.NoReasonOnRemove = (bool)NoReasonOnRemove;
                }

                // Copied even when false, so the control always matches this work item's setting.
                collectConsignmentsCtrl.SupervisorAuthorization = SupervisorAuthorization;
                collectConsignmentsCtrl.SupervisorAuthorizationSelectAll = SupervisorAuthorizationSelectAll;

                if (PreventRemove != null)
                {
                    collectConsignmentsCtrl.PreventRemove = (bool)PreventRemove;
                }

                if (PreventIncrease != null)
                {
                    collectConsignmentsCtrl.PreventIncrease = (bool) PreventIncrease;
                }

                if (AddDefaultDocument != null)
                {
                    collectConsignmentsCtrl.AddDefaultDocument = (bool)AddDefaultDocument;
                }

                collectConsignmentsCtrl.RemoveDocumentGroupName = RemoveDocumentGroupName;
                // Fills the endorse-reason combo from the product reason group. The control keeps
                // only the group name for the document and unknown-product reasons.
                collectConsignmentsCtrl.cboEndorseReason.PopulateFromLookupItems(RemoveProductGroupName);
                collectConsignmentsCtrl.RemoveUnknownProductGroupName = RemoveUnknownProductGroupName;

                if (!string.IsNullOrEmpty(ProductCodesGroupName))
                {
                    // A new ComboBox replaces whatever instance the control held before it is
                    // filled.
                    collectConsignmentsCtrl.cboProductCodes = new ComboBox();
                    collectConsignmentsCtrl.cboProductCodes.PopulateFromLookupItems(ProductCodesGroupName);
                }

                if (AllowAddEditParcels != null)
                {
                    collectConsignmentsCtrl.AllowAddEditParcels = (bool)AllowAddEditParcels;
                }

                if (AllowAdhocDocumentAndParcels != null)
                {
                    collectConsignmentsCtrl.AllowAdhocDocumentAndParcels = (bool)AllowAdhocDocumentAndParcels;
                }

                if (ProductInfoXml != null)
                {
                    collectConsignmentsCtrl.ProductInfoXml = ProductInfoXml;
                }

                // Lets the control show this work item's Description.
                collectConsignmentsCtrl.WorkItemDescription = this.Description;
                
                // Checks the control's value rather than the nullable option, so a control that
                // defaults to looking up products also gets the list. The filter " AND PrincipalID
                // = '...'" is appended to the query only when the current user has a PrincipalID.
                // Rows are keyed by their first column. If a code appears twice, the first row
                // wins and later duplicates are skipped.
                if (collectConsignmentsCtrl.LookupAddedProducts)
                {
                    collectConsignmentsCtrl.LookupProducts = new Dictionary<string, string[]>();
                    var data = DataAccess.ExecuteObjectArrayList(String.Format(QueryHelper.Products_Select, string.IsNullOrEmpty(GlobalData.CurrentUser.PrincipalID) ? string.Empty : string.Format(" AND PrincipalID = '{0}'", GlobalData.CurrentUser.PrincipalID)));
                    foreach (var value in data)
                    {
                        if (!collectConsignmentsCtrl.LookupProducts.ContainsKey(value[0].ToString()))
                        {
                            collectConsignmentsCtrl.LookupProducts.Add(value[0].ToString(), new string[] { value[1].ToString(), value[2].ToString(), value[3].ToString() });
                        }
                    }
                }

                // Called once every option and the lookup products are on the control, before any
                // customers or documents are added.
                collectConsignmentsCtrl.SetConfiguration();
                
                // Customers are needed only when adhoc documents may be added and each one must
                // name a destination customer.
                if (collectConsignmentsCtrl.AllowAdhocDocumentAndParcels && collectConsignmentsCtrl.SpecifyCustomerForAdhoc)
                {
                    // This query takes a " WHERE PrincipalID = ..." filter, whereas the product
                    // query uses " AND ...". Without a PrincipalID, all customers are loaded.
                    var data = DataAccess.ExecuteObjectArrayList(String.Format(QueryHelper.CustomersByPrincipal_Select, string.IsNullOrEmpty(GlobalData.CurrentUser.PrincipalID) ? string.Empty : string.Format(" WHERE PrincipalID = '{0}'", GlobalData.CurrentUser.PrincipalID)));

                    var customers = new List<Customer>();
                    foreach (var c in data)
                    {
                        // DBNull in the time or coordinate columns becomes null. Convert.ToString
                        // turns DBNull text columns into empty strings.
                        customers.Add(new Customer
                        {
                            Name = Convert.ToString(c[0]), 
                            ContactName = Convert.ToString(c[1]), 
                            ContactNumber = Convert.ToString(c[2]),
                            Address1 = Convert.ToString(c[3]), 
                            TimeFrom = c[4] != DBNull.Value ? (DateTime?)c[4] : null, 
                            TimeTo = c[5] != DBNull.Value ? (DateTime?)c[5] : null,
                            Longitude = c[6] != DBNull.Value ? (decimal?)c[6] : null,
                            Latitude = c[7] != DBNull.Value ? (decimal?)c[7] : null, PrincipalID = Convert.ToString(c[8]), 
                            CustomerID = Convert.ToString(c[9])
                        });
                    }

                    collectConsignmentsCtrl.LoadCustomers(customers.ToArray());

                    // Builds a quoted, comma-separated list of every work item guid under the
                    // root, such as 'g1','g2', and asks for the first delivery customer in that
                    // tree. Each returned row is passed to DefaultCustomer in turn.
                    data = DataAccess.ExecuteObjectArrayList(string.Format(QueryHelper.GetFirstDeliveryCustomer_Select, "'" + string.Join("','", DataAccess.GetWorkitemTree(DataAccess.GetRootWorkItem(WorkItemGuid)).Select(g => g.ToString()).ToArray()) + "'"));
                    foreach (var c in data)
                    {
                        this.collectConsignmentsCtrl.DefaultCustomer(new Customer
                        {
                            Name = Convert.ToString(c[0]),
                            ContactName = Convert.ToString(c[1]),
                            ContactNumber = Convert.ToString(c[2]),
                            Address1 = Convert.ToString(c[3]),
                            TimeFrom = c[4] != DBNull.Value ? (DateTime?)c[4] : null,
                            TimeTo = c[5] != DBNull.Value ? (DateTime?)c[5] : null,
                            Longitude = c[6] != DBNull.Value ? (decimal?)c[6] : null,
                            Latitude = c[7] != DBNull.Value ? (decimal?)c[7] : null,
                            PrincipalID = Convert.ToString(c[8]),
                            CustomerID = Convert.ToString(c[9])
                        });
                    }
                }
                
                // Loads the visit's documents, joined to WorkItems for the description. The type
                // filter is "3" when IsAddHoc is set and "1,3" otherwise, and rows with a null
                // type are always included. A null ReferenceID is bound as an empty string.
                var documents = DataAccess.ExecuteObjectArrayList(
                    String.Format(@"select d.[WorkItemGuid], d.[DocumentID], d.[DocumentTypeID], d.[QuantityOrdered], d.[QuantityDelivered], d.[DocumentStatusCode], w.[WorkItemDescription], d.FlagID, d.DocumentBarcode FROM CustomerVisitDocuments d
	            INNER JOIN WorkItems w  
		        ON w.WorkItemGuid = d.WorkItemGuid
	            where  d.ReferenceID = @ReferenceID
                AND (d.[DocumentTypeID] in ({0}) or d.[DocumentTypeID] is null)
            ", IsAddHoc ? "3" : "1,3"), new SqlCeParameter("@ReferenceID", ReferenceID ?? string.Empty));

                foreach (var md in documents)
                {
                    var doc               = new CollectionDocument();
                    doc.WorkItemGuid         = CoreConvert.ToNullableGuid(md[0]).GetValueOrDefault();
                    // The ID shown goes through TrimEnd("_c"). GetParcels below still receives the
                    // untrimmed md[1], so the product rows are matched on the stored DocumentID.
                    doc.DocumentID           = Convert.ToString(md[1]).TrimEnd("_c");
                    doc.DocumentType         = CoreConvert.ToInt32(md[2]);
                    doc.Ordered              = CoreConvert.ToInt32(md[3]);
                    doc.Collected            = CoreConvert.ToInt32(md[4]);
                    doc.DocumentStatus       = Convert.ToString(md[5]);
                    doc.WorkItemDescription  = Convert.ToString(md[6]);
                    // The flag column is cast to the enum. A non-zero flag later makes
                    // GetWorkItemValues load extra values, and IsValid then requires them.
                    doc.Flag                 = (enumCustomerVisitDocumentFlag)CoreConvert.ToInt32(md[7]);
                    doc.DocumentBarCode      = Convert.ToString(md[8]);

                    // Lines with a null or empty Text are dropped. The rest are grouped by Key. A
                    // line already in its group, as judged by Contains, is not added twice.
                    var products = GetParcels(Convert.ToString(md[1]));
                    var productGroups = new Dictionary<string, List<CollectionProduct>>();
                    foreach (var product in products.Where(p1 => p1 != null && !string.IsNullOrEmpty(p1.Text)))
                    {
                        if (!productGroups.ContainsKey(product.Key))
                        {
                            productGroups.Add(product.Key, new List<CollectionProduct>() {product});
                        } 
                        else if (!productGroups[product.Key].Contains(product)) 
                            productGroups[product.Key].Add(product);
                    }

                    doc.Products = productGroups;
                    doc.WorkItemValues = GetWorkItemValues(doc.WorkItemGuid, doc.Flag);
                    // IsDirty is reset after SetStatus, so a freshly loaded document is not
                    // written back by Save unless the user changes it.
                    doc.SetStatus();
                    doc.IsDirty = false;
                    collectConsignmentsCtrl.Documents.Add(doc);
                }

                // Runs only after every document has been added to the control.
                collectConsignmentsCtrl.Initialize();

                if (!IgnoreReadOnlyOnParentComplete)
                {
                    // Checks the parent work item's status. If it is Completed, the user can view
                    // the documents but not change them.
                    var status = DataAccess.ExecuteScalar<int>(QueryHelper.WorkItem_Select_WorkItemStatus, ParentWorkItemGuid);
                    if ((enumWorkItemStatusses)status == (enumWorkItemStatusses.Completed))
                    {
                        collectConsignmentsCtrl.ReadOnly = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions stop here. The remaining documents and the read-only check are
                // skipped.
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Builds the control, shows it modally, and sets Cancel for any result other than OK.
        /// </summary>
        protected override void DoWork()
        {
            Load();

            wi = WorkItemForm.GetWIForm(this, collectConsignmentsCtrl);

            if (wi.ShowDialog() != DialogResult.OK)
            {
                Cancel = true;
            }
        }
        /// <summary>
        /// First asks the control to validate (OK(true)), then applies three document rules. Each
        /// failing rule sets ValidationError with ValidationConfirm and returns false at once, so
        /// only the first failure is reported.
        /// </summary>
        public override bool IsValid()
        {
            var valid = collectConsignmentsCtrl.OK(true);

            if (valid)
            {
                // Fails when a document has invalid products and no status code. A document with a
                // status code passes even with incomplete products.
                if (collectConsignmentsCtrl.Documents.Cast<CollectionDocument>().Where(p => !p.ProductsValid() && String.IsNullOrEmpty(p.DocumentStatus)).Count() > 0)
                {
                    ValidationError = String.Format("Not all the {0} has been collected and Signed for.", AppConfig.DocumentName);
                    ValidationConfirm = true;
                    return false;
                }

                if (collectConsignmentsCtrl.SpecifyCustomerForAdhoc)
                {
                    // Checked only when adhoc documents must name a customer: every added document
                    // needs an AdhocDeliveryCustomer.
                    if (collectConsignmentsCtrl.Documents.Cast<CollectionDocument>().Where(p => p.Added && p.AdhocDeliveryCustomer == null).Count() > 0)
                    {
                        ValidationError = String.Format("Not all the added {0} destination customers have been selected.", AppConfig.DocumentName);
                        ValidationConfirm = true;
                        return false;
                    }
                }

                // Flagged documents must have at least one extra value captured.
                if (collectConsignmentsCtrl.Documents.Cast<CollectionDocument>().Count(p => p.Flag != 0 && p.WorkItemValues.Count == 0) > 0)
                {
                    ValidationError = String.Format("Not all the additional {0} data have been specified.", AppConfig.DocumentName);
                    ValidationConfirm = true;
                    return false;
                }
            }

            return valid;
        }

        /// <summary>
        /// Writes back only the dirty documents, in this order: inserts for added documents, status
        /// codes, quantity and line updates for existing documents, extra values, adhoc deliveries,
        /// and finally completion and location rows. The cursor is restored on success and on
        /// failure, and any exception is rethrown with throw; so the original stack trace is kept.
        /// </summary>
        public override void Save()
        {                  
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // A deferred query. Every loop below runs it again against the current IsDirty
                // values, and sees the WorkItemGuid changes the first loop makes.
                var dirtyCollections = from d in collectConsignmentsCtrl.Documents.Cast<CollectionDocument>()
                                       where d.IsDirty
                                       select d;

                // Order index for added documents: the first gets 11000, the second 11001, and so
                // on.
                var order_index = 11000;
                foreach (var doc in dirtyCollections.Where(d => d.Added))
                {
                    // Each added document gets its own Automatic work item under the parent. It is
                    // created already Completed and marked adhoc.
                    var wiGuid = Guid.NewGuid();
                    DataAccess.SaveWorkItemData(wiGuid, "WorkItems", new KeyValuePair<string, object>("ParentWorkItemGuid", ParentWorkItemGuid),
                                                 new KeyValuePair<string, object>("WorkItemName", doc.CollectionDocumentID),
                                                 new KeyValuePair<string, object>("UserGuid", GlobalData.CurrentUser.UserGuid),
                                                 new KeyValuePair<string, object>("OrderIndex", order_index),
                                                 new KeyValuePair<string, object>("WorkItemTypeID", (int)enumWorkItemTypes.Automatic),
                                                 new KeyValuePair<string, object>("WorkItemStatusID", (int)enumWorkItemStatusses.Completed),
                                                 new KeyValuePair<string, object>("WorkItemSystemTypeID", (int)enumWorkItemSystemTypes.None),
                                                 new KeyValuePair<string, object>("IsAdHoc", true),
                                                 new KeyValuePair<string, object>("NotifyOnStatusChanged", true));

                    // Moving the document onto the new guid makes the later loops (extra values,
                    // completion, location) write against the new work item.
                    doc.WorkItemGuid = wiGuid;

                    // Delivered quantity is the sum of TotalCollected over all lines. For example,
                    // lines with 3 and 2 collected store 5.
                    DataAccess.ExecuteNonQueryParams("INSERT INTO CustomerVisitDocuments ([WorkItemGuid],[ReferenceID],[DocumentID],[NumberOfPages],[Collect],[COD], [QuantityOrdered], [QuantityDelivered], [DocumentTypeID], [DocumentStatusCode]) VALUES (@WorkItemGuid,@ReferenceID,@DocumentID,0,1,0,@QuantityOrdered,@QuantityDelivered,@DocumentTypeID,'')",
                        new SqlCeParameter("@WorkItemGuid", wiGuid),
                        new SqlCeParameter("@ReferenceID", ReferenceID ?? string.Empty),
                        new SqlCeParameter("@DocumentID", doc.CollectionDocumentID ?? string.Empty),
                        new SqlCeParameter("@QuantityOrdered", doc.Ordered),
                        new SqlCeParameter("@QuantityDelivered", doc.Products.AllProductLines().Sum(p => p.TotalCollected)),
                        new SqlCeParameter("@DocumentTypeID", doc.DocumentType));

                    // New lines continue after the highest existing LineNumber for this
                    // DocumentID. With no lines yet the maximum is 0, so the first insert gets 1.
                    var lineNumberCount = GetMaxLineNumber(doc.CollectionDocumentID);
                    foreach (var p in doc.Products.AllProductLines().Where(p1 => p1.IsDirty && p1.Added))
                    {
                        DataAccess.Insert("CustomerVisitDocumentProducts",
                                          new KeyValuePair<string, object>("WorkItemGuid", doc.WorkItemGuid),
                                          new KeyValuePair<string, object>("DocumentID", doc.CollectionDocumentID),
                                          new KeyValuePair<string, object>("LineNumber", ++lineNumberCount),
                                          new KeyValuePair<string, object>("ProductCode", p.ProductCode),
                                          new KeyValuePair<string, object>("QuantityOrdered", p.QuantityOrdered),
                                          new KeyValuePair<string, object>("QuantityDelivered", p.TotalCollected),
                                          new KeyValuePair<string, object>("QuantityStatusCode", p.StatusCode),
                                          new KeyValuePair<string, object>("ProductInfo", p.ProductInfo));
                    }
                    order_index++;
                }

                // Status codes are written by DocumentID alone, so every CustomerVisitDocuments
                // row with that ID gets the status.
                foreach (var doc in dirtyCollections.Where(d => !String.IsNullOrEmpty(d.DocumentStatus)))
                {
                    DataAccess.ExecuteNonQueryParams("UPDATE CustomerVisitDocuments SET [DocumentStatusCode] = @DocumentStatusCode WHERE DocumentID = @DocumentID",
                        new SqlCeParameter("@DocumentStatusCode", doc.DocumentStatus),
                        new SqlCeParameter("@DocumentID", doc.CollectionDocumentID ?? string.Empty));
                }

                foreach (var doc in dirtyCollections.Where(d => !d.Added))
                {
                    // Finds the document row under ParentWorkItemGuid that has this DocumentID. If
                    // none exists, the result is Guid.Empty and the next UPDATE matches no row.
                    var parentWI = CoreConvert.ToNullableGuid(ExecuteScalarValue("SELECT CustomerVisitDocuments.WorkItemGuid FROM CustomerVisitDocuments INNER JOIN WorkItems ON CustomerVisitDocuments.WorkItemGuid = WorkItems.WorkItemGuid WHERE WorkItems.ParentWorkItemGuid = @ParentWorkItemGuid AND CustomerVisitDocuments.DocumentID = @DocumentID",
                        new SqlCeParameter("@ParentWorkItemGuid", ParentWorkItemGuid),
                        new SqlCeParameter("@DocumentID", doc.CollectionDocumentID ?? string.Empty))).GetValueOrDefault();
                    // The delivered total is refreshed on the parent's row only when at least one
                    // line changed.
                    if (doc.Products.AllProductLines().Count(p => p.IsDirty) > 0)
                    {
                        DataAccess.ExecuteNonQueryParams("UPDATE CustomerVisitDocuments SET [QuantityDelivered] = @QuantityDelivered WHERE CustomerVisitDocuments.WorkItemGuid = @WorkItemGuid AND CustomerVisitDocuments.DocumentID = @DocumentID",
                            new SqlCeParameter("@QuantityDelivered", doc.Products.AllProductLines().Sum(p => p.TotalCollected)),
                            new SqlCeParameter("@WorkItemGuid", parentWI),
                            new SqlCeParameter("@DocumentID", doc.CollectionDocumentID ?? string.Empty));
                    }

                    // Always rewrites ordered and delivered quantities on the document's own work
                    // item row, whether or not any line changed.
                    DataAccess.ExecuteNonQueryParams(@"UPDATE CustomerVisitDocuments SET [QuantityOrdered] = @QuantityOrdered, [QuantityDelivered] = @QuantityDelivered WHERE [WorkItemGuid] = @WorkItemGuid AND [DocumentID] = @DocumentID",
                        new SqlCeParameter("@QuantityOrdered", doc.Ordered),
                        new SqlCeParameter("@QuantityDelivered", doc.Products.AllProductLines().Sum(p => p.TotalCollected)),
                        new SqlCeParameter("@WorkItemGuid", doc.WorkItemGuid),
                        new SqlCeParameter("@DocumentID", doc.CollectionDocumentID ?? string.Empty));

                    var lineNumberCount = GetMaxLineNumber(doc.CollectionDocumentID);
                    foreach (var p in doc.Products.AllProductLines().Where(p1 => p1.Added))
                    {
                        // The number is kept so the mirrored delivery line below uses the same
                        // LineNumber as the collection line.
                        var productLN = ++lineNumberCount;
                        DataAccess.Insert("CustomerVisitDocumentProducts",
                            new KeyValuePair<string, object>("WorkItemGuid", doc.WorkItemGuid),
                            new KeyValuePair<string, object>("DocumentID", doc.CollectionDocumentID),
                            new KeyValuePair<string, object>("LineNumber", productLN),
                            new KeyValuePair<string, object>("ProductCode", p.ProductCode),
                            new KeyValuePair<string, object>("QuantityOrdered", p.QuantityOrdered),
                            new KeyValuePair<string, object>("QuantityDelivered", p.TotalCollected),
                            new KeyValuePair<string, object>("QuantityStatusCode", p.StatusCode),
                            new KeyValuePair<string, object>("ProductInfo", p.ProductInfo));

                        // Despite its name, this is a delivery document ID: the collection ID with
                        // "_c" and "_l" trimmed and "_d" appended. For example, "X1_c" gives
                        // "X1_d".
                        var searchItemGuid   = doc.CollectionDocumentID.TrimEnd("_c").TrimEnd("_l") + "_d";
                        // Looks for the customer visit that owns the matching delivery document.
                        // When one exists, the added product is copied to it with nothing
                        // delivered yet, so the delivery covers the extra parcel.
                        var deliveryParentWI = CoreConvert.ToNullableGuid(ExecuteScalarValue(@"SELECT CV.WorkItemGuid FROM CustomerVisitDocuments CVD 
                                                  INNER JOIN WorkItems CVDW ON CVDW.WorkItemGuid = CVD.WorkItemGuid 
                                                  INNER JOIN CustomerVisits CV ON CV.WorkItemGuid = CVDW.ParentWorkItemGuid
                                                  WHERE CVD.DocumentID = @DocumentID", new SqlCeParameter("@DocumentID", searchItemGuid)));
                        if (deliveryParentWI.HasValue && deliveryParentWI != Guid.Empty)
                        {
                            DataAccess.ExecuteNonQueryParams("INSERT INTO CustomerVisitDocumentProducts ([WorkItemGuid],[DocumentID],[LineNumber],[ProductCode],[QuantityOrdered], [QuantityDelivered],[QuantityStatusCode]) VALUES (@WorkItemGuid,@DocumentID,@LineNumber,@ProductCode,@QuantityOrdered,0,@QuantityStatusCode)",
                                new SqlCeParameter("@WorkItemGuid", deliveryParentWI.Value),
                                new SqlCeParameter("@DocumentID", searchItemGuid),
                                new SqlCeParameter("@LineNumber", productLN),
                                new SqlCeParameter("@ProductCode", p.ProductCode ?? string.Empty),
                                new SqlCeParameter("@QuantityOrdered", p.QuantityOrdered),
                                new SqlCeParameter("@QuantityStatusCode", p.StatusCode ?? string.Empty));
                        }
                    }

                    // Lines that are complete (ordered equals collected, no status code, and
                    // neither the document nor the line has an unknown order) are collected here.
                    // They are updated together below instead of one by one. Every other dirty
                    // line is updated individually by DocumentID and LineNumber.
                    var fullyCollectedLines = new List<string>();
                    foreach (var p in doc.Products.AllProductLines().Where(p1 => p1.IsDirty && !p1.Added))
                    {
                        if (!doc.UnknownOrder && !p.UnknownOrderQuantity && p.QuantityOrdered == p.TotalCollected && String.IsNullOrEmpty(p.StatusCode))
                        {
                            fullyCollectedLines.Add(p.LineNumber.ToString());
                            continue;
                        }

                        var values = new List<KeyValuePair<string, object>>();
                        values.Add(new KeyValuePair<string, object>("QuantityOrdered", p.QuantityOrdered));
                        values.Add(new KeyValuePair<string, object>("QuantityDelivered", p.TotalCollected));
                        values.Add(new KeyValuePair<string, object>("QuantityStatusCode", p.StatusCode));
                        values.Add(new KeyValuePair<string, object>("ProductInfo", p.ProductInfo));

                        DataAccess.Update(values, "CustomerVisitDocumentProducts",
                                                    new KeyValuePair<string, object>("DocumentID", doc.CollectionDocumentID),
                                                    new KeyValuePair<string, object>("LineNumber", p.LineNumber));
                    }
                    // BatchProcess is given a size of 500 and a callback that turns each list it
                    // receives into one UPDATE over a comma-joined LineNumber list, such as
                    // "3,7,9". That UPDATE sets delivered equal to ordered.
                    fullyCollectedLines.BatchProcess(500, p => DataAccess.ExecuteNonQueryParams(String.Format("UPDATE CustomerVisitDocumentProducts SET [QuantityDelivered] = [QuantityOrdered] WHERE [LineNumber] in ({0}) AND DocumentID = @DocumentID", p.Join(",")),
                        new SqlCeParameter("@DocumentID", doc.CollectionDocumentID ?? string.Empty)));

                    // Finds delivery visits linked to this collection document through the '_c' to
                    // '_d' name swap. The collection side must belong to this visit or to a visit
                    // with status 5 to 8. The delivery visit must have a status outside 5 to 8.
                    // The collected total must sum to 0, with null treated as 0.
                    var deliveryParentWIS = DataAccess.ExecuteObjectArrayList(@"SELECT DWI.ParentWorkItemGuid FROM WorkItems DWI
            INNER JOIN CustomerVisitDocuments CVDD ON CVDD.WorkItemGuid = DWI.WorkItemGuid
            INNER JOIN CustomerVisitDocuments CVCD ON replace(CVCD.DocumentID, '_c', '_d') = CVDD.DocumentID
            INNER JOIN WorkItems CWI ON CWI.WorkItemGuid = CVCD.WorkItemGuid
            INNER JOIN WorkItems PCWI ON PCWI.WorkItemGuid = CWI.ParentWorkItemGuid AND (PCWI.WorkItemStatusID in (5,6,7,8) OR PCWI.WorkItemGuid = @WorkItemGuid)
            INNER JOIN WorkItems PDWI ON PDWI.WorkItemGuid = DWI.ParentWorkItemGuid AND PDWI.WorkItemStatusID not in (5,6,7,8)
            WHERE CVCD.DocumentID = @DocumentID
            GROUP BY DWI.ParentWorkItemGuid
            HAVING sum(CASE WHEN CVCD.QuantityDelivered IS NULL THEN 0 ELSE CVCD.QuantityDelivered END) = 0",
                   new SqlCeParameter("@DocumentID", doc.CollectionDocumentID), new SqlCeParameter("@WorkItemGuid", ParentWorkItemGuid));

                    var parentOfEmptyDocs = deliveryParentWIS.Select(p => (Guid)p[0]).ToArray();

                    // Each such delivery visit gets CustomerVisitStatusCode 999, and its work item
                    // is set to Suspended with the current UTC time as the completion date.
                    foreach (var parent in parentOfEmptyDocs)
                    {
                        var values = new List<KeyValuePair<string, object>>();
                        values.Add(new KeyValuePair<string, object>("CustomerVisitStatusCode", 999));
                        DataAccess.Update(values, "CustomerVisits", 
                            new KeyValuePair<string, object>("WorkItemGuid", parent));
                        DataAccess.ExecuteNonQueryParams(QueryHelper.WorkItem_Update_WorkItemStatus_DateCompleted,
                            new SqlCeParameter("WorkItemGuid", parent),
                            new SqlCeParameter("DateCompleted", DateTimeUtil.DateTimeUtcNow),
                            new SqlCeParameter("WorkItemStatusID",(int)enumWorkItemStatusses.Suspended));
                    }
                }

                foreach (var doc in dirtyCollections.Where(d => d.Flag != 0))
                {
                    // Uses doc.WorkItemGuid, which for added documents is already the guid created
                    // above.
                    DataAccess.SaveWorkItemData(doc.WorkItemGuid, "WorkItemValues", doc.WorkItemValues);
                }

                if (CreateAdhocDeliveriesFromCollections)
                {
                    // Runs after the added documents have been inserted, and is given the same
                    // deferred dirty query.
                    createAdhocDeliveriesFromCollections(dirtyCollections);
                }

                foreach (var doc in dirtyCollections)
                {
                    // An unset DateCompleted defaults to now. The same value is then used for both
                    // the status update and the location row.
                    if (doc.DateCompleted == DateTime.MinValue)
                        doc.DateCompleted = DateTimeUtil.DateTimeUtcNow;

                    // A document without a status code is marked Completed. The date is embedded
                    // as a convert(datetime, 'yyyy/MM/dd HH:mm:ss') literal. A document with a
                    // status code is marked Suspended through the parameterised query instead.
                    if (String.IsNullOrEmpty(doc.DocumentStatus))
                        DataAccess.ExecuteNonQuery(String.Format(QueryHelper.WorkItemComplete, doc.WorkItemGuid.ToString(), (int)enumWorkItemStatusses.Completed, String.Format("convert(datetime, '{0}')", doc.DateCompleted.ToString("yyyy/MM/dd HH:mm:ss"))));
                    else
                        DataAccess.ExecuteNonQueryParams(QueryHelper.WorkItem_Update_WorkItemStatus_DateCompleted,
                            new SqlCeParameter("WorkItemGuid", doc.WorkItemGuid),
                            new SqlCeParameter("DateCompleted", doc.DateCompleted),
                            new SqlCeParameter("WorkItemStatusID", (int)enumWorkItemStatusses.Suspended));

                    // Logs the document's coordinates with its completion time as a
                    // non-triangulated location for the current user.
                    DataAccess.SaveWorkItemData(doc.WorkItemGuid, "Locations",
                         new KeyValuePair<string, object>("UserGuid", GlobalData.CurrentUser.UserGuid),
                         new KeyValuePair<string, object>("Longitude", doc.Longitude),
                         new KeyValuePair<string, object>("Latitude", doc.Latitude),
                         new KeyValuePair<string, object>("LocationDate", doc.DateCompleted),
                         new KeyValuePair<string, object>("Triangulated", false),
                         new KeyValuePair<string, object>("DateLogged", doc.DateCompleted),
                         new KeyValuePair<string, object>("CreationDate", doc.DateCompleted));
                }

                Cursor.Current = Cursors.Default;
            }
            catch
            {
                Cursor.Current = Cursors.Default;
                throw;
            }
        }

        /// <summary>
        /// For each added document that has a delivery customer, finds or creates a delivery visit
        /// and then adds a delivery document and lines for it. Visits are searched under the adhoc
        /// parent. When none fits, a new visit is created from a template, and a route is created
        /// first if there is no adhoc parent. Because adhocParent is updated inside the loop, later
        /// documents reuse a route created for an earlier one.
        /// </summary>
        private void createAdhocDeliveriesFromCollections(IEnumerable<CollectionDocument> documents)
        {
            // The parent's order index is read once. New visits are placed 5 after it, so a parent
            // at 20 gives 25.
            var order_index = DataAccess.ExecuteScalar<int>("SELECT OrderIndex FROM WorkItems WHERE WorkItemGuid = '{0}'", ParentWorkItemGuid);
            // If the root lookup returns this work item itself, there is no usable parent.
            // Guid.Empty then triggers route creation when a new visit is needed.
            var adhocParent = DataAccess.GetRootWorkItem(WorkItemGuid, true);
            if (WorkItemGuid == adhocParent)
            {
                adhocParent = Guid.Empty;
            }
            foreach (var doc in documents.Where(d => d.Added && d.AdhocDeliveryCustomer != null))
            {
                var deliveryDocID = doc.CollectionDocumentID.TrimEnd("_c").TrimEnd("_l") + "_d";
                // Candidate visits are the customer's visits under the adhoc parent with a work
                // item status outside 5 to 8. Each row also counts how many delivery-type child
                // work items the visit already has.
                var potentialVisitsForCustomer = DataAccess.ExecuteObjectArrayList(
                                                 @"SELECT CV.ReferenceID, CV.OrderNumber, CV.WorkItemGuid, count(CW.WorkItemGuid) AS delivery FROM [WorkItems] W
                                                 INNER JOIN [CustomerVisits] CV ON CV.WorkItemGuid = W.WorkItemGuid
                                                 LEFT JOIN [WorkItems] CW ON CW.ParentWorkItemGuid = W.WorkItemGuid AND CW.WorkItemTypeID = @DeliveryTypeID
                                                 WHERE W.ParentWorkItemGuid = @WorkItemGuid AND W.WorkItemStatusID not in (5, 6, 7, 8)
                                                       AND CV.CustomerID = @CustomerID
                                                 GROUP BY CV.ReferenceID, CV.OrderNumber, CV.WorkItemGuid",
                   new SqlCeParameter("WorkItemGuid", adhocParent), new SqlCeParameter("CustomerID", doc.AdhocDeliveryCustomer.CustomerID), new SqlCeParameter("DeliveryTypeID", (int)enumWorkItemTypes.DeliverDocumentsAndParcels));

                string refID      = null;
                string orderNo    = null;
                var anyDeliveries = false;
                Guid? workItemGuid   = null;
                if (potentialVisitsForCustomer.Count > 0)
                {
                    // A visit that already has a delivery child is preferred. Otherwise the first
                    // row is used and anyDeliveries stays false, so a Delivery child is added
                    // below.
                    var visit = potentialVisitsForCustomer.Where(d => Convert.ToInt32(d[3]) >= 1).FirstOrDefault();
                    if (visit == null)
                    {
                        visit = potentialVisitsForCustomer[0];
                        anyDeliveries = false;
                    }
                    else
                        anyDeliveries = true;

                    refID = Convert.ToString(visit[0]);
                    orderNo = Convert.ToString(visit[1]);
                    workItemGuid = new Guid(visit[2].ToString());
                }

                // No usable visit was found, either because no rows came back or because the
                // chosen row has an empty ReferenceID. A new delivery visit is built.
                if (potentialVisitsForCustomer.Count == 0 || string.IsNullOrEmpty(refID))
                {
                    if (adhocParent == Guid.Empty)
                    {
                        // Reading AppConfig.RouteTemplateGuid.Value throws if the setting is null.
                        // An empty result from the template becomes an explicit exception naming
                        // the template guid.
                        var parentWorkItemGuids = DataAccess.CreateWorkItemsFromTemplate(AppConfig.RouteTemplateGuid.Value, false, 0, Guid.Empty, new Dictionary<string, bool> { { "Delivery", true }, { "Collection", false } });

                        if (parentWorkItemGuids.Length == 0)
                        {
                            throw new Exception(String.Format("The Route template is missing '{0}'. Ensure the sync direction and event is correctly configured and the template exists.", AppConfig.RouteTemplateGuid.Value));
                        }

                        adhocParent = parentWorkItemGuids[0];

                        DataAccess.ExecuteNonQuery(QueryHelper.WorkItems_Update_Name, "Adhoc Route", adhocParent);

                        // RouteNumber uses a new guid, so every adhoc route gets a distinct
                        // number.
                        DataAccess.Insert("Routes",
                            new KeyValuePair<string, object>("RouteNumber", "Adhoc_" + Guid.NewGuid().ToString()),
                            new KeyValuePair<string, object>("WorkItemGuid", adhocParent),
                            new KeyValuePair<string, object>("CreationDate", DateTimeUtil.DateTimeUtcNow.ToString("yyyy/MM/dd HH:mm:ss")),
                            new KeyValuePair<string, object>("UserGuid", GlobalData.CurrentUser.UserGuid),
                            new KeyValuePair<string, object>("RouteDate", DateTimeUtil.DateTimeUtcNow.ToString("yyyy/MM/dd HH:mm:ss")));
                    }

                    // A new visit gets a fresh ReferenceID of the form "<guid>_d". The delivery
                    // document inserted below refers to it.
                    refID = Guid.NewGuid().ToString() + "_d";

                    var workItemGuids = DataAccess.CreateWorkItemsFromTemplate(AppConfig.CustomerVisitTemplateGuid.Value, false, order_index + 5, adhocParent, new Dictionary<string, bool> { { "Delivery", true }, { "Collection", false } });

                    if (workItemGuids.Length == 0)
                    {
                        throw new Exception(String.Format("The customer visit template is missing '{0}'. Ensure the sync direction and event is correctly configured and the template exists.", AppConfig.CustomerVisitTemplateGuid.Value));
                    }

                    workItemGuid = workItemGuids[0];

                    // Keeps the customer's time of day but moves it to today's UTC date. For
                    // example, 09:30 on any date becomes 09:30 today. The customer object itself
                    // is changed.
                    if (doc.AdhocDeliveryCustomer.TimeFrom != null)
                        doc.AdhocDeliveryCustomer.TimeFrom = Convert.ToDateTime(DateTimeUtil.DateTimeUtcNow.Date.ToString("yyyy-MM-dd ") + doc.AdhocDeliveryCustomer.TimeFrom.Value.ToString("HH:mm:ss"));

                    if (doc.AdhocDeliveryCustomer.TimeTo != null)
                        doc.AdhocDeliveryCustomer.TimeTo = Convert.ToDateTime(DateTimeUtil.DateTimeUtcNow.Date.ToString("yyyy-MM-dd ") + doc.AdhocDeliveryCustomer.TimeTo.Value.ToString("HH:mm:ss"));

                    var dict = new Dictionary<string, object>();
                    dict["ReferenceID"]     = refID;
                    dict["WorkItemGuid"]    = workItemGuid.Value;
                    dict["UserGuid"]        = GlobalData.CurrentUser.UserGuid;
                    dict["Date"]            = DateTimeUtil.DateTimeUtcNow.ToString("yyyy-MMM-dd HH:mm:ss");
                    dict["VehicleRegNo"]    = GlobalData.CurrentUser.VehicleRegNo;
                    dict["AccountNumber"]   = doc.AdhocDeliveryCustomer.CustomerID;
                    dict["PrincipalID"]     = doc.AdhocDeliveryCustomer.PrincipalID;
                    dict["OrderNumber"]     = orderNo ?? "Adhoc Order";
                    dict["ContactName"]     = doc.AdhocDeliveryCustomer.ContactName;
                    dict["Address1"]        = doc.AdhocDeliveryCustomer.Address1;
                    dict["Address2"]        = doc.AdhocDeliveryCustomer.Address2;
                    dict["Address3"]        = doc.AdhocDeliveryCustomer.Address3;
                    dict["Address4"]        = doc.AdhocDeliveryCustomer.Address4;
                    dict["Address5"]        = doc.AdhocDeliveryCustomer.Address5;
                    // Missing pickup times default to 08:00 and 17:00 on today's UTC date.
                    dict["PickupTimeFrom"]  = doc.AdhocDeliveryCustomer.TimeFrom ?? Convert.ToDateTime(string.Format("{0} 08:00", DateTimeUtil.DateTimeUtcNow.ToString("yyyy-MM-dd")));
                    dict["PickupTimeTo"]    = doc.AdhocDeliveryCustomer.TimeTo   ?? Convert.ToDateTime(string.Format("{0} 17:00", DateTimeUtil.DateTimeUtcNow.ToString("yyyy-MM-dd")));
                    dict["CreationDate"]    = DateTimeUtil.DateTimeUtcNow.ToString("yyyy-MMM-dd HH:mm:ss");
                    dict["CustomerID"]      = doc.AdhocDeliveryCustomer.CustomerID;
                    dict["CustomerName"]    = doc.AdhocDeliveryCustomer.Name;
                    dict["ContactNumber"]   = doc.AdhocDeliveryCustomer.ContactNumber;
                    dict["CustomerVisitTypeID"] = enumCollectionDelivery.Delivery;

                    DataAccess.Insert(dict, "CustomerVisits");

                    // The work item created from the template is renamed "Adhoc Visit" and
                    // described with the customer name, or an empty string.
                    DataAccess.ExecuteNonQueryParams("UPDATE WorkItems SET WorkItemName = @WorkItemName, WorkItemDescription = @WorkItemDescription WHERE WorkItemGuid = @WorkItemGuid",
                        new SqlCeParameter("@WorkItemName", "Adhoc Visit"),
                        new SqlCeParameter("@WorkItemDescription", doc.AdhocDeliveryCustomer.Name ?? string.Empty),
                        new SqlCeParameter("@WorkItemGuid", workItemGuids[0]));
                 }
                 else
                {
                    // An existing visit without a delivery child gets a pending adhoc Delivery
                    // work item at OrderIndex 25. A visit that already has one gets nothing extra.
                    if (!anyDeliveries)
                    {
                        DataAccess.Insert("WorkItems",
                                new KeyValuePair<string, object>("WorkItemGuid", Guid.NewGuid()),
                                new KeyValuePair<string, object>("ParentWorkItemGuid", workItemGuid.Value),
                                new KeyValuePair<string, object>("WorkItemName", "Delivery"),
                                new KeyValuePair<string, object>("UserGuid", GlobalData.CurrentUser.UserGuid),
                                new KeyValuePair<string, object>("WorkItemTypeID", enumWorkItemTypes.DeliverDocumentsAndParcels),
                                new KeyValuePair<string, object>("OrderIndex", 25),
                                new KeyValuePair<string, object>("WorkItemStatusID", enumWorkItemStatusses.Pending),
                                new KeyValuePair<string, object>("WorkItemSystemTypeID", (int)enumWorkItemSystemTypes.None),
                                new KeyValuePair<string, object>("IsAdHoc", true),
                                new KeyValuePair<string, object>("CreationDate", DateTimeUtil.DateTimeUtcNow.ToString("yyyy/MM/dd HH:mm:ss")),
                                new KeyValuePair<string, object>("LastEditDate", DateTimeUtil.DateTimeUtcNow.ToString("yyyy/MM/dd HH:mm:ss")),
                                new KeyValuePair<string, object>("NotifyOnStatusChanged", true));
                    }
                }

                // Every handled document gets a completed Automatic work item under the chosen
                // visit. The delivery document hangs off this item.
                var nWiGUid = Guid.NewGuid();

                DataAccess.SaveWorkItemData(nWiGUid, "WorkItems", new KeyValuePair<string, object>("ParentWorkItemGuid", workItemGuid),
                                                 new KeyValuePair<string, object>("WorkItemName", deliveryDocID),
                                                 new KeyValuePair<string, object>("UserGuid", GlobalData.CurrentUser.UserGuid),
                                                 new KeyValuePair<string, object>("OrderIndex", 11000),
                                                 new KeyValuePair<string, object>("WorkItemTypeID", (int)enumWorkItemTypes.Automatic),
                                                 new KeyValuePair<string, object>("WorkItemStatusID", (int)enumWorkItemStatusses.Completed),
                                                 new KeyValuePair<string, object>("WorkItemSystemTypeID", (int)enumWorkItemSystemTypes.None),
                                                 new KeyValuePair<string, object>("IsAdHoc", true),
                                                 new KeyValuePair<string, object>("NotifyOnStatusChanged", true));

                // The delivery document carries the collection's ordered quantity, with delivered
                // 0 and the AdHocDelivery type.
                DataAccess.ExecuteNonQueryParams("INSERT INTO CustomerVisitDocuments ([WorkItemGuid],[ReferenceID],[DocumentID],[NumberOfPages],[Collect],[COD], [QuantityOrdered], [QuantityDelivered], [DocumentTypeID], [DocumentStatusCode]) VALUES (@WorkItemGuid,@ReferenceID,@DocumentID,0,1,0,@QuantityOrdered,0,@DocumentTypeID,'')",
                        new SqlCeParameter("@WorkItemGuid", nWiGUid),
                        new SqlCeParameter("@ReferenceID", refID ?? string.Empty),
                        new SqlCeParameter("@DocumentID", deliveryDocID),
                        new SqlCeParameter("@QuantityOrdered", doc.Ordered),
                        new SqlCeParameter("@DocumentTypeID", (int)enumCustomerVisitDocumentType.AdHocDelivery));

                // Delivery lines are numbered from 1 in the order of the dirty lines, so three
                // lines get 1, 2 and 3. All of them start with delivered 0 and an empty status.
                var lineNumberCount = 1;
                doc.Products.AllProductLines().Where(p => p.IsDirty).ForEach(p =>

                DataAccess.ExecuteNonQueryParams("INSERT INTO CustomerVisitDocumentProducts ([WorkItemGuid],[DocumentID],[LineNumber],[ProductCode],[QuantityOrdered], [QuantityDelivered],[QuantityStatusCode]) VALUES (@WorkItemGuid,@DocumentID,@LineNumber,@ProductCode,@QuantityOrdered,0,'')",
                    new SqlCeParameter("@WorkItemGuid", nWiGUid),
                    new SqlCeParameter("@DocumentID", deliveryDocID),
                    new SqlCeParameter("@LineNumber", lineNumberCount++),
                    new SqlCeParameter("@ProductCode", p.ProductCode ?? string.Empty),
                    new SqlCeParameter("@QuantityOrdered", p.QuantityOrdered)));
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when there are no rows or no columns.
        /// A DBNull value is returned unchanged.
        /// </summary>
        private object ExecuteScalarValue(string sql, params SqlCeParameter[] parameters)
        {
            var rows = DataAccess.ExecuteObjectArrayList(sql, parameters);
            return rows.Count > 0 && rows[0].Length > 0 ? rows[0][0] : null;
        }

        private int GetMaxLineNumber(string documentID)
        {
            var value = ExecuteScalarValue("SELECT Max(LineNumber) FROM CustomerVisitDocumentProducts Where DocumentID = @DocumentID ",
                new SqlCeParameter("@DocumentID", documentID ?? string.Empty));
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        private string DefaultTimeIsNull(DateTime? val, string defaultVal)
        {
            if (val != null)
            {
                return (val ?? Convert.ToDateTime(defaultVal)).ToString("yyyy-MM-dd HH:mm:ss").SQLStringFormat();
            }

            return defaultVal.SQLStringFormat();
        }

        #endregion

        /// <summary>
        /// Delegates to Save, so Load must have created the control first.
        /// </summary>
        public void SaveDirty()
        {
            Save();
        }

        public override void Delete()
        {
        }
    }
}
