// Stand-in for Sygic's ApplicationAPI.CApplicationAPI: the calls that start and drive the Sygic
// navigation program. Results come back as an SError whose nCode is 1 on success; -6 means that
// there is no GPS position, -1 any other failure.
// - InitApi starts the program at the path given (whatever the SygicNavExecutable setting names:
//   here, any program of this machine) and keeps the handler; the window's place and size are not
//   used. A second InitApi while it runs does nothing. Events go to the handler, in order, from a
//   thread of the stand-in's own (strData is always IntPtr.Zero): 1105 when navigation has
//   started, 1100 when the program has ended. So navigation ends when the user (or a test) ends
//   the navigation program.
// - StartNavigation plans the route from the current position, which the environment variable
//   ZENROLIN_GPS gives as "latitude,longitude[,altitude]" as it does for the GPS stand-in (unset or
//   unreadable: no GPS, -6), to the way point: its length is the great-circle distance, its arrival
//   time now plus that distance at 50 km/h. It then raises 1105. GetRouteInfo reports that route.
// - LocationFromAddress fails (-1): the stand-in has no map data to look addresses up in.
// - BringApplicationToForeground/Background succeed while the program runs (its window stays
//   where the desktop puts it).
// - CloseApi ends the program, if it still runs, and forgets the handler: no more events.
// The flags and time limits given to the calls are not used: every call answers at once.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace ApplicationAPI
{
    public static class CApplicationAPI
    {
        public delegate void ApplicationHandler(int nEventID, IntPtr strData);

        private const int ErrorOk = 1;
        private const int ErrorFailed = -1;
        private const int ErrorGpsNotAvailable = -6;
        private const int EventApplicationClosed = 1100;
        private const int EventNavigationStarted = 1105;
        private const string PositionVariable = "ZENROLIN_GPS";
        private const double AverageSpeed = 50 / 3.6;
        private const double EarthRadius = 6371000;

        private static readonly object sync = new object();
        private static ApplicationHandler handler;
        private static Process navigator;
        private static BlockingCollection<int> events;
        private static SRouteInfo route;

        public static void InitApi(string path, ApplicationHandler appHandler, int x, int y, int width, int height, bool flag)
        {
            lock (sync)
            {
                if (navigator != null)
                    return;
                Process process = Process.Start(new ProcessStartInfo(path) { UseShellExecute = false });
                BlockingCollection<int> queue = new BlockingCollection<int>();
                navigator = process;
                events = queue;
                handler = appHandler;
                route = null;
                new Thread(() => Dispatch(process, queue)) { IsBackground = true, Name = "Navigation" }.Start();
            }
        }

        public static void CloseApi()
        {
            Process process;
            lock (sync)
            {
                process = navigator;
                navigator = null;
                handler = null;
                route = null;
            }
            if (process == null)
                return;
            try
            {
                if (!process.HasExited)
                    process.Kill();
            }
            catch (InvalidOperationException)
            {
                // It ended meanwhile.
            }
        }

        public static void BringApplicationToForeground(out SError error, int maxTime)
        {
            lock (sync)
                error = new SError(navigator != null ? ErrorOk : ErrorFailed);
        }

        public static void BringApplicationToBackground(out SError error, int maxTime)
        {
            lock (sync)
                error = new SError(navigator != null ? ErrorOk : ErrorFailed);
        }

        public static void StartNavigation(out SError error, ref SWayPoint point, int flags, bool flag1, bool flag2, int maxTime)
        {
            lock (sync)
            {
                double latitude, longitude;
                if (navigator == null)
                {
                    error = new SError(ErrorFailed);
                }
                else if (!CurrentPosition(out latitude, out longitude))
                {
                    error = new SError(ErrorGpsNotAvailable);
                }
                else
                {
                    double distance = GreatCircle(latitude, longitude, point.Location.Latitude / 1e5, point.Location.Longitude / 1e5);
                    route = new SRouteInfo((int)Math.Round(distance), DateTime.Now.AddSeconds(distance / AverageSpeed));
                    events.Add(EventNavigationStarted);
                    error = new SError(ErrorOk);
                }
            }
        }

        public static void GetRouteInfo(out SError error, out SRouteInfo info, int maxTime)
        {
            lock (sync)
            {
                info = route ?? new SRouteInfo();
                error = new SError(route != null ? ErrorOk : ErrorFailed);
            }
        }

        public static void LocationFromAddress(out SError error, out LONGPOSITION position, string address, bool flag, int maxTime)
        {
            position = new LONGPOSITION(0, 0);
            error = new SError(ErrorFailed);
        }

        // Raises the queued events of one run of the program, then 1100 when it has ended (unless
        // CloseApi came first).
        private static void Dispatch(Process process, BlockingCollection<int> queue)
        {
            while (true)
            {
                int id;
                bool mine;
                if (queue.TryTake(out id, 200))
                {
                    lock (sync)
                        mine = navigator == process;
                    if (mine)
                        Raise(id);
                    continue;
                }
                lock (sync)
                {
                    if (queue.Count > 0 || !process.HasExited)
                        continue;
                    mine = navigator == process;
                    if (mine)
                    {
                        navigator = null;
                        route = null;
                    }
                }
                if (mine)
                    Raise(EventApplicationClosed);
                process.Dispose();
                return;
            }
        }

        private static void Raise(int id)
        {
            ApplicationHandler target;
            lock (sync)
                target = handler;
            if (target != null)
                target(id, IntPtr.Zero);
        }

        private static bool CurrentPosition(out double latitude, out double longitude)
        {
            latitude = longitude = 0;
            string[] parts = (Environment.GetEnvironmentVariable(PositionVariable) ?? "").Split(',');
            return parts.Length >= 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out longitude);
        }

        // Metres along the earth's surface (haversine, mean earth radius).
        private static double GreatCircle(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double toRadians = Math.PI / 180;
            double dLatitude = (latitude2 - latitude1) * toRadians, dLongitude = (longitude2 - longitude1) * toRadians;
            double a = Math.Pow(Math.Sin(dLatitude / 2), 2) + Math.Cos(latitude1 * toRadians) * Math.Cos(latitude2 * toRadians) * Math.Pow(Math.Sin(dLongitude / 2), 2);
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }
    }
}
