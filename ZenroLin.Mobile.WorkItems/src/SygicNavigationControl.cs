/*
 * Hosts a blocking hand-off to an external navigation application on a work item form, and shows
 * sync progress while it waits. Initialize hooks the form's Load event. StartNavigate then either
 * defers, while a background sync is running, or resolves a destination and calls OpenNavigation.
 * OpenNavigation starts the external application and polls a static Navigating flag until
 * NavHandler clears it. NavHandler also raises a static route event, which each instance re-raises
 * to its own subscribers. The constructor subscribes to sync events and RemoveHandlers
 * unsubscribes them, so a maintainer must call RemoveHandlers when the control goes away.
 */
using System.Windows.Forms;
using System.Threading;
using ApplicationAPI;

namespace ZenroLin.Mobile.WorkItems
{
    using ZenroLin.Mobile.Controls;
    using ZenroLin.Exceptions;
    using ZenroLin.Mobile.Core;
    using ZenroLin.Mobile.Sync;
    using ZenroLin.Mobile.Style;
    using System;
    using ZenroLin.Mobile.Configuration;

    public class SygicNavigationControl : UserControl, IDirty, IRemoveHandlers
    {
        /// <summary>
        /// Result codes compared against SError.nCode after calls to the navigation API.
        /// </summary>
        private const int ErrorOk = 1;
        private const int ErrorGpsNotAvailable = -6;

        /// <summary>
        /// Event IDs that NavHandler matches to set or clear Navigating.
        /// </summary>
        private const int EventApplicationClosed = 1100;
        private const int EventUserQuit = 1101;
        private const int EventDestinationReached = 1103;
        private const int EventNavigationStarted = 1105;
        private const int EventExitRequested = 1200;

        private System.ComponentModel.IContainer components = null;
        private PictureBox pcbStatus;
        private Label lblSyncMessage;
        private ProgressBar prgbSync;
        private Label lblSyncStatus;

        public SygicNavigationControl()
        {
            InitializeComponent();

            Navigating = false;

            ClientSyncAgent.Current.Synchronized += Current_Synchronized;
            ClientSyncAgent.Current.SessionProgress += Current_SessionProgress;

            // Each instance subscribes to the static route event so that it can forward routes
            // raised by the static NavHandler.
            _RouteCalculated += new EventHandler<RouteInfoEventArgs>(SygicNavigationControl_RouteCalculated);
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SygicNavigationControl));
            this.pcbStatus = new System.Windows.Forms.PictureBox();
            this.lblSyncMessage = new System.Windows.Forms.Label();
            this.prgbSync = new System.Windows.Forms.ProgressBar();
            this.lblSyncStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pcbStatus
            // 
            this.pcbStatus.BackColor = System.Drawing.Color.White;
            this.pcbStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pcbStatus.Image = ((System.Drawing.Image)(resources.GetObject("pcbStatus.Image")));
            this.pcbStatus.Location = new System.Drawing.Point(0, 0);
            this.pcbStatus.Name = "pcbStatus";
            this.pcbStatus.Size = new System.Drawing.Size(236, 274);
            this.pcbStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            // 
            // lblSyncMessage
            // 
            this.lblSyncMessage.BackColor = System.Drawing.Color.White;
            this.lblSyncMessage.Location = new System.Drawing.Point(4, 4);
            this.lblSyncMessage.Name = "lblSyncMessage";
            this.lblSyncMessage.Size = new System.Drawing.Size(232, 55);
            this.lblSyncMessage.Text = "Background synchronization in progress. Navigation will be started when synchronization is complete.";
            this.lblSyncMessage.Visible = false;
            // 
            // prgbSync
            // 
            this.prgbSync.Location = new System.Drawing.Point(3, 238);
            this.prgbSync.Name = "prgbSync";
            this.prgbSync.Size = new System.Drawing.Size(230, 20);
            this.prgbSync.Visible = false;
            // 
            // lblSyncStatus
            // 
            this.lblSyncStatus.BackColor = System.Drawing.Color.White;
            this.lblSyncStatus.Location = new System.Drawing.Point(3, 221);
            this.lblSyncStatus.Name = "lblSyncStatus";
            this.lblSyncStatus.Size = new System.Drawing.Size(250, 20);
            this.lblSyncStatus.Text = "Sync Progress:";
            this.lblSyncStatus.Visible = false;
            // 
            // SygicNavigationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.prgbSync);
            this.Controls.Add(this.lblSyncStatus);
            this.Controls.Add(this.lblSyncMessage);
            this.Controls.Add(this.pcbStatus);
            this.Name = "SygicNavigationControl";
            this.Size = new System.Drawing.Size(236, 274);
            this.ResumeLayout(false);
        }

        #endregion

        #region EventArgs

        /// <summary>
        /// Static because NavHandler is static and has no instance to raise an event on. It stays
        /// shared until RemoveHandlers detaches each instance.
        /// </summary>
        private static EventHandler<RouteInfoEventArgs> _RouteCalculated;

        public class RouteInfoEventArgs : EventArgs
        {
            public RouteInfoEventArgs(SRouteInfo info)
            {
                RouteInfo = info;
            }
            public SRouteInfo RouteInfo { get; set; }
        }

        private EventHandler<RouteInfoEventArgs> _RouteCalculatedLocal;
        public event EventHandler<RouteInfoEventArgs> RouteCalculated
        {
            add
            {
                _RouteCalculatedLocal += value;
            }
            remove
            {
                _RouteCalculatedLocal -= value;
            }
        }

        void SygicNavigationControl_RouteCalculated(object sender, RouteInfoEventArgs e)
        {
            // Re-raises with this control as the sender, in place of the null sender used by
            // NavHandler.
            if (_RouteCalculatedLocal != null)
                _RouteCalculatedLocal(this, new RouteInfoEventArgs(e.RouteInfo));
        }



        #endregion

        #region Sygic Nav Application Handler for Routing
        /// <summary>
        /// The callback passed to InitApi. Because the handler is static, every instance shares one
        /// Navigating flag.
        /// </summary>
        public static CApplicationAPI.ApplicationHandler AppHnd = new CApplicationAPI.ApplicationHandler(NavHandler);
        private static bool Navigating = false;

        /// <summary>
        /// Sygic Navigation Handler / Events
        /// 
        /// Used to capture event where user starts / stops routing.
        /// </summary>
        public static void NavHandler(int nEventID, IntPtr strData)
        {
            switch (nEventID)
            {
                //Navigation ended
                case EventApplicationClosed:
                case EventUserQuit:
                    // Closing the application or quitting clears Navigating, which ends the
                    // polling loop in OpenNavigation.
                    Navigating = false;
                    break;
                //Navigation started
                case EventNavigationStarted:
                    Navigating = true;
                    if (_RouteCalculated != null)
                    {
                        SError eError = null;
                        SRouteInfo sRouteInfo = new SRouteInfo();
                        // Asks the navigation application for the route just started, waiting up
                        // to 5000 ms.
                        CApplicationAPI.GetRouteInfo(out eError, out sRouteInfo, 5000);
                        // Route info is raised only when the call reports ErrorOk.
                        if (eError.nCode != ErrorOk)
                            break;
                        _RouteCalculated(null, new RouteInfoEventArgs(sRouteInfo));
                    }
                    break;

                // destination is reached
                case EventDestinationReached:
                case EventExitRequested:
                    Navigating = false;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region IWorkItemUI

        public bool Done { get; set; }

        public IWorkItemForm WorkItemForm
        {
            get
            {
                // Null unless the top-level control is a work item form.
                return this.TopLevelControl as IWorkItemForm;
            }
        }

        public string Address { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        #endregion

        #region IDirty Members

        public bool IsDirty
        {
            get
            {
                // Always false, so this control never marks the work item as changed.
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Must be called after the control has been placed on its form. It casts TopLevelControl
        /// to Form, and navigation starts only when that form loads.
        /// </summary>
        public void Initialize()
        {
            ((Form)TopLevelControl).Load += new EventHandler(SygicNavigationControl_Load);
        }

        void SygicNavigationControl_Load(object sender, EventArgs e)
        {
            StartNavigate();
        }

        private bool navigationStarted = false;
        private bool syncDone = false;
        private void StartNavigate()
        {
            // Guards against starting twice, because both form Load and the sync-complete handler
            // call this method.
            if (navigationStarted)
                return;

            // While a sync runs, only the progress panel is shown. Current_Synchronized calls this
            // method again when the sync finishes.
            if (!syncDone && ClientSyncAgent.IsSyncing)
            {
                lblSyncMessage.Visible = lblSyncStatus.Visible = prgbSync.Visible = true;
                return;
            }

            // A zero latitude or zero longitude counts as no location and falls through to the
            // address lookup.
            if (Latitude != 0 && Longitude != 0)
            {
                OpenNavigation(Latitude, Longitude);
            }
            else if (!String.IsNullOrEmpty(Address) && MessageBox.Show("Location was not provided from server. Try to lookup from address?", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                SError eError = null;
                LONGPOSITION stLocation;
                // On success navigation is opened to the position found here.
                CApplicationAPI.LocationFromAddress(out eError, out stLocation, Address, false, 5000);

                // The API returns positions scaled by 100000. For example, a Latitude of 5150000
                // becomes 51.5 degrees.
                if (eError.nCode == ErrorOk)
                    OpenNavigation(stLocation.Latitude / 100000d, stLocation.Longitude / 100000d);

                if (eError.nCode != ErrorOk && MessageBox.Show("Location cannot be found. Open Navigation anyway?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    // Unable to find location then open standard navigation
                    OpenNavigation(0, 0);
            }
            else if (MessageBox.Show("No location was provided from the server. Open Navigation anyway?", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                OpenNavigation(0, 0);
            }
            // Set even when the user declines every prompt. The form then advances with Next, so
            // the step is not offered again.
            navigationStarted = true;
            this.WorkItemForm.Next();
        }

        public void OpenNavigation(string address)
        {
            SError eError = null;
            LONGPOSITION stLocation;
            CApplicationAPI.LocationFromAddress(out eError, out stLocation, address, false, 5000);

            if (eError.nCode == ErrorOk)
                OpenNavigation(stLocation.Latitude / 100000d, stLocation.Longitude / 100000d);

            if (eError.nCode != ErrorOk)
            {
                MessageBox.Show("Location cannot be found.", MessageBoxButtons.OK);
                OpenNavigation(0, 0);
            }
        }

        /// <summary>
        /// Open / Start Sygic Navigation
        /// </summary>
        public void OpenNavigation(double latitude, double longitude)
        {
            try
            {
                // Hides the sync panel, because the sync is either finished or not needed by the
                // time navigation opens.
                lblSyncMessage.Visible = lblSyncStatus.Visible = prgbSync.Visible = false;

                // Background sync is paused for the whole navigation session. The finally block
                // resumes it on every exit path, including the early return.
                ClientSyncAgent.PauseSync = true;
                try
                {

                    StyledForm.SetTopMostAll(false);
                    string navPath = "\\Storage Card\\Drive\\WindowsMobile\\Drive.exe";
                    // A SygicNavExecutable config entry overrides the default path on the storage
                    // card.
                    if (AppConfig.Config.ContainsKey("SygicNavExecutable"))
                        navPath = AppConfig.Config["SygicNavExecutable"];
                    
                    if (!System.IO.File.Exists(navPath))
                    {
                        MessageBox.Show("Sygic Navigation has not been configured. Please insert the Maps SDCard.", "Navigation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, this.Parent as Form , 60);
                        return;
                    }

                    CApplicationAPI.InitApi(navPath, AppHnd, 0, 0, Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height, true);

                    Application.DoEvents();

                    SError eError = null;
                    SWayPoint sDestination = new SWayPoint();
                    // Degrees are scaled by 100000 and rounded to integers, and longitude is
                    // passed first. For example, latitude 51.5 and longitude -0.12 give
                    // LONGPOSITION(-12000, 5150000).
                    sDestination.Location = new LONGPOSITION(Convert.ToInt32(longitude * 100000d), Convert.ToInt32(latitude * 100000d));

                    // Try bring app to from and navigate..
                    eError = null;
                    CApplicationAPI.BringApplicationToForeground(out eError, 5000);

                    eError = null;
                    // Repeats only when the GPS is unavailable and the user chooses Retry. Any
                    // other result sets Navigating and leaves the loop.
                    while (true)
                    {
                        CApplicationAPI.StartNavigation(out eError, ref sDestination, 0, true, false, 10000);

                        // A null error is treated as success, the same as ErrorOk.
                        if (eError == null)
                        {
                            Navigating = true;
                            break;
                        }

                        if (eError.nCode != ErrorOk)
                        {
                            // GPS not available?
                            if (eError.nCode == ErrorGpsNotAvailable)
                            {
                                if (MessageBox.Show("Could not set destination. GPS Signal may be unavailable. Retry?", "Navigate", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                                    continue;
                            }
                            Navigating = false;
                            break;
                        }
                        else
                        {
                            Navigating = true;
                            break;
                        }
                    }

                    // Blocks the calling thread in 500 ms steps until NavHandler clears Navigating
                    // on quit, close, arrival or exit. When called from form Load, this is the UI
                    // thread.
                    while (Navigating)
                    {
                        Thread.Sleep(500);
                    }
                    CApplicationAPI.BringApplicationToBackground(out eError, 5000);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while navigating.", "Navigation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, this.Parent as Form, 60);
                    ExceptionHandling.HandleException(ex);
                }
                finally
                {
                    // Runs after navigation, after an error or after the missing-executable
                    // return: it marks the control done, closes the API, restores top-most to the
                    // kiosk setting and resumes sync.
                    Done = true;
                    CApplicationAPI.CloseApi();
                    StyledForm.SetTopMostAll(AppConfig.KioskMode);
                    ClientSyncAgent.PauseSync = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        #region Sync Status

        void Current_Synchronized(object sender, SyncStatisticsEventArgs e)
        {
            if (this.IsDisposed)
                return;

            // Sync events may arrive off the UI thread. From another thread, UpdateDone marks the
            // sync finished before StartNavigate runs. On the UI thread, UpdateStatus runs before
            // StartNavigate.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(UpdateDone));
                this.Invoke(new Action(StartNavigate));
            }
            else
            {
                UpdateStatus();
                StartNavigate();
            }
        }

        private int syncProgress = 0;
        private void Current_SessionProgress(object sender, SynchronizationProgressEventArgs e)
        {
            syncProgress = e.PercentCompleted;

            // Any progress below 100 marks the sync as not done, so StartNavigate keeps waiting.
            if (syncProgress < 100)
                syncDone = false;

            if (this.IsDisposed)
                return;

            if (this.InvokeRequired)
            {
                this.Invoke(new Action(UpdateStatus));
            }
            else
            {
                UpdateStatus();
            }
        }

        public void UpdateStatus()
        {
            if (this.IsDisposed)
                return;

            // Nothing is shown until the sync agent reports a stage name.
            if (ClientSyncAgent.Current == null || ClientSyncAgent.Current.LastStage == null)
                return;
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                char? prevChar = null;
                foreach (char ch in ClientSyncAgent.Current.LastStage)
                {
                    // Inserts a space before each uppercase letter that is not first and does not
                    // follow a space. For example, DownloadingChanges becomes Downloading Changes.
                    if (sb.Length > 0 && (prevChar != ' ' && char.IsUpper(ch)))
                    {
                        sb.Append(" ");
                        sb.Append(ch);
                    }
                    else
                        sb.Append(ch);

                    prevChar = ch;
                }

                string stage = sb.ToString();
                // Cut to 28 characters to fit the status label.
                if (stage.Length > 28)
                    stage = stage.Substring(0, 28);

                #region Update Synch Status label
                prgbSync.Value = syncProgress;
                this.lblSyncStatus.Text = String.Format("{0}", stage);
                sb = null;
                #endregion
            }
            catch
            {
            }
        }

        public void UpdateDone()
        {
            // Lets StartNavigate proceed even if the sync agent still reports that it is syncing.
            syncDone = true;
            #region Update Synch Status label
            prgbSync.Value = 100;
            this.lblSyncStatus.Text = "Done";
            lblSyncMessage.Text = "Starting Navigation...";
            #endregion
        }

        #endregion

        #region IRemoveHandlers Members

        public void RemoveHandlers()
        {
            ClientSyncAgent.Current.Synchronized -= Current_Synchronized;
            ClientSyncAgent.Current.SessionProgress -= Current_SessionProgress;
            // Removing a new delegate works because delegates that share a target and method
            // compare equal, so this detaches the subscription made in the constructor.
            _RouteCalculated -= new EventHandler<RouteInfoEventArgs>(SygicNavigationControl_RouteCalculated);
        }

        #endregion
    }
}
