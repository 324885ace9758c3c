// Stand-in for the Windows Mobile SDK's GPS Intermediate Driver sample,
// Microsoft.WindowsMobile.Samples.Location.GpsPosition: one reading of the GPS stand-in (Gps.cs),
// with the members the project reads. A fix is standing still (speed 0, no heading) with 4
// satellites in view; no fix has every Valid flag false.
using System;

namespace Microsoft.WindowsMobile.Samples.Location
{
    public class GpsPosition
    {
        // No fix.
        internal GpsPosition()
        {
        }

        internal GpsPosition(double latitude, double longitude, float? seaLevelAltitude, DateTime time)
        {
            Latitude = latitude;
            Longitude = longitude;
            LatitudeValid = LongitudeValid = true;
            SeaLevelAltitude = seaLevelAltitude ?? 0;
            SeaLevelAltitudeValid = seaLevelAltitude.HasValue;
            Time = time;
            SpeedValid = true;
            SatellitesInViewCount = 4;
            SatellitesInViewCountValid = true;
        }

        public double Latitude { get; private set; }
        public bool LatitudeValid { get; private set; }
        public double Longitude { get; private set; }
        public bool LongitudeValid { get; private set; }
        public float SeaLevelAltitude { get; private set; }
        public bool SeaLevelAltitudeValid { get; private set; }
        public float Speed { get; private set; }
        public bool SpeedValid { get; private set; }
        public float Heading { get; private set; }
        public bool HeadingValid { get; private set; }
        public int SatellitesInViewCount { get; private set; }
        public bool SatellitesInViewCountValid { get; private set; }

        // UTC time of the fix.
        public DateTime Time { get; private set; }
    }
}
