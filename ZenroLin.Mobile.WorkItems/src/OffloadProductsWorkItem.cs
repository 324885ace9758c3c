/*
 * Drives the work item in which a delivery document's product lines are checked, delivered
 * quantities and status codes are edited, and a signature is captured. DoWork builds the
 * ProductsControl from local database rows, shows it in a work item form, and keeps the dialog up
 * until the user confirms or cancels. Save writes back only changed lines plus the signature,
 * marks the item completed and switches the form to read-only printing. OriginalProducts caches
 * the stored lines so edits can be compared against them.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;
using ZenroLin.Shared.Enums;
using Fenriria.Shared.Core;

namespace ZenroLin.Mobile.WorkItems
{
    /// <summary>
    /// The attribute binds this class to the OffloadProducts work item type.
    /// </summary>
    [WorkItemType(enumWorkItemTypes.OffloadProducts)]
    public class OffloadProductsWorkItem : WorkItemBase
    {
        #region Private objects.

        /// <summary>
        /// Created afresh by Load or LoadTest. All other members assume it is set, so one of those
        /// must run first.
        /// </summary>
        protected ProductsControl ctrl;



        #endregion

        #region Private fields

        /// <summary>
        /// Set in DoWork. Save uses it to show the print option, so Save depends on DoWork having
        /// run.
        /// </summary>
        private WorkItemForm<ProductsControl> wi;
        private List<ZenroLin.Mobile.Controls.ProductsControl.Product> originalProducts;

        /// <summary>
        /// The getter always returns an empty string and the setter discards the value.
        /// </summary>
        public override string Description
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// Products, signatures and document details are all keyed by this work item's own GUID.
        /// </summary>
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                return base.WorkItemGuid;
            }
        }

        protected virtual List<ZenroLin.Mobile.Controls.ProductsControl.Product> OriginalProducts
        {
            get
            {
                // Database values are loaded lazily and cached. Save compares edits against them,
                // and setting the field to null forces a reload.
                if (originalProducts == null)
                {
                    originalProducts = new List<ZenroLin.Mobile.Controls.ProductsControl.Product>();

                    // The column order in this SELECT fixes the p[0] to p[4] indexes below. The
                    // delivered quantity is read as a nullable int, unlike the ordered quantity.
                    DataAccess.ExecuteObjectArrayList(string.Format(
                        @"SELECT [LineNumber],[ProductDescription],[QuantityOrdered],[QuantityDelivered],[QuantityStatusCode] FROM CustomerVisitDocumentProducts WHERE WorkItemGuid = '{0}'", PersistanceWorkItemGuid)).ForEach(p =>
                        {
                            originalProducts.Add(new ZenroLin.Mobile.Controls.ProductsControl.Product
                                                                 {
                                                                     LineNumber = CoreConvert.ChangeType<int>(p[0]),
                                                                     ProductDescription = Convert.ToString(p[1]),
                                                                     OrderedQuantity = CoreConvert.ChangeType<int>(p[2]),
                                                                     DeliveredQuantity = CoreConvert.ChangeType<int?>(p[3]),
                                                                     StatusCode = Convert.ToString(p[4])
                                                                 });
                        });
                }
                return originalProducts;
            }
        }

        #endregion

        #region Public (virtual) Methods

        public virtual void LoadDocumentDetail()
        {
            // Only the first row is used. The join keeps just the document for this GUID together
            // with its visit and principal.
            List<object[]> l = DataAccess.ExecuteObjectArrayList(string.Format(@"SELECT doc.[DocumentID], doc.[OrderNumber],[NumberOfPages],cv.PrincipalID, p.PrincipalName, p.VatNumber, p.RegistrationNumber, p.Address, p.Website, cv.AccountNumber, cv.CustomerName, cv.ContactNumber, cv.Address1, cv.Address2, cv.Address3, cv.Address4, cv.Address5
	                                                                        FROM CustomerVisitDocuments doc                                                                                
	                                                                        INNER JOIN CustomerVisits cv on cv.ReferenceID = doc.ReferenceID AND doc.WorkItemGuid = '{0}'
                                                                            INNER JOIN Principals p on p.PrincipalID = cv.PrincipalID", PersistanceWorkItemGuid));

            // Without a document row joined to a visit and a principal, the form cannot render, so
            // this throws.
            if (l.Count == 0)
                throw new Exception("Error in 'LoadDocumentDetail' no products by 'CustomerVisitDocument_OffloadProducts_Select'");

            ctrl.InvoiceNumber = Convert.ToString(l[0][0]);
            ctrl.OrderNumber = Convert.ToString(l[0][1]);
            // For a page count of 3 this shows "(3) Pages".
            ctrl.NumberOfPages = string.Format("({0}) Pages", Convert.ToString(l[0][2]));

            // Principle receives the principal ID, which also selects the logo below.
            ctrl.Principle = Convert.ToString(l[0][3]);
            ctrl.PrincipalName = Convert.ToString(l[0][4]);
            ctrl.VatNumber = Convert.ToString(l[0][5]);
            ctrl.RegistrationNumber = Convert.ToString(l[0][6]);
            ctrl.Address = Convert.ToString(l[0][7]);

            // Column indexes follow the SELECT order; index 8 is the website.
            ctrl.AccountNumber = Convert.ToString(l[0][9]);
            ctrl.CustomerName = Convert.ToString(l[0][10]);
            ctrl.ContactNumber = Convert.ToString(l[0][11]);
            ctrl.Website = Convert.ToString(l[0][8]);
            ctrl.Address1 = Convert.ToString(l[0][12]);
            ctrl.Address2 = Convert.ToString(l[0][13]);
            ctrl.Address3 = Convert.ToString(l[0][14]);
            ctrl.Address4 = Convert.ToString(l[0][15]);
            ctrl.Address5 = Convert.ToString(l[0][16]);

            // Builds an embedded resource name from the principal ID, so an ID of 7 gives a name
            // ending in ".7.png".
            ctrl.Logo = String.Format("ZenroLin.Mobile.ZenmeZa.{0}.png", ctrl.Principle);
        }

        public virtual void LoadTest()
        {
            ctrl = new ProductsControl();
            ctrl.LoadTest();
        }

        protected virtual void Load()
        {
            ctrl = new ProductsControl();
            // A completed item opens read-only. Save and IsValid only act while the control is
            // enabled.
            ctrl.Enabled = WorkItemStatus != enumWorkItemStatusses.Completed;

            // Items receives the cached list itself, so loading it here also fills the cache that
            // Save later compares against.
            ctrl.Items = OriginalProducts;

            ctrl.cboEndorseReason.PopulateFromLookupItems("ProductReasonCodes");
            // This assumes the reason lookup returns at least one item, since index 0 is selected.
            ctrl.cboEndorseReason.SelectedIndex = 0;

            // Throws when no document row exists, which aborts Load before the signature layout
            // and ctrl.Load run.
            LoadDocumentDetail();

            ctrl.SignatureControl.Load(StyleManager.GetXmlRenderDocument(@"ZenroLin.Mobile.WorkItems.Signature.SignatureWithPrint.xml"));
            ctrl.Load();
        }

        void WorkItemForm_Print(object sender, EventArgs e)
        {
            Print();
        }

        #endregion

        #region WorkItemBase Overrides

        protected override void DoWork()
        {
            Load();
            // Load must come first, because the form is built around the control it creates.
            this.wi = WorkItemForm.GetWIForm<ProductsControl>(this, ctrl);

            // A completed item gets the print button at once, since Save will not run for it to
            // add one.
            if (WorkItemStatus == enumWorkItemStatusses.Completed)
            {
                wi.ShowPrint();
                wi.Print += WorkItemForm_Print;
            }

            // After an OK, the loop repeats only when the signature's Print option is set, Print
            // returns false and the user answers No. Since Print as shown always returns false, a
            // set Print option always leads to the Continue question, and Yes ends the work item.
            do
            {
                // Any result other than OK cancels the work item.
                if (wi.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    base.Cancel = true;
                    return;
                }
            } while (ctrl.SignatureControl.Print && !Print() && ZenroLin.Mobile.Core.MessageBox.Show("Do you want to continue anyway?", "Continue", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No);
        }

        /// <summary>
        /// A disabled item skips the signature check and goes straight to the base validation.
        /// </summary>
        public override bool IsValid()
        {
            // An editable item needs both a signer name and signature data. Otherwise capture is
            // prompted and validation fails.
            if (ctrl.Enabled && (
                    string.IsNullOrEmpty(ctrl.SignatureControl.SignatureBy) ||
                    string.IsNullOrEmpty(ctrl.SignatureControl.SignatureData)))
            {
                ctrl.CaptureSignature();
                return false;
            }

            return base.IsValid();
        }

        public override void Save()
        {
            if (ctrl.Enabled)
            {
                foreach (var product in ctrl.Items)
                {
                    // Only lines whose delivered quantity or status code differ from the stored
                    // values are written.
                    if (OriginalProducts.FirstOrDefault(p => p.LineNumber == product.LineNumber && (p.DeliveredQuantity != product.DeliveredQuantity || p.StatusCode != product.StatusCode)) != null)
                    {
                        // A null delivered quantity is written as DBNull and a null status code as
                        // an empty string.
                        DataAccess.ExecuteNonQueryParams(@"UPDATE CustomerVisitDocumentProducts SET [QuantityDelivered] = @QuantityDelivered,[QuantityStatusCode] = @QuantityStatusCode WHERE [LineNumber] = @LineNumber AND WorkItemGuid = @WorkItemGuid",
                            new SqlCeParameter("QuantityDelivered", (object)product.DeliveredQuantity ?? DBNull.Value),
                            new SqlCeParameter("QuantityStatusCode", (object)product.StatusCode ?? string.Empty),
                            new SqlCeParameter("LineNumber", Convert.ToString(product.LineNumber)),
                            new SqlCeParameter("WorkItemGuid", PersistanceWorkItemGuid));
                    }
                }

                // The signature is saved on every enabled Save, whether or not any product line
                // changed.
                DataAccess.SaveWorkItemData(PersistanceWorkItemGuid, "Signatures", new KeyValuePair<string, object>("SignatureBy", ctrl.SignatureControl.SignatureBy), new KeyValuePair<string, object>("SignatureData", ctrl.SignatureControl.SignatureData));
                // Once marked completed, the cache is reset and the control is disabled. The print
                // option is then offered.
                WorkItemProvider.SetWorkitemStatus(this, enumWorkItemStatusses.Completed);

                // Clearing the cache makes the next OriginalProducts read fetch the rows just
                // written.
                originalProducts = null;
                // Recomputed from the status just set, which disables the control once the item
                // reads as completed.
                ctrl.Enabled = WorkItemStatus != enumWorkItemStatusses.Completed;
                wi.ShowPrint();
                wi.Print += WorkItemForm_Print;
            }
        }

        /// <summary>
        /// Loads the stored signature of a completed item.
        /// </summary>
        private bool Print()
        {
            // Items not yet completed are left untouched.
            if (WorkItemStatus == enumWorkItemStatusses.Completed)
            {
                if (string.IsNullOrEmpty(ctrl.SignatureControl.SignatureData) ||
                    string.IsNullOrEmpty(ctrl.SignatureControl.SignatureBy))
                {
                    // The stored signature is reloaded only for a completed item whose control
                    // lacks it. The two columns are data first, then the signer.
                    object[] d = DataAccess.ExecuteObjectArray(string.Format(QueryHelper.Signature_Select, "Signatures", this.PersistanceWorkItemGuid));

                    // Any other column count leaves the control's signature fields as they were.
                    if (d.Length == 2)
                    {
                        ctrl.SignatureControl.SignatureData = d[0].ToString();
                        ctrl.SignatureControl.SignatureBy = d[1].ToString();
                    }


                }
            }
            // Every path returns false. DoWork's loop treats false as the cue to ask the Continue
            // question.
            return false;

        }

        public override void Delete()
        {
        }

        #endregion
    }
}
