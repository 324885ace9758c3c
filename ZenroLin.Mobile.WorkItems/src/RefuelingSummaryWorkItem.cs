/*
 * Drives the refuelling summary form at the start and end of a run, choosing the XML by
 * WorkItemSystemType. BeforeDialog finds the meter text boxes by name and prefills them. At start
 * it uses the highest recorded closing reading; at end it uses the lowest opening and highest
 * closing reading among refuellings under the root work item. Calculate recomputes the net reading
 * on each key-up and focus loss. At start it shows a reason field when the readings differ, and it
 * copies the net value into Litres. Saving at start creates a route number for the root work item
 * if none exists.
 */
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;
using System;
using ZenroLin.Mobile.Style;
using System.Windows.Forms;
using System.Xml;
using ZenroLin.Shared.Core;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using System.Linq;
using System.Data.SqlServerCe;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.RefuelingSummary)]
    public class RefuelingSummaryWorkItem : SelfPersistableDynamicFormWorkItem
    {
        #region Properties

        /// <summary>
        /// These fields are found by name in BeforeDialog and stay null when the form lacks that
        /// control; Calculate checks the ones it relies on.
        /// </summary>
        TextBox txtOpeningMeterReading;
        TextBox txtClosingMeterReading;
        TextBox txtNettMeterReading;
		TextBox txtLitres;
		TextBox txtValidationReason;
		Label txtValidationReason_Label;
		#endregion

		#region Constructor
		public RefuelingSummaryWorkItem()
        {
            SelfPersist = true;

            // Default form; GetXMLDocument replaces it based on WorkItemSystemType before the form
            // is built.
            this.XmlForm = "ZenroLin.Mobile.WorkItems.Refuel.RefuelingSummaryStart.xml";
        }
        #endregion

        #region GetXMLDocument
        protected override XmlDocument GetXMLDocument()
        {
            if (WorkItemSystemType == enumWorkItemSystemTypes.RefuelingSummaryStart)
                this.XmlForm = "ZenroLin.Mobile.WorkItems.Refuel.RefuelingSummaryStart.xml";
            else
                this.XmlForm = "ZenroLin.Mobile.WorkItems.Refuel.RefuelingSummaryEnd.xml";

            // Lookup view name per user; a user named driver1 gives FuelVendor_driver1.
            string FuelVendorViewName = "FuelVendor_{UserName}".Replace("{UserName}", GlobalData.CurrentUser.UserName);

            XmlDocument xmlDoc = base.GetXMLDocument();

            // If the form has an NA control, its placement depends on the fuel vendor lookup. When
            // that lookup has any items, the form is reduced to just the NA control
            // (XmlElement.RemoveAll also drops the Form attributes). Otherwise the NA control is
            // removed and the rest is kept.
            XmlNode ctrlNA = xmlDoc.SelectSingleNode("/Form/Control[@Name='NA']");
            if (ctrlNA != null)
            {
                XmlNode frmTag = xmlDoc.SelectSingleNode("/Form");

                if (DataAccess.ExecuteScalar<int>(QueryHelper.LookupItems_Select_Count.FormatString(FuelVendorViewName)) > 0)
                {
                    frmTag.RemoveAll();
                    frmTag.AppendChild(ctrlNA);
                }
                else
                    frmTag.RemoveChild(ctrlNA);
            }


            return xmlDoc;
        }
        #endregion

        #region BeforeDialog
        public override void BeforeDialog()
        {
            base.BeforeDialog();

            try
            {
                // Names are matched case-insensitively. The direct casts throw if a matched
                // control has another type, which the outer handler reports. ValidationReason uses
                // as, so it is left null instead.
                foreach (Control ctrl in xmlRenderControl.Controls)
                {
                    if ("PreMeterReading".Equals(ctrl.Name, StringComparison.OrdinalIgnoreCase))
                        txtOpeningMeterReading = (TextBox)ctrl;
                    else if ("PostMeterReading".Equals(ctrl.Name, StringComparison.OrdinalIgnoreCase))
                        txtClosingMeterReading = (TextBox)ctrl;
                    else if ("NetMeterReading".Equals(ctrl.Name, StringComparison.OrdinalIgnoreCase))
                        txtNettMeterReading = (TextBox)ctrl;
                    else if ("ValidationReason".Equals(ctrl.Name, StringComparison.OrdinalIgnoreCase))
                        txtValidationReason = ctrl as TextBox;
                    else if ("ValidationReason_Label".Equals(ctrl.Name, StringComparison.OrdinalIgnoreCase))
                        txtValidationReason_Label = (Label)ctrl;
                    else if ("Litres".Equals(ctrl.Name, StringComparison.OrdinalIgnoreCase))
                        txtLitres = (TextBox)ctrl;
                }

                if (txtOpeningMeterReading != null)
                {
                    // The net reading is recomputed on each key release and again when the field
                    // loses focus.
                    txtOpeningMeterReading.KeyUp += new KeyEventHandler(txt_ValueChanged);
                    txtOpeningMeterReading.LostFocus += new EventHandler(txt_LostFocus);
                }

                if (txtClosingMeterReading != null)
                {
                    txtClosingMeterReading.KeyUp += new KeyEventHandler(txt_ValueChanged);
                    txtClosingMeterReading.LostFocus += new EventHandler(txt_LostFocus);
                }


                if (txtOpeningMeterReading != null && txtClosingMeterReading != null)
                {
                    // Prefill happens only when the opening reading is empty, so an opening value
                    // already on the form is kept.
                    if (string.IsNullOrEmpty(txtOpeningMeterReading.Text))
                    {
                        //Auto populate values below 
                        try
                        {
                            if (WorkItemSystemType == enumWorkItemSystemTypes.RefuelingSummaryStart)
                            {
                                // The maximum is taken over every Refuelings row with no filter.
                                // Both boxes get it, so the net starts at zero; with no rows, both
                                // are set to "0".
                                double? MaxPostMeterReading = DataAccess.ExecuteScalar<double?>("select max(PostMeterReading) from Refuelings");

                                if (MaxPostMeterReading.HasValue)
                                {
                                    txtOpeningMeterReading.Text = MaxPostMeterReading.Value.ToString();
                                    txtClosingMeterReading.Text = MaxPostMeterReading.Value.ToString();
                                }
                                else
                                {
                                    txtClosingMeterReading.Text = "0";
                                    txtOpeningMeterReading.Text = "0";
                                }
                            }
                            else if (WorkItemSystemType == enumWorkItemSystemTypes.RefuelingSummaryEnd)
                            {
                                // End readings cover only refuellings whose work item is a direct
                                // child of the root. For example, rows 100→150 and 150→230 give an
                                // opening of 100 and a closing of 230, and Calculate then shows
                                // 130.00.
                                Guid RootWorkItemGuid = DataAccess.GetRootWorkItem(this.WorkItemGuid);

                                double? preMeterReading = DataAccess.ExecuteScalar<double?>("select min(r.PreMeterReading) from Refuelings r inner join workitems wi on wi.WorkItemGuid = r.WorkItemGuid where wi.ParentWorkItemGuid = '{0}'", RootWorkItemGuid);

                                if (preMeterReading.HasValue)
                                    txtOpeningMeterReading.Text = preMeterReading.Value.ToString();

                                double? postMeterReading = DataAccess.ExecuteScalar<double?>("select max(r.PostMeterReading) from Refuelings r inner join workitems wi on wi.WorkItemGuid = r.WorkItemGuid where wi.ParentWorkItemGuid = '{0}'", RootWorkItemGuid);

                                if (postMeterReading.HasValue)
                                    txtClosingMeterReading.Text = postMeterReading.Value.ToString();

                            }

                            // Registers the prefilled boxes with the render control as changed.
                            this.xmlRenderControl.AddChanged(txtOpeningMeterReading);
                            this.xmlRenderControl.AddChanged(txtNettMeterReading);
                            this.xmlRenderControl.AddChanged(txtClosingMeterReading);
                        }
                        catch (Exception)
                        { }
                    }
                }

                Calculate();
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        void txt_LostFocus(object sender, EventArgs e)
        {
            Calculate();
        }

        void txt_ValueChanged(object sender, KeyEventArgs e)
        {
            Calculate();
        }

        protected void Calculate()
        {
            try
            {
                if (txtOpeningMeterReading != null && txtClosingMeterReading != null && !string.IsNullOrEmpty(txtOpeningMeterReading.Text) && !string.IsNullOrEmpty(txtClosingMeterReading.Text))
                {
                    double Difference = Convert.ToDouble(txtClosingMeterReading.Text) - Convert.ToDouble(txtOpeningMeterReading.Text);
                    txtNettMeterReading.Text = Difference.ToString("##.00");

                    if (WorkItemSystemType == enumWorkItemSystemTypes.RefuelingSummaryStart)
                    {
                        // At start, any non-zero difference shows the reason box and its label,
                        // asking why the readings differ; a zero difference hides them.
                        if (Difference != 0)
                        {
                            txtValidationReason.Visible = true;

                            if (txtValidationReason_Label != null)
                                txtValidationReason_Label.Visible = true;
                        }
                        else
                        {
                            txtValidationReason.Visible = false;

                            if (txtValidationReason_Label != null)
                                txtValidationReason_Label.Visible = false;
                        }
                    }
                }


                // Litres follows the net reading. With no Litres box, the value is written
                // straight into the render control's Values. A hidden box gets the net text. A
                // visible box is left for the user to fill in.
                if (txtNettMeterReading != null)
                {
                    xmlRenderControl.AddChanged(txtNettMeterReading);
                    if (txtLitres == null)
                    {
                        xmlRenderControl.Values["Litres"] = txtNettMeterReading.Text;
                        xmlRenderControl.AddChanged("Litres");
                    }
                    else if (!txtLitres.Visible)
                    {
                        txtLitres.Text = txtNettMeterReading.Text;
                        xmlRenderControl.AddChanged(txtLitres);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        public override void Save()
        {
            // Base save runs first; the route handling below applies only to the start form.
            base.Save();

            if (WorkItemSystemType == enumWorkItemSystemTypes.RefuelingSummaryStart)
            {
                // Looks up any route number already stored for the root work item, so one is
                // created only once per root.
                string RouteNumber = DataAccess.ExecuteScalar<string>(QueryHelper.RouteNumber_Select, WIController.Current.RootWorkItemGuid);

                if (string.IsNullOrEmpty(RouteNumber))
                {
                    // The new route number is a timestamp to the minute followed by a hyphen and
                    // the user name. It is saved in Routes with the user and the current time.
                    RouteNumber = DateTime.Now.ToString("yyyMMdd_HHmm") + "-" + GlobalData.CurrentUser.UserName;
                    DataAccess.SaveWorkItemData(WIController.Current.RootWorkItemGuid, "Routes",
                        "RouteNumber".ToKeyValuePair(RouteNumber),
                        "UserGuid".ToKeyValuePair(GlobalData.CurrentUser.UserGuid),
                        "RouteDate".ToKeyValuePair(DateTime.Now)
                    );

                    string workItemDescription = DataAccess.ExecuteScalar<string>(QueryHelper.WorkItem_Select_WorkItemTitle.FormatString(WIController.Current.RootWorkItemGuid));

                    // The root work item is renamed to the route number only while it still has
                    // one of these default titles, compared case-insensitively.
                    if ("New Route".Equals(workItemDescription, StringComparison.OrdinalIgnoreCase)
                        || "New Shift".Equals(workItemDescription, StringComparison.OrdinalIgnoreCase))
                    {
                        DataAccess.SaveWorkItemData(WIController.Current.RootWorkItemGuid, "WorkItems", "WorkItemDescription".ToKeyValuePair(RouteNumber));
                    }
                }
            }
        }

        #endregion
    }
}
