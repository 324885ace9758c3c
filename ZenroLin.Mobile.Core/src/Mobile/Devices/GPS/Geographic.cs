using System;

namespace ZenroLin.Mobile.Devices.GPS
{
    /// <summary>
    /// Distances between GPS fixes.
    /// </summary>
    public static class Geographic
    {
        /// <summary>
        /// Mean radius of the earth in metres.
        /// </summary>
        public const double EarthRadius = 6371000;

        /// <summary>
        /// The distance in metres between two fixes given as longitude and latitude in degrees
        /// and altitude in metres: the great-circle (haversine) distance over the ground, combined
        /// with the difference in altitude.
        /// </summary>
        public static double GetDistance(double longitude1, double latitude1, double altitude1,
                                         double longitude2, double latitude2, double altitude2)
        {
            double lat1 = ToRadians(latitude1);
            double lat2 = ToRadians(latitude2);
            double deltaLat = ToRadians(latitude2 - latitude1);
            double deltaLon = ToRadians(longitude2 - longitude1);

            double a = Math.Sin(deltaLat / 2) * Math.Sin(deltaLat / 2) +
                       Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(deltaLon / 2) * Math.Sin(deltaLon / 2);
            double ground = EarthRadius * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            double height = altitude2 - altitude1;

            return Math.Sqrt(ground * ground + height * height);
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
