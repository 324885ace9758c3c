// Stand-in for the Windows Mobile SDK's GPS Intermediate Driver sample,
// Microsoft.WindowsMobile.Samples.Location.GpsDeviceState: the state of the GPS stand-in
// (Gps.cs). As the project reads it, ServiceState is the project's own GPSState: On while the
// Gps is opened, else Off.
using ZenroLin.Mobile.Devices.GPS;

namespace Microsoft.WindowsMobile.Samples.Location
{
    public class GpsDeviceState
    {
        internal GpsDeviceState(GPSState serviceState)
        {
            ServiceState = serviceState;
        }

        public GPSState ServiceState { get; private set; }
    }
}
