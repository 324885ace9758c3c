/*
 * Prints pickup and drop-off documents for a vehicle recovery work item, repeating the whole pass
 * once for each requested copy. Each pass gathers data for the root work item: the current user's
 * principal, the signature, the recovery and delivery rows, the inspection row and, when
 * IncludeDiagnosis is set, the diagnosis joined to its product. These are merged into one
 * CustomData dictionary, with later sources overwriting earlier keys, and VAT, COD collected and
 * COD outstanding figures are derived from it. PrintHelper.Print renders the result with Template,
 * and a failed print raises an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.PrintPickupDropoffAssistanceWorkItem)]
    public class PrintPickupDropoffAssistanceWorkItem : PrinterSearchWorkItem {
        private int copies;
        private bool includeDiagnosis;
        private string template;

        /// <summary>
        /// Number of times the full lookup and print pass runs; a value of 0 or less prints
        /// nothing.
        /// </summary>
        public int Copies { get { return copies; } set { copies = value; } }
        /// <summary>
        /// When true, the first Diagnoses row and its product also feed CustomData and the single
        /// product line.
        /// </summary>
        public bool IncludeDiagnosis { get { return includeDiagnosis; } set { includeDiagnosis = value; } }
        /// <summary>
        /// Passed unchanged to PrintHelper.Print; no default is set here.
        /// </summary>
        public string Template { get { return template; } set { template = value; } }

        public PrintPickupDropoffAssistanceWorkItem() {
            Copies = 1;
            IncludeDiagnosis = false;
        }

        /// <summary>
        /// No exception is caught on this path, so lookup and printer errors reach the caller.
        /// </summary>
        public override void Print() {
            this.PrintDocuments();
        }

        private void PrintDocuments() {
            // Every query below is keyed by the root work item rather than by this item's own
            // PersistanceGuid.
            Guid rootId = DataAccess.GetRootWorkItem(this.PersistanceGuid);
            // All queries run again for each copy. If copy 2 fails, copy 1 has already printed.
            for(int i=0; i < this.Copies; i++) {
                //GLOBAL variables
                object[] principalLine = DataAccess.ExecuteObjectArrayList(
                    "SELECT p.PrincipalID, p.PrincipalName, p.VatNumber, p.RegistrationNumber, p.Address, p.Website\r\n" +
                    "                                          FROM Principals p\r\n" +
                    "                                          INNER JOIN Users u ON U.PrincipalID = p.PrincipalID\r\n" +
                    "                                          WHERE u.userGuid = @UserGuid",
                    new SqlCeParameter("UserGuid", GlobalData.CurrentUser.UserGuid)
                ).FirstOrDefault();
                // Only the first principal linked to the current user is used, and its columns are
                // read by position: 0 ID, 1 name, 2 VAT number, 3 registration number, 4 address,
                // 5 website. The logo is found by the style namespace plus that ID, so ID 12 gives
                // the namespace followed by ".12.png".
                if(principalLine == null)
                    throw new Exception("No principal was specified for the current user cannot print.");

                // A null result means no signature, and both signature fields then stay null.
                // Element 0 is the signature text given to ConvertToImage, and element 1 is who
                // signed.
                object[] psignatureLine = DataAccess.ExecuteObjectArray(
                    QueryHelper.Signature_Select,
                    "Signatures", rootId
                );

                //get Customer's line
                DataTable customerLines = DataAccess.ExecuteDataTable(
                    "SELECT * FROM VehicleRecoveries V \r\n" +
                    "                                                        LEFT JOIN VehicleRecoveryDeliveries D\r\n                " +
                    "                                                             ON D.VehicleRecoveryID = V.VehicleRecoveryID\r\n" +
                    "                                                        WHERE D.WorkItemGuid = @WorkItemGuid OR V.WorkItemGuid = @WorkItemGuid",
                    new SqlCeParameter("WorkItemGuid", rootId)
                );

                //get Vehicle and Towing Rates
                DataTable customInformation = DataAccess.ExecuteDataTable(
                    "SELECT * FROM VehicleRecoveryInspections VI WHERE VI.WorkItemGuid = @WorkItemGuid",
                    new SqlCeParameter("WorkItemGuid", rootId)
                );

                // With IncludeDiagnosis false, this table stays empty and is never read.
                DataTable diagnoses = new DataTable();
                if(IncludeDiagnosis) {
                    diagnoses = DataAccess.ExecuteDataTable(
                        "SELECT * FROM Diagnoses D INNER JOIN Products P ON P.ProductGuid = D.ProductGuid WHERE D.WorkItemGuid = @WorkItemGuid",
                        new SqlCeParameter("WorkItemGuid", rootId)
                    );
                }

                //get principal LOGO
                var principalLogo = (Bitmap)ZenroLin.Mobile.Style.StyleManager.GetImage(String.Format(Configuration.StyleConfig.ClientStyleDefaultNamespace + ".{0}.png", Convert.ToString(principalLine[0])), false);
                //fill in the data for printing
                PrintHelper.DocumentPrintVariables printVars = new PrintHelper.DocumentPrintVariables() {
                    PrincipalID = Convert.ToString(principalLine[0]),
                    PrincipalName = Convert.ToString(principalLine[1]),
                    PrincipalLogo = principalLogo,
                    PrincipalAddress = Convert.ToString(principalLine[4]),
                    PrincipalRegistrationNumber = Convert.ToString(principalLine[3]),
                    PrincipalVatNumber = Convert.ToString(principalLine[2]),
                    PrincipalWebsite = Convert.ToString(principalLine[5]),
                    CustomerAccountNumber = Convert.ToString(customerLines.Rows[0]["MembershipNumber"]),
                    CustomerAddress = Convert.ToString(customerLines.Rows[0]["Address"]),
                    CustomerName = Convert.ToString(customerLines.Rows[0]["FirstName"]) + " " + Convert.ToString(customerLines.Rows[0]["Surname"]),
                    CustomerSignature = psignatureLine == null ? null : (Bitmap)ZenroLin.Mobile.Controls.WorkItemControls.DrawControl.ConvertToImage(Convert.ToString(psignatureLine[0])),
                    CustomerSignatureBy = psignatureLine == null ? null : Convert.ToString(psignatureLine[1]),
                    CustomerTel = Convert.ToString(customerLines.Rows[0]["ContactTel"]),
                    DocumentID = Convert.ToString(customerLines.Rows[0]["VehicleRecoveryID"]),
                    FirstDocument = true,
                    LastDocument = true,
                    InvoiceNumber = Convert.ToString(customerLines.Rows[0]["InvoiceNumber"]),
                    OrderNumber = Convert.ToString(customerLines.Rows[0]["FCNumber"]),
                    CustomData = PrintHelper.DataRowOrTableToDictionary(customerLines)
                };

                // printVars reads only Rows[0] of the recovery query, which matches rows where
                // either the recovery or its delivery carries the root guid; with no rows, Rows[0]
                // throws. Its CustomData starts as that table's dictionary, and the inspection
                // values are merged over it here, replacing any key both share.
                Dictionary<string, object> customData = PrintHelper.DataRowOrTableToDictionary(customInformation);
                customData.ForEach(kvp => ((Dictionary<string, object>)printVars.CustomData).AddOrAssign(kvp.Key, kvp.Value));


                // Amount is treated as including 14% VAT, so 1140 gives 1140 - 1140/1.14 = 140.
                // TotalPrice is used only when Amount is null or DBNull. The indexer needs the
                // Amount key to exist, and Add throws if VATAmount is already a key.
                if(((Dictionary<string, object>)printVars.CustomData)["Amount"] != null && ((Dictionary<string, object>)printVars.CustomData)["Amount"] != DBNull.Value) {
                    ((Dictionary<string, object>)printVars.CustomData).Add("VATAmount", Convert.ToDecimal(((Dictionary<string, object>)printVars.CustomData)["Amount"]) - Convert.ToDecimal(((Dictionary<string, object>)printVars.CustomData)["Amount"]) / 1.14M);

                }
                else if(((Dictionary<string, object>)printVars.CustomData)["TotalPrice"] != null && ((Dictionary<string, object>)printVars.CustomData)["TotalPrice"] != DBNull.Value) {
                    ((Dictionary<string, object>)printVars.CustomData).Add("VATAmount", Convert.ToDecimal(((Dictionary<string, object>)printVars.CustomData)["TotalPrice"]) - Convert.ToDecimal(((Dictionary<string, object>)printVars.CustomData)["TotalPrice"]) / 1.14M);
                }

                //calculate also the CollectedCod and CododOutstanding 
                if((((Dictionary<string, object>)printVars.CustomData)["CODAmountAtCollection"] != null && ((Dictionary<string, object>)printVars.CustomData)["CODAmountAtCollection"] != DBNull.Value) || (((Dictionary<string, object>)printVars.CustomData)["CODAmountAtDelivery"] != null && ((Dictionary<string, object>)printVars.CustomData)["CODAmountAtDelivery"] != DBNull.Value)) {
                    // A COD amount of -1 counts as nothing collected. CODOutstanding below is
                    // taken from Amount, or from TotalPrice when Amount is null, as VAT is above.
                    decimal CODAmountAtDelivery = (((Dictionary<string, object>)printVars.CustomData)["CODAmountAtDelivery"] != null && ((Dictionary<string, object>)printVars.CustomData)["CODAmountAtDelivery"] != DBNull.Value) ? Convert.ToDecimal(((Dictionary<string, object>)printVars.CustomData)["CODAmountAtDelivery"]) : (decimal)0;
                    // This block is reached only when at least one COD amount has a value;
                    // otherwise neither COD key is added.
                    if(CODAmountAtDelivery == -1) CODAmountAtDelivery = (decimal)0;
                    decimal CODAmountAtCollection = (((Dictionary<string, object>)printVars.CustomData)["CODAmountAtCollection"] != null && ((Dictionary<string, object>)printVars.CustomData)["CODAmountAtCollection"] != DBNull.Value) ? Convert.ToDecimal(((Dictionary<string, object>)printVars.CustomData)["CODAmountAtCollection"]) : (decimal)0;
                    if(CODAmountAtCollection == -1) CODAmountAtCollection = (decimal)0;
                    ((Dictionary<string, object>)printVars.CustomData).Add("CODCollected", CODAmountAtDelivery + CODAmountAtCollection);
                    // Example: delivery 200 and collection -1 give CODCollected 200, and with
                    // Amount 1140 CODOutstanding is 940.
                    object amount = ((Dictionary<string, object>)printVars.CustomData)["Amount"] != null && ((Dictionary<string, object>)printVars.CustomData)["Amount"] != DBNull.Value ? ((Dictionary<string, object>)printVars.CustomData)["Amount"] : ((Dictionary<string, object>)printVars.CustomData)["TotalPrice"];
                    ((Dictionary<string, object>)printVars.CustomData).Add("CODOutstanding", Convert.ToDecimal(amount) - (CODAmountAtDelivery + CODAmountAtCollection));
                }


                //populate the product line if any
                PrintHelper.PrintProductLine[] lines = new PrintHelper.PrintProductLine[] { };
                // Diagnosis values are merged last, so they override recovery and inspection keys
                // that have the same name.
                if(IncludeDiagnosis) {
                    Dictionary<string, object> diagnose = PrintHelper.DataRowOrTableToDictionary(diagnoses);
                    diagnose.ForEach(kvp => ((Dictionary<string, object>)printVars.CustomData).AddOrAssign(kvp.Key, kvp.Value));

                    // Only the first diagnosis row is used, and only when it has a product.
                    // Otherwise lines stays empty and Amount and VATAmount keep their earlier
                    // values.
                    if(diagnoses.Rows.Count > 0 && diagnoses.Rows[0]["ProductGuid"] != DBNull.Value) {
                        DataRow row = diagnoses.Rows[0];
                        // The joined Products row brings its own Amount (the product's price):
                        // the note's amount is the sale's, the diagnosis' TotalPrice, and its VAT
                        // is taken out of that amount as above.
                        ((Dictionary<string, object>)printVars.CustomData)["Amount"] = row["TotalPrice"];
                        ((Dictionary<string, object>)printVars.CustomData)["VATAmount"] = Convert.ToDecimal(row["TotalPrice"]) - Convert.ToDecimal(row["TotalPrice"]) / 1.14M;
                        // The diagnosis dictionary serves both as this line's own CustomData and
                        // as part of the document's CustomData.
                        lines = new PrintHelper.PrintProductLine[] {
                            new PrintHelper.PrintProductLine() {
                                // Ordered and addressed quantities are both the sold quantity, and
                                // the unit price comes from the Diagnoses ProductPrice column.
                                LineNumber = 1,
                                ProductUnitPrice = Convert.ToDecimal(row["ProductPrice"]),
                                QuantityAddressed = Convert.ToDouble(row["ProductQuantity"]),
                                QuantityOrdered = Convert.ToDouble(row["ProductQuantity"]),
                                ProductBarcode = Convert.ToString(row["Barcode"]),
                                ProductCode = Convert.ToString(row["ProductTypeLookupCode"]),
                                ProductDescription = Convert.ToString(row["ProductTitle"]),
                                CustomData = diagnose
                            }
                        };
                    }
                }

                // A false return throws, so any copies not yet printed are skipped.
                if(!PrintHelper.Print(printVars, lines, this.Template, false))
                    throw new Exception("Printer communications error.");
            }
        }

        /// <summary>
        /// Appends principalLine[index] on a new line after address. Null, DBNull and empty values
        /// convert to an empty string and leave address unchanged. For example, "A" with the value
        /// "B" returns "A\r\nB".
        /// </summary>
        private static string CheckAddToAddress(int index, object[] principalLine, string address) {
            if(!String.IsNullOrEmpty(Convert.ToString(principalLine[index]))) {
                address += "\r\n";
                address += Convert.ToString(principalLine[index]);
            }
            return address;
        }
    }
}
