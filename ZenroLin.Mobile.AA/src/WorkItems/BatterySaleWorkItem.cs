/*
 * Runs a battery sale form built from the XmlForm definition and keeps its price fields in step as
 * the user edits them. BeforeDialog finds the rendered controls by name, removes the "old" entry
 * from the product list, wires the change handlers and runs a first Calculate. Picking a product
 * loads its price from Products, and ticking the returned box or changing the quantity recomputes
 * the total and VAT. Each handler passes its exceptions to ExceptionHandling rather than letting
 * them escape.
 */
using System;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Shared.Enums;
using System.Data.SqlServerCe;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.BatterySale)]
    public class BatterySaleWorkItem : RootPersistableDynamicFormWorkItem {
        public const string XmlFormFile = "ZenroLin.Mobile.AA.DynamicForms.BatterySale.Sale.xml";
        public const string CellTestTableName = "Diagnoses";
        ////TYPIFIED CONTROLS\\\\
        private CheckBox OldProductReturned;
        private TextBox OldProductPrice;
        private ComboBox ProductGuid;
        private NumericUpDown ProductQuantity;
        private TextBox ProductPrice;
        private TextBox VatAmount;
        private TextBox TotalPrice;

        public BatterySaleWorkItem() {
            this.XmlForm = XmlFormFile;
            // TableName is set to Diagnoses. The print work item in this document reads the
            // TotalPrice, ProductPrice and ProductQuantity columns from that table, which are the
            // names of this form's controls.
            this.TableName = CellTestTableName;
        }

        public override void BeforeDialog() {
            base.BeforeDialog();

            try {
                // Names match without regard to case. A control of a different type throws
                // InvalidCastException. A missing control leaves its field null, so its first use
                // below throws and the catch skips the rest of the wiring and the first Calculate.
                foreach(Control c in this.xmlRenderControl.Controls) {//Typify the controlls
                    if("OldProductReturned".Equals(c.Name, StringComparison.OrdinalIgnoreCase)) OldProductReturned = (CheckBox)c;
                    if("OldProductPrice".Equals(c.Name, StringComparison.OrdinalIgnoreCase)) OldProductPrice = (TextBox)c;
                    if("ProductGuid".Equals(c.Name, StringComparison.OrdinalIgnoreCase)) ProductGuid = (ComboBox)c;
                    if("ProductQuantity".Equals(c.Name, StringComparison.OrdinalIgnoreCase)) ProductQuantity = (NumericUpDown)c;
                    if("ProductPrice".Equals(c.Name, StringComparison.OrdinalIgnoreCase)) ProductPrice = (TextBox)c;
                    if("VatAmount".Equals(c.Name, StringComparison.OrdinalIgnoreCase)) VatAmount = (TextBox)c;
                    if("TotalPrice".Equals(c.Name, StringComparison.OrdinalIgnoreCase)) TotalPrice = (TextBox)c;
                }
                //remove the old option for selecting
                this.ProductGuid.RemoveByText("old");
                //add Even handlers
                this.ProductGuid.SelectedIndexChanged += new EventHandler(ProductGuid_SelectedIndexChanged);
                // The checkbox and the quantity only need a recalculation, so they share one
                // handler. The product list has its own handler because it also loads a price.
                this.OldProductReturned.CheckStateChanged += new EventHandler(Txt_ValueChanged);
                this.ProductQuantity.TextChanged += new EventHandler(Txt_ValueChanged);

                Calculate();
            }
            catch(Exception ex) {
                ExceptionHandling.HandleException(ex);
            }
        }
        private void Txt_ValueChanged(object sender, EventArgs e) {
            Calculate();
        }

        private void ProductGuid_SelectedIndexChanged(object sender, EventArgs e) {
            try {
                // When no price comes back, ProductPrice keeps its previous text. Calculate runs
                // either way, so the totals follow the new selection.
                double? PriceFromProduct = DataAccess.ExecuteScalarParams<double?>(
                    "select Amount from Products where ProductGuid = @ProductGuid",
                    new SqlCeParameter("ProductGuid", ProductGuid.SelectedValueOrEmpty())
                );
                if(PriceFromProduct != null) {
                    this.ProductPrice.Text = PriceFromProduct.ToString();
                    this.xmlRenderControl.AddChanged(this.ProductPrice);
                }
                Calculate();
            }
            catch(Exception ex) {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Recalculates the total price and the VAT amount:
        /// TotalPrice = ProductPrice * ProductQuantity, plus the old product price when the old product was not returned
        /// VatAmount = TotalPrice * 0.14
        /// </summary>
        protected void Calculate() {
            // Example: price 500, quantity 2 and old price 100 with the box unticked give 1000 +
            // 100 = 1100, so TotalPrice is 1100.00 and VatAmount is 154.00.
            try {
                // The old product price is loaded only while the field is empty, so a value typed
                // by the user is kept.
                if(String.IsNullOrEmpty(OldProductPrice.Text)) {
                    this.OldProductPrice.Text = Convert.ToString(DataAccess.ExecuteScalar("select top(1) Amount from Products where ProductTitle = 'old'"));
                    this.xmlRenderControl.AddChanged(this.OldProductPrice);
                }

                double oldTotal = 0, NewPrice = 0, NewQuantity = 0, totalCalc = 0;
                if(!String.IsNullOrEmpty(ProductPrice.Text)) NewPrice = Convert.ToDouble(ProductPrice.Text);
                if(!String.IsNullOrEmpty(ProductQuantity.Text)) NewQuantity = Convert.ToDouble(ProductQuantity.Text);
                if(!String.IsNullOrEmpty(OldProductPrice.Text)) oldTotal = Convert.ToDouble(OldProductPrice.Text);

                totalCalc = (NewPrice * NewQuantity) + (OldProductReturned.Checked ? 0 : oldTotal);

                // The "##.00" format has no leading zero, so a zero total shows as .00.
                this.VatAmount.Text = (totalCalc * 0.14).ToString("##.00");
                this.TotalPrice.Text = totalCalc.ToString("##.00");
                this.xmlRenderControl.AddChanged(this.TotalPrice);
                this.xmlRenderControl.AddChanged(this.ProductQuantity);
            }
            catch(Exception ex) {
                ExceptionHandling.HandleException(ex);
            }
        }
        public override bool IsValid() {
            return base.IsValid();
        }
        protected override void DoWork() {
            base.DoWork();
        }
        /// <summary>
        /// Delete has an empty body, so calling it on this work item does nothing.
        /// </summary>
        public override void Delete() {
        }
    }
}
