/*
 * Wraps one Gps device as a lazily created, shared instance that supplies the latest position and
 * keeps a GPS-measured distance total in the local SQL Server CE database. Callers get snapshots
 * through GetGPSLocationData, which opens the device and calls Ensure. Ensure refreshes the cached
 * fix by polling the device, optionally behind a search form, and can fall back to a cell-tower
 * position. Device LocationChanged events move an anchor point, add each hop of at least
 * DistanceTick to Distance and write the total to a DistanceTrackers row keyed by a start odometer
 * reading guid. ResetDistance closes that row with a stop reading whose guid starts the next
 * cycle, and FlushDistance writes the current total without closing it.
 */
using System;
using System.Collections.Generic;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Devices.Network;
using Microsoft.WindowsMobile.Samples.Location;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using ZenroLin.Shared;


namespace ZenroLin.Mobile.Devices.GPS
{
    /// <summary>
    /// Holds the cached fix fields, which Ensure, the device event handler and the distance methods
    /// write and GetGPSLocationData reads. The private constructor means the only instance is the
    /// one Current creates.
    /// </summary>
    public class GPSUtil : IDisposable
    {
        #region Declarations

        /// <summary>
        /// 250 meter tick
        /// </summary>
        public const int DistanceTick = 250;

        /// <summary>
        /// Serializes the lazy creation in Current, so concurrent first calls create and open only
        /// one instance.
        /// </summary>
        private static readonly object lockObject = new object();
        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
        public DateTime LocationDate { get; private set; }
        public bool Triangulated { get; private set; }
        public string CellTowerID { get; private set; }
        public int CellSignalLevel { get; private set; }
        public float SpeedKmph { get; private set; }
        public float Heading { get; private set; }
        public float Altitude { get; private set; }
        public int Satelites { get; private set; }
        /// <summary>
        /// Running distance total for the current odometer cycle. It grows only in steps of at
        /// least DistanceTick and is written as a whole to GPSDistanceTraveled. ResetDistance sets
        /// it back to zero, and InitializeDistance can restore it from the database.
        /// </summary>
        public double Distance { get; set; }
        /// <summary>
        /// Backing delegate for LocationChanged. gps_LocationChanged invokes it for every event
        /// that has a position, before any distance tracking.
        /// </summary>
        private LocationChangedEventHandler locationChanged;

        /// <summary>
        /// The synchronized accessors lock on this instance, so subscribers can be added and
        /// removed from several threads without losing a handler.
        /// </summary>
        public event LocationChangedEventHandler LocationChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { locationChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { locationChanged -= value; }
        }

        private bool locationValid = false;
        /// <summary>
        /// Reading this property can clear the stored flag. Once the fix is older than the
        /// configured cycle, it stays invalid until Ensure records a new fix.
        /// </summary>
        public bool LocationValid 
        {
            get
            {
                if (locationValid)
                {
                    // LocationDate is compared with UtcNow, so it must hold a UTC time. Example:
                    // with MinGPSCycleMins at 5 and a fix stamped 10:00 UTC, a read at 10:05
                    // returns false.
                    if ((DateTime.UtcNow - this.LocationDate).TotalMinutes >= AppConfig.MinGPSCycleMins)
                    {
                        locationValid = false;
                    }
                }
                return locationValid;
            }
        }

        #endregion


        /// <summary>
        /// Returns a copy of the shared fix, refreshed through Ensure first, so callers get a
        /// detached snapshot. If GPS is disabled or could not be opened and cell-based location is
        /// off, it returns an unfilled object whose LocationValid is false. Only
        /// GPSNotFoundException is handled here; any other exception reaches the caller.
        /// </summary>
        public static GPSLocationData GetGPSLocationData()
        {
            GPSLocationData data = new GPSLocationData();
            try
            {
                // Reopens the device after a Close or failure left it shut. The first access to
                // Current has already opened it once.
                if (AppConfig.GPSEnabled && !Current.IsOpen)
                {
                    Current.Open();
                }

                // Cell-based location lets Ensure produce a fix even when the device is not open.
                if ((AppConfig.GPSEnabled && Current.IsOpen) || AppConfig.CellBasedLocationEnabled)
                {
                    Current.Ensure();
                    data.Longitude = Current.Longitude;
                    data.Latitude = Current.Latitude;
                    data.LocationDate = Current.LocationDate;
                    data.Triangulated = Current.Triangulated;
                    data.CellTowerID = Current.CellTowerID;
                    data.CellSignalLevel = Current.CellSignalLevel;
                    data.SpeedKmph = Current.SpeedKmph;
                    data.Heading = Current.Heading;
                    data.Altitude = Current.Altitude;
                    data.Satelites = Current.Satelites;
                    // A fix whose LocationDate is still DateTime.MinValue never received a time,
                    // so it is reported invalid even if the cached flag says otherwise.
                    data.LocationValid = Current.LocationValid && (data.LocationDate != DateTime.MinValue);
                }
            }
            catch (GPSNotFoundException gpsEx)
            {
                ExceptionHandling.HandleException(gpsEx);
                // Starts again from a blank object, so fields copied before the failure are not
                // returned.
                data = new GPSLocationData();
            }
            return data;
        }

        #region Singleton

        /// <summary>
        /// Creates and opens the shared instance on first access. If Open throws, the field is
        /// already set, so later accesses return that instance without calling Open again;
        /// GetGPSLocationData opens it when IsOpen is false.
        /// </summary>
        public static GPSUtil Current
        {
            get
            {
                lock (lockObject)
                {
                    if (current == null)
                    {
                        current = new GPSUtil();
                        current.Open();
                    }
                }
                return current;
            }
        }

        private static GPSUtil current;

       
        #endregion


        /// <summary>
        /// Asks the device for its service state on every read. Ensure polls this while the service
        /// is starting up.
        /// </summary>
        public GPSState GpsState
        {
            get
            {
               return gps.GetDeviceState().ServiceState;
            }

        }

        /// <summary>
        /// Device wrapper owned by this instance; Open, Close and IsOpen delegate to it.
        /// </summary>
        private readonly Gps gps;
        /// <summary>
        /// Anchor for distance tracking, built with X as longitude, Y as latitude and Z as
        /// sea-level altitude. It stays null until the first usable fix, which is how the event
        /// handler and the flush methods tell whether tracking has started.
        /// </summary>
        private ThreeDPoint lastPosition;

        /// <summary>
        /// Subscribes to device events before the device is opened, so no event is missed once
        /// Current calls Open.
        /// </summary>
        private GPSUtil()
        {
            gps = new Gps();
            gps.LocationChanged += gps_LocationChanged;
        }

        /// <summary>
        /// Runs for each device LocationChanged event. Subscriber handlers run first, so an
        /// exception from one of them also skips the distance update for that event.
        /// </summary>
        void gps_LocationChanged(object sender, LocationChangedEventArgs args)
        {
            try
            {
                if (args == null || args.Position == null)
                {
                    return;
                }

                if (locationChanged != null)
                {
                    locationChanged(sender, args);
                }

                // The cached position fields are updated here only when distance tracking is on;
                // otherwise the event is just forwarded.
                if (AppConfig.TrackDistance)
                {
                    // A fix must carry latitude, longitude and altitude, because the distance
                    // calculation uses all three. This updates position and LocationDate but not
                    // the validity flag, which only Ensure sets.
                    if (args.Position.LatitudeValid &&
                        args.Position.LongitudeValid &&
                        args.Position.SeaLevelAltitudeValid)
                    {
                        this.Longitude = args.Position.Longitude;
                        this.Latitude = args.Position.Latitude;
                        this.Altitude = args.Position.SeaLevelAltitude;
                        this.LocationDate = args.Position.Time;
                        if (lastPosition != null)
                        {
                            var distance = Geographic.GetDistance(args.Position.Longitude, args.Position.Latitude, args.Position.SeaLevelAltitude,
                                                                  lastPosition.X, lastPosition.Y, lastPosition.Z);
                            // Short hops leave the anchor where it is, so slow movement adds up
                            // against the same point until it passes the tick. Example with a tick
                            // of 250: fixes 100, 200 and then 260 from the anchor add nothing,
                            // nothing, then 260, and the anchor moves to the last fix.
                            if (distance >= DistanceTick)
                            {
                                Distance += distance;
                                DistanceToSQL();
                                lastPosition = new ThreeDPoint(args.Position.Longitude, args.Position.Latitude, args.Position.SeaLevelAltitude);
                            }
                        }
                        else
                        {
                            // On the first usable fix, InitializeDistance may restore Distance
                            // from an open DistanceTrackers row. The anchor it loads is then
                            // replaced by the current position, so travel before this fix is not
                            // counted.
                            InitializeDistance();
                            lastPosition = new ThreeDPoint(args.Position.Longitude, args.Position.Latitude, args.Position.SeaLevelAltitude);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // All errors, including those from DistanceToSQL, end in the shared handler and
                // are not rethrown to the device's event source.
                ExceptionHandling.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Keeps track of the last odometer reading.  The Guid of the odometer reading.  
        /// </summary>
        public Guid? StartDistanceODOGuid { get; set; }
        public Guid? LastStopDistanceODOGuid { get; set; }

        /// <summary>
        /// Figures distance from point to the last and writes to SQL DistanceTracker.
        /// Should write SQL entry for stop odometer.  The odometer indicates the closing and opening reading guid for the
        /// next cycle.  A cycle is the running track of GPS Distance for a specified start odo reading to a specified
        /// stop odo reading
        /// </summary>
        public void ResetDistance(Guid StopDistanceODOGuid)
        {
            // Without an anchor, tracking never started, so no final reading is taken and no row
            // is written; the cycle is still closed and restarted below.
            if (lastPosition != null)
            {
                // Takes one last fix so the hop since the last event can be added before the cycle
                // closes.
                var gpsPosition = gps.GetPosition(TimeSpan.FromHours(4));
                if (gpsPosition != null && gpsPosition.LongitudeValid && gpsPosition.LatitudeValid && gpsPosition.SeaLevelAltitudeValid)
                {
                    this.Longitude = gpsPosition.Longitude;
                    this.Latitude = gpsPosition.Latitude;
                    this.Altitude = gpsPosition.SeaLevelAltitude;
                    var distance = Geographic.GetDistance(Longitude, Latitude, Altitude,
                                                          lastPosition.X, lastPosition.Y, lastPosition.Z);
                    // The same tick rule as the event handler applies. A shorter final hop is not
                    // added to this cycle, but the anchor stays put, so that movement counts in
                    // the next cycle instead.
                    if (distance >= DistanceTick)
                    {
                        this.Distance += distance;
                        lastPosition = new ThreeDPoint(gpsPosition.Longitude, gpsPosition.Latitude, gpsPosition.SeaLevelAltitude);
                    }
                }
                // The total is written even when the final fix was unusable, so the row holds the
                // latest total before it is closed.
                DistanceToSQL();
            } 
            // CloseDistance stamps the stop reading on the open row. After that, DistanceToSQL
            // skips the row, and the next write inserts a new row keyed by StopDistanceODOGuid.
            CloseDistance(StopDistanceODOGuid);
            this.Distance = 0;
            // The stop reading becomes the start of the next cycle. The anchor is kept, so
            // distance carries on from the last point.
            StartDistanceODOGuid = StopDistanceODOGuid;
            
        }

        /// <summary>
        /// Persists the current total without closing the cycle, first adding the hop to a fresh
        /// fix when it reaches DistanceTick. Unlike ResetDistance, nothing is written when the
        /// device returns no position.
        /// </summary>
        public void FlushDistance()
        {
            if (lastPosition != null)
            {
                var gpsPosition = gps.GetPosition(TimeSpan.FromHours(4));
                if (gpsPosition != null)
                {
                    if (gpsPosition.LongitudeValid && gpsPosition.LatitudeValid && gpsPosition.SeaLevelAltitudeValid)
                    {
                        this.Longitude = gpsPosition.Longitude;
                        this.Latitude = gpsPosition.Latitude;
                        this.Altitude = gpsPosition.SeaLevelAltitude;
                        var distance = Geographic.GetDistance(Longitude, Latitude, Altitude,
                                                              lastPosition.X, lastPosition.Y, lastPosition.Z);
                        if (distance >= DistanceTick)
                        {
                            this.Distance += distance;
                            lastPosition = new ThreeDPoint(gpsPosition.Longitude, gpsPosition.Latitude, gpsPosition.SeaLevelAltitude);
                        }
                    }
                    // Runs whenever a position object came back, even one with invalid fields; it
                    // then writes the unchanged total and the last cached position.
                    DistanceToSQL();
                }
            }
        }

        #region Persistant Distance methods

        /// <summary>
        /// Writes Distance and the cached position to the DistanceTrackers row whose
        /// StartOdometerReadingGuid matches StartDistanceODOGuid, inserting that row when none
        /// exists. Nothing is written when no start reading can be found or when the row is already
        /// closed. Any failure is rethrown wrapped in a new Exception; the event handler catches
        /// it, but ResetDistance and FlushDistance pass it on to their callers.
        /// </summary>
        private void DistanceToSQL()
        {
            try
            {
                // With no cycle start known, the latest completed odometer reading for the current
                // user and vehicle becomes the start. InitializeDistance and CloseDistance repeat
                // the same lookup.
                if (!StartDistanceODOGuid.HasValue)
                {
                    var values = DataAccess.ExecuteObjectArray(@"SELECT TOP(1) OdometerReading, DateCompleted, OdometerReadingGuid 
            FROM (
            SELECT OdometerReadings.OdometerReading, WorkItems.DateCompleted, OdometerReadings.OdometerReadingGuid 
            FROM WorkItems 
	            INNER JOIN OdometerReadings 
		            ON WorkItems.WorkItemGuid = OdometerReadings.WorkItemGuid 
	            INNER JOIN Users
		            ON WorkItems.UserGuid = Users.UserGuid
            WHERE WorkItems.UserGuid = @UserGuid
                AND (@WorkItemGuid = Convert(uniqueidentifier,'00000000-0000-0000-0000-000000000000') OR OdometerReadings.WorkItemGuid <> @WorkItemGuid)
                AND OdometerReadings.VehicleRegNo = @VehicleRegNo
	            AND OdometerReadings.OdometerReading is not null 
            ) as x  
            ORDER BY DateCompleted DESC",
                                                                    new SqlCeParameter("UserGuid", GlobalData.CurrentUser.UserGuid),
                                                                    new SqlCeParameter("WorkItemGuid",Guid.Empty),
                                                                    new SqlCeParameter("VehicleRegNo",GlobalData.CurrentUser.VehicleRegNo));
                    if (values != null && values.Length > 0)
                    {
                        // Column 2 of the query is OdometerReadingGuid. If no reading exists, the
                        // guid stays unset and nothing is persisted.
                        StartDistanceODOGuid = (Guid)values[2];
                    }
                }

                if (StartDistanceODOGuid.HasValue)
                {
                    var values = DataAccess.ExecuteObjectArray(@"
                         SELECT DistanceTrackerGuid, StartOdometerReadingGuid, 
                                StopOdometerReadingGuid, GPSDistanceTraveled,
                                LastLongitude, LastLatitude, LastAltitude 
                         FROM DistanceTrackers
                         WHERE StartOdometerReadingGuid = @StartOdometerReadingGuid",
                                                                    new SqlCeParameter("StartOdometerReadingGuid", StartDistanceODOGuid));
                    // Columns follow the SELECT order: 0 tracker guid, 2 stop reading guid, 3
                    // distance, and 4 to 6 longitude, latitude and altitude.
                    if (values != null && values.Length > 0)
                    {
                        // A row whose stop reading is set and is not Guid.Empty belongs to a
                        // closed cycle, so it is left untouched.
                        if (values[2] != null && values[2] != DBNull.Value)
                        {
                            if ((Guid)values[2] != Guid.Empty)
                            {
                                return;
                            }
                        }
                        var distanceGuid = (Guid)values[0];
                        // The update overwrites the stored total with the in-memory Distance
                        // rather than adding to it.
                        UpdateDistance(distanceGuid);
                    }
                    else
                    {
                        // The new row starts at zero distance; the accumulated Distance reaches it
                        // on the next update.
                        InsertDistance();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error in 'GPSUtil.DistanceToSQL'", ex);
            }
        }

        /// <summary>
        /// Restores tracking state for the current cycle when the first usable fix arrives. It
        /// finds the start reading the same way DistanceToSQL does and, if that row is still open,
        /// loads Distance and the anchor from it. A closed or missing row leaves both unchanged.
        /// </summary>
        private void InitializeDistance()
        {
            if (!StartDistanceODOGuid.HasValue)
            {
                var values = DataAccess.ExecuteObjectArray(@"SELECT TOP(1) OdometerReading, DateCompleted, OdometerReadingGuid 
            FROM (
            SELECT OdometerReadings.OdometerReading, WorkItems.DateCompleted, OdometerReadings.OdometerReadingGuid 
            FROM WorkItems 
	            INNER JOIN OdometerReadings 
		            ON WorkItems.WorkItemGuid = OdometerReadings.WorkItemGuid 
	            INNER JOIN Users
		            ON WorkItems.UserGuid = Users.UserGuid
            WHERE WorkItems.UserGuid = @UserGuid
                AND (@WorkItemGuid = Convert(uniqueidentifier,'00000000-0000-0000-0000-000000000000') OR OdometerReadings.WorkItemGuid <> @WorkItemGuid)
                AND OdometerReadings.VehicleRegNo = @VehicleRegNo
	            AND OdometerReadings.OdometerReading is not null 
            ) as x  
            ORDER BY DateCompleted DESC",
                                                                    new SqlCeParameter("UserGuid", GlobalData.CurrentUser.UserGuid), 
                                                                    new SqlCeParameter("WorkItemGuid",Guid.Empty),
                                                                    new SqlCeParameter("VehicleRegNo",GlobalData.CurrentUser.VehicleRegNo));
                if (values != null && values.Length > 0)
                {
                    StartDistanceODOGuid = (Guid)values[2];
                }
            }

            if (StartDistanceODOGuid.HasValue)
            {
                var values = DataAccess.ExecuteObjectArray(@"
                         SELECT DistanceTrackerGuid, StartOdometerReadingGuid, 
                                StopOdometerReadingGuid, GPSDistanceTraveled,
                                LastLongitude, LastLatitude, LastAltitude 
                         FROM DistanceTrackers
                         WHERE StartOdometerReadingGuid = @StartOdometerReadingGuid",
                                                                new SqlCeParameter("StartOdometerReadingGuid", StartDistanceODOGuid));
                if (values != null && values.Length > 0)
                {
                    if (values[2] != null && values[2] != DBNull.Value)
                    {
                        if ((Guid)values[2] != Guid.Empty)
                        {
                            return;
                        }
                    }
                    // Columns 4 to 6 become X, Y and Z as longitude, latitude and altitude,
                    // matching how the event handler builds the anchor; column 3 is the stored
                    // total.
                    lastPosition = new ThreeDPoint(Convert.ToDouble(values[4]), Convert.ToDouble(values[5]), Convert.ToDouble(values[6]));
                    Distance = Convert.ToDouble(values[3]);
                }
            }
        }

        /// <summary>
        /// Creates the open row for a new cycle, with no stop reading and the cached position as
        /// its last point.
        /// </summary>
        private void InsertDistance()
        {
            DataAccess.Insert("DistanceTrackers", 
                              new KeyValuePair<string, object>("DistanceTrackerGuid", Guid.NewGuid()),
                              new KeyValuePair<string, object>("StartOdometerReadingGuid", StartDistanceODOGuid),
                              new KeyValuePair<string, object>("GPSDistanceTraveled", 0.0m),
                              new KeyValuePair<string, object>("LastLongitude", Longitude),
                              new KeyValuePair<string, object>("LastLatitude", Latitude),
                              new KeyValuePair<string, object>("LastAltitude", Altitude));
        }

        /// <summary>
        /// Rewrites the total and last position of one tracker row, found by its own guid.
        /// </summary>
        private void UpdateDistance(Guid distanceGuid)
        {
            DataAccess.ExecuteNonQueryParams(@"UPDATE DistanceTrackers SET GPSDistanceTraveled = @GPSDistanceTraveled, 
                                                LastLongitude = @LastLongitude, LastLatitude = @LastLatitude, LastAltitude = @LastAltitude
                                               WHERE DistanceTrackerGuid = @DistanceTrackerGuid",
                                             new SqlCeParameter("DistanceTrackerGuid", distanceGuid),
                                             new SqlCeParameter("GPSDistanceTraveled", Distance),
                                             new SqlCeParameter("LastLongitude", Longitude),
                                             new SqlCeParameter("LastLatitude", Latitude),
                                             new SqlCeParameter("LastAltitude", Altitude));
        }

        /// <summary>
        /// Closes the current cycle's tracker row by setting its stop reading. Nothing changes when
        /// no start reading is found, when the stop equals the start, when no row exists or when
        /// the row is already closed.
        /// </summary>
        private void CloseDistance(Guid StopOdometerReadingGuid)
        {
            if (!StartDistanceODOGuid.HasValue)
            {
                var values = DataAccess.ExecuteObjectArray(@"SELECT TOP(1) OdometerReading, DateCompleted, OdometerReadingGuid 
            FROM (
            SELECT OdometerReadings.OdometerReading, WorkItems.DateCompleted, OdometerReadings.OdometerReadingGuid 
            FROM WorkItems 
	            INNER JOIN OdometerReadings 
		            ON WorkItems.WorkItemGuid = OdometerReadings.WorkItemGuid 
	            INNER JOIN Users
		            ON WorkItems.UserGuid = Users.UserGuid
            WHERE WorkItems.UserGuid = @UserGuid
                AND (@WorkItemGuid = Convert(uniqueidentifier,'00000000-0000-0000-0000-000000000000') OR OdometerReadings.WorkItemGuid <> @WorkItemGuid)
                AND OdometerReadings.VehicleRegNo = @VehicleRegNo
	            AND OdometerReadings.OdometerReading is not null 
            ) as x  
            ORDER BY DateCompleted DESC",
                                                                    new SqlCeParameter("UserGuid", GlobalData.CurrentUser.UserGuid),
                                                                    new SqlCeParameter("WorkItemGuid",Guid.Empty),
                                                                    new SqlCeParameter("VehicleRegNo",GlobalData.CurrentUser.VehicleRegNo));
                if (values != null && values.Length > 0)
                {
                    StartDistanceODOGuid = (Guid)values[2];
                }
            }

            if (StartDistanceODOGuid.HasValue)
            {
                // A stop equal to the start would close a cycle on itself, so it is ignored.
                if (StopOdometerReadingGuid != StartDistanceODOGuid)
                {
                    var values = DataAccess.ExecuteObjectArray(@"
                         SELECT DistanceTrackerGuid, StartOdometerReadingGuid, 
                                StopOdometerReadingGuid, GPSDistanceTraveled,
                                LastLongitude, LastLatitude, LastAltitude 
                         FROM DistanceTrackers
                         WHERE StartOdometerReadingGuid = @StartOdometerReadingGuid",
                                                                new SqlCeParameter("StartOdometerReadingGuid", StartDistanceODOGuid));
                    if (values != null && values.Length > 0)
                    {
                        if (values[2] != null && values[2] != DBNull.Value)
                        {
                            if ((Guid)values[2] != Guid.Empty)
                            {
                                return;
                            }
                        }
                        // The update matches by start reading, so every row with that start guid
                        // gets the stop guid.
                        DataAccess.ExecuteNonQueryParams(@"
                         UPDATE DistanceTrackers SET StopOdometerReadingGuid = @StopOdometerReadingGuid
                         WHERE StartOdometerReadingGuid = @StartOdometerReadingGuid",
                                                 new SqlCeParameter("StartOdometerReadingGuid", StartDistanceODOGuid),
                                                 new SqlCeParameter("StopOdometerReadingGuid", StopOdometerReadingGuid));
                    }

                }
            }
        }

        #endregion

        /// <summary>
        /// Refreshes the cached fix from the open device when GPS is enabled, the fix is more than
        /// five seconds old and LocationValid is false. If the fix is still invalid, it then tries
        /// a cell-tower position when that is enabled. With GPSSearch on, it blocks the calling
        /// thread, pumping messages, for up to about 60 seconds: up to 30 waiting for the service
        /// to start and up to 30 polling behind a GPSSearch form.
        /// </summary>
        public void Ensure()
        {
            if (AppConfig.GPSEnabled)
            {
                var diff = (DateTime.UtcNow - this.LocationDate);
                // A fix stamped within the last five seconds skips the device entirely; only the
                // cell fallback below can still run.
                if (diff.TotalSeconds > 5)
                {
                    if (IsOpen && AppConfig.GPSSearch && !this.LocationValid)
                    {
                        DateTime start = DateTime.UtcNow;

                        //Ensure gps service is running
                        while (this.GpsState == GPSState.StartingUp && !ApplicationExitHandler.AppExiting)
                        {
                            // Application.DoEvents keeps the UI responsive while waiting up to 30
                            // seconds for the service to leave StartingUp or for the application
                            // to exit.
                            Application.DoEvents();

                            var diff2 = (DateTime.UtcNow - start);
                            if (diff2.TotalSeconds >= 30)
                            {
                                break;
                            }
                        }

                        // The form is shown only after a poll fails to give a valid fix, and is
                        // closed and disposed when the loop ends.
                        GPSSearch searchForm = new GPSSearch();

                        using (searchForm)
                        {
                            start = DateTime.UtcNow;
                            while (!this.LocationValid && !ApplicationExitHandler.AppExiting)
                            {
                                // Polls the device on every pass; a null result is shown as zero
                                // satellites.
                                var position = gps.GetPosition(TimeSpan.FromHours(4));
                                if (position == null)
                                {
                                    searchForm.SatelliteCount = "Found 0 Satellites";
                                }
                                else
                                {
                                    searchForm.SatelliteCount = string.Format("Found {0} Satellites", position.SatellitesInViewCount);
                                    // Positions with fewer than three satellites in view are not
                                    // used, and the loop keeps polling.
                                    if (position.SatellitesInViewCount >= 3)
                                    {
                                        this.Longitude = position.Longitude;
                                        this.Latitude = position.Latitude;
                                        this.LocationDate = position.Time;
                                        // Validity comes from latitude and longitude only;
                                        // altitude is not updated in this path.
                                        this.locationValid = position.LongitudeValid && position.LatitudeValid;
                                        this.Triangulated = false;
                                        if (position.SpeedValid)
                                        {
                                            SpeedKmph = position.Speed;
                                        }
                                        if (position.HeadingValid)
                                        {
                                            Heading = position.Heading;
                                        }
                                        if (position.SatellitesInViewCountValid)
                                        {
                                            Satelites = position.SatellitesInViewCount;
                                        }

                                        var cellTowerInfo = CellTowerLocationUtil.GetCellTowerInfo();
                                        if (cellTowerInfo != null && AppConfig.TrackCellTowerInfo)
                                        {
                                            this.CellTowerID = cellTowerInfo.TowerID;
                                            this.CellSignalLevel = cellTowerInfo.SignalLevel;
                                        }

                                        // With DebugGPS on, the fix is stamped with the current
                                        // time instead of the device time, so the age check in
                                        // LocationValid measures from now.
                                        if (locationValid && AppConfig.DebugGPS)
                                        {
                                            LocationDate = DateTime.UtcNow;
                                        }

                                        if (locationValid)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            searchForm.Status = "Awaiting Better Accuracy";
                                        }
                                    }
                                }

                                // The form is shown once, after the first pass that ends without a
                                // valid fix.
                                if (!this.LocationValid && !searchForm.Visible)
                                {
                                    searchForm.Show();
                                    Application.DoEvents();
                                }

                                var diff3 = (DateTime.UtcNow - start);
                                // Searching stops after 30 seconds even without a valid fix; the
                                // cell fallback below may then supply one.
                                if (diff3.TotalSeconds >= 30)
                                {
                                    break;
                                }

                                Application.DoEvents();
                            }
                            searchForm.Close();
                            Application.DoEvents();
                        }
                    }
                    else if (IsOpen && !this.LocationValid)
                    {
                        // A single read with no form and no retry, used when GPSSearch is off.
                        var position = gps.GetPosition(TimeSpan.FromHours(4));

                        if (position == null)
                        {
                            // Returning here also skips the cell-tower fallback at the end of this
                            // method.
                            return;
                        }

                        // The position fields are copied before validity is known, so an invalid
                        // fix still overwrites the cached coordinates.
                        this.Longitude = position.Longitude;
                        this.Latitude = position.Latitude;
                        this.Altitude = position.SeaLevelAltitude;

                        if (position.SpeedValid)
                        {
                            SpeedKmph = position.Speed;
                        }
                        if (position.HeadingValid)
                        {
                            Heading = position.Heading;
                        }
                        if (position.SatellitesInViewCountValid)
                        {
                            Satelites = position.SatellitesInViewCount;
                        }

                        if (AppConfig.TrackCellTowerInfo)
                        {
                            var cellTowerInfo = CellTowerLocationUtil.GetCellTowerInfo();
                            if (cellTowerInfo != null && AppConfig.TrackCellTowerInfo)
                            {
                                this.CellTowerID = cellTowerInfo.TowerID;
                                this.CellSignalLevel = cellTowerInfo.SignalLevel;
                            }
                        }

                        this.Triangulated = false;

                        // An ArgumentOutOfRangeException raised in this block marks the fix
                        // invalid.
                        try
                        {
                            locationValid = position.LongitudeValid && position.LatitudeValid;
                            if (locationValid)
                            {
                                LocationDate = position.Time;
                                if (AppConfig.DebugGPS)
                                {
                                    LocationDate = DateTime.UtcNow;
                                }
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            locationValid = false;
                        }
                    }
                }

            }

            // Runs after either GPS path, or on its own when GPS is disabled, whenever there is no
            // valid fix.
            if (AppConfig.CellBasedLocationEnabled && !this.LocationValid)
            {
                try
                {
                    var values = CellTowerLocationUtil.GetCellTowerLocation();
                    if (values != null)
                    {
                        Triangulated = true;
                        this.locationValid = true;
                        LocationDate = DateTime.UtcNow;
                        // The returned array holds latitude at index 0 and longitude at index 1.
                        Longitude = values[1];
                        Latitude = values[0];
                        var cellTowerInfo = CellTowerLocationUtil.GetCellTowerInfo();
                        if (cellTowerInfo != null && AppConfig.TrackCellTowerInfo)
                        {
                            this.CellTowerID = cellTowerInfo.TowerID;
                            this.CellSignalLevel = cellTowerInfo.SignalLevel;
                        }
                        // A cell position has no motion data, so speed and heading are zeroed;
                        // altitude and satellite count keep their earlier values.
                        SpeedKmph = 0;
                        Heading = 0;

                    }
                }
                catch
                {
                    // Any failure of the cell lookup leaves the fix invalid and is not reported.
                    locationValid = false;
                }
            }
        
        }

        /// <summary>
        /// Current calls this on creation, and GetGPSLocationData calls it when IsOpen is false.
        /// </summary>
        public void Open()
        {
            gps.Open();
        }

        /// <summary>
        /// An already closed device is not closed again.
        /// </summary>
        public void Close()
        {
            if (IsOpen)
            {
                gps.Close();
            }
        }
        public bool IsOpen
        {
            get
            {
                return gps.Opened;
            }
        }
        #region IDisposable Members

        /// <summary>
        /// Errors from closing the device are swallowed, so disposal does not throw.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Close();
            }
            catch
            {
            }
        }

        #endregion
    }
}
