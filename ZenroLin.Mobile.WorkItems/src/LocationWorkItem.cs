/*
 * Takes a position reading from the shared GPSUtil instance when the work item runs and stores it
 * in the local Locations table. DoWork opens the GPS when config allows it, cancels the item when
 * neither the GPS nor cell-based location can be used, and copies the current fix into private
 * fields. Save writes those fields, together with the work item's status, system type, notify flag
 * and Data, as one row per WorkItemGuid. Save depends on DoWork having run on the same instance
 * first; otherwise it writes zero coordinates and the current time. Delete removes that row.
 */
using System;
using ZenroLin.Mobile.Core;
using Fenriria.Shared.Core;
using ZenroLin.Mobile.Devices.GPS;
using System.Data.SqlServerCe;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Exceptions;

namespace ZenroLin.Mobile.WorkItems
{
    /// <summary>
    /// This workitem gets the current position of the GPS and saves it.
    /// </summary>
    [WorkItemType(enumWorkItemTypes.Location)]
    public class LocationWorkItem : WorkItemBase
    {
        #region Private

        /// <summary>
        /// Longitude and latitude start at zero and keep that value if DoWork returns early or
        /// throws before assigning them. Save writes them as they are.
        /// </summary>
        private double longitude;
        private double latitude;
        /// <summary>
        /// Left at default(DateTime) until DoWork assigns it. Save checks for that default and
        /// replaces it.
        /// </summary>
        private DateTime locationDate;
        /// <summary>
        /// Holds the GPS Triangulated flag and is saved as the Triangulated column.
        /// </summary>
        private bool byCell;
        private string cellTowerID;
        private int cellSignalLevel;
        private float speedKmph;
        private float heading;
        private float altitude;
        private int satellites;

        #endregion

        #region WorkItemBase Overrides

        /// <summary>
        /// Either perform the work or do any preliminary work if needed.
        /// </summary>
        protected override void DoWork()
        {
            // Any exception from opening or reading the GPS is logged and swallowed. Cancel is not
            // set in that case, so the item goes on with whatever fields were assigned before the
            // failure.
            try
            {
                // The GPS is opened only if it is enabled in config and not already open.
                if (AppConfig.GPSEnabled && !ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.IsOpen)
                {
                    // A failed Open goes to the catch below. The availability check that follows
                    // is then never reached.
                    ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Open();
                }

                // With no open GPS and cell-based location disabled, no position can be taken, so
                // the item is cancelled.
                if (!ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.IsOpen && !AppConfig.CellBasedLocationEnabled)
                {
                    // The item is cancelled before any field is read, so all fields keep their
                    // defaults.
                    Cancel = true;
                    return;
                }

                // The fix values are captured here and written later by Save. The cell, speed,
                // heading, altitude and satellite values are re-read from the live GPS at save
                // time rather than taken from these fields.
                ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Ensure();
                // The readings are taken one property at a time from GPSUtil.Current, each right
                // after Ensure.
                longitude = ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Longitude;
                latitude = ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Latitude;
                locationDate = ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.LocationDate;
                byCell = ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Triangulated;
                cellTowerID = ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.CellTowerID;
                cellSignalLevel = ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.CellSignalLevel;
                speedKmph = ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.SpeedKmph;
                heading = ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Heading;
                altitude = ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Altitude;
                satellites = ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Satelites;
            }
            catch (System.Exception ex)
            {
                // Only logging happens here. DoWork never rethrows, so callers cannot tell a
                // failed reading from a successful one.
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// The existence check counts rows by WorkItemGuid, so calling Save more than once for the
        /// same item updates a single row and does not add duplicates.
        /// </summary>
        public override void Save()
        {
            // Both branches send the same values, except that the insert also sets a new
            // LocationGuid and the current user's UserGuid.
            try
            {
                // A default DateTime (year 1) means no fix time was captured. The current UTC time
                // is used instead.
                if (locationDate.Year == 1 || locationDate == DateTime.MinValue)
                {
                    // LocationDate is later written as text in "yyyy/MM/dd HH:mm:ss" form, which
                    // drops fractions of a second and has no time-zone marker.
                    locationDate = DateTimeUtil.DateTimeUtcNow;
                }

                // Save upserts: it updates the existing Locations row for this work item, or
                // inserts one when none exists.
                if ((int)DataAccess.ExecuteScalar(string.Format("SELECT count(*) FROM Locations WHERE WorkItemGuid = '{0}'", WorkItemGuid)) > 0)
                {
                    //Update
                    DataAccess.ExecuteNonQueryParams(QueryHelper.LocationSave_Update,
                                 new SqlCeParameter("Longitude", longitude),
                                 new SqlCeParameter("Latitude", latitude),
                                 new SqlCeParameter("LocationDate", locationDate.ToString("yyyy/MM/dd HH:mm:ss")),
                                 new SqlCeParameter("Triangulated", byCell),
                                 new SqlCeParameter("WorkItemStatusID", (int)WorkItemStatus),
                                 new SqlCeParameter("NotifiedOnStatusChanged", NotifyOnStatusChanged),
                                 new SqlCeParameter("WorkItemSystemTypeID", (int)WorkItemSystemType),
                                 new SqlCeParameter("CellTowerID", ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.CellTowerID),
                                 new SqlCeParameter("CellSignalLevel", ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.CellSignalLevel),
                                 new SqlCeParameter("SpeedKmph", ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.SpeedKmph),
                                 new SqlCeParameter("Heading", ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Heading),
                                 new SqlCeParameter("Altitude", ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Altitude),
                                 new SqlCeParameter("Satelites", ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Satelites),
                                 new SqlCeParameter("Data", Data),
                                 new SqlCeParameter("WorkItemGuid", WorkItemGuid));
                }
                else
                {
                    //Insert
                    DataAccess.ExecuteNonQueryParams(QueryHelper.LocationSave_Insert,
                                             new SqlCeParameter("LocationGuid", Guid.NewGuid()),
                                             new SqlCeParameter("WorkItemGuid", WorkItemGuid),
                                             new SqlCeParameter("UserGuid", GlobalData.CurrentUser.UserGuid),
                                             new SqlCeParameter("Longitude", longitude),
                                             new SqlCeParameter("Latitude", latitude),
                                             new SqlCeParameter("LocationDate", locationDate.ToString("yyyy/MM/dd HH:mm:ss")),
                                             new SqlCeParameter("Triangulated", byCell),
                                             new SqlCeParameter("WorkItemStatusID", (int)WorkItemStatus),
                                             new SqlCeParameter("NotifiedOnStatusChanged", NotifyOnStatusChanged),
                                             new SqlCeParameter("WorkItemSystemTypeID", (int)WorkItemSystemType),
                                             new SqlCeParameter("CellTowerID", ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.CellTowerID),
                                             new SqlCeParameter("CellSignalLevel", ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.CellSignalLevel),
                                             new SqlCeParameter("SpeedKmph", ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.SpeedKmph),
                                             new SqlCeParameter("Heading", ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Heading),
                                             new SqlCeParameter("Altitude", ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Altitude),
                                             new SqlCeParameter("Satelites", ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Satelites),
                                             new SqlCeParameter("Data", Data));
                }
            }
            catch (System.Exception ex)
            {
                // The full exception text is shown to the user, then logged. Save does not
                // rethrow, so the caller sees no failure.
                MessageBox.Show("Save Failed: " + ex + ". Please recomplete the form and try again.");
                ExceptionHandling.HandleException(ex);
            }

        }
        /// <summary>
        /// Only the stored row is targeted. The captured values stay on the instance, so a later
        /// Save on it would write them again.
        /// </summary>
        public override void Delete()
        {
            // This deletes Locations rows keyed by LocationGuid using this WorkItemGuid.
            QueryHelper.DeleteWorkItemData("Locations", "LocationGuid", WorkItemGuid);
        }

        #endregion
    }
}
