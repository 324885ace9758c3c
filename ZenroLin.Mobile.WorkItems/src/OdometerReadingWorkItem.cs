/*
 * Ties the odometer form to OdometerReadings and keeps all persistence on this work item's own
 * GUID. The VehicleRegNo field is read-only by default; the number comes from the route when
 * VehicleRegNoFromRoute is set and from the user otherwise. GetXMLDocument writes the read-only
 * flag into the form XML before rendering. Save writes an edited registration back to the route or
 * the user, and always calls the base save.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;

using ZenroLin.Mobile.Controls.Xml;

namespace ZenroLin.Mobile.WorkItems
{
    /// <summary>
    /// Gets an odometer reading from the user along with an optional reason if the odometer
    /// reading is too far off the last recorded.
    /// </summary>
    [WorkItemType(Shared.Enums.enumWorkItemTypes.OdometerReading)]
    public class OdometerReadingWorkItem : ScanLicenseDiskWorkItem
    {
        public const string OdometerReadingTableName = "OdometerReadings";

        public OdometerReadingWorkItem()
        {
            VehicleRegNoReadOnly = true;
            XmlForm = @"ZenroLin.Mobile.WorkItems.Odometer.OdometerReading_Reason.xml";
            TableName = OdometerReadingTableName;
        }

        /// <summary>
        /// Persists to this work item itself, not to a parent or root.
        /// </summary>
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                return WorkItemGuid;
            }
        }

        /// <summary>
        /// When true, which the constructor sets by default, Save does not write the registration
        /// number back.
        /// </summary>
        public bool VehicleRegNoReadOnly { get; set; }
        public bool VehicleRegNoFromRoute { get; set; }

        protected override System.Xml.XmlDocument GetXMLDocument()
        {
            System.Xml.XmlDocument xmlDoc = base.GetXMLDocument();
            System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//Control[@Name = 'VehicleRegNo']");
            if (node != null)
                ((System.Xml.XmlElement)node).SetAttribute("ReadOnly", VehicleRegNoReadOnly.ToString());

            return xmlDoc;
        }

        protected override void DoWork()
        {
            //If VehicleRegNoFromRoute is true, then assign from the root workitem, else from the user.
            if (VehicleRegNoFromRoute)
                OverrideValues["VehicleRegNo"] = GlobalData.CurrentUser.VehicleRegNo = DataAccess.ExecuteScalar<string>(QueryHelper.RouteVehicleRegNo_Select,
                    DataAccess.GetRootWorkItem(WorkItemGuid));
            else
                OverrideValues["VehicleRegNo"] = GlobalData.CurrentUser.VehicleRegNo;
            
            //the vehicle reg number from the routte is changable
            AddChanged("VehicleRegNo");

            base.DoWork();
        }

        /// <summary>
        /// Only an editable registration is saved back. Errors from that step are handled here so
        /// that they cannot skip base.Save.
        /// </summary>
        public override void Save()
        {
            try
            {
                if (VehicleRegNoReadOnly == false)
                {
                    //If VehicleRegNoFromRoute is true, then save into the root workitem, else into the user.
                    if (VehicleRegNoFromRoute)
                        DataAccess.ExecuteScalar<string>(QueryHelper.RouteVehicleRegNo_Update, DataAccess.GetRootWorkItem(WorkItemGuid), (System.Convert.ToString(xmlRenderControl.Values["VehicleRegNo"])));
                    else
                        GlobalData.CurrentUser.VehicleRegNo = (System.Convert.ToString(xmlRenderControl.Values["VehicleRegNo"]));
                }
            }
            catch (Exception ex)
            {
                Exceptions.ExceptionHandling.HandleException(ex);
            }
            finally
            {
                //make sure the save were called, even when above code crashes
                try { base.Save(); }
                catch(Exception ex2) { Exceptions.ExceptionHandling.HandleException(ex2); }
            }
        }

        /// <summary>
        /// Overridden with an empty body, so Delete performs no action for this work item.
        /// </summary>
        public override void Delete()
        {
        }
    }
}
