/*
 * Represents one delivery document as a ListView row. Ordered, Collected, Delivered and the status
 * code sit in subitem columns 1 to 4, and column 0 shows the ID or barcode depending on
 * configuration. Setters mark the document dirty, and IsDirty also reports dirty when any
 * DeliveryProduct line does. Status reduces the status code, product validity and Delivered to one
 * of four values. That value becomes ImageIndex whenever Collected, Delivered or
 * DocumentStatusCode is set. The delivery and collection IDs derive from DocumentID with fixed
 * suffixes and are cached on first read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Shared;

namespace ZenroLin.Mobile.Controls
{
    public class DeliveryDocument : ListViewItem, IHasKey
    {
        private bool isDirty;
        /// <summary>
        /// True if the own flag is set or any product line reports IsDirty; setting false does not
        /// clear dirty product lines.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                if (Products.AllProductLines().Where<DeliveryProduct>(p => p.IsDirty).Count() > 0)
                    return true;
                else
                    return isDirty;
            }
            set
            {
                isDirty = value;
            }
        }

        /// <summary>
        /// Declaration order gives Signed 0, Incomplete 1, None 2, Rejected 3, and these numbers
        /// are cast directly to ImageIndex, so reordering changes the images shown.
        /// </summary>
        public enum enumStatus { Signed, Incomplete, None , Rejected};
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
        private Dictionary<String, List<DeliveryProduct>> products;
        public Dictionary<String, List<DeliveryProduct>> Products
        {
            get
            {
                return products;
            }
            set
            {
                // Only replacing the whole dictionary marks dirty here; edits inside it show up
                // only through the product lines' own IsDirty.
                IsDirty = true;
                products = value;
            }
        }

        public DeliveryDocument()
        {

            Products = new Dictionary<string, List<DeliveryProduct>>();
            
            // Together with the item's own SubItems[0], these make indexes 0 to 4 available to the
            // properties below.
            for (int i = 0; i < 4; i++)
                SubItems.Add("");
       
            // Assigning Products above set the dirty flag, so it is cleared here to leave a new
            // document clean.
            IsDirty = false;
        }

        public string Key { get { return DocumentBarCode; } }
        public string WorkItemDescription { get; set; }

        private string documentID;
        public string DocumentID
        {
            get
            {
                return documentID;
            }
            set
            {
                IsDirty = true;
                if (AppConfig.IsTrue("DisplayBarcodeOnDocument") != true)
                    SubItems[0].Text = value;
                documentID = value;
            }
        }

        private String documentBarcode = String.Empty;
        public String DocumentBarCode
        {
            get
            {
                if (String.IsNullOrEmpty(documentBarcode))
                    return DocumentID;
                return documentBarcode;
            }
            set
            {
                IsDirty = true;
                // Unlike CollectionDocument, an empty barcode is never written to column 0, so the
                // ID shown there stays.
                if (AppConfig.IsTrue("DisplayBarcodeOnDocument") == true && !String.IsNullOrEmpty(value))
                    SubItems[0].Text = value;
                documentBarcode = value;
            }
        }
        public Guid WorkItemGuid { get; set; }
        private String _deliveryDocumentID = null;
        public String DeliveryDocumentID
        {
            get
            {
                // Cached on first read, so it keeps the ID current at that time; the value always
                // ends with "_d".
                if (_deliveryDocumentID == null)
                    _deliveryDocumentID = DocumentID.TrimEnd("_d") + "_d";
                return _deliveryDocumentID;
            }
        }
        private String _collectionDocumentID = null;
        public String CollectionDocumentID
        {
            get
            {
                // Same caching as DeliveryDocumentID, with the collection suffix "_c".
                if (_collectionDocumentID == null)
                    _collectionDocumentID = DocumentID.TrimEnd("_c") + "_c";
                return _collectionDocumentID;
            }
        }

        public int Ordered
        {
            get
            {
                return SubItems[1].Text.ToInt32EmptyToZero();
            }
            // Unlike Collected and Delivered, setting Ordered does not refresh ImageIndex.
            set
            {
                IsDirty = true;
                SubItems[1].Text = value.ToString();
            }
        }

        public int Collected
        {
            get
            {
                return SubItems[2].Text.ToInt32EmptyToZero();
            }
            set
            {
                IsDirty = true;
                SubItems[2].Text = value.ToString();
                ImageIndex = (int)Status;
            }
        }

        public int Delivered
        {
            get
            {
                return SubItems[3].Text.ToInt32EmptyToZero();
            }
            set
            {
                IsDirty = true;
                SubItems[3].Text = value.ToString();
                ImageIndex = (int)Status;
            }
        }

        public String DocumentStatusCode
        {
            get
            {
                // Status treats any non-empty code as Rejected, ahead of every other check.
                return SubItems[4].Text;
            }
            set
            {

                IsDirty = true;
                SubItems[4].Text = value;
                ImageIndex = (int)Status;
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

        private String employeeNumber;
        public String EmployeeNumber
        {
            get
            {
                return employeeNumber;
            }
            set
            {
                IsDirty = true;
                employeeNumber = value;
            }
        }

        private String designation;
        public String Designation
        {
            get
            {
                return designation;
            }
            set
            {
                IsDirty = true;
                designation = value;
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

        /// <summary>
        /// Unlike CollectionDocument, these are plain auto-properties and do not mark the document
        /// dirty.
        /// </summary>
        public ZenroLin.Shared.Enums.enumCustomerVisitDocumentType DocumentType { get; set; }
        public ZenroLin.Shared.Enums.enumCustomerVisitDocumentFlag Flag { get; set; }
        public Dictionary<string, Object> WorkItemValues { get; set; }

        /// <summary>
        /// True when no line in any list reports LineValid false; an empty Products counts as
        /// valid.
        /// </summary>
        public Boolean ProductsValid()
        {
            return Products.Values.Count(pl => pl.Count(p => !p.LineValid) > 0) == 0;
        }        

        #region IStatus Members

        public enumStatus Status
        {
            get
            {
                // Checks run by priority: a status code beats valid products, which beat partial
                // delivery. With no code and an invalid line, Delivered 3 gives Incomplete and
                // Delivered 0 gives None.
                if (!String.IsNullOrEmpty(DocumentStatusCode))
                    return DeliveryDocument.enumStatus.Rejected;

                if (ProductsValid())
                    return DeliveryDocument.enumStatus.Signed;

                if (Delivered > 0)
                    return DeliveryDocument.enumStatus.Incomplete;
                    
                return DeliveryDocument.enumStatus.None;
            }
        }

        #endregion
    }
}
