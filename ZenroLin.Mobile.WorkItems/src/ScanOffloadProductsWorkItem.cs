/*
 * Shows the products of a visit's documents in a scan control and writes back each product whose
 * scanned state or reason code changed. DoWork tries to enable the barcode scanner, ignoring
 * failures, then calls Load and shows the form, cancelling unless it returns OK. Load fills the
 * control from OriginalScanProducts, which is queried once and cached for the instance. IsValid
 * and Save both read the control, so Load must run first. Save compares each item with its cached
 * original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenroLin.Mobile.Core;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Devices.Scanners;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(Shared.Enums.enumWorkItemTypes.ScanOffloadProductsWorkItem)]
    public class ScanOffloadProductsWorkItem : WorkItemBase
    {
        protected ScanProductsControl scanProductsCtrl;
        WorkItemForm<ScanProductsControl> wi;
        private List<ScanProductsControl.Product> originalScanProducts;

        /// <summary>
        /// Passed to the control only when positive; zero or less leaves the control's own setting.
        /// </summary>
        public virtual int BarcodeLength { get; set; }

        /// <summary>
        /// Uses the parent's GUID when there is one, otherwise this work item's own GUID.
        /// </summary>
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                return ParentWorkItemGuid == Guid.Empty ? WorkItemGuid : ParentWorkItemGuid;
            }
        }
        /// <summary>
        /// Loaded on first access from the documents of every child work item of
        /// PersistanceWorkItemGuid. Scanned is true when QuantityDelivered is 1 or more, so 0.5
        /// counts as not scanned.
        /// </summary>
        protected virtual List<ScanProductsControl.Product> OriginalScanProducts
        {
            get
            {
                if (originalScanProducts == null)
                {
                    originalScanProducts = new List<ScanProductsControl.Product>();
                    DataAccess.ExecuteObjectArrayList(@"select d.[DocumentID],p.[ProductCode], p.[QuantityStatusCode], CASE WHEN p.[QuantityDelivered] >= 1 THEN 1 ELSE 0 END as Scanned FROM WorkItems wi
	            INNER JOIN CustomerVisitDocuments d
		            ON d.WorkItemGuid = wi.WorkItemGuid
					AND wi.ParentWorkItemGuid = @ParentWorkItemGuid
				INNER JOIN CustomerVisitDocumentProducts p
					ON p.DocumentID = d.DocumentID",
                        new System.Data.SqlServerCe.SqlCeParameter("ParentWorkItemGuid", PersistanceWorkItemGuid)).ForEach(p =>

                        originalScanProducts.Add(new ScanProductsControl.Product
                        {
                            DocumentID = Convert.ToString(p[0]),
                            ProductCode = Convert.ToString(p[1]),
                            Reason = Convert.ToString(p[2]),
                            Scanned = Convert.ToBoolean(p[3])
                        }));
                }
                return originalScanProducts;
            }
        }

        public virtual void LoadTest()
        {
            scanProductsCtrl = new ScanProductsControl();
            // Fills the control from its own test data without touching the database.
            scanProductsCtrl.LoadTest();
        }
        protected virtual void Load()
        {
            scanProductsCtrl = new ScanProductsControl();
            scanProductsCtrl.Items = OriginalScanProducts;
            scanProductsCtrl.cboEndorseReason.PopulateFromLookupItems("ProductReasonCodes");
            if (BarcodeLength > 0)
            {
                scanProductsCtrl.BarcodeLength = BarcodeLength;
            }
        }
        protected override void DoWork()
        {
            try
            {
                IBarcodeScanner scanner = ScannerFactory.GetScannerProvider().GetBarcodeScanner();
                // Any error getting or enabling the scanner is swallowed so the form can still
                // open.
                scanner.ScannerEnable = true;
            }
            catch { }
            Load();
            wi = WorkItemForm.GetWIForm(this, scanProductsCtrl);
            if (wi.ShowDialog() != DialogResult.OK)
            {
                Cancel = true;
            }
        }
        public override bool IsValid()
        {
            // Only an empty-string reason counts as missing for an unscanned item; a scanned item
            // needs no reason.
            if (scanProductsCtrl.Items.FirstOrDefault(p => p.Scanned == false && p.Reason == "") != null)
            {
                ValidationError = "Please provide a reason code for Cartons not scanned";
                return false;
            }
            return true;
        }
        public override void Save()
        {
            List<ScanProductsControl.Product> products = scanProductsCtrl.Items;
            foreach (ScanProductsControl.Product product in products)
            {
                // Matched on document and product code, so each line compares against its own
                // original.
                ScanProductsControl.Product original = OriginalScanProducts.FirstOrDefault(p => p.DocumentID == product.DocumentID && p.ProductCode == product.ProductCode);
                // A line with no original shows a message and is skipped, while the other lines
                // are still saved.
                if (original == null)
                {
                    Core.MessageBox.Show(String.Format("Unexpected exception. Procuct not found: {0}", product.ProductCode));
                    continue;
                }

                // Rows whose scanned state and reason are unchanged are never written.
                if (original.Scanned != product.Scanned || original.Reason != product.Reason)
                {
                    // QuantityDelivered becomes 1 or 0. Values are quoted after EscapeSql doubles
                    // single quotes ("O'Neil" becomes "O''Neil"), and a null reason formats as an
                    // empty string.
                    DataAccess.ExecuteNonQuery(
                        String.Format(@"UPDATE CustomerVisitDocumentProducts SET [QuantityDelivered] = {2}, [QuantityStatusCode] = '{3}' WHERE [DocumentID] = '{0}' AND [ProductCode] = '{1}'", EscapeSql(product.DocumentID), EscapeSql(product.ProductCode), product.Scanned ? 1 : 0, EscapeSql(product.Reason)));
                }
            }
        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public override void Delete()
        {
        }
    }
}
