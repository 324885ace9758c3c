/*
 * Shows a vehicle registration form prefilled with the current user's vehicle and repeats it until
 * the entry is settled. If the user changes the registration to another value and confirms that it
 * is not the scheduled vehicle, the item is saved, rejected and cancelled, and the user is told to
 * see a supervisor. Declining the prompt shows the form again, and an unchanged or matching
 * registration ends the loop after one pass.
 */
using System;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls.WorkItemControls;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.WorkItems;
using ZenroLin.Shared.Enums;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.VehicleRegistrationValidation)]
    public class VehicleRegistrationValidation : DynamicFormWorkItem
    {
        public const string XmlFormFile = "ZenroLin.Mobile.WorkItems.VehicleRegistrationValidation.VehicleRegistrationValidation.xml";
        public const string BreakdownsTableName = "OdometerReadings";

        public VehicleRegistrationValidation()
        {
            XmlForm = XmlFormFile;
            TableName = BreakdownsTableName;           
        }

        protected override void DoWork()
        {
            //override the vehicle regno with the users regno
            if (OverrideValues.ContainsKey("VehicleRegNo"))
            {
                OverrideValues["VehicleRegNo"] = GlobalData.CurrentUser.VehicleRegNo;
            }
            else
            {
                OverrideValues.Add("VehicleRegNo", GlobalData.CurrentUser.VehicleRegNo);
            }
            // continue in a do-while jumps to the condition, which stays true, so the form is
            // shown again; the break below ends the loop in every other case.
            bool loop = true;
            do
            {
                base.DoWork();
                if (xmlRenderControl.ChangedNames.Contains("VehicleRegNo") == true)
                {
                    
                    // Ordinal comparison: for a user's "ABC123", an entry of "abc123" also counts
                    // as different and triggers the prompt.
                    if (xmlRenderControl.Values["VehicleRegNo"].ToString() != GlobalData.CurrentUser.VehicleRegNo  )
                    {
                        DialogResult rs = MessageBox.Show("Are you sure its not the Scheduled Vechile?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2);

                        if (rs == DialogResult.Yes)
                        {
                            // Save runs before Reject(false), so the entered values are saved
                            // before the item is rejected and cancelled.
                            Save();
                            Reject(false);
                            Cancel = true;
                            MessageBox.Show("See Supervisor!");
                        }
                        else
                        {
                            continue;
                        }
                        
                    }
                }
                break;
            } while (loop);
         
        }
    }
}
