/*
 * Keeps a long-lived TCP connection from the device to a push server and turns the single command
 * bytes it receives into events and sync runs. One shared instance comes from Current. Start
 * launches a background thread in Run, which loops about once a second: it ensures the network and
 * client ID, waits for login, tracks GPS, then connects and handshakes in ConnectToServer. Each
 * pass then works through the client and server sync queues and reads pushed bytes in
 * ProcessSocket. Received bytes are answered as heartbeat replies and handed to a ProcessBuffer
 * thread, which calls DoCommand once per distinct command. Queued syncs run on their own threads,
 * held back during a shared CPU-load delay window kept in startSyncDelay.
 */
using System;
using System.Threading;
using System.Net;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;
using System.Collections.Generic;
using ZenroLin.Mobile.Devices;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.WinApi;
using ZenroLin.Shared.Core;
using ZenroLin.Shared.Enums;
using Microsoft.WindowsMobile.Status;
using ZenroLin.Mobile.Sync;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Linq;

namespace ZenroLin.Mobile.Core.Push
{
    /// <summary>
    /// Push client side listener.
    /// </summary>
    public class PushListener : IDisposable
    {
        /// <summary>
        /// TCP port used both for the URL passed to Connection.Setup and for the socket connect in
        /// ConnectToServer.
        /// </summary>
        const int DefaultServerPort = 3728;
        /// <summary>
        /// Number of consecutive exceptions EnsureClientID tolerates, with a 4 s pause after each,
        /// before giving up for the current Run pass.
        /// </summary>
        const int MaxLicensingRetries = 5;
        /// <summary>
        /// Single shared instance handed out by Current; Reset disposes it and clears it.
        /// </summary>
        static PushListener current;
        /// <summary>
        /// Push server address the shared instance was built for; Current compares it with the
        /// configured address to detect a change.
        /// </summary>
        static string listenerServer;

        /// <summary>
        /// Occurs when the client's states are changed by the server.
        /// </summary>
        public event EventHandler<ClientCommandEventArgs> ClientCommandReceived;

        /// <summary>
        /// Occurs when the connection status changes.
        /// </summary>
        public event EventHandler ConnectedStatusChanged;

        /// <summary>
        /// Occurs when a sync is delayed.
        /// </summary>
        public event EventHandler<SyncDelayedEventArgs> SyncDelayed;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ZenroLin.Mobile.Core.Push.PushListener"/> reboot on logout.
        /// </summary>
        /// <value><c>true</c> if reboot on logout; otherwise, <c>false</c>.</value>
        public static bool RebootOnLogout { get; set; }

        /// <summary>
        /// Gets or sets the last time a full sync was started.
        /// </summary>
        /// <value>The last start full sync.</value>
        public DateTime LastStartFullSync { get; set; }

        /// <summary>
        /// Gets the current.
        /// </summary>
        /// <value>The current.</value>
        public static PushListener Current 
        {
            get
            {
                // Rebuilds the listener when none exists or when the configured push server
                // changed since the last build. On the first build listenerServer is still null,
                // so only the null check applies. Reset stops the old instance, and the new one is
                // not started here, so callers still have to call Start.
                if (current == null || (!String.IsNullOrEmpty(listenerServer) && listenerServer != AppConfig.PushServerIP))
                {
                    Reset();
                    current = new PushListener();
                    current.Server = AppConfig.PushServerIP;
                    listenerServer = AppConfig.PushServerIP;
                }

                return current;
            }
        }

        /// <summary>
        /// Resets the current.
        /// </summary>
        public static void Reset()
        {
            if (current == null)
                return;

            current.Dispose();
            current = null;
        }

        /// <summary>
        /// Gets or sets the listener server.
        /// </summary>
        /// <value>The listener server.</value>
        public string Server { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ZenroLin.Mobile.Core.Push.PushListener"/> is running.
        /// </summary>
        /// <value><c>true</c> if running; otherwise, <c>false</c>.</value>
        public bool Running { get; private set; }

        /// <summary>
        /// Gets the heart beat.
        /// </summary>
        /// <value>The heart beat.</value>
        public int HeartBeat { get; private set; }

        /// <summary>
        /// Timers for the loop: lastQueueSync paces ProcessClientSyncQueue and lastGPSTime paces
        /// GPSTrack; MinValue makes the first check fire at once.
        /// </summary>
        private DateTime lastConnected = DateTime.MinValue;
        private DateTime lastQueueSync = DateTime.MinValue;
        private DateTime lastGPSTime = DateTime.MinValue;

        Socket client;

        private Thread lThread;

        /// <summary>
        /// Permitted ip addresses
        /// </summary>
        public List<string> AllowedIPs;

        /// <summary>
        /// The State of the network.
        /// </summary>
        private SystemState gprsState;

        /// <summary>
        /// Gets a value indicating whether this <see cref="ZenroLin.Mobile.Core.Push.PushListener"/> is connected.
        /// </summary>
        /// <value><c>true</c> if connected; otherwise, <c>false</c>.</value>
        public bool Connected
        {
            get	
            {
                if (!Running)
                    return false;

                if (!Connection.Connected)
                    return false;

                if (client == null || !client.Connected)
                    return false;

                // The link counts as alive only while pings keep arriving: the time since the last
                // ping may be at most HeartBeat plus a 4000 ms grace, with HeartBeat read as
                // milliseconds. With HeartBeat 30000, a ping 33 s old still counts and one 35 s
                // old does not.
                return (DateTime.UtcNow - lastPingReceived).TotalMilliseconds <= (HeartBeat + 4000);
            }
        }

        private Thread syncThread;
        /// <summary>
        /// Static, so a sync started by any instance keeps ProcessServerSyncQueue from starting
        /// another; RunPushSync and RunMessageSync set and clear it.
        /// </summary>
        private static bool isSyncThreadRunning = false;
        private int fail = 0;
        private bool lastConnectedStatus = false;
        private bool lastNetworkStatus = false;

        private DateTime lastFailoverSync;

        private int licenseTries = 0;

        /// <summary>
        /// Timestamps of client-requested syncs. Only the count matters: ProcessClientSyncQueue
        /// clears the list and turns it into at most one server sync.
        /// </summary>
        private List<DateTime> syncQueue;

        /// <summary>
        /// Gets the sync queue.
        /// </summary>
        public List<DateTime> SyncQueue
        {
          get { return syncQueue; }
        }

        /// <summary>
        /// Pending server syncs. ProcessServerSyncQueue removes them in two groups, full and
        /// messages-only, and starts one thread for each group that is not empty.
        /// </summary>
        private List<QueuedSync> serverSyncQueue;

        /// <summary>
        /// Gets the server sync queue.
        /// </summary>
        public List<QueuedSync> ServerSyncQueue
        {
            get { return serverSyncQueue; }
        }

        DateTime lastPingReceived;
        /// <summary>
        /// Start of the current CPU-load delay window, shared by both queue processors; null while
        /// no sync is being held back.
        /// </summary>
        DateTime? startSyncDelay = null;

        /// <summary>
        /// Gets or sets the client ID.
        /// </summary>
        /// <value>The client ID.</value>
        public int ClientID
        {
            get { return GlobalData.ClientID; }
            set { GlobalData.ClientID = value; }
        }

        /// <summary>
        /// Gets the URL.
        /// </summary>
        /// <value>The URL.</value>
        public static string URL
        {
            get { return String.Format(@"tcp://{0}:{1}/", AppConfig.PushServerIP, DefaultServerPort); }
        }

        /// <summary>
        /// configure the Listener
        /// </summary>
		private PushListener()
        {
            // The queues exist from construction, so queueing calls made before Start do not fail;
            // Start replaces them with empty lists, dropping anything queued earlier.
            this.syncQueue = new List<DateTime>();
            this.serverSyncQueue = new List<QueuedSync>();
            this.client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            //first call will need to warm it up with a dummy read
			if (AppConfig.MonitorCPUAndDelaySync)
			{
				// The value read is not kept; the read only primes CPUUsage so that later readings
				// in the queue processors have a baseline.
				Int32 cpuPercentage = CPUUsage.Current.LastCPUPercentage;
			}
        }

        private void Run()
        {
            // The loop ends when Stop clears Running, when Start has replaced lThread with a newer
            // thread, or when the application exits. The thread check stops an old loop from
            // running alongside a new one.
            while(Running && lThread == Thread.CurrentThread && !ApplicationExitHandler.AppExiting)
            {
                try
                {
                    //unattendedMode will ensure the device stays on and cannot sleep OR TURN ITSELF OFF!!!
                    using (UnattendedMode winUnattendedMode = new UnattendedMode())
                    {
                        //setup connection and confirm client identity
                        bool connect = Connection.Connected;

                        // With no network link, the connection layer is set up again before
                        // checking once more, so each pass retries.
                        if (!connect)
                        {
                            SetupSocket(URL);
                            connect = Connection.Connected;
                        }

                        lastNetworkStatus = connect;

                        //we have connectivity
                        if (connect)
                        {
                            // Blocks until a positive client ID is obtained, or gives up after
                            // repeated exceptions. The throw below then passes control to the
                            // outer catch, which waits 5 s before the next pass.
                            EnsureClientID();
                                                
                            if (ClientID <= 0)

                            throw new Exception("No Client ID");

                            //stay here until the login process is finished.
                            while(!GlobalData.LoginProcessComplete && !ApplicationExitHandler.AppExiting)
                                Thread.Sleep(50);
                            
                            // Stop or a restart may have happened during the login wait; checking
                            // again here keeps a stale loop from connecting.
                            if (!Running || lThread != Thread.CurrentThread)
                                break;

                            //kick of the gps tracking, if its required
                            GPSTrack();

                            //see if there is an upgrade to do
                            Upgrade.BackgroundUpgrade();

                            try
                            {
                                //get the connected state
                                bool conn = Connected;

                                //check the connection status and fire off an event when it changes
                                if (lastConnectedStatus != conn)
                                {
                                    // A change in state is reported only once, and losing the link
                                    // also rebuilds the socket before the connect attempt below.
                                    lastConnectedStatus = conn;

                                    if (null != ConnectedStatusChanged)
                                        ConnectedStatusChanged(this, EventArgs.Empty);

                                    if (!conn)
                                        SetupSocket(URL);
                                }

                                //ensure connection
                                if (!client.Connected)
                                {
                                    // Connects and handshakes, then reads at once, so bytes sent
                                    // right after the confirmation are handled in the same pass.
                                    ConnectToServer();

                                    ProcessSocket();
                                }

                                if (!Running || lThread != Thread.CurrentThread)
                                    break;

                                // The queues are processed before the socket read. A client sync
                                // processed here can add a server sync, which
                                // ProcessServerSyncQueue then starts in the same pass.
                                ProcessClientSyncQueue();
                                ProcessServerSyncQueue();

                                ProcessSocket();
                            }
                            catch (Exception)
                            {
                                // Any failure, including the Disconnect request thrown by
                                // ProcessSocket or a failed handshake, tears down the socket,
                                // reports the status, rebuilds the socket and waits 3 s, so the
                                // next pass reconnects from scratch.
                                if (!Running || lThread != Thread.CurrentThread)
                                    break;

                                //something went wrong at this point, shut down the connection, build it again and then rebill the notification service
                                try { client.Shutdown(SocketShutdown.Both); }
                                catch { }
                                try { client.Close(); }
                                catch { }

                                if (null != ConnectedStatusChanged)
                                    ConnectedStatusChanged(this, EventArgs.Empty);

                                SetupSocket(URL);
                                Thread.Sleep(3000);
                            }
                        }
                        else
                        {
                            //we lost connection to the server, raise the event
                            bool conn = Connected;

                            if (lastConnectedStatus != conn)
                            {
                                lastConnectedStatus = conn;

                                if (null != ConnectedStatusChanged)
                                    ConnectedStatusChanged(this, EventArgs.Empty);
                            }
                        }

                        Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    //sleep so we don't loop on the exception
                    ExceptionHandling.HandleException(ex, fatal:true);
                    // Errors outside the inner block are reported as fatal; the loop then pauses 5
                    // s and carries on instead of exiting.
                    Thread.Sleep(5000); 
                }
            }
        }

        void GPSTrack()
        {
            if (AppConfig.GPSEnabled || AppConfig.CellBasedLocationEnabled)
            {
                //GPS tracking...
                try
                {
                    // Records a location at most once every GPSAutoTrackMins minutes; lastGPSTime
                    // starts at MinValue, so the first pass records at once. On failure the time
                    // stays unchanged, so a later pass tries again after a 2 s pause.
                    if ((DateTime.UtcNow - lastGPSTime).TotalMinutes >= AppConfig.GPSAutoTrackMins)
                    {
                        WorkItemProvider.AddGPSLocation(new EmptyWorkItem() { WorkItemStatus = enumWorkItemStatusses.Completed }, enumWorkItemStatusses.Completed);
                        lastGPSTime = DateTime.UtcNow;
                    }
                }
                catch { Thread.Sleep(2000); }

                Thread.Sleep(500);
            }
        }

        private void SetupSocket(string url)
        {
            // The socket is always replaced, because a closed socket cannot be reconnected; the
            // connection layer is also released and set up again for the same URL.
            if (client != null)
            {
                try { client.Close(); }
                catch { }

                client = null;
            }

            Connection.ReleaseAll();
            Connection.Setup(url);

            client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

        private void EnsureClientID()
        {
            int sleepTimes = 0;

            // Loops while the ID is not positive. A non-positive result without an exception
            // resets the failure count and retries every 4 s, so it can wait until the app exits.
            // Only five consecutive exceptions end the wait early, leaving ClientID not positive.
            while ((ClientID <= 0) && (!ApplicationExitHandler.AppExiting))
            {
                try
                {
                    SetupSocket(URL);
                    ClientID = DataAccess.GetClientID();
                    
                    // Licensed reflects whether a positive ID came back.
                    GlobalData.Licensed = (ClientID > 0);

                    if (ClientID <= 0)
                    {
                        GlobalData.Licensed = false;
                        Thread.Sleep(4000);
                    }

                    sleepTimes = 0;
                }
                catch
                {
                    GlobalData.Licensed = false;
                    Thread.Sleep(4000);

                    sleepTimes++;
                    if (sleepTimes >= MaxLicensingRetries)
                        break;
                }
            }
        }

        private void ProcessSocket()
        {
            // Reads only what is already buffered, so this call never blocks waiting for data.
            if (client != null && client.Connected && client.Available > 0)
            {
                // Takes all available bytes in one read; each byte is treated as one command code.
                byte[] buffer = new byte[client.Available];
                client.Receive(buffer);

                //reset the ping timeout...
                if (buffer.Where(p => p == (byte)ClientCommand.Ping).Count() > 0)
                    lastPingReceived = DateTime.UtcNow;

                // One reply is sent for every received byte, whatever its value. For a ping, when
                // a full sync started earlier today (UTC), the reply is byte 255 followed by the 4
                // bytes of milliseconds since UTC midnight, in machine byte order. In every other
                // case the single ping byte is sent.
                for (int i = 0; i < buffer.Length; i++)
                {
                    int lastSyncMS = 0;

                    if (Current.LastStartFullSync != DateTime.MinValue)
                    {
                        // Example: a full sync started at 02:30 UTC today gives 9,000,000 ms. One
                        // started on an earlier day gives a negative value, so lastSyncMS stays 0
                        // and a plain ping goes out.
                        double syncMS = (Current.LastStartFullSync - DateTime.UtcNow.Date).TotalMilliseconds;

                        if (syncMS > 0 && syncMS <= Int32.MaxValue)
                            lastSyncMS = Convert.ToInt32(syncMS);
                    }


                    if (buffer[i] == (byte)ClientCommand.Ping && lastSyncMS > 0)
                    {
                        byte[] message = new byte[5];

                        //255 will be classified as last sync...
                        message[0] = 255;

                        //get last sync time in milliseconds
                        BitConverter.GetBytes(lastSyncMS).CopyTo(message, 1);

                        client.Send(message);
                    }
                    else
                    {
                        //fake it
                        client.Send(new byte[] { (byte)ClientCommand.Ping });
                    }
                }

                // Commands run on a separate background thread, so a slow command such as a reboot
                // does not stall this loop.
                new ProcessBuffer(buffer, this).Start();

                // A Disconnect byte anywhere in the batch ends this pass with an exception after
                // the batch has been handed off; the Run catch then closes and rebuilds the
                // socket.
                for (int i = 0; i < buffer.Length; i++)
                {
                    if (buffer[i] == (byte)ClientCommand.Disconnect)
                        throw new Exception("Server requested reconnection");
                }
            }
        }

        private void ProcessServerSyncQueue()
        {
            //not done anything for a while, do a quick sync to keep the client database up to date...
            if (!isSyncThreadRunning && !ClientSyncAgent.IsSyncing && serverSyncQueue.Count > 0)
            {
                // A sync is held back for high CPU when no delay window is open or the open window
                // is still within DelaySyncTimeout minutes. Then SyncDelayed is raised, the window
                // start is recorded once, and the method returns with the entries still queued.
                // After the timeout, or when the timeout is 0 or less and a window is open, the
                // CPU check is skipped. Example: with a timeout of 10 and the CPU busy from t=0,
                // the sync starts anyway at t=11 min.
                if (startSyncDelay == null || (AppConfig.DelaySyncTimeout > 0 &&
                    (DateTime.UtcNow - startSyncDelay.Value).TotalMinutes <= AppConfig.DelaySyncTimeout))
                {
                    if (AppConfig.MonitorCPUAndDelaySync && CPUUsage.Current.LastCPUPercentage >= AppConfig.DelaySyncAtCPUPercentage)
                    {
                        if (null != SyncDelayed)
                            SyncDelayed(this, new SyncDelayedEventArgs(CPUUsage.Current.LastCPUPercentage));

                        if (startSyncDelay == null)
                            startSyncDelay = DateTime.UtcNow;

                        Thread.Sleep(50);
                        return;
                    }
                }

                // Getting here closes any delay window, so the next high-CPU reading opens a fresh
                // one.
                startSyncDelay = null;

                // Full syncs leave the queue before their thread starts, so they are not started
                // twice; all pending full entries collapse into one RunPushSync.
                lock (serverSyncQueue)
                {
                    if (ServerSyncQueue.Where(sq => !sq.MessagesOnly).Count() > 0)
                    {
                        ServerSyncQueue.Where(sq => !sq.MessagesOnly).ToList().ForEach(sq => serverSyncQueue.Remove(sq));
                        syncThread = new Thread(RunPushSync);
                        syncThread.IsBackground = true;
                        syncThread.Start();
                    }
                }

                // Messages-only entries are handled the same way with RunMessageSync. Both threads
                // may start in the same call, and syncThread then refers to the later one.
                lock (serverSyncQueue)
                {
                    if (ServerSyncQueue.Where(sq => sq.MessagesOnly).Count() > 0)
                    {
                        ServerSyncQueue.Where(sq => sq.MessagesOnly).ToList().ForEach(sq => serverSyncQueue.Remove(sq));
                        syncThread = new Thread(RunMessageSync);
                        syncThread.IsBackground = true;
                        syncThread.Start();
                    }
                }

                lastQueueSync = DateTime.UtcNow;
                lastFailoverSync = DateTime.UtcNow;
            }
        }

        private void ConnectToServer()
        {
            // Without a network link nothing happens; the socket stays unconnected and a later
            // pass retries.
            if (Connection.Connected)
            {
                ClientSyncAgent csa = DataAccess.GetSyncAgent();

                // A sync already done at login is used up once here instead of being repeated.
                // Otherwise a client that has never synced gets the login sync and others get a
                // push or request sync, run synchronously before the socket connects.
                if (csa.DidLoginSync)
                {
                    csa.DidLoginSync = false;
                }
                else if (!ClientSyncAgent.IsSyncing)
                {
                    bool sync = false;

                    if (csa.LastSuccessfullSync == DateTime.MinValue)
                        sync = csa.SetupLoginSync();
                    else
                        sync = csa.SetupPushOrRequestSync();

                    if (sync)
                        csa.SyncOrInitializeAndSync();

                    lastFailoverSync = DateTime.UtcNow;
                }

                IPAddress serverIP = null;

                try
                {
                    // A host name is resolved through DNS; if that fails, Server is parsed as a
                    // literal IP address, which throws if it is neither.
                    serverIP = Dns.GetHostEntry(Server).AddressList[0];
                }
                catch
                {
                    serverIP = IPAddress.Parse(Server);
                }

                client.Connect(new IPEndPoint(serverIP, DefaultServerPort));
                Thread.Sleep(100);

                // Handshake: send the login line, then poll every 100 ms for up to 5 s for a
                // reply.
                client.Send(GetLoginData());
                DateTime waitStart = DateTime.UtcNow;

                while (client.Available == 0 && (DateTime.UtcNow - waitStart).TotalSeconds <= 5 && !ApplicationExitHandler.AppExiting)
                    Thread.Sleep(100);

                if (client.Available > 0)
                {
                    string conf = ReadSocket(client);
                    // The reply is read up to its first NUL and must contain "Connected:" followed
                    // by the heartbeat; for example "Connected:30000" gives HeartBeat 30000. A
                    // reply with no NUL makes Substring throw, which ends the attempt just as a
                    // missing confirmation does.
                    string confirm = conf.Substring(0, conf.IndexOf('\0'));

                    if (confirm.IndexOf("Connected:", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        HeartBeat = Convert.ToInt32(confirm.Substring(confirm.IndexOf(":") + 1));
                    else
                        throw new Exception("No Confirmation Received");

                    // A positive heartbeat marks success and restarts the ping timer, so Connected
                    // stays true until the first heartbeat interval plus grace has passed.
                    if (HeartBeat > 0)
                    {
                        fail = 0;
                        lastConnected = DateTime.UtcNow;
                        lastQueueSync = lastConnected;

                        lastPingReceived = lastConnected;
                    }
                    else
                        throw new Exception("No Confirmation Received");
                }
                else
                    throw new Exception("No Confirmation Received");
            }
        }

        private byte[] GetLoginData()
        {
            // The ID defaults to a device ID derived from the service URL and user name. It is
            // replaced by the hardware serial number when a device detail provider exists, and any
            // error there keeps the default. The login line is "CON:" plus the ID, ended by a NUL
            // byte.
            string id = WinHelper.GetDeviceID(AppConfig.ZenroLinServiceDataUrl + GlobalData.CurrentUser.UserName);

            try
            {
                if (DeviceDetailFactory.HasDetail)
                    id = DeviceDetailFactory.GetDeviceDetailProvider().GetSerialNumber();
            }
            catch { }

            return Encoding.Default.GetBytes(String.Format("CON:{0}\0", id)); 
        }

        private void ProcessClientSyncQueue()
        {
            // Runs at most once per ClientSyncFrequency milliseconds, counted from lastQueueSync,
            // which a successful handshake in ConnectToServer also resets.
            TimeSpan queueSyncTime = DateTime.UtcNow - lastQueueSync;

            if (queueSyncTime.TotalMilliseconds >= AppConfig.ClientSyncFrequency)
            {
                // Uses the same CPU delay window as ProcessServerSyncQueue, sharing
                // startSyncDelay, with a shorter 20 ms pause.
                if (startSyncDelay == null || (AppConfig.DelaySyncTimeout > 0 &&
                    (DateTime.UtcNow - startSyncDelay.Value).TotalMinutes <= AppConfig.DelaySyncTimeout))
                {
                    if (AppConfig.MonitorCPUAndDelaySync && CPUUsage.Current.LastCPUPercentage >= AppConfig.DelaySyncAtCPUPercentage)
                    {
                        if (null != SyncDelayed)
                            SyncDelayed(this, new SyncDelayedEventArgs(CPUUsage.Current.LastCPUPercentage));

                        if (startSyncDelay == null)
                            startSyncDelay = DateTime.UtcNow;

                        Thread.Sleep(20);
                        return;
                    }
                }

                startSyncDelay = null;

                // All pending client requests collapse into a single server sync, and none is
                // added if a full server sync is already queued.
                if (!ClientSyncAgent.IsSyncing && syncQueue.Count > 0)
                {
                    lock (syncQueue)
                    {
                        syncQueue.Clear();
                    }

                    //new sync created with EVERY ping, check for a sreially server sync only and do a really small sync if thats the case...
                    if (ServerSyncQueue.Where(sq => !sq.MessagesOnly).Count() == 0)
                        QueueAServerSync();
                }

                // The timer restarts even when nothing was queued, so the next check waits a full
                // interval.
                lastQueueSync = DateTime.UtcNow;
                lastFailoverSync = DateTime.UtcNow;
            }
        }

        private void RunPushSync()
        {
            // The flag is cleared on both success and failure, so a failed sync does not block
            // later ones.
            isSyncThreadRunning = true;

            try
            {
                ClientSyncAgent csa = DataAccess.GetSyncAgent();

                // The sync runs only when setup reports that there is something to do.
                if (csa.SetupPushOrRequestSync())
                    csa.SyncOrInitializeAndSync();

                isSyncThreadRunning = false;
            }
            catch (Exception exc)
            {
                ExceptionHandling.HandleException(exc, true);
                isSyncThreadRunning = false;
            }

        }

        private void RunMessageSync()
        {
            // Same pattern as RunPushSync, but for messages only; failures are reported without
            // the extra flag.
            isSyncThreadRunning = true;

            try
            {
                ClientSyncAgent csa = DataAccess.GetSyncAgent();

                if (csa.SetupMessagesSync())
                    csa.SyncOrInitializeAndSync();

                isSyncThreadRunning = false;
            }
            catch (Exception exc)
            {
                ExceptionHandling.HandleException(exc);
                isSyncThreadRunning = false;
            }

        }

        /// <summary>
        /// Adds a timestamp without taking the list lock; the listener thread consumes the entries
        /// in ProcessClientSyncQueue.
        /// </summary>
        public void QueueAClientSync()
        {
            SyncQueue.Add(DateTime.UtcNow);
        }

        public void QueueAServerSync()
        {
            QueueAServerSync(false);
        }

        /// <summary>
        /// Queues a server sync that ProcessServerSyncQueue picks up on the listener thread;
        /// messagesOnly chooses RunMessageSync over RunPushSync.
        /// </summary>
        public void QueueAServerSync(bool messagesOnly)
        {
            ServerSyncQueue.Add(new QueuedSync { QueuedAt = DateTime.UtcNow, MessagesOnly = messagesOnly });
        }

        private string ReadSocket(Socket socket)
        {
            // Reads in 512-byte chunks, waiting with no timeout for each chunk, and keeps going
            // while more bytes are already available. A zero-byte read ends it. Bytes are decoded
            // with the platform default encoding.
            byte[] byteData = new byte[512];
            StringBuilder sb = new StringBuilder();

            do
            {
                IAsyncResult ar = socket.BeginReceive(byteData, 0, byteData.Length, SocketFlags.None, null, null);

                if (!ar.AsyncWaitHandle.WaitOne())
                    break;

                int bytesRead = socket.EndReceive(ar);

                if (bytesRead <= 0)
                    break;

                sb.Append(Encoding.Default.GetString(byteData, 0, bytesRead));
            }
            while (socket.Available > 0);

            return sb.ToString();
        }

        private void DoCommand(ClientCommand command)
        {
            // A ping only refreshes the heartbeat, which ProcessSocket has already done, and
            // raises no event.
            if (command == ClientCommand.Ping)
                return;

            switch (command)
            {
                // Both sync commands reset lastConnected to MinValue, and the command is also
                // passed on to subscribers below.
                case ClientCommand.SyncAll:
                    lastConnected = DateTime.MinValue;
                    break;

                case ClientCommand.SyncMessages:
                    lastConnected = DateTime.MinValue;
                    break;

                case ClientCommand.RebootOnLogout:
                    //its a reboot on logout command
                    RebootOnLogout = true;
                    break;

                // Reboot acts at once, while RebootOnLogout only sets the static flag.
                case ClientCommand.Reboot:
                    //its a reboot command
                    WinHelper.Reboot();
                    break;
            }

            // Raised on the ProcessBuffer background thread, so UI subscribers must switch to
            // their own thread.
            if (null != ClientCommandReceived)
            {
                ClientCommandReceived(this, new ClientCommandEventArgs(command));
            }
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            try
            {
                // Resetting the ID makes EnsureClientID fetch it again after the next Start.
                ClientID = -1;
                // Clearing Running ends the Run loop at its next check; the thread is not joined.
                this.Running = false;

                if (client != null)
                {
                    try { client.Close(); }
                    catch { }
                }

                lastConnected = DateTime.MinValue;
                lastConnectedStatus = false;
                lastFailoverSync = DateTime.MinValue;
                lastNetworkStatus = false;
                lastQueueSync = DateTime.MinValue;
                licenseTries = 0;
            }
            catch (Exception exc)
            {
                ExceptionHandling.HandleException(exc);
            }
        }

        /// <summary>
        /// Starts a background thread to listen for pushes from the server
        /// </summary>
        public void Start()
        {
            // Stops first, so a second Start replaces the running loop; the old thread also exits
            // because lThread no longer points to it.
            Stop();

            try
            {
                this.syncQueue = new List<DateTime>();
                this.serverSyncQueue = new List<QueuedSync>();

                this.lThread = new Thread(Run);
                this.lThread.IsBackground = true;

                // Running must be true before the thread starts, or Run would exit on its first
                // check.
                Running = true;

                this.lThread.Start();
            }
            catch (Exception exc)
            {
                ExceptionHandling.HandleException(exc);
            }
        }

		/// <summary>
		/// Releases all the left over stuff in memory.
		/// </summary>
		public void Dispose()
		{
			Stop();

			// Also disposes the shared CPUUsage instance used by the CPU checks.
			CPUUsage.Current.Dispose();

			// Detaches subscribers so that a replaced listener no longer references them.
			this.ClientCommandReceived = null;
			this.ConnectedStatusChanged = null;
		}

		/// <summary>
		/// Handles one batch of received bytes on its own background thread, calling DoCommand for
		/// each distinct command in the order first seen. Duplicates in the same batch run only
		/// once; for example a batch A, B, A runs A and then B.
		/// </summary>
		class ProcessBuffer
        {
            Thread thread;

            /// <summary>
            /// Builds and starts the processor in one call and returns it.
            /// </summary>
            public static ProcessBuffer Start(byte[] buffer, PushListener push)
            {
                ProcessBuffer pb = new ProcessBuffer(buffer, push);
                pb.Start();

                return pb;
            }

            public byte[] Buffer { get; set; }
            public PushListener PushListener { get; set; }

            public ProcessBuffer(byte[] buffer, PushListener push)
            {
                Buffer = buffer;
                this.PushListener = push;
            }

            public void Process()
            {
                List<ClientCommand> procd = new List<ClientCommand>();

                // An error from one command stops the rest of the batch and is reported rather
                // than thrown, since nothing on this thread would catch it.
                try
                {
                    ClientCommand cmd;

                    foreach (byte b in Buffer)
                    {
                        cmd = (ClientCommand)b;

                        if (!procd.Contains(cmd))
                        {
                            procd.Add(cmd);
                            PushListener.DoCommand(cmd);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandling.HandleException(ex);
                }

                try
                {
                    procd.Clear();
                    procd = null;
                }
                catch { }
            }

            public void Start()
            {
                thread = new Thread(Process);
                thread.IsBackground = true;
                thread.Start();
            }
        }
    }

    /// <summary>
    /// Queued sync
    /// </summary>
    public class QueuedSync
    {
        /// <summary>
        /// Gets or sets the date time of when the sync was queued.
        /// </summary>
        /// <value>The queued at.</value>
        public DateTime QueuedAt { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [messages only].
        /// </summary>
        /// <value><c>true</c> if [messages only]; otherwise, <c>false</c>.</value>
        public bool MessagesOnly { get; set; }
    }
}
