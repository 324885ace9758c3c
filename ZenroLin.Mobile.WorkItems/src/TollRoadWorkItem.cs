/*
 * Shows the toll road XML form and stores it in TollRoads, with VehicleRegNo always set to the
 * current user's vehicle registration before the form runs.
 */
using System.Windows.Forms;

using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.TollRoad)]
    public class TollRoadWorkItem : DynamicFormWorkItem
    {
        public const string XmlFormFile = "ZenroLin.Mobile.WorkItems.TollRoad.TollRoad.xml";
        public const string TollRoadsTableName = "TollRoads";

        public TollRoadWorkItem()
        {
            XmlForm = XmlFormFile;
            TableName = TollRoadsTableName;
        }

        /// <summary>
        /// Any VehicleRegNo already in the override values is replaced, so the form always shows
        /// the user's own vehicle.
        /// </summary>
        protected override void DoWork()
        {
            if (OverrideValues.ContainsKey("VehicleRegNo"))
            {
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
