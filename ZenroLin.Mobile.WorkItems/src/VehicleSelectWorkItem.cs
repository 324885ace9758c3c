/*
 * After the user picks a vehicle type, Save rebuilds the inspection work items under this work
 * item. Existing children are flagged deleted. New ones are then created from the type's
 * inspection template, using a condition map that is true only for the chosen type. If the type
 * has an image, that value is written into the matching properties of the new tree. Nothing is
 * rebuilt when the chosen type equals SkipCreationVehicleTypeID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.VehicleSelect)]
    public class VehicleSelectWorkItem : DynamicFormWorkItem
    {
        // By default create vehcile type that has been selected, however if we are auto detecting, only create when we select
        // a different vehicle type from what is in the stocknotes...
        public int? SkipCreationVehicleTypeID { get; set; }

        public VehicleSelectWorkItem()
        {
            this.XmlForm = "ZenroLin.Mobile.WorkItems.VehicleInspection.VehicleSelectWorkItem.xml";
        }

        public override void Save()
        {
            var vehicleTypeID = Convert.ToInt32(xmlRenderControl.Values["VehicleType"]);
            // With SkipCreationVehicleTypeID null, the rebuild always runs; with it set to 3,
            // choosing type 3 saves nothing, while choosing 5 rebuilds.
            if (SkipCreationVehicleTypeID != vehicleTypeID || SkipCreationVehicleTypeID == null)
            {
                // NOTE: WE NEVER DELETE THESE ROWS, JUST SET TO DELETED = 1. THEREFORE TO AVOID NEW ITEMS BEING CREATED WITH SAME
                // WORKITEMGUIDS AS WE CAME BACK INTO INSPECT VEHICLE AGAIN FROM VEHICLE RECOVERY ETC, WE MUST FIRST UPDATE 
                // ALL EXISTING INSPECTION WORKITEM(S) TO DELETED = 1, WHILE STILL USING ORIGINAL WORKITEMGUIDS AND THEN NEW
                // ONES ARE ADDED WITH DELETED = 0.
                DataAccess.ExecuteNonQuery(
                    String.Format(
                        QueryHelper.WorkItems_UpdateDeleted_ByParentWorkItemGuid,
                        this.WorkItemGuid));

                // A single row's columns are read by position, following the SELECT order: index 2
                // is VehicleImage and index 3 is the template guid.
                var result = DataAccess.ExecuteObjectArray(
                    string.Format(
                        @"SELECT VehicleTypeID, VehicleTypeName, VehicleImage, InspectionWorkItemTemplateGuid FROM [VehicleTypes]
                                                       WHERE vehicleTypeID = {0}", vehicleTypeID));

                var vehicleImage = Convert.ToString(result[2]);
                // A null or DBNull template gives Guid.Empty, which skips both the creation and
                // the image step, although the children were already flagged deleted.
                var WorkItemTemplateGuid = result[3] == DBNull.Value || result[3] == null
                    ? Guid.Empty
                    : new Guid(result[3].ToString());
                if (WorkItemTemplateGuid != Guid.Empty)
                {
                    // Keys are every VehicleTypeID as text, with true only for the chosen type;
                    // for types 1, 2 and 3 with 2 chosen, the map is {"1":false, "2":true,
                    // "3":false}. Dictionary.Add throws if an ID repeats.
                    var conditions = new Dictionary<string, bool>();
                    // set current vehicle type conditional on each iteration of workitem template..
                    DataAccess.ExecuteObjectArrayList("SELECT VehicleTypeID, VehicleTypeName, VehicleImage, InspectionWorkItemTemplateGuid FROM [VehicleTypes]")
                        .ForEach(d => conditions.Add(d[0].ToString(), (Convert.ToInt32(d[0]) == vehicleTypeID))); // set current vehicle type to true ..  

                    // create workitem for every condition ...
                    var templateWorkItemGuids = DataAccess.CreateWorkItemsFromTemplate(
                        WorkItemTemplateGuid,
                        false,
                        orderIndex: 50000,
                        parentWorkItemGuid: WorkItemGuid,
                        conditions: conditions);
                    // Creating nothing is treated as a configuration error and thrown; by then the
                    // earlier deleted flags are already written.
                    if (templateWorkItemGuids.Length == 0)
                    {
                        // In this case any of the Vehicle types previously configured template actions are out of whack
                        // EG (either SyncDirection incorrect or OnEvent filters don't align to Miner setting)
                        throw new Exception(String.Format(@"The Vehicle Inspection Template is missing '{0}'. Ensure the sync direction and event is correctly configured and the template exists.", WorkItemTemplateGuid));
                    }
                    // An empty image value leaves the created work items' properties unchanged.
                    if (!String.IsNullOrEmpty(vehicleImage))
                    {
                        // Image
                        var workItemGuids = DataAccess.GetWorkitemTree(WorkItemGuid);
                        // The tree's guids become a quoted SQL list such as 'a','b' for the
                        // property lookup.
                        if (workItemGuids.Length > 0)
                        {
                            var wiPhotos = DataAccess.ExecuteObjectArrayList(
                                string.Format(
                                    QueryHelper.VehicleInspectionImageWorkItemPropertiesSelectByWorkItemGuids,
                                    "'" + string.Join("','", workItemGuids.Select(t => t.ToString()).ToArray()) + "'",
                                    Convert.ToString(24)));
                            // The update runs only when matching properties exist; each row's
                            // first column goes into the quoted list passed to
                            // WorkItemPropertiesUpdateMany.
                            if (wiPhotos.Count > 0)
                            {
                                DataAccess.ExecuteNonQuery(
                                    string.Format(
                                        QueryHelper.WorkItemPropertiesUpdateMany,
                                        vehicleImage,
                                        "'" + string.Join("','", wiPhotos.Select(t => t[0].ToString()).ToArray()) +
                                        "'"));
                            }
                        }
                    }
                }
            }
        }
    }
}
