using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.Core
{
    /// <summary>
    /// The device's network connection, managed for one destination at a time (the push server
    /// once Setup has been called, else the data service). Connected tells whether a network that
    /// leads there is up: any interface other than loopback, or the loopback interface when the
    /// destination is this machine.
    /// </summary>
    public static class Connection
    {
        private static readonly object lockObject = new object();
        private static Uri destination;

        public static bool Connected
        {
            get
            {
                Uri target;
                lock (lockObject)
                {
                    target = destination;
                }
                if (target == null)
                    target = new Uri(AppConfig.ZenroLinServiceDataUrl);

                bool toThisMachine = IsLoopback(target.Host);
                return NetworkInterface.GetAllNetworkInterfaces().Any(ni =>
                    ni.NetworkInterfaceType == NetworkInterfaceType.Loopback
                        ? toThisMachine && ni.OperationalStatus != OperationalStatus.Down
                        : ni.OperationalStatus == OperationalStatus.Up);
            }
        }

        /// <summary>
        /// The name of this device on the network.
        /// </summary>
        public static string HostName
        {
            get { return Dns.GetHostName(); }
        }

        /// <summary>
        /// The IPv4 address of the first network that is up, the loopback address when only that
        /// one is; empty without any.
        /// </summary>
        public static string IP
        {
            get
            {
                var addresses = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => ni.OperationalStatus != OperationalStatus.Down)
                    .OrderBy(ni => ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    .SelectMany(ni => ni.GetIPProperties().UnicastAddresses)
                    .Select(a => a.Address)
                    .Where(a => a.AddressFamily == AddressFamily.InterNetwork);
                IPAddress address = addresses.FirstOrDefault();
                return address == null ? String.Empty : address.ToString();
            }
        }

        /// <summary>
        /// Sets the connection up for the destination URL, e.g. "tcp://127.0.0.1:3728/".
        /// </summary>
        public static void Setup(string url)
        {
            lock (lockObject)
            {
                destination = new Uri(url);
            }
        }

        /// <summary>
        /// Keeps a connection set up: without one, it is set up for the push server.
        /// </summary>
        public static void ManageConnection()
        {
            lock (lockObject)
            {
                if (destination == null)
                    destination = new Uri(Push.PushListener.URL);
            }
        }

        /// <summary>
        /// Releases the connection that was set up.
        /// </summary>
        public static void ReleaseAll()
        {
            lock (lockObject)
            {
                destination = null;
            }
        }

        private static bool IsLoopback(string host)
        {
            IPAddress address;
            if (IPAddress.TryParse(host, out address))
                return IPAddress.IsLoopback(address);
            return String.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase);
        }
    }
}
