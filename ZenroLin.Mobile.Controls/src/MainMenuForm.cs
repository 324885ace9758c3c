/*
 * Runs the phone's main menu. It shows four tiles (work list, create new, sync and messages), or a
 * custom menu control created from a configured type name, above a status bar that reports
 * connection and sync state. The constructor subscribes to events from the sync agent, the push
 * listener, data access, the work item provider and, optionally, CPU usage. Handlers that can fire
 * off the UI thread marshal with Invoke and refresh the tiles through UpdateStatus,
 * UpdateConnectionStatus and MessagesUpdate. Choosing a tile sets SelectedMenuItem, and Go opens
 * the matching modal form or runs Sync. Sync, the reinitialize handlers and the progress handlers
 * share syncForm and doneSync. Logout tears down push, GPS, sync and data connections, shows the
 * login form and closes this form, and OnClosed then unsubscribes the handlers.
 */
using Microsoft.Synchronization;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Enums;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.Sync;
using ZenroLin.Mobile.Devices.GPS;
using ZenroLin.Mobile.Core.Push;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZenroLin.Mobile.WinApi;
using System.Drawing;
using ZenroLin.Shared.Core;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Mobile.Controls
{
    ///<summary>Normal Phone Main Menu</summary>
    public class MainMenuForm :StyledForm
    {
        #region Private members
        /// <summary>
        /// Cached count of open work items from QueryHelper. Go and UpdateStatus refresh it, and a
        /// zero value can disable Next through EnsureNext.
        /// </summary>
        private int countOpenWorkItems = 0;
        /// <summary>
        /// Starts as NotSpecified, so the first assignment in the constructor counts as a change
        /// and colours the work list tile.
        /// </summary>
        private enumMainMenuItem selectedMenuItem = enumMainMenuItem.NotSpecified;
        /// <summary>
        /// Last percentage reported by SessionProgress. It is -1 until any progress arrives, and
        /// UpdateConnectionStatus shows a percentage only when it is 0 or more.
        /// </summary>
        private int syncProgress = -1;
        /// <summary>
        /// Used by Current_ClientCommandReceived to run DoCommand on the UI thread through
        /// Control.Invoke.
        /// </summary>
        private delegate void DoCommandDelegate(ClientCommand command);
        private DoCommandDelegate doCommand;
        /// <summary>
        /// Set to false when a sync progress form is about to be shown and to true once the sync
        /// finishes; the progress handlers stop touching syncForm once it is true.
        /// </summary>
        private bool doneSync;
        /// <summary>
        /// Progress form taken from SynchronizingProgressForm.Instance by Sync or
        /// Current_BeginReinitialize; both close it and set it back to null when they finish.
        /// </summary>
        private SynchronizingProgressForm syncForm;
        /// <summary>
        /// Wraps Logout(bool); it is created in the constructor and called by DoCommand for the
        /// remote Logout and ClearData commands.
        /// </summary>
        private delegate void LogoutDelegate(bool backupDeleteDB);
        private LogoutDelegate lDelegate;
        #endregion Private members
        #region Properties
        /// <summary>
        /// Changing the value recalculates whether Next is enabled and recolours the old and new
        /// tiles; assigning the current value does nothing.
        /// </summary>
        public enumMainMenuItem SelectedMenuItem 
        { 
            get { return selectedMenuItem; } 
            set 
            { 
                if (selectedMenuItem != value)
                {
                    // Keeps the previous value so ItemChanged can reset that tile to the
                    // unselected colour.
                    enumMainMenuItem old = selectedMenuItem;
                    selectedMenuItem = value;
                    EnsureNext();
                    ItemChanged(old);
                }
            }
        }

        /// <summary>
        /// The setter is private; a change reruns EnsureNext because an empty work list can disable
        /// Next.
        /// </summary>
        public int CountOpenWorkItems 
        {
            get { return countOpenWorkItems; }
            private set
            {
                if (countOpenWorkItems != value)
                {
                    countOpenWorkItems = value;
                    EnsureNext();
                }
            }
        }

        /// <summary>
        /// Lazy loaded login form.
        /// </summary>
        internal LoginForm LoginForm
        {
            get 
            {
                // Always hands back the shared LoginForm.Instance; this form keeps no reference of
                // its own.
                return LoginForm.Instance; 
            }
        }

        /// <summary>
        /// Set only by the constructor when StyleConfig.CustomMenuControlType is configured. While
        /// it is non-null, arrow keys, Enter and Next are ignored here and EnsureNext keeps Next
        /// enabled.
        /// </summary>
        public IMenuControl CustomMenuControl
        {
            get;
            private set;
        }

        /// <summary>
        /// The work item list opened by Go; Logout closes it if it is still open.
        /// </summary>
        private WorkItemListForm CurrentListForm
        {
            get;
            set;
        }

        #endregion Properties
        #region Constructors


        /// <summary>
        /// Each step below needs the designer controls, so InitializeComponent must run first.
        /// </summary>
        public MainMenuForm()
        {
            InitializeComponent();

            //Add custom menu control if needed
            if (!string.IsNullOrEmpty(StyleConfig.CustomMenuControlType))
            {
                // The configured name has to resolve through Type.GetType, which means an
                // assembly-qualified name unless the type is in this assembly or mscorlib. The
                // instance is then created from the type's own assembly and must be a Control
                // implementing IMenuControl, or the casts below throw.
                Type type = Type.GetType(StyleConfig.CustomMenuControlType);

                Control control = (Control)type.Assembly.CreateInstance(type.FullName);
                control.Dock = DockStyle.Fill;

                //expose the control as I menu control
                CustomMenuControl = (IMenuControl)control;

                // Gives the custom control a reference back to this form.
                CustomMenuControl.ParentMainMenuForm = this;

                // The custom control fills pnlCustomMenu, which is made visible and raised over
                // the tiles.
                pnlCustomMenu.Controls.Add(control);
                pnlCustomMenu.Visible = true;
                pnlCustomMenu.BringToFront();
                // In front, pnlMain is docked last: below the user/date line, not under it.
                pnlMain.BringToFront();
            }

            // The tiles are positioned by hand below, and the panel does not scroll.
            pnlMain.AutoScroll = false;

            // A static event; OnClosed removes this handler again.
            WorkItemsData.WorkItemsDataLoaded += new EventHandler<WorkItemsDataLoadedEventArgs>(WorkItemsData_WorkItemsDataLoaded);

            MenuItemControl mi = (MenuItemControl)MenuByItem(enumMainMenuItem.WorkList);
            // Centres the four tiles vertically with an offset of 3. With the designer sizes
            // (panel height 186, tile height 45): (186 - 4 × 45) / 2 = 3, plus 3 gives a first top
            // of 6. The four tiles then sit at 6, 52, 98 and 144, each one 1 pixel below the
            // previous tile.
            int top = Convert.ToInt32((Convert.ToDouble(pnlMain.Height) - 4d * mi.Height) / 2d) + 3;

            // Relies on enum values 0 to 3 being the four tiles that MenuByItem maps. Any other
            // value returns null there, and the assignments that follow would fail.
            for (int key = 0; key <= 3; key++)
            {
                mi = (MenuItemControl)MenuByItem((enumMainMenuItem)key);
                mi.MenuItem = (enumMainMenuItem)key;
                // Each tile is 3 pixels narrower than the panel's client area and starts 1 pixel
                // from its left edge.
                mi.Width = pnlMain.ClientRectangle.Width - 3;
                mi.Top = top;
                mi.Left = 1;
                mi.ForeColor = StyleManager.MainMenuUnSelectedColor;
                top = top + mi.Height + 1;
            }

            //This will perform initial set up on the labels.
            //and caculate the count of "open" work items.
            UpdateStatus();

            lDelegate = new LogoutDelegate(Logout);

            // ClientSyncAgent.Current and PushListener.Current outlive this form. Every
            // subscription added here needs a matching removal in OnClosed, and the same handler
            // instances are removed there.
            ClientSyncAgent.Current.BeginReinitialize += new EventHandler(Current_BeginReinitialize);
            ClientSyncAgent.Current.EndReinitialize += new EventHandler(Current_EndReinitialize);
            ClientSyncAgent.Current.MessageReceived += new EventHandler<MessageReceivedEventArgs>(Current_MessageReceived);
            ClientSyncAgent.Current.Synchronized += new EventHandler<SyncStatisticsEventArgs>(Current_Synchronized);
            ClientSyncAgent.Current.StateChanged += new EventHandler<SessionStateChangedEventArgs>(Current_StateChanged);
            ClientSyncAgent.Current.SessionProgress += new EventHandler<SynchronizationProgressEventArgs>(Current_SessionProgress);
            ClientSyncAgent.Current.DatabaseSchemaVersionHasChanged += new EventHandler(Current_DatabaseSchemaVersionHasChanged);
            // added to support sync form display on SF devices
            ClientSyncAgent.Current.SessionProgress += new EventHandler<SynchronizationProgressEventArgs>(syncAgent_SessionProgress);
            // made PushListener have a singleton instance so we won't have any stale references.
            PushListener.Current.SyncDelayed += new EventHandler<SyncDelayedEventArgs>(Current_SyncDelayed);
            PushListener.Current.ConnectedStatusChanged += new EventHandler(Current_ConnectedStatusChanged);
            PushListener.Current.ClientCommandReceived += new EventHandler<ClientCommandEventArgs>(Current_ClientCommandReceived);
            DataAccess.TemplateCreated += new EventHandler<TemplateCreatedEventArgs>(DataAccess_TemplateCreated);
            Core.WorkItemProvider.RequestLogout += new EventHandler(WorkItemProvider_RequestLogout);
            // OnClosed checks the same flag before unsubscribing, so the flag must not change
            // while the form is open.
            if (AppConfig.DebugCPUUsage)
            {
                CPUUsage.Current.ReadInterval += new EventHandler(Current_ReadInterval);
            }
            // Selects the work list tile; ItemChanged is then called explicitly so the tile is
            // coloured as selected.
            SelectedMenuItem = enumMainMenuItem.WorkList;
            ItemChanged(SelectedMenuItem);

            // An empty format hides the time strip and stops the timer. tmrTime_Tick also stops
            // the timer if the format becomes empty later.
            if (string.IsNullOrEmpty(AppConfig.MenuDateTimeFormat))
            {
                tmrTime.Enabled = false;
                pnlTime.Visible = lblTime.Visible = false;
            }
            else
            {
                tmrTime.Enabled = true;
                pnlTime.Visible = lblTime.Visible = true;
            }
            doCommand = new DoCommandDelegate(DoCommand);
            this.Menu = mainMenu1;
            doneSync = false;
            // GlobalData.CurrentUser must already be set when this form is constructed.
            this.lblUser.Text = GlobalData.CurrentUser.UserName;
            // Push listening starts only after all handlers above are attached, so events it
            // raises from here on reach this form.
            PushListener.Current.Start();  //start the push green light

        }

        /// <summary>
        /// Called from a background thread, Provider encountered an issue during a login setup syc
        /// the Provider made a call helper method InvokeRequestLogout. This is wired up to this event.
        /// </summary>
        void WorkItemProvider_RequestLogout(object sender, EventArgs e)
        {
            // Clears NeedToLogout so a later schema-change prompt can appear again. Invoke is
            // synchronous, so the background caller waits until the logout has run on the UI
            // thread.
            Action act = () =>
            {
                Upgrade.NeedToLogout = false;
                Logout();
            };

            if (this.InvokeRequired)
            {
                Invoke(act);
            }
            else
            {
                act();
            }
        }

        void Current_ReadInterval(object sender, EventArgs e)
        {
            Action act = delegate
            {
                // The status bar is shared, so the next connection-status refresh replaces this
                // CPU reading.
                stbStatus.Text = "CPU=" + CPUUsage.Current.LastCPUPercentage;
            };
            if (this.InvokeRequired)
            {
                Invoke(act);
            }
            else
            {
                act();
            }
        }

        /// <summary>
        /// Shows the progress form while the sync agent reinitializes. Any form still open from an
        /// earlier run is closed first, and doneSync is reset so progress events update the new
        /// form.
        /// </summary>
        void Current_BeginReinitialize(object sender, EventArgs e)
        {
            try
            {
                //show the sync form
                if (syncForm != null)
                {
                    syncForm.Close();
                    syncForm = null;
                }
                doneSync = false;
                syncForm = SynchronizingProgressForm.Instance;
                syncForm.Show();
                Cursor.Current = Cursors.WaitCursor;
                if (syncForm != null)
                {
                    syncForm.Refresh();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleExceptionWithOwnerForm(ex, this);
            }
        }

        void Current_EndReinitialize(object sender, EventArgs e)
        {
            try
            {
                // Blocks the calling thread and polls every 50 ms until the sync flag clears or
                // the application starts exiting. doneSync is set only after that, so progress
                // updates continue until the sync has really ended. If no form was opened,
                // syncForm is null and the resulting exception goes to the exception handler.
                Cursor.Hide();
                syncForm.Refresh();

                while (!ZenroLinApplication.AppExiting &&  ClientSyncAgent.IsSyncing)
                {
                    System.Threading.Thread.Sleep(50);
                }

                doneSync = true;
                syncForm.Close();
                syncForm = null;
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleExceptionWithOwnerForm(ex, this);
            }
        }

        void WorkItemsData_WorkItemsDataLoaded(object sender, Controller.WorkItemsDataLoadedEventArgs e)
        {
            // Refreshes the tiles only when loading finds the root work list empty.
            if (e.IsRootWorkListEmpty)
            {
                UpdateStatus();
            }
        }

        public void Go()
        {
            // Acts on whichever tile is currently selected; clicks, Enter and Next all arrive
            // here.
            switch (SelectedMenuItem)
            {
                case enumMainMenuItem.WorkList:
                                        
                    // Recounts before opening, so a stale tile count does not decide the branch. A
                    // new list form is built on every visit, and it is shown modally only if the
                    // controller reload produced items and the form has not already been disposed.
                    CountOpenWorkItems = QueryHelper.GetCountOpenWorkItems();
                    if (CountOpenWorkItems > 0)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        //always create a new one.
                        CurrentListForm = new WorkItemListForm();

                        WIController.Current.Reload(String.Empty, true, false, Guid.Empty);

                        if (WIController.Current.Count > 0 && !CurrentListForm.IsDisposed)
                        {
                            CurrentListForm.ItemCompleted += new EventHandler(wiForm_ItemCompleted);
                            CurrentListForm.ItemRejected += new EventHandler(wiForm_ItemRejected);
                            CurrentListForm.ShowDialog();
                        }
                        //show main menu, unless a logout from the list has closed it
                        if (IsDisposed) break;
                        UpdateStatus();
                        this.Show();
                    }
                    else if (AppConfig.EmptyWorkListWorkItemTemplateFilter != null)
                    {
                        Cursor.Current = Cursors.Default;
                        Guid[] templates = WorkItemsData.ShowLookupMessagebox();
                        if (templates != null && templates.Length > 0)  // if user did not cancel CreateWIMessageBoxForm
                        {
                            Go();
                        }
                    }
                    break;
                case enumMainMenuItem.Templates:
                    Cursor.Current = Cursors.WaitCursor;
                    // Opens the template list modally, then refreshes the tiles unless a logout
                    // has closed this form meanwhile.
                    TemplateItemListForm tl = new TemplateItemListForm();
                    tl.ShowDialog();
                    if (IsDisposed) break;
                    UpdateStatus();
                    this.Show();
                    break;
                case enumMainMenuItem.Sync:
                    Cursor.Current = Cursors.WaitCursor;
                    this.Sync();
                    break;
                case enumMainMenuItem.Messages:
                    Cursor.Current = Cursors.WaitCursor;
                    // Opens the message list modally; the tiles are not refreshed afterwards here.
                    PushMessageForm fm = new PushMessageForm();
                    fm.ShowDialog();
                    break;
            }
            // Every branch ends with the default cursor, including when the Sync branch returns
            // early.
            Cursor.Current = Cursors.Default;
        }

        void Current_ClientCommandReceived(object sender, ClientCommandEventArgs e)
        {
            // Push commands can arrive after the form is closed; they are then dropped.
            if (IsDisposed)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                Invoke(doCommand, new object[] { e.ClientCommand });
            }
            else
            {
                DoCommand(e.ClientCommand);
            }
        }

        private void DoCommand(ClientCommand command)
        {
            // SyncAll and SyncMessages only queue a server sync, passing true for messages. Logout
            // shows the remote logout notice and then logs out with backup-delete. ClearData
            // cleans the database before taking the same logout path, and Exit ends the
            // application.
            switch (command)
            {
                case ClientCommand.SyncAll:
                    PushListener.Current.QueueAServerSync();
                    break;
                case ClientCommand.SyncMessages:
                    PushListener.Current.QueueAServerSync(true);
                    break;
                case ClientCommand.Logout:
                    RemoteLogoutForm fm = new RemoteLogoutForm();
                    fm.ShowDialog();
                    if (this.InvokeRequired)
                    {
                        lDelegate.Invoke(true);
                    }
                    else
                    {
                        this.Logout(true);
                    }
                    break;
                case ClientCommand.Exit:
                    ZenroLinApplication.Exit();
                    break;
                case ClientCommand.ClearData:
                    DataAccess.CleanDatabase();
                    if (this.InvokeRequired)
                    {
                        lDelegate.Invoke(true);
                    }
                    else
                    {
                        this.Logout(true);
                    }
                    break;
            }  
        }

        /// <summary>
        /// Refreshes the tile counts on the UI thread after the list form reports a rejection.
        /// </summary>
        void wiForm_ItemRejected(object sender, EventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(this.UpdateStatus));
            }
            else
            {
                this.UpdateStatus();
            }
        }

        /// <summary>
        /// Refreshes the tile counts on the UI thread after the list form reports a completion.
        /// </summary>
        void wiForm_ItemCompleted(object sender, EventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(this.UpdateStatus));
            }
            else
            {
                this.UpdateStatus();
            }
        }

        public void Sync()
        {
            // A manual sync, not one taken as part of logging off.
            this.Sync(false);
        }

        /// <summary>
        /// Runs a blocking sync on the calling thread. It refuses while a non-expired background
        /// sync runs, and while disconnected unless loggingOff is true. A progress form is shown,
        /// the agent is set up for a logoff or a push/request sync, and the sync runs only when the
        /// setup reports changes or the last sync expired. With loggingOff set, failures are
        /// rethrown so Logout can retry; otherwise they are shown to the user.
        /// </summary>
        public void Sync(bool loggingOff)
        {
            try
            {
                if (ClientSyncAgent.IsSyncing && !ClientSyncAgent.SyncExpired)
                {
                    MessageBox.Show(this, "Background sync is in progress.","Background Sync", 30);
                    return;
                }

                if (!Connection.Connected && !loggingOff)
                {
                    MessageBox.Show(this,
                        "Cannot synchronize, you are disconnected.", "Currently Disconnected", 30);

                    TryToResolveConnectionIssues();
                    return;
                }
                // Reset before the form is shown so that SessionProgress events update it.
                doneSync = false;
                if (syncForm == null || syncForm.IsDisposed)
                {
                    syncForm = SynchronizingProgressForm.Instance;
                }

                try
                {
                    ClientSyncAgent syncAgent = DataAccess.GetSyncAgent();

                    // Getting here with the flag set means the first check saw an expired sync or
                    // the flag changed since; only an expired sync leads to a connection reset.
                    if (ClientSyncAgent.IsSyncing)   //just check flag, let timestamp trick below catch the expired case
                    {
                        stbStatus.Text = "Already Synchronising. Started at :" + ClientSyncAgent.GetSyncStartTime.ToString("HH:mm:ss");
                        stbStatus.Refresh();
                        if (ClientSyncAgent.SyncExpired)   // now check if the sync expired.
                        {
                            stbStatus.Text = "SyncExpired. Resolving connection issues...";
                            stbStatus.Refresh();
                            System.Threading.Thread.Sleep(10);
                            TryToResolveConnectionIssues();
                        }
                    }
                    else
                    {
                        // When disconnected, the sync still runs if
                        // AllowManualSyncWhenDisconnected is set; this also applies when logging
                        // off.
                        if (Connection.Connected || AppConfig.AllowManualSyncWhenDisconnected)
                        {
                            // The progress form and status bar are painted before the setup and
                            // sync calls, which hold this thread until they return.
                            syncForm.Show();
                            syncForm.SetTopMost(true);
                            syncForm.ResetSyncForm();
                            System.Threading.Thread.Sleep(10);
                            syncForm.Refresh();
                            Cursor.Current = Cursors.WaitCursor;
                            Cursor.Show();
                            syncForm.Refresh();
                            System.Threading.Thread.Sleep(10);
                            stbStatus.Text = "Start Synchronising";
                            stbStatus.Refresh();
                            System.Threading.Thread.Sleep(10);

                            bool hasChanges = false;
                            if (loggingOff)
                            {
                                hasChanges = syncAgent.SetupLogoffSync();
                            }
                            else
                            {
                                hasChanges = syncAgent.SetupPushOrRequestSync();
                            }

                            // Example: setup reports no changes and the last sync has not expired,
                            // so no sync runs and only the status text is updated.
                            if (hasChanges || ClientSyncAgent.SyncExpired)
                            {
                                syncAgent.SyncOrInitializeAndSync();
                            }
                            stbStatus.Text = "Sync : " + ClientSyncAgent.LastProgressMessage;
                            stbStatus.Refresh();
                            System.Threading.Thread.Sleep(10);
                        }
                        else
                        {
                            stbStatus.Text = "Currently Disconnected, resolving connection issues...";
                            stbStatus.Refresh();
                            System.Threading.Thread.Sleep(10);
                            TryToResolveConnectionIssues();
                            MessageBox.Show(this, "You are currently disconnected, synchronization will happen as soon as a connection is established.", "Disconnected", 30);
                        }
                    }
                    // Stops the progress handlers from writing to a form that the finally block is
                    // about to close.
                    doneSync = true;
                    // After 3 seconds the connection status is refreshed on the UI thread.
                    // IsDisposed is checked before and after marshalling, because the form can
                    // close during the wait or while the call is queued.
                    ZenroLin.Shared.ZenroLinExtensionMethods.At.Do(() =>
                    {
                        if (!this.IsDisposed)
                        {
                            //post to main menu thread
                            this.Invoke(new Action(() =>
                            {
                                try
                                {
                                    if (!(this.IsDisposed))
                                    {
                                        UpdateConnectionStatus();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    System.Diagnostics.Debug.Fail("MainMenuForm.Sync<DelayPossibleAction>(while NOT DISPOSED!) : " + ZenroLin.Shared.Exceptions.ExceptionHelper.FormattedExceptionMessage(ex));
                                }
                            }));
                        }
                    }, TimeSpan.FromSeconds(3));
                }
                finally
                {
                    // The form is closed and cleared even when the sync threw, so the next Sync
                    // fetches the instance again.
                    if (syncForm != null)
                    {
                        syncForm.Close();
                    }
                    syncForm = null;
                }
            }
            catch (Exception exception)
            {
                // When logging off, connections are reset and the exception is rethrown, so
                // Logout's retry loop counts the failure. Otherwise the user sees the error and a
                // reset is attempted, and Sync returns normally.
                ZenroLin.Exceptions.ExceptionHandling.HandleException(exception, true);
                if (loggingOff)
                {
                    TryToResolveConnectionIssues();
                    throw;
                }
                MessageBox.Show(String.Format("Unable to synchronize right now... {0}{1}", Environment.NewLine, exception.Message), "Sync error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, this, 30);

                //this is very helpful way to get around errors that are transient.
                TryToResolveConnectionIssues();
                return;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Optionally power-cycles the phone radios, then rebuilds the connection to the push URL
        /// and resets the sync agent. Each step swallows its own errors, so a failure in one does
        /// not stop the next. The connection status is refreshed 3 seconds later on the UI thread,
        /// unless the form is gone by then.
        /// </summary>
        private void TryToResolveConnectionIssues()
        {
            if (AppConfig.PowerCyclePhoneRadiosWhenResolvingConnection)
            {
                ZenroLin.Mobile.WinApi.PhoneRadio.Current.SwitchOff();
                ZenroLin.Mobile.WinApi.PhoneRadio.Current.SwitchOn();
            }
            try
            {
                Connection.ReleaseAll();
                Connection.Setup(PushListener.URL);
                stbStatus.Text = "Resolving Connection. Reset :" + Connection.Connected;
                stbStatus.Refresh();
            }
            catch
            {

            }

            try
            {
                ClientSyncAgent.Reset();
                stbStatus.Text = "Resolving ClientSyncAgent. Reset";
                stbStatus.Refresh();
            }
            catch
            {
            }
                        
            ZenroLin.Shared.ZenroLinExtensionMethods.At.Do(() =>
            {
                if (!this.IsDisposed)
                {
                    //post to main menu thread
                    this.Invoke(new Action(() =>
                    {
                        try
                        {
                            if (!(this.IsDisposed))
                            {
                                UpdateConnectionStatus();
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Debug.Fail("MainMenu.TryToResolveConnectionIssues<DelayPossibleAction>(while NOT DISPOSED!) : " + ZenroLin.Shared.Exceptions.ExceptionHelper.FormattedExceptionMessage(ex));
                        }
                    }));
                }
            }, TimeSpan.FromSeconds(3));
        }

        /// <summary>
        /// Forwards progress only while a sync form is open and the sync has not been marked done.
        /// The update runs on the sync form's thread through Invoke, and its errors go to the
        /// exception handler.
        /// </summary>
        private void syncAgent_SessionProgress(object sender, SynchronizationProgressEventArgs e)
        {
            try
            {
                if (syncForm != null && !doneSync && !syncForm.IsDisposed)
                {
                    Action<SynchronizationProgressEventArgs> callSetProgress = new Action<SynchronizationProgressEventArgs>(this.SetSyncProgress);
                    syncForm.Invoke(callSetProgress, new Object[] { e });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleExceptionWithOwnerForm(ex, this);
            }
        }

        private void SetSyncProgress(SynchronizationProgressEventArgs e)
        {
            try
            {
                // Checked again because the sync can finish, or the form can close, between
                // queueing this call and running it.
                if (syncForm != null && !doneSync && !syncForm.IsDisposed)
                {
                    syncForm.Value = e.PercentCompleted;
                    syncForm.Status = e.SyncStage;
                    syncForm.Refresh();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleExceptionWithOwnerForm(ex, this);
            }
        }

        private void ItemChanged(enumMainMenuItem old)
        {
            // NotSpecified has no tile (MenuByItem returns null), so there is nothing to reset.
            if (old != enumMainMenuItem.NotSpecified)
            {
                MenuByItem(old).ForeColor = StyleManager.MainMenuUnSelectedColor;
            }
            MenuByItem(SelectedMenuItem).ForeColor = StyleManager.MainMenuSelectedColor;
        }

        private Control MenuByItem(enumMainMenuItem item)
        {
            // Templates maps to mnuiLogs, the tile captioned "Create New"; values that are not
            // tiles return null.
            switch (item)
            {
                case enumMainMenuItem.WorkList:
                    return mnuiWorkList;
                case enumMainMenuItem.Templates:
                    return mnuiLogs;
                case enumMainMenuItem.Sync:
                    return mnuiSynchronize;
                case enumMainMenuItem.Messages:
                    return mnuiMessages;
                default:
                    return null;
            }
        }

        private void mnuiWorkList_Click(object sender, EventArgs e)
        {
            SelectedMenuItem = enumMainMenuItem.WorkList;
            Cursor.Current = Cursors.WaitCursor;
            // Set only once login has completed, so it is raised for choices made after login.
            if (GlobalData.LoginProcessComplete)
            {
                // if login complete, and app was just logged into 
                // then need to trigger empty worklist WI check.
                GlobalData.DoEmptyWorkListWorkItem = true;
            }
            // With single-click mode a click opens the tile; otherwise a click only selects it and
            // the double-click handler opens it.
            if (AppConfig.MainMenuSingleClick)
            {
                Go();
            }
            else
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void mnuiLogs_Click(object sender, EventArgs e)
        {
            SelectedMenuItem = enumMainMenuItem.Templates;
            if (AppConfig.MainMenuSingleClick)
            {
                Go();
            }
        }

        private void mnuiSync_Click(object sender, EventArgs e)
        {
            SelectedMenuItem = enumMainMenuItem.Sync;
            if (AppConfig.MainMenuSingleClick)
            {
                Go();
            }
        }

        private void mnuiAdhoc_Click(object sender, EventArgs e)
        {

        }

        private void mnuiMessages_Click(object sender, EventArgs e)
        {
            SelectedMenuItem = enumMainMenuItem.Messages;
            if (AppConfig.MainMenuSingleClick)
            {
                Go();
            }
        }

        /// <summary>
        /// Opens the tile only when single-click mode is off, so each mode has exactly one trigger.
        /// </summary>
        private void mnuiWorkList_DoubleClick(object sender, EventArgs e)
        {
            SelectedMenuItem = enumMainMenuItem.WorkList;
            if (AppConfig.MainMenuSingleClick == false)
            {
                Go();
            }
        }

        private void mnuiLogs_DoubleClick(object sender, EventArgs e)
        {
            SelectedMenuItem = enumMainMenuItem.Templates;
            if (AppConfig.MainMenuSingleClick == false)
            {
                Go();
            }
        }

        private void mnuiSync_DoubleClick(object sender, EventArgs e)
        {
            SelectedMenuItem = enumMainMenuItem.Sync;
            if (AppConfig.MainMenuSingleClick == false)
            {
                Go();
            }
        }

        private void mnuiAdhoc_DoubleClick(object sender, EventArgs e)
        {

        }

        private void mnuiMessages_DoubleClick(object sender, EventArgs e)
        {
            SelectedMenuItem = enumMainMenuItem.Messages;
            if (AppConfig.MainMenuSingleClick == false)
            {
                Go();
            }
        }

        private void Main_KeyDown(object sender, KeyEventArgs e)
        {
            // A custom menu control handles its own navigation, so keys are ignored here.
            if (CustomMenuControl != null)
            {
                return;
            }
            // Up and Down move through the tiles in enum order and wrap around: Up on WorkList
            // goes to Messages, and Down on Messages goes back to WorkList. Enter then opens the
            // selected tile.
            if (e.KeyCode == Keys.Up)
            {
                if (SelectedMenuItem > enumMainMenuItem.WorkList)
                {
                    SelectedMenuItem--;
                }
                else
                {
                    SelectedMenuItem = enumMainMenuItem.Messages;
                }
            }
            if (e.KeyCode == Keys.Down)
            {
                if (SelectedMenuItem < enumMainMenuItem.Messages)
                {
                    SelectedMenuItem++;
                }
                else
                {
                    SelectedMenuItem = enumMainMenuItem.WorkList;
                }
            }
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    this.Go();
                    break;
            }
        }

        private void Main_Load(object sender, EventArgs e)
        {
            // Selecting the tile that is already selected is a no-op in the setter.
            SelectedMenuItem = enumMainMenuItem.WorkList;
        }

        #endregion Event Hanlders

        private void Current_SessionProgress(object sender, SynchronizationProgressEventArgs e)
        {
            // Stored before the dispose check, so the latest percentage is kept even while the
            // form cannot show it.
            this.syncProgress = e.PercentCompleted;
            if (IsDisposed)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                Invoke(new Action(UpdateConnectionStatus));
            }
            else
            {
                UpdateConnectionStatus();
            }
        }

        private void Current_StateChanged(object sender, SessionStateChangedEventArgs e)
        {
            // Refreshes the status bar on the UI thread when the sync session state changes.
            if (IsDisposed)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                Invoke(new Action(UpdateConnectionStatus));
            }
            else
            {
                UpdateConnectionStatus();
            }
        }

        private void Current_ConnectedStatusChanged(object sender, EventArgs e)
        {
            // Refreshes the status bar on the UI thread when the push connection goes up or down.
            if (IsDisposed)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                Invoke(new Action(UpdateConnectionStatus));
            }
            else
            {
                UpdateConnectionStatus();
            }
        }

        private void Current_SyncDelayed(object sender, SyncDelayedEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }

            // Reports the CPU percentage that made the background sync wait; the next status
            // refresh replaces this text.
            Action act = delegate
            {
                stbStatus.Text = String.Format("Background Sync delay: CPU at {0}%", e.CPUPercentage);
            };
            if (this.InvokeRequired)
            {
                Invoke(act);
            }
            else
            {
                act();
            }
        }

        private void DataAccess_TemplateCreated(object sender, TemplateCreatedEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            // Refreshes only while WIController is not working; otherwise the tiles keep their old
            // text until a later refresh.
            if (!WIController.Current.Working)
            {
                if (this.InvokeRequired)
                {
                    Invoke(new Action(UpdateStatus));
                }
                else
                {
                    UpdateStatus();
                }
            }
        }

        private void Current_Synchronized(object sender, SyncStatisticsEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            // Refreshes only while WIController is not working; otherwise the tiles keep their old
            // text until a later refresh.
            if (!WIController.Current.Working)
            {
                if (this.InvokeRequired)
                {
                    Invoke(new Action(UpdateStatus));
                }
                else
                {
                    UpdateStatus();
                }
            }
        }

        private void Current_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            // Only the messages tile is refreshed on the UI thread.
            if (this.InvokeRequired)
            {
                Invoke(new Action(MessagesUpdate));
            }
            else
            {
                MessagesUpdate();
            }
        }

        /// <summary>
        /// Update what is seen on the tiles.
        /// </summary>
        private void UpdateStatus()
        {
            // Refreshes every tile and the status bar. The date of the last ad hoc item and the
            // message count are queried only when a local database exists and at least one sync
            // has succeeded; otherwise, or when the query fails, the create-new tile shows None.
            // The sync tile shows the last successful sync in local time as HH:mm, or None.
            if (IsDisposed)
            {
                return;
            }

            CountOpenWorkItems = QueryHelper.GetCountOpenWorkItems();
            mnuiWorkList.Status = String.Format("You have {0} items waiting", CountOpenWorkItems);

            string ahDates = "";
            try
            {
                //Verify that database has been created before running the query.
                if (DataAccess.LocalDatabaseExists() && (ClientSyncAgent.Current.LastSuccessfullSync != DateTime.MinValue))
                {
                    ahDates = DataAccess.ExecuteScalar<string>(QueryHelper.WorkItemsLastAdHocSelect);
                }
            }
            catch { }
            mnuiLogs.Status = String.Format("Last Created: {0}", 
                !String.IsNullOrEmpty(ahDates) ? ahDates : "None");
            
            mnuiSynchronize.Status = String.Format("Last Sync At: {0}",
               ClientSyncAgent.Current.LastSuccessfullSync != DateTime.MinValue ? 
               ClientSyncAgent.Current.LastSuccessfullSync.ToLocalTime().ToString("HH:mm") : "None");

            UpdateConnectionStatus();
            MessagesUpdate();
            System.Threading.Thread.Sleep(10);
            mnuiSynchronize.Refresh();
            mnuiLogs.Refresh();
        }

        /// <summary>
        /// Status texts are checked in priority order. Example: while syncing with syncProgress 40
        /// the text is "Connection: Synchronizing (40%)". When not syncing, the four combinations
        /// of network and push connection each have their own text. Any exception leaves the old
        /// text in place.
        /// </summary>
        private void UpdateConnectionStatus()
        {
            try
            {
                if (IsDisposed || stbStatus.IsDisposed)
                {
                    return;
                }
                if (ClientSyncAgent.IsSyncing && syncProgress >= 0)
                {
                    stbStatus.Text = String.Format("Connection: Synchronizing ({0}%)", syncProgress);
                }
                else if (ClientSyncAgent.IsSyncing)
                {
                    stbStatus.Text = "Synchronizing";
                }
                else if (Connection.Connected && PushListener.Current.Connected)
                {
                    stbStatus.Text = "Connected";
                }
                else if (Connection.Connected && !PushListener.Current.Connected)
                {
                    stbStatus.Text = "Connected, but Push Disconnected";
                }
                else if (!Connection.Connected && PushListener.Current.Connected)
                {
                    stbStatus.Text = "Invalid PushListener State"; 
                }
                else if (!Connection.Connected && !PushListener.Current.Connected)
                {
                    stbStatus.Text = "No Connection";
                }
                stbStatus.Refresh();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Prompts only once per session. NeedToLogout is set before the prompt, so a later schema
        /// event is ignored until Yes or a logout clears the flag.
        /// </summary>
        private void Current_DatabaseSchemaVersionHasChanged(object sender, EventArgs e)
        {
            if (!Upgrade.NeedToLogout)
            {
                Upgrade.NeedToLogout = true;
                Action act = delegate
                {
                    // Button2 makes No the default, so dismissing the prompt keeps the user logged
                    // in while NeedToLogout stays set.
                    if (MessageBox.Show("The server has been modified and your device is out of sync. Your sync may fail until you have logged out and re-synchronized. Logout now?", "Full Sync Required", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        Upgrade.NeedToLogout = false;
                        Logout();
                    }
                };
                if (this.InvokeRequired)
                {
                    Invoke(act);
                }
                else
                {
                    act();
                }
            }
        }

        private void MessagesUpdate()
        {
            // The same database and first-sync guard as UpdateStatus. When it fails, or the query
            // throws, the messages tile keeps its previous text.
            try
            {
                //Verify that database has been created before running the query.
                if (DataAccess.LocalDatabaseExists() && (ClientSyncAgent.Current.LastSuccessfullSync != DateTime.MinValue))
                {
                    mnuiMessages.Status = String.Format("Messages: {0}", DataAccess.ExecuteScalar<int>(QueryHelper.MessagesSelectCount));
                    mnuiMessages.Refresh();
                }
            }
            catch { }
        }

        private void mnuLogout_Click(object sender, EventArgs e)
        {
            Logout();
        }

        /// <summary>
        /// Runs the normal, non-deleting logout on the UI thread. Errors are reported through the
        /// owner-form exception handler with a false flag.
        /// </summary>
        public void Logout()
        {
            try
            {
                Action act = delegate
                {
                    Logout(false);
                };
                if (this.InvokeRequired)
                {
                    Invoke(act);
                }
                else
                {
                    act();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleExceptionWithOwnerForm(ex, false, this);
            }
        }

        /// <summary>
        /// With backupDeleteDB false, queued changes are synced first and the database is cleaned
        /// only if configured and no open items remain. With true, the database is backed up and
        /// deleted without syncing. Both paths then stop push, GPS and sync, notify the server,
        /// show the login form and close this form.
        /// </summary>
        public void Logout(bool backupDeleteDB)
        {
            try
            {
                // Stops any active alert before the logout steps run.
                Alert.StopActiveAlert();

                // A logout during a background sync is refused and the menu is shown again.
                if (ClientSyncAgent.IsSyncing)
                {

                    MessageBox.Show(this, "You could not be logged out because the background sync is in progress", "Please try again later.", 30);

                    this.Show();

                    return;
                }

                if (!backupDeleteDB)
                {
                    // One successful Sync(true) ends the loop, even if items remain queued. Each
                    // failure waits 500 ms and retries. Example: three failures then a success
                    // still logs out, while a fourth failure aborts the logout with a message.
                    int i = 0;
                    while (PushListener.Current.SyncQueue.Count > 0)
                    {
                        try
                        {
                            //fow now just do a sync when logging off. this checks for active...
                            this.Sync(true); 
                            break;
                        }
                        catch
                        {
                            i++;
                            if (i == 4)
                            {
                                MessageBox.Show(this, "You could not be logged out because outstanding data could not be sent to the server.", "Please try again later.");

                                this.Show();

                                return;
                            }
                            System.Threading.Thread.Sleep(500);
                        }
                    }
                    // Local data is kept while open work items remain.
                    if (QueryHelper.GetCountOpenWorkItems() == 0)
                    {
                        if (AppConfig.CleanDatabaseOnLogout)
                        {
                            DataAccess.CleanDatabase();
                        }
                    }
                }
                else
                {
                    DataAccess.BackupDeleteDatabase();
                }

                // Each teardown step has its own try block, so a failure in one does not skip the
                // rest.
                try
                {
                    PushListener.Current.Stop();
                }
                catch
                {
                }
                try
                {
                    PushListener.Reset();
                    UpdateConnectionStatus();
                }
                catch
                {
                }

                try
                {
                    GPSUtil.Current.Dispose();
                }
                catch
                {
                }
                try
                {
                    ClientSyncAgent.Reset();
                }
                catch
                {
                }
                try
                {
                    DataAccess.FlushConnection();
                }
                catch
                {
                }
                // Cleared before the login form is shown, so the next login goes through the full
                // login process again.
                GlobalData.LoginProcessComplete = false;
                WIController.Current.LoggingOut = true;
                this.LoginForm.LoggedOut = true;
                this.LoginForm.SetVisibility(true);
                
                try
                {
                    if (GlobalData.CurrentUser != null && !string.IsNullOrEmpty(GlobalData.CurrentUser.UserName))
                    {
                        // Asynchronous server notice with no callback; a failure is only reported
                        // and does not stop the logout.
                        DataAccess.ZenroLinServiceData.BeginLogout(GlobalData.CurrentUser.UserName, GlobalData.DeviceID, null, null);
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        ExceptionHandling.HandleException(ex, true);
                    }
                    catch { }
                }                

                try
                {
                    if (CurrentListForm != null && !CurrentListForm.IsDisposed)
                    {
                        // A list form left open by a remote logout is closed here so it does not
                        // stay above the login form.
                        CurrentListForm.Close();
                    }
                    CurrentListForm = null;
                }
                catch { }

                this.LoginForm.Show();
                this.LoginForm.SetupLogin();

                // When reboot-on-logout is set, the device reboots before this form closes.
                if (PushListener.RebootOnLogout)
                {
                    WinHelper.Reboot();
                }
                // Closing this form runs OnClosed, which removes its event handlers.
                this.Close();
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleExceptionWithOwnerForm(ex, this);
            }
        }

        private void mnuNext_Click(object sender, EventArgs e)
        {
            // With a custom menu control, Next is ignored here.
            if (CustomMenuControl != null)
            {
                return;
            }
            Go();
        }

        /// <summary>
        /// Next stays enabled unless the work list tile is selected with no open items and neither
        /// filter setting is configured, or a custom menu control drives it.
        /// </summary>
        private void EnsureNext()
        {
            mnuNext.Enabled = 
                CustomMenuControl != null ||
                AppConfig.ShowCompletedFilterDefaultValue ||
                AppConfig.EmptyWorkListWorkItemTemplateFilter != null ||
                SelectedMenuItem != enumMainMenuItem.WorkList || 
                CountOpenWorkItems != 0 || 
                AppConfig.EmptyWorkListWorkItemTemplateFilter != null;
        }

        #region OnClosed
        /// <summary>
        /// Handles Cleanup
        /// </summary>
        /// <param name="e">Event Arguments</param>
        protected override void OnClosed(EventArgs e)
        {
            // Each group of removals sits in its own try block, so one failure does not leave the
            // other groups attached. New delegate instances remove the earlier ones because
            // delegates compare equal when their target and method match.
            base.OnClosed(e);

            try
            {
                // Pending delayed actions are disposed at close as well as in Dispose.
                ZenroLin.Shared.ZenroLinExtensionMethods.At.DisposeActiveTimes();
                tmrTime.Tick -= new System.EventHandler(tmrTime_Tick);
                DataAccess.TemplateCreated -= new EventHandler<TemplateCreatedEventArgs>(DataAccess_TemplateCreated);
                WorkItemsData.WorkItemsDataLoaded -= new System.EventHandler<Controller.WorkItemsDataLoadedEventArgs>(WorkItemsData_WorkItemsDataLoaded);
                //clean up events
                // eliminate manual & background sync, and PushListener
                ClientSyncAgent.Current.BeginReinitialize -= new EventHandler(Current_BeginReinitialize);
                ClientSyncAgent.Current.EndReinitialize -= new EventHandler(Current_EndReinitialize);
                ClientSyncAgent.Current.MessageReceived -= new EventHandler<MessageReceivedEventArgs>(Current_MessageReceived);
                ClientSyncAgent.Current.Synchronized -= new EventHandler<SyncStatisticsEventArgs>(Current_Synchronized);
                ClientSyncAgent.Current.StateChanged -= new EventHandler<SessionStateChangedEventArgs>(Current_StateChanged);
                ClientSyncAgent.Current.SessionProgress -= new EventHandler<SynchronizationProgressEventArgs>(Current_SessionProgress);
            }
            catch
            { }
            try
            {
                PushListener.Current.ConnectedStatusChanged -= new EventHandler(Current_ConnectedStatusChanged);
                PushListener.Current.ClientCommandReceived -= new EventHandler<ClientCommandEventArgs>(Current_ClientCommandReceived);
                PushListener.Current.SyncDelayed -= new EventHandler<SyncDelayedEventArgs>(Current_SyncDelayed);
            }
            catch
            { }
            try
            {
                ClientSyncAgent.Current.SessionProgress -= new EventHandler<SynchronizationProgressEventArgs>(syncAgent_SessionProgress);
                ClientSyncAgent.Current.DatabaseSchemaVersionHasChanged -= new EventHandler(Current_DatabaseSchemaVersionHasChanged);
                Core.WorkItemProvider.RequestLogout -= new EventHandler(WorkItemProvider_RequestLogout);
            }
            catch
            { }
            try
            {
                if (AppConfig.DebugCPUUsage)
                {
                    CPUUsage.Current.ReadInterval -= new EventHandler(Current_ReadInterval);
                }
            }
            catch
            { }
        }
        #endregion OnClosed

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            AboutForm fm = new AboutForm();
            fm.ShowDialog();
        }

        private void mnuSyncData_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            this.Sync();
        }

        private void tmrTime_Tick(object sender, EventArgs e)
        {
            try
            {
                if (IsDisposed)
                {
                    return;
                }
                // Redraws the clock on each 800 ms tick using the configured format, and stops the
                // timer if the format is empty.
                if (!String.IsNullOrEmpty(AppConfig.MenuDateTimeFormat))
                {
                    lblTime.Text = DateTime.Now.ToString(AppConfig.MenuDateTimeFormat);

                    if (!lblTime.IsDisposed)
                    {
                        lblTime.Refresh();
                    }
                }
                else
                {
                    tmrTime.Enabled = false;
                }
            }
            catch
            { }
        }

        public static void ShowFrom()
        {
            // Shows the instance that GetStaticReference finds for this form type; when none is
            // found, nothing happens.
            MainMenuForm instance = (MainMenuForm)GetStaticReference(typeof(MainMenuForm));
            if (instance != null)
            {
                instance.Show();
            }
        }

        public static void LogOut()
        {
            // Logs out through the instance found for this form type; when none is found, nothing
            // happens.
            MainMenuForm instance = (MainMenuForm)GetStaticReference(typeof(MainMenuForm));
            if (instance != null)
            {
                instance.Logout();
            }
            instance = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Runs on every Dispose call, whether disposing is true or false.
            ZenroLin.Shared.ZenroLinExtensionMethods.At.DisposeActiveTimes();
            base.Dispose(disposing);
        }

        private void menuTroubleshoot_Click(object sender, EventArgs e)
        {
            // Hands this form to the application-level troubleshooting routine as its owner.
            ZenroLinApplication.TroubleshootZenroLin(this);
        }

        private void mnuConnection_Click(object sender, EventArgs e)
        {
            // Runs the radio troubleshooting routine, shown in the menu as "Cycle Radio".
            ZenroLinApplication.TroubleshootRadio(this);
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.StatusBar stbStatus;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem mnuMenu;
        private System.Windows.Forms.MenuItem mnuLogout;
        private System.Windows.Forms.Panel pnlMain;
        private MenuItemControl mnuiMessages;
        private MenuItemControl mnuiSynchronize;
        private MenuItemControl mnuiLogs;
        private MenuItemControl mnuiWorkList;
        /// <summary>
        /// Public, unlike the other designer fields.
        /// </summary>
        public System.Windows.Forms.MenuItem mnuNext;
        private MainHeaderControl pnlLogo;
        private System.Windows.Forms.MenuItem mnuAbout;
        private System.Windows.Forms.Panel pnlCustomMenu;
        private System.Windows.Forms.MenuItem mnuSyncData;
        private System.Windows.Forms.Timer tmrTime;
        private System.Windows.Forms.Panel pnlTime;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label lblTime;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label lblUser;
        private System.Windows.Forms.MenuItem menuTroubleshoot;
        private System.Windows.Forms.MenuItem mnuConnection;

        /// <summary>
        /// Builds a 240 by 268 layout: a 60-pixel header, the user and time strip, pnlMain filling
        /// the middle, and the status bar at 246. pnlCustomMenu sits inside pnlMain, hidden until
        /// the constructor fills it. The order in which controls are added to the form decides the
        /// docking order that the constructor relies on.
        /// </summary>
        private void InitializeComponent()
        {
            this.stbStatus = new System.Windows.Forms.StatusBar();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.mnuMenu = new System.Windows.Forms.MenuItem();
            this.mnuLogout = new System.Windows.Forms.MenuItem();
            this.mnuSyncData = new System.Windows.Forms.MenuItem();
            this.mnuAbout = new System.Windows.Forms.MenuItem();
            this.menuTroubleshoot = new System.Windows.Forms.MenuItem();
            this.mnuNext = new System.Windows.Forms.MenuItem();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.mnuiMessages = new MenuItemControl();
            this.mnuiSynchronize = new MenuItemControl();
            this.mnuiWorkList = new MenuItemControl();
            this.mnuiLogs = new MenuItemControl();
            this.pnlCustomMenu = new System.Windows.Forms.Panel();
            this.tmrTime = new System.Windows.Forms.Timer();
            this.pnlTime = new System.Windows.Forms.Panel();
            this.lblUser = new System.Windows.Forms.Label();
            this.lblTime = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.pnlLogo = new MainHeaderControl();
            this.mnuConnection = new System.Windows.Forms.MenuItem();
            this.pnlMain.SuspendLayout();
            this.pnlTime.SuspendLayout();
            this.SuspendLayout();
            // 
            // stbStatus
            // 
            this.stbStatus.Location = new System.Drawing.Point(0, 246);
            this.stbStatus.Name = "stbStatus";
            this.stbStatus.Size = new System.Drawing.Size(240, 22);
            this.stbStatus.Text = "Connection: Offline";
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.mnuMenu);
            this.mainMenu1.MenuItems.Add(this.mnuNext);
            // 
            // mnuMenu
            // 
            this.mnuMenu.MenuItems.Add(this.mnuLogout);
            this.mnuMenu.MenuItems.Add(this.mnuSyncData);
            this.mnuMenu.MenuItems.Add(this.mnuAbout);
            this.mnuMenu.MenuItems.Add(this.menuTroubleshoot);
            this.mnuMenu.MenuItems.Add(this.mnuConnection);
            this.mnuMenu.Text = "Menu";
            // 
            // mnuLogout
            // 
            this.mnuLogout.Text = "&Logout";
            this.mnuLogout.Click += new System.EventHandler(this.mnuLogout_Click);
            // 
            // mnuSyncData
            // 
            this.mnuSyncData.Text = "Sync";
            this.mnuSyncData.Click += new System.EventHandler(this.mnuSyncData_Click);
            // 
            // mnuAbout
            // 
            this.mnuAbout.Text = "About";
            this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
            // 
            // menuTroubleshoot
            // 
            this.menuTroubleshoot.Text = "Troubleshoot";
            this.menuTroubleshoot.Click += new System.EventHandler(this.menuTroubleshoot_Click);
            // 
            // mnuNext
            // 
            this.mnuNext.Text = "Next";
            this.mnuNext.Click += new System.EventHandler(this.mnuNext_Click);
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.mnuiMessages);
            this.pnlMain.Controls.Add(this.mnuiSynchronize);
            this.pnlMain.Controls.Add(this.mnuiWorkList);
            this.pnlMain.Controls.Add(this.mnuiLogs);
            this.pnlMain.Controls.Add(this.pnlCustomMenu);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 60);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(240, 186);
            // 
            // mnuiMessages
            // 
            this.mnuiMessages.Location = new System.Drawing.Point(8, 148);
            this.mnuiMessages.Name = "mnuiMessages";
            this.mnuiMessages.Size = new System.Drawing.Size(240, 45);
            this.mnuiMessages.TabIndex = 19;
            this.mnuiMessages.Text = "Messages";
            this.mnuiMessages.Click += new System.EventHandler(this.mnuiMessages_Click);
            this.mnuiMessages.DoubleClick += new System.EventHandler(this.mnuiMessages_DoubleClick);
            // 
            // mnuiSynchronize
            // 
            this.mnuiSynchronize.Location = new System.Drawing.Point(8, 102);
            this.mnuiSynchronize.Name = "mnuiSynchronize";
            this.mnuiSynchronize.Size = new System.Drawing.Size(240, 45);
            this.mnuiSynchronize.TabIndex = 20;
            this.mnuiSynchronize.Text = "Synchronize";
            this.mnuiSynchronize.Click += new System.EventHandler(this.mnuiSync_Click);
            this.mnuiSynchronize.DoubleClick += new System.EventHandler(this.mnuiSync_DoubleClick);
            // 
            // mnuiWorkList
            // 
            this.mnuiWorkList.Location = new System.Drawing.Point(8, 10);
            this.mnuiWorkList.Name = "mnuiWorkList";
            this.mnuiWorkList.Size = new System.Drawing.Size(240, 45);
            this.mnuiWorkList.TabIndex = 18;
            this.mnuiWorkList.Text = "Work List";
            this.mnuiWorkList.Click += new System.EventHandler(this.mnuiWorkList_Click);
            this.mnuiWorkList.DoubleClick += new System.EventHandler(this.mnuiWorkList_DoubleClick);
            // 
            // mnuiLogs
            // 
            this.mnuiLogs.Location = new System.Drawing.Point(8, 56);
            this.mnuiLogs.Name = "mnuiLogs";
            this.mnuiLogs.Size = new System.Drawing.Size(240, 45);
            this.mnuiLogs.TabIndex = 17;
            this.mnuiLogs.Text = "Create New";
            this.mnuiLogs.Click += new System.EventHandler(this.mnuiLogs_Click);
            this.mnuiLogs.DoubleClick += new System.EventHandler(this.mnuiLogs_DoubleClick);
            // 
            // pnlCustomMenu
            // 
            this.pnlCustomMenu.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCustomMenu.Location = new System.Drawing.Point(0, 0);
            this.pnlCustomMenu.Name = "pnlCustomMenu";
            this.pnlCustomMenu.Size = new System.Drawing.Size(240, 186);
            this.pnlCustomMenu.Visible = false;
            // 
            // tmrTime
            // 
            this.tmrTime.Enabled = true;
            this.tmrTime.Interval = 800;
            this.tmrTime.Tick += new System.EventHandler(this.tmrTime_Tick);
            // 
            // pnlTime
            // 
            this.pnlTime.Controls.Add(this.lblUser);
            this.pnlTime.Controls.Add(this.lblTime);
            this.pnlTime.Controls.Add(this.panel2);
            this.pnlTime.Controls.Add(this.panel3);
            this.pnlTime.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTime.Location = new System.Drawing.Point(0, 60);
            this.pnlTime.Name = "pnlTime";
            this.pnlTime.Size = new System.Drawing.Size(240, 19);
            // 
            // lblUser
            // 
            this.lblUser.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblUser.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblUser.Location = new System.Drawing.Point(0, 3);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(61, 19);
            this.lblUser.Text = "User";
            // 
            // lblTime
            // 
            this.lblTime.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblTime.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblTime.Location = new System.Drawing.Point(61, 3);
            this.lblTime.Name = "lblTime";
            this.lblTime.Size = new System.Drawing.Size(160, 16);
            this.lblTime.Text = "HH:mm:ss";
            this.lblTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // panel2
            // 
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(221, 3);
            // 
            // panel3
            // 
            this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel3.Location = new System.Drawing.Point(221, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(19, 19);
            // 
            // pnlLogo
            // 
            this.pnlLogo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLogo.Location = new System.Drawing.Point(0, 0);
            this.pnlLogo.Name = "pnlLogo";
            this.pnlLogo.Size = new System.Drawing.Size(240, 60);
            this.pnlLogo.TabIndex = 2;
            // 
            // mnuConnection
            // 
            this.mnuConnection.Text = "Cycle Radio";
            this.mnuConnection.Click += new System.EventHandler(this.mnuConnection_Click);
            // 
            // MainMenuForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.pnlTime);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlLogo);
            this.Controls.Add(this.stbStatus);
            this.Menu = this.mainMenu1;
            this.Name = "MainMenuForm";
            this.Text = "Main";
            this.Load += new System.EventHandler(this.Main_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Main_KeyDown);
            this.pnlMain.ResumeLayout(false);
            this.pnlTime.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Designer
    }
}
