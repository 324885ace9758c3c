/*
 * Shows the spillage dynamic form, storing into the table named by SpillagesTableName, with the
 * vehicle registration forced to the current user's vehicle.
 */
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls.WorkItemControls;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.WorkItems;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.Spillage)]
    public class SpillageWorkItem : DynamicFormWorkItem
    {
        public const string XmlFormFile = "ZenroLin.Mobile.WorkItems.Spillage.Spillage.xml";
        public const string SpillagesTableName = "OdometerReadings";

        public SpillageWorkItem()
        {
            XmlForm = XmlFormFile;
            TableName = SpillagesTableName;           
        }

        protected override void DoWork()
        {
            //override the vehicle regno with the users regno
            if (OverrideValues.ContainsKey("VehicleRegNo"))
            {
                // The override is set before base.DoWork so the form runs with the user's
                // registration; the branch replaces an existing entry or adds a new one.
                OverrideValues["VehicleRegNo"] = GlobalData.CurrentUser.VehicleRegNo;
            }
            else
            {
                OverrideValues.Add("VehicleRegNo", GlobalData.CurrentUser.VehicleRegNo);
            }
            base.DoWork();
        }      
    }
}
