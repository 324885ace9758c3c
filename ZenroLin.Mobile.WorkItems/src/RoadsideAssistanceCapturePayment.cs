/*
 * Captures payment for a roadside assistance job. DoWork totals the battery sales from Diagnoses
 * and pushes the sum into the form. BeforeDialog adds that sum to the COD amount and towing fee to
 * fill the Amount box. Changing the payment option combo enables or disables a fixed set of amount
 * controls. IsValid checks that a payment option is chosen for a positive amount, then compares
 * the amount received with the amount at collection and sets Data from the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;

namespace ZenroLin.Mobile.WorkItems {
    
    [WorkItemType(ZenroLin.Shared.Enums.enumWorkItemTypes.RoadsideAssistanceCapturePayment)]
    public class RoadsideAssistanceCapturePayment : RootPersistableDynamicFormWorkItem
    {
        /// <summary>
        /// These values are held across calls: BatterySale is set in DoWork, and CODAmount and
        /// TowingFee in BeforeDialog, where an empty form value keeps the previous value, initially
        /// 0.
        /// </summary>
        private double CODAmount;
        private double TowingFee;
        private double BatterySale;

        /// <summary>
        /// Names of the controls whose Enabled state follows the selected payment option in
        /// ControlValueChanged.
        /// </summary>
        private List<string> grayedItems;

        public RoadsideAssistanceCapturePayment()
        {
            grayedItems = new List<string>()
                            {
                                "TowingFee",
                                "BatterySale",
                                "TotalPrice",
                                "Amount",
                                "CODAmount",
                                "CODAmountAtCollection"
                            };
            
            XmlForm = "ZenroLin.Mobile.WorkItems.RoadsideAssistance.CapturePayment.xml";
        }

        protected override void DoWork()
        {
            // The sum is stored in the field, for the total in BeforeDialog, and in
            // OverrideValues, both before base.DoWork runs.
            OverrideValues["BatterySale"] = BatterySale = Core.DataAccess.ExecuteScalarParams<double>("SELECT SUM(TotalPrice) FROM Diagnoses WHERE WorkItemGuid = @WorkItemGuid",
                                              new System.Data.SqlServerCe.SqlCeParameter("WorkItemGuid",
                                                                                         this.PersistanceWorkItemGuid));

            base.DoWork();
        }

        public override void ControlValueChanged(object sender, EventArgs e)
        {
            base.ControlValueChanged(sender, e);

            if (sender is System.Windows.Forms.ComboBox)
            {
                if ("PaymentOptionLookupCode".Equals(((System.Windows.Forms.ComboBox)sender).Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    var selectedItem = ((System.Windows.Forms.ComboBox)sender).SelectedItem as ComboBoxItem;
                    if (selectedItem != null)
                    {
                        // The listed controls are disabled when the selected option's Value
                        // matches this literal ignoring case, and enabled for any other option;
                        // clearing the selection leaves them as they are.
                        bool state = !("Setcom".Equals(selectedItem.Value, StringComparison.InvariantCultureIgnoreCase));
                        foreach (
                            System.Windows.Forms.Control ctrl in
                                this.xmlRenderControl.Controls.ToEnumarable().Where(p => grayedItems.Contains(p.Name)))
                        {
                            ctrl.Enabled = state;
                        }
                    }
                }
            }
        }

        public override void BeforeDialog()
        {
            if (xmlRenderControl.Values["CODAmount"] != null &&
                !string.IsNullOrEmpty(xmlRenderControl.Values["CODAmount"].ToString()) )
            {
                CODAmount = Convert.ToDouble(xmlRenderControl.Values["CODAmount"]);
            }
            
            if (xmlRenderControl.Values["TowingFee"] != null &&
                !string.IsNullOrEmpty(xmlRenderControl.Values["TowingFee"].ToString()))
            {
                TowingFee = Convert.ToDouble(xmlRenderControl.Values["TowingFee"]);
            }

            // For example a COD amount of 100, a towing fee of 250 and battery sales of 40 give
            // the text '390'; the number format follows the current culture.
            string val = (CODAmount + TowingFee + BatterySale).ToString();

            xmlRenderControl.Controls.Find("Amount").Text = val;

            // base.BeforeDialog is empty; the Amount box is set directly above.
            base.BeforeDialog();
        }

        public override bool IsValid()
        {
            if (!base.IsValid()) return false;

            if (xmlRenderControl == null) return false;

            try
            {
                System.Windows.Forms.Control ctrlAmount = this.xmlRenderControl.Controls.Find("Amount");
                System.Windows.Forms.ComboBox ctrlPaymentCombo = this.xmlRenderControl.Controls.Find<System.Windows.Forms.ComboBox>("PaymentOptionLookupCode");

                if (ctrlAmount != null && ctrlPaymentCombo != null && 
                    !string.IsNullOrEmpty(ctrlAmount.Text) &&
                    Convert.ToDouble(ctrlAmount.Text) > 0 && 
                    ctrlPaymentCombo.SelectedIndex == -1)
                {
                    this.ValidationError = "Please specify Payment Option";

                    return false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(new Exception("Error in 'CapturePayment.IsValid'. Payment Option", ex));
            }

            bool bRet =
                xmlRenderControl.Values["CODAmountAtCollection"].ToString() != string.Empty &&
                xmlRenderControl.Values["Amount"].ToString() != string.Empty;

            if (!bRet)
            {
                this.ValidationError = "Please enter a valid Amount";
                
                return false;
            }

            // With Amount 300 and CODAmountAtCollection 350 the form is rejected; with 350 and 300
            // Data gets the fixed code; when the two are equal Data is cleared. A non-numeric
            // value here throws out of IsValid.
            if (Convert.ToDouble(xmlRenderControl.Values["Amount"]) < Convert.ToDouble(xmlRenderControl.Values["CODAmountAtCollection"]))
            {
                this.ValidationError = "Amount Received cannot be more that the Amount owed";

                return false;
            }
            else if (Convert.ToDouble(xmlRenderControl.Values["Amount"]) > Convert.ToDouble(xmlRenderControl.Values["CODAmountAtCollection"]))
            {
                this.Data = "27";
            }
            else
            {
                this.Data = string.Empty;
            }

            return true;
        }
    }
}
