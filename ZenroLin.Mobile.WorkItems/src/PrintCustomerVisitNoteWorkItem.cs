/*
 * Prints a note for every product-bearing document of a customer visit, repeating the whole set
 * Copies times. Each pass loads the visit's principal and customer row, falling back to the
 * current user's principal when the visit's own principal gives no row. It then loads the visit's
 * child documents ordered by document ID. For each document it builds product lines, with custom
 * data parsed from XML, and a DocumentPrintVariables, and picks a template by document type. Both
 * go to PrintHelper.Print, and a failed print throws and ends the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Style;
using System.Xml.Linq;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.PrintCustomerVisitNote)]
    public class PrintCustomerVisitNoteWorkItem : PrinterSearchWorkItem
    {
        /// <summary>
        /// Number of full passes over the document set; the constructor sets it to 1, and zero or a
        /// negative value prints nothing.
        /// </summary>
        public int Copies { get; set; }
        /// <summary>
        /// Picked by document type in PrintDocuments; a type that matches none of the three
        /// branches prints with a null template.
        /// </summary>
        public string CollectionNoteTemplate { get; set; }
        public string DeliveryNoteTemplate { get; set; }
        public string LoadingNoteTemplate { get; set; }

        public PrintCustomerVisitNoteWorkItem()
        {
            Copies = 1;
        }

        public override void Print()
        {
            PrintDocuments();
        }

        private void PrintDocuments()
        {
            // Every pass re-runs all queries, so copies come out as whole sets in order rather
            // than each document repeated back to back.
            for (int numCopy = 0; numCopy < Copies; numCopy++)
            {                
                // Columns 0–5 are the principal's fields and 6–14 the visit's; the indexes used
                // below depend on this order, and FirstOrDefault keeps only the first row.
                object[] customerVisit = DataAccess.ExecuteObjectArrayList(@"SELECT cv.PrincipalID, p.PrincipalName, p.VatNumber, p.RegistrationNumber, p.Address, p.Website, cv.AccountNumber, cv.CustomerName, cv.ContactNumber, cv.Address1, cv.Address2, cv.Address3, cv.Address4, cv.Address5, cv.OrderNumber
                                                               FROM CustomerVisits cv
                                                               INNER JOIN Principals p on p.PrincipalID = cv.PrincipalID
                                                               WHERE cv.WorkItemGuid = @WorkItemGuid",
                                                               new System.Data.SqlServerCe.SqlCeParameter("WorkItemGuid", ParentWorkItemGuid)).FirstOrDefault();
                if (customerVisit == null)
                {
                    // The fallback joins Principals on the current user's principal ID, but it
                    // still needs a CustomerVisits row for the parent work item. Its columns match
                    // the first query, so the same indexes apply.
                    customerVisit = DataAccess.ExecuteObjectArrayList(@"SELECT p.PrincipalID, p.PrincipalName, p.VatNumber, p.RegistrationNumber, p.Address, p.Website, cv.AccountNumber, cv.CustomerName, cv.ContactNumber, cv.Address1, cv.Address2, cv.Address3, cv.Address4, cv.Address5, cv.OrderNumber
                                                               FROM CustomerVisits cv
                                                               INNER JOIN Principals p on p.PrincipalID = @PrincipalID
                                                               WHERE cv.WorkItemGuid = @WorkItemGuid",
                                                              new System.Data.SqlServerCe.SqlCeParameter("WorkItemGuid", ParentWorkItemGuid),
                                                              new System.Data.SqlServerCe.SqlCeParameter("PrincipalID", GlobalData.CurrentUser.PrincipalID)).FirstOrDefault();
                }
                // Reached when the parent work item has no CustomerVisits row or no principal
                // matches either query.
                if (customerVisit == null)
                    throw new Exception("Cannot calculate the Principal used for the delivery.");
                // The logo resource name is the client style namespace, a dot, the principal ID
                // and ".png"; principal "42" gives "<namespace>.42.png".
                System.Drawing.Bitmap principalLogo = (System.Drawing.Bitmap)StyleManager.GetImage(
                        String.Format(Configuration.StyleConfig.ClientStyleDefaultNamespace +
                                      ".{0}.png", Convert.ToString(customerVisit[0])), false);


                // Row columns: 0 work item GUID, 1 document ID, 2 type ID, 6 description, 9 order
                // number. Sorting by document ID keeps related IDs adjacent for the neighbour
                // checks in docVars. Work items with status 6, 7 or 8 are left out.
                System.Collections.Generic.List<object[]> documents = DataAccess.ExecuteObjectArrayList(@"select d.[WorkItemGuid], d.[DocumentID], d.[DocumentTypeID], d.[QuantityOrdered], d.[QuantityDelivered], d.[DocumentStatusCode], w.[WorkItemDescription], d.FlagID, d.DocumentBarcode, d.OrderNumber FROM CustomerVisitDocuments d
	            INNER JOIN WorkItems w  
	            ON w.WorkItemGuid = d.WorkItemGuid
	            where  w.ParentWorkItemGuid = @WorkItemGuid AND w.WorkItemStatusID not in (6,7,8) 
                ORDER BY d.[DocumentID], d.DocumentTypeID desc 
            ", new System.Data.SqlServerCe.SqlCeParameter("WorkItemGuid", ParentWorkItemGuid));
                // i indexes the full list, so DocumentIndex, FirstDocument and LastDocument also
                // count documents skipped below for having no products.
                for (int i = 0; i < documents.Count; i++)
                {
                    object[] document = documents[i];
                    List<Controls.PrintHelper.PrintProductLine> products = new List<Controls.PrintHelper.PrintProductLine>();
                    // Lines with a null product code or the code 'Carton' are excluded, so a
                    // document holding only cartons ends up with no products.
                    List<object[]> lines = DataAccess.ExecuteObjectArrayList(@"
        SELECT p.[LineNumber], p.[ProductCode], p.[QuantityOrdered], p.[QuantityDelivered], p.[QuantityStatusCode], p.[ProductDescription], p.[ProductBarcode], p.[ProductInfo], p.[ProductUnitPrice], p.[ProductWeight], p.[ProductWeight] * p.[QuantityOrdered], p.[ProductUnitPrice] * p.[QuantityOrdered]
        FROM [CustomerVisitDocumentProducts] p
        WHERE p.DocumentID = @DocumentID AND p.[ProductCode] <> 'Carton' and p.[ProductCode] is not null
        ORDER BY p.[ProductCode]", new System.Data.SqlServerCe.SqlCeParameter("DocumentID", Convert.ToString(document[1])));
                    foreach (object[] line in lines)
                    {

                        // Quantity, price and weight columns map null or DBNull to a null value
                        // instead of zero.
                        var productLine = new Controls.PrintHelper.PrintProductLine
                                              {
                                                  LineNumber = Convert.ToDecimal(line[0]),
                                                  ProductCode = CoreConvert.ToString(line[1]),
                                                  QuantityOrdered = line[2] == null || line[2] == DBNull.Value ? (double?)null : Convert.ToDouble(line[2]),
                                                  QuantityAddressed = line[3] == null || line[3] == DBNull.Value ? (double?)null : Convert.ToDouble(line[3]),
                                                  QuantityStatusCode = CoreConvert.ToString(line[4]),
                                                  ProductDescription = CoreConvert.ToString(line[5]),
                                                  ProductBarcode = CoreConvert.ToString(line[6]),
                                                  ProductUnitPrice = line[8] == null || line[8] == DBNull.Value ? (decimal?)null : Convert.ToDecimal(line[8]),
                                                  ProductWeight = line[9] == null || line[9] == DBNull.Value ? (double?)null : Convert.ToDouble(line[9]),
                                              };

                        Dictionary<string, object> customData = new Dictionary<string, object>();
                        string info = CoreConvert.ToString(line[7]);
                        if (!string.IsNullOrEmpty(info))
                        {
                            // ProductInfo holds one XML element whose attributes are the data. An
                            // attribute named "_X_Type" gives the type name for attribute X. For
                            // example, Size="3" with _Size_Type="System.Int32" stores Size
                            // converted to Int32, and attributes without a type entry are
                            // converted with typeof(object).
                            XElement root = XElement.Parse(info);
                            foreach (XAttribute attribute in root.Attributes())
                            {
                                // Attributes whose names start with "_" are type metadata, not
                                // data, so they are never added as entries.
                                if (!attribute.Name.LocalName.StartsWith("_"))
                                {
                                    Type attributeType = typeof(object);
                                    XAttribute typeAttribute = root.Attributes("_" + attribute.Name.LocalName + "_Type").FirstOrDefault();
                                    if (typeAttribute != null)
                                    {
                                        attributeType = Type.GetType(typeAttribute.Value);
                                    }
                                    customData.Add(attribute.Name.LocalName, CoreConvert.ChangeType(attribute.Value, attributeType));
                                }
                            }
                        }
                        productLine.CustomData = customData;
                        products.Add(productLine);
                    }
                    // A document with no printable lines is not printed at all, and it uses no
                    // signature lookup.
                    if (products.Count == 0)
                        continue;

                    // The signature is looked up by the document's own work item GUID; with no
                    // row, both signature fields stay null.
                    object[] signature = DataAccess.ExecuteObjectArray(QueryHelper.Signature_Select, "Signatures", document[0]);

                    // The same suffix chain is applied to neighbouring IDs in docVars, so all
                    // three strings are compared in the same stripped form.
                    String invoiceNumber = Convert.ToString(document[1]).TrimEnd("_c").TrimEnd("_d").TrimEnd("_l").TrimEnd("_x").TrimEnd("_z");

                    // Cuts at the last pipe only when a pipe appears after the first character:
                    // "INV100|2" becomes "INV100" and "A|B|C" becomes "A|B", while "|X" is left
                    // unchanged.
                    if (invoiceNumber.IndexOf("|") > 0)
                    {
                        invoiceNumber = invoiceNumber.Substring(0, invoiceNumber.LastIndexOf("|"));
                    }


                    enumCustomerVisitDocumentType type = (enumCustomerVisitDocumentType)CoreConvert.ToInt32(document[2]);
                    string docType = "";
                    string template = null;

                    // Other document types keep docType empty and template null.
                    if (type == enumCustomerVisitDocumentType.ScheduledCollection
                        || type == enumCustomerVisitDocumentType.Secondary)
                    {
                        docType = "Collection";

                        template = CollectionNoteTemplate;
                    }
                    else if (type == enumCustomerVisitDocumentType.ScheduledDelivery ||
                             type == enumCustomerVisitDocumentType.Primary)
                    {
                        docType = "Delivery";
                        template = DeliveryNoteTemplate;
                    }
                    else if (type == enumCustomerVisitDocumentType.Load)
                    {
                        docType = "Loading";
                        template = LoadingNoteTemplate;
                    }

                    string CustomerAddress = "";
                    // When Address1 already holds line breaks, it is used as the whole address and
                    // Address2–5 are ignored.
                    if (Convert.ToString(customerVisit[9]).Contains("\n"))
                        CustomerAddress = Convert.ToString(customerVisit[9]);
                    else
                    {
                        // Joins non-empty Address2–5 onto Address1 with CRLF: "1 Main St", "",
                        // "Town" gives "1 Main St\r\nTown".
                        CustomerAddress = Convert.ToString(customerVisit[9]);
                        CustomerAddress = CheckAddToAddress(10, customerVisit, CustomerAddress);
                        CustomerAddress = CheckAddToAddress(11, customerVisit, CustomerAddress);
                        CustomerAddress = CheckAddToAddress(12, customerVisit, CustomerAddress);
                        CustomerAddress = CheckAddToAddress(13, customerVisit, CustomerAddress);
                    }

                    // HasNextCollection and IsNextDocumentSameAsMe look at the next row in the
                    // list even when that row will be skipped for having no products.
                    // IsSameDocumentAsPrevious checks whether the neighbour's stripped ID contains
                    // this invoice number.
                    var docVars = new Controls.PrintHelper.DocumentPrintVariables()
                    {
                        PrincipalID = Convert.ToString(customerVisit[0]),
                        PrincipalName = Convert.ToString(customerVisit[1]),
                        PrincipalLogo = principalLogo,
                        PrincipalAddress = Convert.ToString(customerVisit[4]),
                        PrincipalRegistrationNumber = Convert.ToString(customerVisit[3]),
                        PrincipalVatNumber = Convert.ToString(customerVisit[2]),
                        PrincipalWebsite = Convert.ToString(customerVisit[5]),
                        CustomerAccountNumber = Convert.ToString(customerVisit[6]),
                        CustomerAddress = CustomerAddress,
                        CustomerName = Convert.ToString(customerVisit[7]),
                        CustomerSignature = signature == null ? null : (System.Drawing.Bitmap)Controls.WorkItemControls.DrawControl.ConvertToImage(Convert.ToString(signature[0])),
                        CustomerSignatureBy = signature == null ? null : Convert.ToString(signature[1]),
                        CustomerWebsite = Convert.ToString(customerVisit[5]),
                        CustomerTel = Convert.ToString(customerVisit[8]),
                        DocumentID = Convert.ToString(document[1]),
                        DocumentType = docType,
                        DocumentIndex = i,
                        FirstDocument = i == 0,
                        LastDocument = i == documents.Count - 1,
                        HasNextCollection = i == documents.Count - 1 ? false : (
                        ((enumCustomerVisitDocumentType)documents[i + 1][2] == enumCustomerVisitDocumentType.ScheduledCollection) || ((enumCustomerVisitDocumentType)documents[i + 1][2] == enumCustomerVisitDocumentType.Secondary)),
                        InvoiceNumber = invoiceNumber,
                        OrderNumber = Convert.ToString(customerVisit[14]),
                        IsSameDocumentAsPrevious = i > 0 ? Convert.ToString(documents[i - 1][1]).TrimEnd("_c").TrimEnd("_d").TrimEnd("_l").TrimEnd("_x").TrimEnd("_z").Contains(invoiceNumber) : false,
                        IsNextDocumentSameAsMe = i < documents.Count - 1 ? Convert.ToString(documents[i + 1][1]).TrimEnd("_c").TrimEnd("_d").TrimEnd("_l").TrimEnd("_x").TrimEnd("_z").Contains(invoiceNumber) : false
                    };

                    // A false result throws immediately, so the remaining documents and copies are
                    // not printed.
                    if (!Controls.PrintHelper.Print(docVars, products.ToArray(), template, false))
                    {
                        throw new Exception("Printer communications error.");
                    }
                }
            }

        }

        /// <summary>
        /// Appends CRLF and the column value only when that value converts to a non-empty string;
        /// the row passed in is the customer visit row.
        /// </summary>
        private static string CheckAddToAddress(int index, object[] principalLine, string address)
        {
            if (!string.IsNullOrEmpty(Convert.ToString(principalLine[index])))
            {
                address += "\r\n";
                address += Convert.ToString(principalLine[index]);
            }
            return address;
        }
    }
}
