// Stand-in for Sygic's ApplicationAPI data types that the app uses: SError (a call's result code,
// nCode 1 = success), LONGPOSITION (a position in 1e-5 degrees, longitude first), SWayPoint (a
// destination) and SRouteInfo (the planned route: remaining distance in metres and the estimated
// arrival, local time; an empty one reports 0 and a zero date).
using System;

namespace ApplicationAPI
{
    public class SError
    {
        internal SError(int code)
        {
            nCode = code;
        }

        public int nCode { get; private set; }
    }

    public struct LONGPOSITION
    {
        public readonly int Longitude;
        public readonly int Latitude;

        public LONGPOSITION(int longitude, int latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
        }
    }

    public class SWayPoint
    {
        public LONGPOSITION Location { get; set; }
    }

    public class SRouteInfo
    {
        private readonly DateTime arrival;

        public SRouteInfo()
        {
        }

        internal SRouteInfo(int remainingDistance, DateTime arrival)
        {
            RemainingDistance = remainingDistance;
            this.arrival = arrival;
        }

        public int RemainingDistance { get; private set; }

        public void GetEstimatedTimeArival(out ushort year, out byte month, out byte day, out byte hour, out byte minute, out byte second)
        {
            bool known = arrival != default(DateTime);
            year = known ? (ushort)arrival.Year : (ushort)0;
            month = known ? (byte)arrival.Month : (byte)0;
            day = known ? (byte)arrival.Day : (byte)0;
            hour = known ? (byte)arrival.Hour : (byte)0;
            minute = known ? (byte)arrival.Minute : (byte)0;
            second = known ? (byte)arrival.Second : (byte)0;
        }
    }
}
