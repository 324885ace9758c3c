/*
 * Captures one tank's meter readings on an XML-defined form stored in the TankLevels table,
 * keeping the net reading equal to post minus pre as the user types. BeforeDialog finds the text
 * boxes by name on the rendered form, hooks key-up on the two readings and calculates once.
 * IsValid then requires a non-negative net value. Save names the work item after the tank number
 * and saves the form. It then either adds another tank step from a template or, if the user
 * declines, totals the net readings of all sibling tank steps onto the parent's customer visit
 * document and its products.
 */
using System;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared;

namespace ZenroLin.Mobile.WorkItems
{
    using Shared.Enums;

    [WorkItemType(enumWorkItemTypes.TankLevels)]
    public class TankLevelsWorkItem : SelfPersistableDynamicFormWorkItem
    {
        public const string XmlFormFile = "ZenroLin.Mobile.WorkItems.TankLevels.TankLevels.xml";
        public const string TankLevelsTableName = "TankLevels";

        /// <summary>
        /// BeforeDialog sets these from the rendered form; any of them stays null if no control
        /// with that name exists.
        /// </summary>
        TextBox TankNumber;
        TextBox PreDeliveryMeterReading;
        TextBox PostDeliveryMeterReading;
        TextBox NetMeterReading;

        public TankLevelsWorkItem()
        {
            XmlForm = XmlFormFile;
            TableName = TankLevelsTableName;
        }

        public override void BeforeDialog()
        {
            base.BeforeDialog();

            try
            {
                // Names are matched ignoring case. If a matching control is not a TextBox, the
                // cast throws and the catch logs it.
                foreach (Control control in xmlRenderControl.Controls)
                {
                    if ("TankNumber".Equals(control.Name, StringComparison.OrdinalIgnoreCase))
                        TankNumber = (TextBox)control;

                    if ("PreDeliveryMeterReading".Equals(control.Name, StringComparison.OrdinalIgnoreCase))
                        PreDeliveryMeterReading = (TextBox)control;

                    if ("PostDeliveryMeterReading".Equals(control.Name, StringComparison.OrdinalIgnoreCase))
                        PostDeliveryMeterReading = (TextBox)control;

                    if ("NetMeterReading".Equals(control.Name, StringComparison.OrdinalIgnoreCase))
                        NetMeterReading = (TextBox)control;
                }
                // Only the two inputs are hooked; Calculate fills NetMeterReading.
                if (PreDeliveryMeterReading != null)
                    PreDeliveryMeterReading.KeyUp += Txt_ValueChanged;

                if (PostDeliveryMeterReading != null)
                    PostDeliveryMeterReading.KeyUp += Txt_ValueChanged;


                // An initial calculation lets a reopened form with saved readings show its net
                // value.
                Calculate();
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        void Txt_ValueChanged(object sender, KeyEventArgs e)
        {
            Calculate();
        }

        protected void Calculate()
        {
            try
            {
                if (PreDeliveryMeterReading != null && !string.IsNullOrEmpty(PreDeliveryMeterReading.Text) 
                    && PostDeliveryMeterReading != null && !string.IsNullOrEmpty(PostDeliveryMeterReading.Text))
                {
                    // Example: post 1250.5 and pre 1000 give 250.50. The ##.00 format always shows
                    // two decimals but drops a leading zero, so 0.5 shows as .50.
                    NetMeterReading.Text = (Convert.ToDouble(PostDeliveryMeterReading.Text)
                            - Convert.ToDouble(PreDeliveryMeterReading.Text)).ToString("##.00");
                }
                // Reports the net box to the render control as changed on every call, including
                // calls where nothing was recalculated.
                xmlRenderControl.AddChanged(NetMeterReading);
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// The net checks run only when the base form is valid. An empty or negative net value
        /// fails, and zero passes.
        /// </summary>
        public override bool IsValid()
        {
            var isvalid = base.IsValid();

            if (isvalid)
            {
                if (string.IsNullOrEmpty(NetMeterReading.Text))
                {
                    ValidationError = "Net Meter Reading cannot be empty";
                    return false;
                }
                if (Convert.ToDouble(NetMeterReading.Text) < 0)
                {
                    ValidationError = "Net meter reading must be positive";
                    return false;
                }
            }
            return isvalid;
        }

        protected override void DoWork()
        {
            base.DoWork();
        }

        #region SelfPersistableDynamicFormWorkItem members
        
        public override void Save()
        {
            // The tank number becomes the work item's description before the form data is saved.
            DataAccess.SaveWorkItemData(PersistanceGuid, "WorkItems", 
                new[] { "WorkItemDescription".ToKeyValuePair(TankNumber.Text) });            
            
            base.Save();

            var dialogResult = ZenroLin.Mobile.Core.MessageBox.Show("More Tanks?", MessageBoxButtons.YesNo);
            if(dialogResult == DialogResult.Yes)
            {
                // On Yes, creates the next tank step from a fixed template under the same parent,
                // at OrderIndex one past the current work item. It then reloads and skips the
                // totals.
                Guid childTemplate = new Guid("A84FD423-CB30-4418-BBD4-B04FA2FEB778");
                var vehiclePreOpWorkItems = DataAccess.ExecuteScalarParams<int>("SELECT OrderIndex + 1 " 
                    + "FROM WorkItems WHERE WorkItemGuid = @WorkItemGuid",
                    new System.Data.SqlServerCe.SqlCeParameter("WorkItemGuid", WIController.Current.CurrentWorkItem.WorkItemGuid));
                WIController.Current.ExecuteAndReload(
                    DataAccess.CreateWorkItemsFromTemplate(childTemplate, false, vehiclePreOpWorkItems, ParentWorkItemGuid));
                return;
            }

            // On No, sums NetMeterReading over every TankLevels row whose work item shares this
            // parent.
            var netMR = DataAccess.ExecuteScalarParams<decimal>(@"
                select SUM(NetMeterReading) from TankLevels tl
	            INNER JOIN WorkItems wi
		            ON tl.WorkItemGuid = wi.WorkItemGuid
		            AND wi.ParentWorkItemGuid = @ParentWorkItemGuid", 
                new System.Data.SqlServerCe.SqlCeParameter("ParentWorkItemGuid", ParentWorkItemGuid));

            // Finds the customer visit document whose work item sits under the same parent.
            var documentID = DataAccess.ExecuteScalarParams<Guid>(@"
                select d.WorkItemGuid from CustomerVisitDocuments d
	            INNER JOIN WorkItems wi
		            ON d.WorkItemGuid = wi.WorkItemGuid
		            AND wi.ParentWorkItemGuid = @ParentWorkItemGuid", 
                new System.Data.SqlServerCe.SqlCeParameter("ParentWorkItemGuid", ParentWorkItemGuid));

            // Convert.ToInt32 rounds the total to the nearest integer with halves going to even,
            // so 250.5 stores 250. That value is written as both the amount and the delivered
            // quantity, and both rows are marked _OK.
            DataAccess.SaveWorkItemData(documentID, "CustomerVisitDocuments", 
                new[] { "DocumentStatusCode".ToKeyValuePair("_OK"), "Amount".ToKeyValuePair(Convert.ToInt32(netMR)), "QuantityDelivered".ToKeyValuePair(Convert.ToInt32(netMR)) });

            DataAccess.SaveWorkItemData(documentID, "CustomerVisitDocumentProducts", 
                new[] { "QuantityStatusCode".ToKeyValuePair("_OK"), "QuantityDelivered".ToKeyValuePair(Convert.ToInt32(netMR)) });

        }
        public override void Delete()
        {
        }

        #endregion
    }
}
