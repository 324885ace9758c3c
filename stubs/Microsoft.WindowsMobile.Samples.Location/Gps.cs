// Stand-in for the Windows Mobile SDK's GPS Intermediate Driver sample,
// Microsoft.WindowsMobile.Samples.Location.Gps (sample source compiled into the app; here into
// ZenroLin.Mobile.Core). This machine has no GPS device: the position is the one that the
// environment variable ZENROLIN_GPS gives as "latitude,longitude[,altitude]" (decimal degrees,
// metres above sea level, '.' as the decimal point), e.g. ZENROLIN_GPS="-33.9249,18.4241,25", or
// that the last line of the file it names gives (read at each fix, so a line written to the file
// moves the GPS while the program runs). A fix carries the time it is read.
// Without it (or unreadable) there is no fix: the position's Valid flags are false and no
// satellites are in view. While opened, a timer raises LocationChanged about once a second, on a
// thread-pool thread; after Exiting is set it raises nothing more.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ZenroLin.Mobile.Devices.GPS;

namespace Microsoft.WindowsMobile.Samples.Location
{
    public class Gps
    {
        private const string PositionVariable = "ZENROLIN_GPS";

        private readonly object sync = new object();
        private Timer timer;

        public static bool Exiting { get; set; }

        public event LocationChangedEventHandler LocationChanged;

        public bool Opened
        {
            get { lock (sync) return timer != null; }
        }

        public void Open()
        {
            lock (sync)
            {
                if (timer == null)
                    timer = new Timer(Tick, null, 1000, 1000);
            }
        }

        public void Close()
        {
            lock (sync)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        public GpsDeviceState GetDeviceState()
        {
            return new GpsDeviceState(Opened ? GPSState.On : GPSState.Off);
        }

        // The stand-in's position is always current, so maxAge never rules it out.
        public GpsPosition GetPosition(TimeSpan maxAge)
        {
            string position = Environment.GetEnvironmentVariable(PositionVariable) ?? "";
            if (File.Exists(position))
                position = File.ReadAllLines(position).LastOrDefault(line => line.Trim().Length > 0) ?? "";
            string[] parts = position.Split(',');
            double latitude, longitude, altitude;
            if (parts.Length < 2
                || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
                return new GpsPosition();
            float? seaLevelAltitude = null;
            if (parts.Length >= 3 && double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out altitude))
                seaLevelAltitude = (float)altitude;
            return new GpsPosition(latitude, longitude, seaLevelAltitude, DateTime.UtcNow);
        }

        private void Tick(object state)
        {
            LocationChangedEventHandler handlers = LocationChanged;
            if (!Exiting && Opened && handlers != null)
                handlers(this, new LocationChangedEventArgs(GetPosition(TimeSpan.Zero)));
        }
    }
}
