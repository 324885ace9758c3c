/*
 * Runs the device login screen: it takes a user name and password (or fills them in from the last
 * user stored in the local database), signs in through DataAccess.Login, and then opens
 * MainMenuForm. Until a login starts, a background thread loops in CheckUpdates. It keeps the
 * network connection up, turns the inputs on, and checks for upgrades while the form is visible;
 * the checkUpgrades flag and updateThread start and stop it. Login stops that thread, then decides
 * whether the local database must be rebuilt by InitialSync. It may also run device-acceptance
 * work items before showing the main menu. tmrShutdown powers the device off after the login
 * screen has sat idle for AppConfig.LoginShutdownInMins, and any typing restarts that countdown.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using System.IO;
using System.IO.Compression;
using System.ComponentModel;

using Microsoft.Synchronization;

using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Sync;
using ZenroLin.Mobile.WinApi;
using ZenroLin.Shared.Core;
using ZenroLin.Exceptions;
using ZenroLin.Shared.Exceptions;
using ZenroLin.Shared.Enums;

using MessageBox = ZenroLin.Mobile.Core.MessageBox;
using Timer = System.Windows.Forms.Timer;

#endregion

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// After a successful login the form is not closed: SetVisibility(false) hides its controls and
    /// mainForm holds the new MainMenuForm. SetupLogin later brings the screen back with the
    /// countdown and the background loop restarted.
    /// </summary>
    internal class LoginForm : SingletonStyledForm<LoginForm>
    {
        #region Fields

        /// <summary>
        /// UTC time of the last completed update check. MinValue makes the first connected, visible
        /// pass check at once. After that, a pass checks again only when
        /// AppConfig.BackgroundCheckUpdatesInterval minutes have gone by; with 30 and a check at
        /// 10:00, the next is at 10:30 or later.
        /// </summary>
        DateTime lastCheckedForUpdates = DateTime.MinValue;
        private IContainer components;
        private MainMenu mainMenu1;
        private Label label1;
        private TextBox txtUserName;
        /// <summary>
        /// Set by SetVisibility; while false, OnPaintBackground skips the base background painting.
        /// </summary>
        private bool paintBackground = true;
        private TextBox txtPassword;
        private Label label2;
        private MenuItem mnuLogin;
        private MenuItem mnuMenu;
        private Timer tmrAutoLogin;
        private Timer tmrShutdown;
        private MenuItem mnuAbout;
        private MenuItem menuItem4;
        private MenuItem mnuReset;
        private MenuItem mnuPowerOff;
        private Panel panel1;
        private MainHeaderControl pnlLogo;
        private Label lblStatus;

        /// <summary>
        /// Non-null only while InitialSync or InitialSyncAynsc runs; both set it back to null in
        /// their finally blocks, and syncAgent_SessionProgress checks it before writing progress.
        /// </summary>
        private SynchronizingProgressForm syncForm;
        public MainMenuForm mainForm;
        /// <summary>
        /// Thread running CheckUpdates; replaced on every StartCheckUpgrades.
        /// </summary>
        private Thread updateThread;
        /// <summary>
        /// Points at SetStatusInternal so SetStatus can hand status text to the UI thread through
        /// Invoke.
        /// </summary>
        private System.Action<string> setStatusAction;
        /// <summary>
        /// Connection.Connected as last seen by the background loop, written on each pass.
        /// </summary>
        private bool lastNetworkStatus;
        /// <summary>
        /// Loop condition of CheckUpdates: StartCheckUpgrades sets it and StopCheckUpgrades clears
        /// it.
        /// </summary>
        private bool checkUpgrades = false;
        /// <summary>
        /// When the current CheckUpdates run began; null until the thread stamps it. Both start and
        /// stop reset it, so the 15-second delay before inputs are enabled counts from each new
        /// run.
        /// </summary>
        private DateTime? startCheckUpdates = null;
        /// <summary>
        /// Written by LoginForm_ItemCanceled and read by the device-acceptance loop in Login after
        /// each Work call; cleared before that loop starts.
        /// </summary>
        bool currentWorkItemCanceled;

        #endregion Fields 

        #region Constructors

        public LoginForm()
        {
            InitializeComponent();
            // The auto-login timer fires once after one second; tmrAutoLogin_Tick turns it off
            // again before logging in.
            this.tmrAutoLogin.Interval = 1000;
            this.tmrAutoLogin.Enabled = AppConfig.AutoLogin;
            // Lets the form close itself when application cleanup finishes; OnClosed removes this
            // handler.
            ApplicationExitHandler.CleanupCompleted += this.ApplicationExitHandler_CleanupCompleted;

            this.AutoScaleMode = AutoScaleMode.Dpi;
            // Read after the form switches to DPI scaling so styled drawing uses this screen's
            // vertical DPI.
            StyleManager.DPI = this.GetYDPI();

            // Skipped only when a designer hosts the form; at run time Site is null, so this block
            // always runs.
            if (this.Site == null || !this.Site.DesignMode)
            {
                if (AppConfig.LoginShutdownInMins > 0)
                {
                    // Minutes to milliseconds, replacing the designer interval: with 5 minutes, 5
                    // × 60 × 1000 = 300000 ms.
                    this.tmrShutdown.Interval = AppConfig.LoginShutdownInMins * 60 * 1000;
                    this.tmrShutdown.Enabled = true;
                }

                // A configured user name is filled in and locked, so only the password is typed.
                if (!string.IsNullOrEmpty(AppConfig.UserName))
                {
                    this.txtUserName.Text = AppConfig.UserName;
                    this.txtUserName.Enabled = false;
                    this.txtPassword.Focus();
                }

                // Stored users can only be read when a local database file is already there.
                if (DataAccess.LocalDatabaseExists())
                {
                    if (AppConfig.RememberLastUserName)
                    {
                        try
                        {
                            // If a user has logged in already, pre-fill its username
                            object[] userNameAndPassword = DataAccess.ExecuteObjectArray(QueryHelper.LastLoggedInUser);
                            // Element 0 of the returned row is the user name. A null row means no
                            // earlier login, and a failing query is ignored, so the field keeps
                            // whatever it had.
                            if (userNameAndPassword != null)
                            {
                                this.txtUserName.Text = userNameAndPassword[0].ToString();
                                this.txtPassword.Focus();
                            }
                        }
                        catch { }
                    }

                    // LoggedOut is false on a fresh form, so auto-login applies at start-up. The
                    // form stays disabled from Load until tmrAutoLogin_Tick sets Enabled back to
                    // true.
                    if (!LoggedOut && AppConfig.AutoLogin)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        // Disabled once the form has its window: Mono's WinForms never enables
                        // again the window of a form run by Application.Run that was created disabled.
                        this.Load += delegate { this.Enabled = false; };
                    }
                }
            }

            this.Menu = this.mainMenu1;

            // Both inputs start greyed out. The background loop turns them on after 15 seconds or
            // after a connection or update pass; tmrAutoLogin_Tick turns them on before logging
            // in.
            SetInputsEnabled(false);

            // setStatusAction must be assigned before the thread starts, because CheckUpdates
            // calls SetStatus, and from that thread SetStatus invokes this delegate.
            setStatusAction = this.SetStatusInternal;
            StartCheckUpgrades();
            
        }

        /// <summary>
        /// Cleanup may finish on another thread, so Close is sent to the form's own thread with
        /// Invoke.
        /// </summary>
        void ApplicationExitHandler_CleanupCompleted(object sender, EventArgs e)
        {
            Action closeAction = delegate()
            {
                this.Close();
            };
            this.Invoke(closeAction); 
        }

        #endregion Constructors 

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control and wires its event handlers; the constructor body depends on this
        /// running first, since it sets tmrAutoLogin, tmrShutdown and the text boxes. The Menu
        /// submenu holds About, a "-" separator, Reset and Power Off.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.mnuMenu = new MenuItem();
            this.mnuAbout = new MenuItem();
            this.menuItem4 = new MenuItem();
            this.mnuReset = new MenuItem();
            this.mnuPowerOff = new MenuItem();
            this.mnuLogin = new MenuItem();
            this.label1 = new Label();
            this.txtUserName = new TextBox();
            this.txtPassword = new TextBox();
            this.label2 = new Label();
            this.tmrAutoLogin = new Timer();
            this.tmrShutdown = new Timer();
            this.panel1 = new Panel();
            this.pnlLogo = new MainHeaderControl();
            this.lblStatus = new Label();
            this.pnlLogo.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.mnuMenu);
            this.mainMenu1.MenuItems.Add(this.mnuLogin);
            // 
            // mnuMenu
            // 
            this.mnuMenu.MenuItems.Add(this.mnuAbout);
            this.mnuMenu.MenuItems.Add(this.menuItem4);
            this.mnuMenu.MenuItems.Add(this.mnuReset);
            this.mnuMenu.MenuItems.Add(this.mnuPowerOff);
            this.mnuMenu.Text = "Menu";
            // 
            // mnuAbout
            // 
            this.mnuAbout.Text = "About";
            this.mnuAbout.Click += new EventHandler(this.mnuAbout_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "-";
            // 
            // mnuReset
            // 
            this.mnuReset.Text = "Reset";
            this.mnuReset.Click += new EventHandler(this.mnuReset_Click);
            // 
            // mnuPowerOff
            // 
            this.mnuPowerOff.Text = "Power Off";
            this.mnuPowerOff.Click += new EventHandler(this.mnuPowerOff_Click);
            // 
            // mnuLogin
            // 
            this.mnuLogin.Text = "Login";
            this.mnuLogin.Click += new EventHandler(this.mnuLogin_Click);
            // 
            // label1
            // 
            this.label1.Location = new Point(25, 146);
            this.label1.Name = "label1";
            this.label1.Size = new Size(80, 20);
            this.label1.Text = "User Name :";
            // 
            // txtUserName
            // 
            this.txtUserName.AcceptsReturn = true;
            this.txtUserName.Location = new Point(111, 145);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new Size(100, 21);
            this.txtUserName.TabIndex = 1;
            this.txtUserName.TextChanged += new EventHandler(this.txtUserName_TextChanged);
            this.txtUserName.KeyDown += new KeyEventHandler(this.txtUserName_KeyDown);
            // 
            // txtPassword
            // 
            this.txtPassword.AcceptsReturn = true;
            this.txtPassword.Location = new Point(111, 172);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new Size(100, 21);
            this.txtPassword.TabIndex = 2;
            this.txtPassword.TextChanged += new EventHandler(this.txtPassword_TextChanged);
            this.txtPassword.KeyDown += new KeyEventHandler(this.txtPassword_KeyDown);
            // 
            // label2
            // 
            this.label2.Location = new Point(25, 175);
            this.label2.Name = "label2";
            this.label2.Size = new Size(80, 20);
            this.label2.Text = "Password   :";
            // 
            // tmrAutoLogin
            // 
            this.tmrAutoLogin.Interval = 1000;
            this.tmrAutoLogin.Tick += new EventHandler(this.tmrAutoLogin_Tick);
            // 
            // tmrShutdown
            // 
            this.tmrShutdown.Interval = 54000000;
            this.tmrShutdown.Tick += new EventHandler(this.tmrShutdown_Tick);
            // 
            // panel1
            // 
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(0, 14);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(18, 8);
            // 
            // pnlLogo
            // 
            this.pnlLogo.Dock = DockStyle.Top;
            this.pnlLogo.Location = new Point(0, 0);
            this.pnlLogo.Name = "pnlLogo";
            this.pnlLogo.Size = new Size(240, 60);
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new Point(25, 112);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(186, 20);
            // 
            // LoginForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(240, 294);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.pnlLogo);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.label1);
            this.Location = new Point(0, 0);
            this.Menu = this.mainMenu1;
            this.Name = "LoginForm";
            this.Text = "Login";
            this.WindowState = FormWindowState.Maximized;
            this.Closed += new EventHandler(this.LoginForm_Closed);
            this.Closing += new CancelEventHandler(this.LoginForm_Closing);
            this.pnlLogo.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set to false after every successful login; when it is true, the constructor does not arm
        /// auto-login.
        /// </summary>
        public bool LoggedOut
        {
            get;
            set;
        }

        #endregion Properties 

        #region Methods

        /// <summary>
        /// Switches both text boxes together and greys both labels to match. The background thread
        /// reaches this only through netAction, on the UI thread.
        /// </summary>
        private void SetInputsEnabled(bool enabled)
        {
            if (enabled)
            {
                label2.ForeColor = label1.ForeColor = Color.Black;
            }
            else
            {
                label2.ForeColor = label1.ForeColor = Color.LightGray;
            }

            txtPassword.Enabled = txtUserName.Enabled = enabled;
        }

        /// <summary>
        /// Two paths start the auto-login timer, and the actual login happens in tmrAutoLogin_Tick
        /// within a second. "-autologin" or "last" (any case) takes the stored credentials of the
        /// last user. A non-empty user name and password are used as given. Any other input changes
        /// nothing.
        /// </summary>
        public void LoginWithCredentials(string userName, string password)
        {
            try
            {
                if ("-autologin".Equals(userName, StringComparison.OrdinalIgnoreCase) || "last".Equals(userName, StringComparison.OrdinalIgnoreCase))
                {
                    this.tmrAutoLogin.Enabled = true;
                    this.txtUserName.Text = "last";
                }
                else if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
                {
                    this.txtUserName.Text = userName;
                    this.txtPassword.Text = password;
                    this.tmrAutoLogin.Enabled = true;
                }
            }
            catch (Exception)
            { }
        }

        private void tmrAutoLogin_Tick(object sender, EventArgs e)
        {
            // Turned off first so the tick runs only once per arming.
            this.tmrAutoLogin.Enabled = false;

            if (DataAccess.LocalDatabaseExists())
            {
                try
                {
                    // If a user has logged in already, pre-fill its username
                    object[] userNameAndPassword = DataAccess.ExecuteObjectArray(QueryHelper.LastLoggedInUser);
                    // Stored credentials fill in only when no password has been set, so
                    // credentials passed to LoginWithCredentials take precedence. With "last" and
                    // no password, element 0 (name) and element 1 (password) of the stored row
                    // replace both fields.
                    if (userNameAndPassword != null && string.IsNullOrEmpty(this.txtPassword.Text))
                    {
                        this.txtUserName.Text = userNameAndPassword[0].ToString();
                        this.txtPassword.Text = userNameAndPassword[1].ToString();
                    }
                }
                catch
                {
                    // If the stored-user query fails, the controls are shown again before the
                    // login attempt.
                    this.SetVisibility(true);
                }
                // Undoes the Enabled = false applied on Load for auto-login.
                this.Enabled = true;
            }
            // An empty name becomes "last". Login lets that through its empty-credentials check
            // and passes it to DataAccess.Login unchanged.
            if (string.IsNullOrEmpty(this.txtUserName.Text))
            {
                this.txtUserName.Text = "last";
            }
            // The background loop is stopped before Login runs here on the UI thread, so no update
            // pass competes with the login.
            this.StopCheckUpgrades();
            this.SetInputsEnabled(true);
            this.SetVisibility(false);
            this.SetStatus("Re-Login");
            this.Login();
            this.Menu = this.mainMenu1;
        }

        /// <summary>
        /// Makes the form ready for another login. Turning the timer off before setting Interval
        /// and turning it back on restarts the countdown from its full length. DoEvents lets the
        /// shown controls paint before the background loop restarts.
        /// </summary>
        public void SetupLogin()
        {
            Core.Alert.StopActiveAlert();

            if (AppConfig.LoginShutdownInMins > 0)
            {
                this.tmrShutdown.Enabled = false;
                this.tmrShutdown.Interval = AppConfig.LoginShutdownInMins * 60 * 1000;
                this.tmrShutdown.Enabled = true;
            }
            this.SetVisibility(true);
            Application.DoEvents();
            this.StartCheckUpgrades();
            this.setStatusAction = this.SetStatusInternal;
        }

        /// <summary>
        /// Control.Invoke returns the delegate's return value as object, so reading Visible from
        /// the worker thread needs a delegate that returns bool.
        /// </summary>
        private delegate bool IsVisible();

        /// <summary>
        /// Body of updateThread, which runs every second until checkUpgrades is cleared or the
        /// application exits. Each pass keeps Connection alive and reconnects to PushListener.URL
        /// when it is down. It turns the inputs on, and when the form is visible and the interval
        /// has passed, it runs UpgradeAndDownload.EnsureUpgrades. Every UI change goes through
        /// Invoke or SetStatus.
        /// </summary>
        private void CheckUpdates()
        {
            IsVisible isVisibleFunc = null;
            // Stamped only once per run, on the first call after StartCheckUpgrades.
            if (startCheckUpdates == null)
                startCheckUpdates = DateTime.Now;
            // Turns the login inputs on from the worker thread via Invoke; errors here are
            // ignored.
            Action netAction = delegate()
            {
                try
                {
                    SetInputsEnabled(true);
                    
                }
                catch { }
            };
            // The first pass waits five seconds after the thread starts.
            Thread.Sleep(5000);
            while (checkUpgrades && !ZenroLinApplication.AppExiting)
            {
                try
                {
                    using (UnattendedMode mode = new UnattendedMode())
                    {
                        Connection.ManageConnection();
                         
                        // Started at 10:00:00, the first pass at 10:00:05 leaves the inputs alone;
                        // passes from 10:00:15 on turn them on whether or not there is a
                        // connection.
                        if (startCheckUpdates.Value.AddSeconds(15) < DateTime.Now)
                            this.Invoke(netAction);

                        // Reconnection drops every connection before setting one up again against
                        // the push listener URL.
                        if (!Connection.Connected)
                        {
                            Connection.ReleaseAll();
                            Connection.Setup(Core.Push.PushListener.URL);
                        }
                        var networkConnected = Connection.Connected;
                        lastNetworkStatus = networkConnected;

                        if (networkConnected)
                        {
                            // The delegate is built on the first connected pass and reused by
                            // later passes.
                            if (isVisibleFunc == null)
                            {
                                isVisibleFunc = delegate()
                                    {
                                        return this.Visible;
                                    };
                            }
                            var invoker = isVisibleFunc;

                            // Visible is read on the UI thread. A hidden form (logged in, or
                            // during Login) skips the update check entirely.
                            var visible = (bool)this.Invoke(invoker);

                            if ((DateTimeUtil.DateTimeUtcNow - lastCheckedForUpdates).TotalMinutes >= AppConfig.BackgroundCheckUpdatesInterval)
                            {
                                if (visible)
                                {
                                    SetStatus("Initializing");
                                    // Connection is checked again, because setting the status
                                    // waits on the UI thread.
                                    if (Connection.Connected)
                                    {
                                        // On an emulator the upgrade check is skipped and only the
                                        // status and inputs are updated.
                                        if (WinHelper.IsEmulator())
                                        {
                                            this.Invoke(netAction);
                                            this.SetStatus("Connected");
                                        }
                                        else
                                        {
                                            SetStatus("Checking for Updates");
                                            try
                                            {
                                                try
                                                {
                                                    // Upgrade failures are ignored; the finally block
                                                    // still shows "Connected" and turns the inputs on.
                                                    UpgradeAndDownload.EnsureUpgrades(this);
                                                }
                                                catch { }
                                            }
                                            finally
                                            {
                                                this.SetStatus("Connected");
                                                this.Invoke(netAction);
                                            }
                                        }
                                        // Stamped only after a connected check, so a disconnected
                                        // pass leaves the next pass free to try again.
                                        lastCheckedForUpdates = DateTimeUtil.DateTimeUtcNow;
                                    }
                                    else
                                    {
                                        this.SetStatus("Disconnected.");
                                        this.Invoke(netAction);
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.SetStatus("Disconnected.");
                            this.Invoke(netAction);
                        }

                        Thread.Sleep(1000);
                    }
                }
                catch
                {
                    if (!ZenroLinApplication.AppExiting)
                    {
                        this.Invoke(netAction);
                        Thread.Sleep(10000);
                    }
                }
            }
        }

        /// <summary>
        /// Starts checking for upgrades in the background.
        /// </summary>
        private void StartCheckUpgrades()
        {
            // Resetting the stamp makes CheckUpdates record a new start time for this run.
            startCheckUpdates = null;

            this.checkUpgrades = true;
            this.updateThread = new Thread(CheckUpdates);
            this.updateThread.IsBackground = true;
            this.updateThread.Start();
        }

        /// <summary>
        /// Clearing the flag lets the loop end at its next check, and Abort stops the thread even
        /// while it sleeps. Exceptions from stopping are ignored, and updateThread is cleared so a
        /// later start creates a new thread.
        /// </summary>
        private void StopCheckUpgrades()
        {
            try
            {
                this.checkUpgrades = false;
                this.startCheckUpdates = null;
                Thread.Sleep(50);
                if (this.updateThread != null)
                    this.updateThread.Abort();
                this.updateThread = null;
            }
            catch { }
        }

        /// <summary>
        /// On the worker thread, Invoke is synchronous, so the caller waits until the label has
        /// been updated.
        /// </summary>
        private void SetStatus(string status)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(this.setStatusAction, status);
                return;
            }
            SetStatusInternal(status);
        }

        private void SetStatusInternal(string status)
        {
            // Refresh repaints the label at once, because Login runs on the UI thread and does not
            // pump messages while it works.
            this.lblStatus.Text = status;
            this.lblStatus.Refresh();
            Thread.Sleep(10);
        }

        /// <summary>
        /// Raised by the sync agent and by ClientDatabaseProvisioning; copies percent and stage
        /// into the progress form, and does nothing when no form is open or it has been disposed.
        /// </summary>
        private void syncAgent_SessionProgress(object sender, SynchronizationProgressEventArgs e)
        {
            if (this.syncForm != null && !this.syncForm.IsDisposed)
            {
                this.syncForm.Value = e.PercentCompleted;
                this.syncForm.Status = e.SyncStage;
            }
        }

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            AboutForm aboutForm = new AboutForm();
            aboutForm.ShowDialog();
        }

        private void mnuLogin_Click(object sender, EventArgs e)
        {
            Login();
        }

        private void syncAgent_StateChanged(object sender, SessionStateChangedEventArgs e)
        {
            // Once the session is Ready, progress is no longer forwarded from the agent that
            // DataAccess.GetSyncAgent returns.
            if (e.SessionState == SyncSessionState.Ready)
            {
                ClientSyncAgent syncAgent = DataAccess.GetSyncAgent();
                syncAgent.SessionProgress -= syncAgent_SessionProgress;
            }
        }

        private void txtUserName_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the user name moves to the password; Enter in the password starts Login.
            if (e.KeyCode == Keys.Enter)
            {
                txtPassword.Focus();
            }
        }

        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                Login();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            try
            {
                // Drops the subscription made in the constructor so cleanup no longer tries to
                // close a form that has already closed.
                ApplicationExitHandler.CleanupCompleted -= ApplicationExitHandler_CleanupCompleted;
            }
            catch { }
            base.OnClosed(e);
        }

        /// <summary>
        /// Runs the whole login on the UI thread. It checks for the exit user, reconnects, and
        /// authenticates. It then decides whether the local database must be replaced: no file, a
        /// different user, a database version mismatch, or a different single stored user. It syncs
        /// when needed, may run device acceptance, and opens MainMenuForm. Failure paths show a
        /// message and bring back the inputs; database sync failures restart the application unless
        /// a debugger is attached.
        /// </summary>
        private void Login()
        {
            try
            {
                // Read before anything below can delete the file. Later it decides between
                // comparing against the existing database and a first-time sync.
                bool existingDatabaseFile = DataAccess.LocalDatabaseExists(); // i.e. should be true == its a re-login by user

                this.SetInputsEnabled(false);

                // The idle shutdown must not fire during a login; the failure and incomplete-setup
                // paths turn it back on.
                this.tmrShutdown.Enabled = false;

                LoginResult result = null;

                // Check if trying to Exit
                Cursor.Current = Cursors.WaitCursor;

                // User "exit" with AppConfig.ExitPassword (any case) closes every styled form and
                // exits the application without contacting the server.
                if ("exit".Equals(this.txtUserName.Text, StringComparison.InvariantCultureIgnoreCase)
                    && AppConfig.ExitPassword.Equals(this.txtPassword.Text, StringComparison.InvariantCultureIgnoreCase))
                {
                    ZenroLin.Mobile.Style.StyledForm.CloseAll();
                    ZenroLinApplication.Exit();
                    return;
                }
                try
                {
                    // Reconnection is best-effort; if it fails, the server login below reports the
                    // problem.
                    if (!Connection.Connected)
                    {
                        ZenroLin.Mobile.Core.Connection.ReleaseAll();

                        ZenroLin.Mobile.Core.Connection.Setup(ZenroLin.Mobile.Core.Push.PushListener.URL);
                    }
                }
                catch { }

                string initialUsername = null;

                try
                {
                    // The previous user is read before the new login, so the comparison below is
                    // against whoever used the database last.
                    initialUsername = existingDatabaseFile ? DataAccess.LastLoggedInUser : null;
                }
                catch { }

                try
                {
                    //Try to login only if credentials provided
                    if ((string.IsNullOrEmpty(this.txtUserName.Text)
                        || string.IsNullOrEmpty(this.txtPassword.Text))
                        && !"last".Equals(this.txtUserName.Text, StringComparison.OrdinalIgnoreCase))
                        result = new LoginResult { Message = "Please specify a username and password." };
                    else
                    {
                        result = ZenroLin.Mobile.Core.DataAccess.Login(this.txtUserName.Text, this.txtPassword.Text);
                    }
                }
                catch (Exception ex)
                {
                    // Reported to the user; result is left as it was, null when DataAccess.Login
                    // itself threw.
                    HandleException(ex);
                }

                if (DataAccess.Success(result))
                {
                    int retryCount = 0;

                    // Check last login
                    // If user has logged in before..

                    bool syncRequired = false;

                    this.SetVisibility(false);

                    if (existingDatabaseFile)
                    {
                        // Loops until the checks complete, retrying after each failure with a
                        // fresh database; a third failure gives up.
                        while (true)
                        {
                            try
                            {
                                // Compare Last Login..
                                syncRequired = existingDatabaseFile && !string.IsNullOrEmpty(initialUsername) && !initialUsername.Equals(this.txtUserName.Text, StringComparison.InvariantCultureIgnoreCase);

                                // On a version mismatch, the database file may be uploaded first,
                                // gzip-compressed in memory and named after the user Guid with
                                // dashes turned into underscores. A resync is then required. If
                                // the backup throws, syncRequired is not set by this branch.
                                if (GlobalData.ClientDatabaseVersionNo != GlobalData.ServerDatabaseVersionNo)
                                {
                                    try
                                    {
                                        if (AppConfig.BackupClientDatabaseOnVersionChange)
                                        {
                                            using (FileStream fileToBackup = File.OpenRead(AppConfig.LocalDatabaseLocalFullPath))
                                            {
                                                // Create the compressed file. 
                                                using (MemoryStream compressedFileStream = new MemoryStream())
                                                {
                                                    using (GZipStream compressionStream = new GZipStream(compressedFileStream, CompressionMode.Compress))
                                                    {
                                                        byte[] Buffer = new byte[4096];
                                                        int numRead;
                                                        // Copies the file in 4096-byte chunks until Read
                                                        // returns 0.
                                                        while ((numRead = fileToBackup.Read(Buffer, 0, Buffer.Length)) != 0)
                                                        {
                                                            compressionStream.Write(Buffer, 0, numRead);
                                                        }
                                                    }
                                                    // ToArray runs after the GZipStream has been
                                                    // disposed, so the compressed data is complete in
                                                    // the memory stream.
                                                    DataAccess.ZenroLinServiceData.UploadClientDatabase(GlobalData.CurrentUser.UserGuid.ToString().Replace("-", "_"), compressedFileStream.ToArray());
                                                }
                                            }
                                        }

                                        syncRequired = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        HandleException(ex);
                                    }
                                }
                                else if ((int)DataAccess.ExecuteScalar("SELECT count(*) FROM Users") == 1)
                                {
                                    // Get existing user, compare to try to login
                                    if (string.Compare(DataAccess.ExecuteScalar("SELECT userGuid FROM Users").ToString(), GlobalData.CurrentUser.UserGuid.ToString(), StringComparison.InvariantCultureIgnoreCase) != 0)
                                        syncRequired = true;
                                }
                                break;
                            }
                            catch
                            {
                                // Each failed check backs up and deletes the database before the
                                // next try; on the third failure the user is told, and the
                                // application restarts unless a debugger is attached.
                                retryCount++;

                                DataAccess.BackupDeleteDatabase();

                                if (retryCount >= 3)
                                {
                                    MessageBox.Show(this, "Failed to synchronize database, please try again later.", "Synchronization Failed", 30);
                                    SetInputsEnabled(true);
                                    Cursor.Current = Cursors.Default;
                                    if (!System.Diagnostics.Debugger.IsAttached)
                                        ZenroLinApplication.RestartZenroLin();
                                    return;
                                }
                            }
                        }

                        // Removing the file makes InitialSync rebuild it for the new user.
                        if (syncRequired)
                            DataAccess.BackupDeleteDatabase();
                    }
                    else
                    {
                        // No local database at all, so a full first sync is always required.
                        syncRequired = true;
                    }

                    // The background loop is stopped before syncing and before the main form
                    // opens; SetupLogin starts it again.
                    StopCheckUpgrades();

                    // Cleared here; InitialSync sets it back to true when the sync completes.
                    ClientSyncAgent.Current.DidLoginSync = false;
                    if (syncRequired)
                    {
                        try
                        {
                            Cursor.Current = Cursors.Default;
                            try
                            {
                                // After a successful sync the login time is recorded for the
                                // current user, provided the database file exists.
                                InitialSync();

                                if (DataAccess.LocalDatabaseExists())
                                    DataAccess.ExecuteNonQuery(QueryHelper.SetLastLogin, GlobalData.CurrentUser.UserGuid);
                            }
                            catch (Exception ex)
                            {
                                ClientSyncAgent.Current.DidLoginSync = false;
                                ClientSyncAgent.Current.PrimarySyncFail = true;
                                ExceptionHandling.LogExceptionThroughWebService(ex, txtUserName.Text);
                                MessageBox.Show(this, "Database could not be downloaded please check connection and try again later.", "Connection Error", 10);
                                if (!System.Diagnostics.Debugger.IsAttached)
                                    ZenroLinApplication.RestartZenroLin();
                                if (this.syncForm != null)
                                    this.syncForm.Close();
                                this.syncForm = null;
                                SetInputsEnabled(true);
                                SetVisibility(true);
                                Cursor.Current = Cursors.Default;
                                return;
                            }
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                    }

                    // Cleared by a cancelled acceptance item, by items that still cannot complete,
                    // or by an exception during acceptance.
                    bool setupComplete = true;

                    DataAccess.PopulateCurrentUser();


                    // At this point, we have a new user and/or downloaded a new database

                    // If this user has not done device acceptance today, make them do it - if Template defined for it
                    bool deviceAccepted = false;
                    // Acceptance runs only when a template is configured and the user has not
                    // accepted today by UTC date: a last acceptance yesterday starts it, one
                    // earlier today skips it.
                    if (AppConfig.DeviceAcceptanceTemplateGuid.HasValue)
                    {
                        if (DataAccess.LastDeviceAccForCurrentUser.Date != DateTimeUtil.DateTimeUtcNow.Date)
                        {
                            WIController.Current.AdHocRootWorkItemGuids = null;
                            try
                            {
                                currentWorkItemCanceled = false;
                                bool reachedEndOfWorkItems = false;
                                this.SetVisibility(false);
                                // Creates the acceptance items from the template and keeps their
                                // root Guids; an empty array skips the work loop.
                                WIController.Current.AdHocRootWorkItemGuids = DataAccess.CreateWorkItemsFromTemplate(AppConfig.DeviceAcceptanceTemplateGuid.Value, true);

                                // There are any device acceptance workitems defined..
                                if (WIController.Current.AdHocRootWorkItemGuids.Length > 0)
                                {
                                    WIController.Current.Reload(string.Empty, true, true, Guid.Empty);
                                    WIController.Current.ItemCanceled += this.LoginForm_ItemCanceled;

                                    // Walks the item tree. A finished item moves to its next
                                    // sibling, else up one level, else the walk ends. Other items
                                    // are worked; a cancel rejects the current item and ends the
                                    // walk with setupComplete false.
                                    while (!ZenroLinApplication.AppExiting)
                                    {
                                        if (!WIController.Current.HasCurrentWorkItem)
                                            break;

                                        switch (WIController.Current.CurrentWorkItem.WorkItemStatus)
                                        {
                                            case enumWorkItemStatusses.Cancelled:
                                            case enumWorkItemStatusses.Failed:
                                            case enumWorkItemStatusses.Completed:
                                                if (WIController.Current.HasNextItem)
                                                    WIController.Current.CurrentWorkItemsData.Next();
                                                else if (WIController.Current.Level > 0)
                                                    WIController.Current.Up();
                                                else
                                                    reachedEndOfWorkItems = true;
                                                break;

                                        }

                                        if (reachedEndOfWorkItems)
                                            break;

                                        WIController.Current.Work();
                                        if (currentWorkItemCanceled)
                                        {
                                            if (WIController.Current.CurrentWorkItem != null)
                                                WIController.Current.Reject(false);
                                            setupComplete = false;
                                            break;
                                        }
                                    }

                                    // Unsubscribed after the walk so later cancellations in other
                                    // screens do not touch this form.
                                    WIController.Current.ItemCanceled -= this.LoginForm_ItemCanceled;

                                    //Check to see if can complete..
                                    if (setupComplete && WIController.Current.AdHocRootWorkItemGuids != null)
                                    {
                                        // Each root is checked with the CanComplete query, and any
                                        // non-zero count marks setup incomplete.
                                        foreach (Guid guid in WIController.Current.AdHocRootWorkItemGuids)
                                        {
                                            if (DataAccess.ExecuteScalar<Int32>(string.Format(QueryHelper.WorkItem_Select_CanComplete_ParentWorkItem, guid)) != 0)
                                                setupComplete = false;
                                        }
                                    }

                                    deviceAccepted = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                setupComplete = false;
                                HandleException(ex);
                            }
                            finally
                            {
                                // Incomplete acceptance deletes the created items recursively and
                                // shows the login screen again; the controller is reloaded either
                                // way.
                                if (!setupComplete)
                                {
                                    // Delete if not complete..
                                    if (WIController.Current.AdHocRootWorkItemGuids != null)
                                    {
                                        foreach (Guid guid in WIController.Current.AdHocRootWorkItemGuids)
                                        {
                                            QueryHelper.DeleteSingleWorkItemRecursive(guid);
                                        }
                                    }
                                    this.SetVisibility(true);
                                }
                                WIController.Current.Reload();
                            }
                        }
                    }

                    // Only complete setups record the acceptance, start the background upgrade,
                    // open MainMenuForm and hide this form. deviceAccepted alone is not enough.
                    if (setupComplete)
                    {
                        if (DataAccess.LocalDatabaseExists())
                        {
                            if (deviceAccepted)
                                DataAccess.ExecuteNonQuery(QueryHelper.SetLastDeviceAcceptance, GlobalData.CurrentUser.UserGuid);
                        }

                        LoggedOut = false;
                        Core.Upgrade.BackgroundUpgrade();
                        this.SetMenuNullOnDeActivate = false;
                        this.mainForm = new MainMenuForm();
                        this.mainForm.Show();
                        this.tmrShutdown.Enabled = false;
                        this.SetStatus("");
                        SetVisibility(false);
                        GlobalData.LoginProcessComplete = true;
                    }
                    else
                    {
                        //If not setup correctly, retry..
                        if (AppConfig.LoginShutdownInMins > 0)
                            this.tmrShutdown.Enabled = true;
                    }
                }
                else
                {
                    // The message depends on the connection: with a connection or a server result
                    // it shows the server's message (or the default text). Otherwise it says the
                    // server could not be contacted and appends the result message, or "no login
                    // result" when there is none.
                    lblStatus.Text = "Login Failed";
                    if (Connection.Connected || result != null)
                        MessageBox.Show(DataAccess.GetMessage(result, "Username and/or Password is incorrect."), "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, this, 30);
                    else
                        MessageBox.Show("Cannot contact server as no connection available." + (result == null ? "no login result" : DataAccess.GetMessage(result, "Username and/or Password is incorrect.")), "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, this, 30);

                    if (AppConfig.LoginShutdownInMins > 0)
                        this.tmrShutdown.Enabled = true;

                    SetVisibility(true);

                }

                // Reached after success, incomplete setup or failure, but not after the early
                // returns above; the password is always cleared here.
                SetInputsEnabled(true);

                txtPassword.Text = "";

                Cursor.Current = Cursors.Default;
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, "Error", 30);
            }
        }

        /// <summary>
        /// Same steps as InitialSync, except the progress form's InitialSyncAynsc decides whether
        /// to sync: only a Retry result runs the sync agent. DidLoginSync is set either way, and
        /// database validation follows.
        /// </summary>
        private void InitialSyncAynsc(Action completed)
        {
            syncForm = SynchronizingProgressForm.Instance;
            syncForm.Show();
            Application.DoEvents();

            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            try
            {
                if (this.syncForm.InitialSyncAynsc() == DialogResult.Retry)
                {

                    ClientSyncAgent.Current.StateChanged += syncAgent_StateChanged;
                    ClientSyncAgent.Current.SessionProgress += syncAgent_SessionProgress;
                    if (ClientSyncAgent.Current.SetupLoginCreateSync())
                        ClientSyncAgent.Current.SyncOrInitializeAndSync();
                }
                ClientSyncAgent.Current.DidLoginSync = true;
            }
            finally
            {
                if (this.syncForm != null)
                    this.syncForm.Close();
                this.syncForm = null;
            }

            try
            {
                DataAccess.ValidateDatabase();
            }
            catch
            {
                ClientSyncAgent.Current.PrimarySyncFail = true;
                throw;
            }
            ClientSyncAgent.Current.PrimarySyncFail = false;
        }

        /// <summary>
        /// Shows the progress form and fills the local database, either by provisioning (when
        /// AppConfig.Provision is on) or with the sync agent. It closes the progress form in
        /// finally, then validates the database. PrimarySyncFail ends false only when validation
        /// passes; otherwise the exception reaches the caller.
        /// </summary>
        private void InitialSync()
        {
            syncForm = SynchronizingProgressForm.Instance;
            syncForm.Show();
            Application.DoEvents();

            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            try
            {
                bool provisioned = false;

                if (AppConfig.Provision)
                {
                    ClientDatabaseProvisioning provisioning = new ClientDatabaseProvisioning();
                    // Provisioning progress goes through the same handler as sync progress.
                    provisioning.Progress += this.syncAgent_SessionProgress;
                    provisioned = provisioning.Provision();
                }

                // The sync agent is used when provisioning is off or Provision returned false.
                if (!provisioned)
                {
                    ClientSyncAgent.Current.StateChanged += syncAgent_StateChanged;
                    ClientSyncAgent.Current.SessionProgress += syncAgent_SessionProgress;
                    // SyncOrInitializeAndSync runs only when SetupLoginCreateSync returns true.
                    if (ClientSyncAgent.Current.SetupLoginCreateSync())
                        ClientSyncAgent.Current.SyncOrInitializeAndSync();
                }
                ClientSyncAgent.Current.DidLoginSync = true;
            }
            finally
            {
                if (this.syncForm != null)
                    this.syncForm.Close();
                this.syncForm = null;
            }

            try
            {
                DataAccess.ValidateDatabase();
            }
            catch
            {
                // Validation failure marks the primary sync as failed and rethrows, so Login's
                // catch shows the connection error.
                ClientSyncAgent.Current.PrimarySyncFail = true;
                throw;
            }
            ClientSyncAgent.Current.PrimarySyncFail = false;
        }

        private void LoginForm_ItemCanceled(object sender, WorkItemEventArgs e)
        {
            // Copies the item's Cancel flag; the acceptance loop checks it after each Work call.
            this.currentWorkItemCanceled = e.WorkItem.Cancel;
        }


        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (this.paintBackground)
                base.OnPaintBackground(e);
        }

        #endregion Methods 

        #region Override 

        protected override void OnActivated(EventArgs e)
        {
            // The shutdown countdown runs only while this form is active; deactivation stops it.
            if (AppConfig.LoginShutdownInMins > 0 && this.tmrShutdown != null)
                this.tmrShutdown.Enabled = true;

            base.OnActivated(e);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            this.tmrShutdown.Enabled = false;
            base.OnDeactivate(e);
        }


        #endregion

        /// <summary>
        /// Hides or shows every child control together and sets the cursor to match. Hidden, both
        /// menu items are disabled with empty text; shown, they read "Login" and "About".
        /// paintBackground follows the same flag.
        /// </summary>
        public void SetVisibility(bool visible)
        {
            paintBackground = visible;
            if (visible)
                Cursor.Current = Cursors.Default;
            else
                Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            foreach (Control c in this.Controls)
                c.Visible = visible;

            this.mnuLogin.Enabled = this.mnuMenu.Enabled = visible;
            if (visible)
            {
                this.mnuLogin.Text = "Login";
                this.mnuMenu.Text = "About";
            }
            else
            {
                this.mnuLogin.Text = this.mnuMenu.Text = "";
            }
            this.Refresh();
        }

        private void tmrShutdown_Tick(object sender, EventArgs e)
        {
            // The idle countdown has run out, so the device is powered off.
            WinHelper.Shutdown();
        }

        private void txtUserName_TextChanged(object sender, EventArgs e)
        {
            // Setting Enabled to true on a running Timer does not restart it, so the handler turns
            // it off and on again. With a 5-minute limit, typing at 4:59 restarts a full 5
            // minutes. When the timer is stopped, typing does not start it.
            if (tmrShutdown.Enabled)
            {
                tmrShutdown.Enabled = false;
                if (AppConfig.LoginShutdownInMins > 0)
                    tmrShutdown.Enabled = true;
            }
        }

        private void txtPassword_TextChanged(object sender, EventArgs e)
        {
            if (tmrShutdown.Enabled)
            {
                tmrShutdown.Enabled = false;
                if (AppConfig.LoginShutdownInMins > 0)
                    tmrShutdown.Enabled = true;
            }
        }

        private void mnuReset_Click(object sender, EventArgs e)
        {
            WinHelper.Reboot();
        }

        private void mnuPowerOff_Click(object sender, EventArgs e)
        {
            WinHelper.Shutdown();
        }

        private void LoginForm_Closed(object sender, EventArgs e)
        {
            try
            {
                // Stops the background loop when the form closes; failures, such as no thread
                // having been created, are ignored.
                updateThread.Abort();
            }
            catch { }

        }

        private void LoginForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void HandleException(Exception ex)
        {
            // Logs and always shows the error.
            HandleException(ex, true);
        }

        private void HandleException(Exception ex, bool showMessage)
        {
            // Logs through the web service together with the user name currently typed, and shows
            // a formatted message only when showMessage is true.
            ExceptionHandling.LogExceptionThroughWebService(ex, this.txtUserName.Text);
            if (showMessage)
                MessageBox.Show(this, ExceptionHelper.FormatException(ex, true), "Error", 30);
        }



    }
}
