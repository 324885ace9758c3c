/*
 * Runs a breakdown form defined in an embedded XML resource and saves it to the Breakdowns table.
 * Before the form runs, the VehicleRegNo field is forced to the current user's registration
 * number.
 */
using System.Windows.Forms;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.Breakdown)]
    public class BreakdownWorkItem : DynamicFormWorkItem
    {
        public const string XmlFormFile = @"ZenroLin.Mobile.WorkItems.Breakdown.Breakdown.xml";
        public const string BreakdownsTableName = "Breakdowns";

        public BreakdownWorkItem()
        {
            XmlForm = XmlFormFile;
            TableName = BreakdownsTableName;
        }

        protected override void DoWork()
        {
            const string VehicleRegNoKey = "VehicleRegNo";
            // Sets the key whether or not it already exists. Any earlier override is replaced, so
            // the form always opens with the signed-in user's vehicle.
            if (OverrideValues.ContainsKey(VehicleRegNoKey))
                OverrideValues[VehicleRegNoKey] = GlobalData.CurrentUser.VehicleRegNo;
            else
                OverrideValues.Add(VehicleRegNoKey, GlobalData.CurrentUser.VehicleRegNo);

            base.DoWork();
        }
    }
}
