/*
 * Shows the traffic accident XML form and stores it in TrafficAccidents. VehicleRegNo is set to
 * the current user's vehicle registration before the base runs the form.
 */
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.TrafficAccident)]
    public class TrafficAccidentWorkItem : DynamicFormWorkItem
    {
        public const string XmlFormFile = "ZenroLin.Mobile.WorkItems.TrafficAccident.TrafficAccident.xml";
        public const string TrafficAccidentsTableName = "TrafficAccidents";

        public TrafficAccidentWorkItem()
        {
            XmlForm = XmlFormFile;
            TableName = TrafficAccidentsTableName;
        }

        /// <summary>
        /// An existing VehicleRegNo override is replaced rather than added again, which would throw
        /// on the duplicate key.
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
