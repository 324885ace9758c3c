/*
 * Runs a rest break form from an embedded XML resource and stores it in the OdometerReadings
 * table. Before the form runs, VehicleRegNo is overridden with the current user's registration
 * number.
 */
using System.Windows.Forms;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;


namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.RestBreak)]
    public class RestBreakWorkItem : DynamicFormWorkItem
    {
        public const string XmlFormFile = @"ZenroLin.Mobile.WorkItems.RestBreak.RestBreak.xml";
        public const string RestBreaksTableName = "OdometerReadings";

        public RestBreakWorkItem()
        {
            XmlForm = XmlFormFile;
            TableName = RestBreaksTableName;
        }

        protected override void DoWork()
        {
            const string VehicleRegNoKey = "VehicleRegNo";
            // Adds or replaces the override, so any value set earlier is always discarded in
            // favour of the user's current vehicle.
            if (OverrideValues.ContainsKey(VehicleRegNoKey))
                OverrideValues[VehicleRegNoKey] = GlobalData.CurrentUser.VehicleRegNo;
            else
                OverrideValues.Add(VehicleRegNoKey, GlobalData.CurrentUser.VehicleRegNo);

            base.DoWork();
        }
    }
}
