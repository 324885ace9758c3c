/*
 * Represents one collection document as a row in a WinForms ListView. Counts and type markers live
 * in the row's subitem columns, and other details live in fields. Nearly every setter marks the
 * document dirty, and IsDirty also reports dirty when any product line in Products does. Status
 * combines the product lines, the Ordered and Collected columns and DocumentStatus into an image
 * index. Setting Collected or DocumentStatus refreshes ImageIndex itself, while other changes need
 * SetStatus. CollectionDocumentID and HadNoProducts are computed on first read and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Shared;

namespace ZenroLin.Mobile.Controls
{
    public class CollectionDocument : ListViewItem, IHasKey
    {
        private bool isDirty;
        /// <summary>
        /// True if the own flag is set or any line from Products.AllProductLines reports IsDirty;
        /// setting false clears only the own flag, so a dirty product line keeps this true.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                if (Products.AllProductLines().Where<CollectionProduct>(p => p.IsDirty).Count() > 0)
                    return true;
                else
                    return isDirty;
            }
            set
            {
                isDirty = value;
            }
        }
        public Dictionary<String, List<CollectionProduct>> Products { get; set; }

        /// <summary>
        /// A ListViewItem keeps its own text as SubItems[0]; the five added entries make the
        /// indexes up to 4 used by the properties below exist.
        /// </summary>
        public CollectionDocument()
        {
            Products = new Dictionary<string, List<CollectionProduct>>();

            for (int i = 0; i < 5; i++)
                SubItems.Add("");
            IsDirty = false;
        }

        /// <summary>
        /// Runs the default constructor first, then replaces the default "_c" postfix;
        /// CollectionDocumentID caches its value on first read, so the postfix only matters if set
        /// before that read.
        /// </summary>
        public CollectionDocument(string documentPostfix)
            : this()
        {
            this.documentPostfix = documentPostfix;
        }

        public bool UnknownOrder { get; set; }

        /// <summary>
        /// Goes through DocumentBarCode, which falls back to DocumentID when no barcode is set, so
        /// documents without a barcode still have a key.
        /// </summary>
        public string Key { get { return DocumentBarCode; } }

        private String DocumentID_;
        public String DocumentID
        {
            get
            {
                return DocumentID_;
            }
            set
            {
                IsDirty = true;
                // Column 0 shows the ID only when the DisplayBarcodeOnDocument setting is not
                // true; otherwise the DocumentBarCode setter owns that column.
                if (AppConfig.IsTrue("DisplayBarcodeOnDocument") != true)
                    SubItems[0].Text = value;
                DocumentID_ = value;
            }
        }

        private String documentBarcode = String.Empty;
        /// <summary>
        /// Suffix that CollectionDocumentID appends; only the constructor taking a postfix changes
        /// it.
        /// </summary>
        private String documentPostfix =  "_c";
        
        public String DocumentBarCode
        {
            get
            {
                // A null or empty barcode falls back to the ID.
                if (String.IsNullOrEmpty(documentBarcode))
                    return DocumentID;
                return documentBarcode;
            }
            set
            {
                IsDirty = true;
                if (AppConfig.IsTrue("DisplayBarcodeOnDocument") == true)
                    SubItems[0].Text = value;
                documentBarcode = value;
            }
        }
        public String WorkItemDescription { get; set; }
        public Guid WorkItemGuid { get; set; }

        private String _collectionDocumentID = null;
        public String CollectionDocumentID
        {
            get
            {
                // Computed once and cached, so later changes to DocumentID are not reflected; the
                // cached value always ends with documentPostfix.
                if (_collectionDocumentID == null)
                    _collectionDocumentID = DocumentID.TrimEnd(documentPostfix) + documentPostfix;
                return _collectionDocumentID;
            }
        }

        #region Properties
        /// <summary>
        /// Column 2 uses "?" for an unknown order: setting -1 writes "?" and sets UnknownOrder, but
        /// reading "?" returns 1, so -1 goes in and 1 comes out. Unlike Collected, this setter does
        /// not refresh ImageIndex.
        /// </summary>
        public int Ordered
        {
            get
            {
                if (SubItems[2].Text == "?") return 1;
                return SubItems[2].Text.ToInt32EmptyToZero();
            }
            set
            {
                IsDirty = true;
                if (value == -1)
                {
                    UnknownOrder = true;
                    SubItems[2].Text = "?";
                }
                else
                {
                    UnknownOrder = false;
                    SubItems[2].Text = value.ToString();
                }
            }
        }

        public int Collected
        {
            get
            {
                return SubItems[3].Text.ToInt32EmptyToZero();
            }
            set
            {
                IsDirty = true;
                SubItems[3].Text = value.ToString();
                // Status depends on Collected, so the row image is recomputed on every change.
                ImageIndex = Status;
            }
        }

        private String documentStatus;
        public String DocumentStatus
        {
            get
            {
                return documentStatus;
            }
            set
            {
                IsDirty = true;
                documentStatus = value;
                // Status picks Rejected for a non-empty DocumentStatus in both of its branches, so
                // the image is refreshed here.
                ImageIndex = Status;
            }
        }

        private String signatureBy;
        public String SignatureBy
        {
            get
            {
                return signatureBy;
            }
            set
            {
                IsDirty = true;
                signatureBy = value;
            }
        }

        private String signatureData;
        public String SignatureData
        {
            get
            {
                return signatureData;
            }
            set
            {
                IsDirty = true;
                signatureData = value;
            }
        }
        private bool added = false;
        public bool Added
        {
            get
            {
                return added;
            }
            set
            {
                IsDirty = true;
                added = value;
            }
        }

        private DateTime dateCompleted;
        public DateTime DateCompleted
        {
            get
            {
                return dateCompleted;
            }
            set
            {
                IsDirty = true;
                dateCompleted = value;
            }
        }

        private Double latitude;
        public Double Latitude
        {
            get
            {
                return latitude;
            }
            set
            {
                IsDirty = true;
                latitude = value;
            }
        }

        private Double longitude;
        public Double Longitude
        {
            get
            {
                return longitude;
            }
            set
            {
                IsDirty = true;
                longitude = value;
            }
        }
        private int documentType;

        public int DocumentType
        {
            get { return documentType; }
            set
            {
                IsDirty = true;
                documentType = value;
                // Only types 1 and 3 have display markers, "" and "+"; any other value leaves
                // column 1 unchanged. Assigning the display writes documentType back to the same
                // value.
                if (DocumentType == 1) DocumentTypeDisplay = "";
                else if (DocumentType == 3) DocumentTypeDisplay = "+";
            }
        }

        public String DocumentTypeDisplay
        {
            get { return SubItems[1].Text; }
            set { IsDirty = true;
                SubItems[1].Text = value;
                // An empty marker maps to type 1 and any other text to type 3, so the two
                // properties stay in step only for those two types.
                if (value == "") documentType = 1;
                else documentType = 3;
            }
        }
        private ZenroLin.Shared.Enums.enumCustomerVisitDocumentFlag flag;

        public ZenroLin.Shared.Enums.enumCustomerVisitDocumentFlag Flag
        {
            get { return flag; }
            set { IsDirty = true; flag = value; }
        }

        private Dictionary<string, object> workItemValues ;

        public Dictionary<string, object> WorkItemValues
        {
            get { return workItemValues; }
            set { IsDirty = true; 
                workItemValues = value; }
        }

        #endregion

        private Customer adhocDeliveryCustomer;
        public Customer AdhocDeliveryCustomer
        {
            get { return adhocDeliveryCustomer; }
            set { IsDirty = true;
                adhocDeliveryCustomer = value;
                // Assigning null leaves the previous customer's ID in column 4.
                if (adhocDeliveryCustomer != null) SubItems[4].Text = adhocDeliveryCustomer.CustomerID;
            }
        }
        
        private Boolean? hadNoProducts = null;
        public Boolean HadNoProducts
        {
            get
            {
                // Fixed on first read from whether Products was empty at that moment; later
                // changes to Products do not change the cached answer.
                if (hadNoProducts == null)
                    hadNoProducts = Products.Count == 0;
                return hadNoProducts.Value;
            }
        }

        /// <summary>
        /// True only when all three checks pass. First, the summed QuantityOrdered reaches at least
        /// Ordered: lines ordering 6 and 4 pass against Ordered 10 but fail against 11. Second, no
        /// line with an empty status code, or one starting "[*]", is left not AllCollected. Third,
        /// no line reports LineValid false. Lines with any other status code skip the second check.
        /// </summary>
        public Boolean ProductsValid()
        {
            var invalidProductsIgnoringStatusLines = Products.AllProductLines()
                .Where<CollectionProduct>(p => String.IsNullOrEmpty(p.StatusCode) || p.StatusCode.StartsWith("[*]"))
                .Where<CollectionProduct>(p => !p.AllCollected).Count();
           
            if (Products.AllProductLines().Sum(p => p.QuantityOrdered) >= Ordered)
            {//we dont know if we have received stock.
                if (invalidProductsIgnoringStatusLines == 0)
                {
                    return Products.Values.Count(pl => pl.Count(p => !p.LineValid) > 0) == 0;
                }
            }
            return false;
        }

        #region IStatus Members

        /// <summary>
        /// These numbers are what Status returns and what is assigned to ImageIndex, so changing
        /// them changes which image a row shows.
        /// </summary>
        private enum enumCollectionStatus { NoReceiptSigned = 2, Incomplete = 1, Added = 3, Signed = 0, Rejected = 4 };

        public int Status
        {
            get
            {
                // Quantity collected on lines with zero ordered; it is subtracted from Collected
                // below so such extras do not count toward matching Ordered.
                var productsCollectedOutsideRange = Products.AllProductLines()
                    .Where<CollectionProduct>(p => p.QuantityOrdered == 0)
                    .Sum(p => p.QuantityCollected);

                var productsvalid = ProductsValid();

                //if its a new one added here in the van, and its valid 'mark as added'
                if (DocumentType == 3)
                    if (productsvalid) return (int)enumCollectionStatus.Added;


                // Example with valid products and no Added line: Collected 12, of which 2 are on
                // zero-ordered lines, against Ordered 10 gives 12 - 2 == 10 and returns
                // Incomplete; if it did not match, the result depends on whether DocumentStatus is
                // empty.
                if (productsvalid)
                {
                    if (Products.AllProductLines().Where<CollectionProduct>(p => p.Added).Count() > 0)
                        return (int)enumCollectionStatus.Added;

                    //if a product was received that we did not know about, 
                    //or we got exactly what was recorded, then incomplete.
                    if (Products.AllProductLines().Where<CollectionProduct>(p => p.UnknownOrderQuantity).Count() > 0 ||
                       Collected - productsCollectedOutsideRange == Ordered)
                        return (int)enumCollectionStatus.Incomplete;


                    //if products are valid, we may not have received stock, because we may not collect enough.
                    if (String.IsNullOrEmpty(DocumentStatus))
                        return (int)enumCollectionStatus.NoReceiptSigned;
                    else
                        return (int)enumCollectionStatus.Rejected;

                }
                else if (String.IsNullOrEmpty(DocumentStatus))
                    return ((int)enumCollectionStatus.Signed);
                else
                    return (int)enumCollectionStatus.Rejected;
            }
        }

        #endregion

        /// <summary>
        /// Recomputes the row image after changes whose setters do not do it, such as Ordered,
        /// DocumentType or edits to product lines.
        /// </summary>
        public void SetStatus()
        {
            ImageIndex = Status;
        }
    }

}
