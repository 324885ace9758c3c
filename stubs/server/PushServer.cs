// Stand-in for the ZenroLin push server on 127.0.0.1:3728 (the port is fixed in the client's
// PushListener). A device sends "CON:<deviceId>\0" and gets "Connected:<heartbeat ms>\0"; then the
// server pings (byte 3) every half heartbeat and reads the device's answers (3, or 0xFF + Int32 =
// ms since midnight UTC of its last full sync). When the work or the messages of the device's user
// (the user who last logged in from that device id, Data.asmx Login) change on the server by
// anything but that user's own uploads, it sends ServerHasChanges (1) or ForceServerSync (2).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ZenroLin.Server
{
    public static class PushServer
    {
        public const int Port = 3728;
        public const int HeartBeat = 10000;
        const byte Ping = 3, ServerHasChanges = 1, ForceServerSync = 2, PingReceivedPlusDate = 0xFF;

        public static void Start()
        {
            var listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient c = listener.AcceptTcpClient();
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        static void Serve(TcpClient tcp)
        {
            using (tcp)
            {
                try
                {
                    Socket s = tcp.Client;
                    var hello = new StringBuilder();
                    var buf = new byte[512];
                    while (hello.ToString().IndexOf('\0') < 0)
                    {
                        int n = s.Receive(buf);
                        if (n <= 0) return;
                        hello.Append(Encoding.Default.GetString(buf, 0, n));
                    }
                    string line = hello.ToString().Substring(0, hello.ToString().IndexOf('\0'));
                    if (!line.StartsWith("CON:")) return;
                    string deviceId = line.Substring(4);
                    s.Send(Encoding.Default.GetBytes("Connected:" + HeartBeat + "\0"));

                    long work = -1, messages = -1;
                    Guid lastUser = Guid.Empty;
                    DateTime lastPing = DateTime.UtcNow;
                    while (true)
                    {
                        if ((DateTime.UtcNow - lastPing).TotalMilliseconds >= HeartBeat / 2)
                        {
                            s.Send(new[] { Ping });
                            lastPing = DateTime.UtcNow;
                        }
                        while (s.Available > 0)
                        {
                            int n = s.Receive(buf);
                            if (n <= 0) return;
                            // answers: 3 per byte received, or 0xFF + 4 bytes of last-sync time; nothing to do with them
                        }
                        if (s.Poll(0, SelectMode.SelectRead) && s.Available == 0) return; // closed by the device

                        Guid user = Sync.ToGuid(Store.Scalar("SELECT UserGuid FROM __Devices WHERE DeviceID = @d AND LogoutDate IS NULL ORDER BY LoginDate DESC LIMIT 1", "d", deviceId));
                        if (user != lastUser) { work = messages = -1; lastUser = user; }
                        long w = Latest("WorkItems", "UserGuid = @u", user), wp = Latest("WorkItemProperties", "WorkItemGuid IN (SELECT WorkItemGuid FROM WorkItems WHERE UserGuid = @u)", user);
                        long m = Latest("Messages", "UserGuid = @u", user);
                        w = Math.Max(w, wp);
                        if (work >= 0 && w > work) s.Send(new[] { ServerHasChanges });
                        else if (messages >= 0 && m > messages) s.Send(new[] { ForceServerSync });
                        work = w; messages = m;
                        Thread.Sleep(1000);
                    }
                }
                catch (SocketException) { }
                catch (Exception ex) { Console.Error.WriteLine("push: " + ex.Message); }
            }
        }

        /// <summary>The last change to the user's rows of a table that did not come from the user's own devices.</summary>
        static long Latest(string table, string scope, Guid user)
        {
            return Convert.ToInt64(Store.Scalar("SELECT ifnull(max(__ver), 0) FROM [" + table + "] WHERE " + scope +
                " AND (__origin IS NULL OR __origin NOT IN (SELECT ClientId FROM __Clients WHERE UserGuid = @u))", "u", user) ?? 0L);
        }
    }
}
