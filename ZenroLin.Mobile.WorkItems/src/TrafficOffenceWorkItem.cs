/*
 * Shows the traffic offence dynamic form, storing into the TrafficOffences table, with the vehicle
 * registration forced to the current user's vehicle before the base work runs.
 */
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls.WorkItemControls;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.WorkItems;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.TrafficOffence)]
    public class TrafficOffenceWorkItem : DynamicFormWorkItem
    {
        public const string XmlFormFile = "ZenroLin.Mobile.WorkItems.TrafficOffence.TrafficOffence.xml";
        public const string TrafficOffencesTableName = "TrafficOffences";

        public TrafficOffenceWorkItem()
        {
            XmlForm = XmlFormFile;
            TableName = TrafficOffencesTableName;           
        }

        protected override void DoWork()
        {
            //override the vehicle regno with the users regno
            if (OverrideValues.ContainsKey("VehicleRegNo"))
            {
                // Set before base.DoWork so the form runs with the user's registration; the branch
                // replaces an existing entry or adds a new one, so the key is present once.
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
