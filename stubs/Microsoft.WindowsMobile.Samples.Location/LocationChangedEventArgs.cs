// Stand-in for the Windows Mobile SDK's GPS Intermediate Driver sample,
// Microsoft.WindowsMobile.Samples.Location.LocationChangedEventArgs and
// LocationChangedEventHandler: what Gps.LocationChanged passes (the new position).
using System;

namespace Microsoft.WindowsMobile.Samples.Location
{
    public class LocationChangedEventArgs : EventArgs
    {
        internal LocationChangedEventArgs(GpsPosition position)
        {
            Position = position;
        }

        public GpsPosition Position { get; private set; }
    }

    public delegate void LocationChangedEventHandler(object sender, LocationChangedEventArgs args);
}
