/*
 * Drives the login form the way the program starts a session and checks what a login does: which
 * user it logs in, how it rotates database backups, its update check, a cancelled device
 * acceptance, the refuelling station menu, and the logout that follows a server change. Session
 * prepares a logged-in driver, clears queued messages and the completion flag, and shows the login
 * form. It then runs the test body and always ends the session and marks the database changed
 * afterwards. Until pumps the message loop so the form's work can progress while a condition is
 * awaited, and Login types credentials and clicks the Login menu item.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Core.Push;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Tests
{
    // A session as the program starts it: the login form, what it logs in, and the end of the session.
    public class LoginSessionTests
    {
        /// <summary>
        /// TestHost.Init runs once, before any test of this class.
        /// </summary>
        static LoginSessionTests() { TestHost.Init(); }

        /// <summary>
        /// Pumps Windows messages every 50 ms until done returns true or the time runs out. On a
        /// timeout it returns silently, so callers assert the condition afterwards. done is checked
        /// before each pump, so a condition that is already true costs no wait.
        /// </summary>
        private static void Until(Func<bool> done, int seconds)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !done() && DateTime.Now < end; Thread.Sleep(50))
                Application.DoEvents();
        }

        /// <summary>Runs the body with the login form shown, then ends what it opened.</summary>
        private static void Session(Action<Form> body)
        {
            TestHost.LoggedInDriver1();
            TestHost.TakeMessages();
            GlobalData.LoginProcessComplete = false; // a work item run leaves it set
            Form login = TestHost.LoginForm();
            try
            {
                login.Show();
                // DoEvents lets the shown form finish loading before the body runs.
                Application.DoEvents();
                body(login);
            }
            finally
            {
                TestHost.EndSession(login);
                TestHost.DatabaseChanged();
            }
        }

        private static void Login(Form login, string user, string password)
        {
            login.Controls["txtUserName"].Text = user;
            login.Controls["txtPassword"].Text = password;
            // Single throws unless the menu has exactly one item named Login.
            login.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Login").PerformClick();
        }

        [Fact]
        public void StartingWithANameAndPasswordLogsInThatUser()
        {
            Session(login =>
            {
                // driver1 is the last user of the day in the local database, which holds as many backups as it keeps
                DataAccess.ExecuteNonQuery(QueryHelper.SetLastLogin, TestHost.Driver1);
                string backups = TestHost.TempFolder();
                // There are four empty backup files. After the login the first listed name is
                // expected to be gone and the other three still present, next to one new backup.
                string[] kept = { "ZenroLinDb_02012025080000.bak", "ZenroLinDb_01022025080000.bak", "ZenroLinDb_03012025080000.bak", "ZenroLinDb_01012026080000.bak" };
                foreach (string name in kept)
                    File.WriteAllText(Path.Combine(backups, name), "");
                try
                {
                    using (TestHost.Setting("BackupDBPath", backups))
                    {
                        // LoginWithCredentials is invoked by reflection with a different user, so
                        // the login changes users and driver1's database is backed up.
                        login.GetType().GetMethod("LoginWithCredentials").Invoke(login, new object[] { "driver2", "pass2" });
                        // Waits up to 120 seconds for the login to complete, pumping messages
                        // meanwhile.
                        Until(() => GlobalData.LoginProcessComplete, 120);
                    }
                    Assert.True(GlobalData.LoginProcessComplete);
                    Assert.Equal("driver2", GlobalData.CurrentUser.UserName);
                    // driver1's database is the newest backup, in place of the oldest
                    string[] now = Directory.GetFiles(backups).Select(Path.GetFileName).ToArray();
                    // The folder must hold exactly AppConfig.MaxBackupDatabases files.
                    Assert.Equal(AppConfig.MaxBackupDatabases, now.Length);
                    // Only the listed names are compared; the new backup's name is not checked.
                    Assert.Equal(kept.Skip(1).OrderBy(n => n), now.Where(kept.Contains).OrderBy(n => n));
                }
                finally
                {
                    Directory.Delete(backups, true);
                }
            });
        }

        [Fact]
        public void TheFirstLoginScreenChecksForUpdates()
        {
            Session(login =>
            {
                // Waits up to 30 seconds for the status label to read Connected; on failure, the
                // assertion below reports the last text shown.
                Until(() => login.Controls["lblStatus"].Text == "Connected", 30);
                Assert.Equal("Connected", login.Controls["lblStatus"].Text);
            });
        }

        [Fact]
        public void ACancelledDeviceAcceptanceLeavesNoWorkItem()
        {
            using (TestHost.Setting("DeviceAcceptanceTemplateGuid", "77777777-0000-4000-8000-000000000002"))
                Session(login =>
                {
                    // Acts as the user on a background thread. It polls every 100 ms, up to 600
                    // times (60 seconds), for a visible work item form, cancels that form on its
                    // own UI thread, and then ends.
                    var user = new Thread(() =>
                    {
                        for (int i = 0; i < 600; i++, Thread.Sleep(100))
                        {
                            var form = Application.OpenForms.Cast<Form>().OfType<IWorkItemForm>().FirstOrDefault(f => ((Form)f).Visible);
                            if (form != null) { ((Form)form).BeginInvoke(new Action(form.Cancel)); return; }
                        }
                    }) { IsBackground = true };
                    user.Start();
                    Login(login, "driver1", "pass1");
                    // Once Login returns, the thread must already have ended, which means it found
                    // a screen and cancelled it.
                    Assert.False(user.IsAlive, "no device acceptance screen");
                    Assert.False(GlobalData.LoginProcessComplete);
                    // The cancelled run must leave no ad hoc odometer work item behind.
                    Assert.Equal(0, DataAccess.ExecuteScalar<int>("SELECT count(*) FROM WorkItems WHERE IsAdHoc = 1 AND WorkItemName = 'Odometer Reading'"));
                });
        }

        [Fact]
        public void TheRefuelingStationSubmitsARefueling()
        {
            // Swaps the main menu's custom control for the refuelling station. It is removed in
            // finally so that other tests get the default menu.
            StyleConfig.Config["CustomMenuControlType"] = "ZenroLin.Mobile.Controls.RefuelingStationControl, ZenroLin.Mobile.WorkItems";
            try
            {
                Session(login =>
                {
                    Login(login, "attendant1", "pass6");
                    var menu = (MainMenuForm)StyledForm.GetStaticReferences(typeof(MainMenuForm)).Single(f => !f.IsDisposed && f.Visible);
                    Assert.True(menu.mnuNext.Enabled, "Next disabled");
                    // Counts taken before submitting; one refuelling and two signatures are
                    // expected to be added.
                    int refuelings = DataAccess.ExecuteScalar<int>("SELECT count(*) FROM Refuelings"), signatures = DataAccess.ExecuteScalar<int>("SELECT count(*) FROM Signatures");

                    WorkItemRunner.Find<ComboBox>(menu, "cboVehicleBarcodes").SelectedIndex = 0;
                    var tabs = WorkItemRunner.Find<TabControl>(menu);
                    // Switches to the second tab, and DoEvents lets it lay out before its controls
                    // are measured.
                    tabs.SelectedIndex = 1;
                    Application.DoEvents();
                    TextBox signatureBy = WorkItemRunner.Descendants(tabs.TabPages[1]).OfType<TextBox>().First(t => t.Name == "SignatureBy");
                    ((ScrollableControl)signatureBy.Parent).ScrollControlIntoView(signatureBy);
                    // Maps the field's rectangle to the screen and back into the tab page's client
                    // coordinates, so it can be compared with the page's visible area after
                    // scrolling.
                    Rectangle seen = tabs.TabPages[1].RectangleToClient(signatureBy.RectangleToScreen(signatureBy.ClientRectangle));
                    Assert.True(tabs.TabPages[1].ClientRectangle.Contains(seen), "Signature By not in view: " + seen);

                    WorkItemRunner.Fill(menu);
                    menu.mnuNext.PerformClick();
                    // Submitting must raise no messages.
                    Assert.Empty(TestHost.TakeMessages());
                    Assert.Equal(refuelings + 1, DataAccess.ExecuteScalar<int>("SELECT count(*) FROM Refuelings"));
                    Assert.Equal(signatures + 2, DataAccess.ExecuteScalar<int>("SELECT count(*) FROM Signatures"));
                });
            }
            finally
            {
                StyleConfig.Config.Remove("CustomMenuControlType");
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void YesToLogoutWhenTheServerChangedEndsAtTheLoginScreen(bool atTheSync)
        {
            Session(login =>
            {
                Login(login, "driver1", "pass1");
                var menu = (MainMenuForm)StyledForm.GetStaticReferences(typeof(MainMenuForm)).Single(f => !f.IsDisposed && f.Visible);
                // Adds a database version row on the server, which the session must report as a
                // server change; the row is deleted in finally.
                TestHost.ServerStore("INSERT INTO DatabaseVersions (DatabaseVersionID, CreationDate) VALUES (13, '2030-01-01 00:00:00')");
                try
                {
                    // With atTheSync, Yes answers the prompt at the sync. Otherwise No defers the
                    // logout, and Yes is given at the next status change.
                    TestHost.YesNoAnswer = atTheSync ? DialogResult.Yes : DialogResult.No;
                    menu.Sync();
                    if (!atTheSync)
                    {
                        // Yes at the next status change: Next on the work list runs an item
                        TestHost.AddLocalWorkItem("Logout check", null, -1);
                        TestHost.YesNoAnswer = DialogResult.Yes;
                        // A background thread waits for the visible work list, then clicks Next on
                        // its UI thread, which runs the added item while Go shows the list.
                        new Thread(() =>
                        {
                            Form list;
                            while ((list = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is WorkItemListForm && f.Visible)) == null) Thread.Sleep(100);
                            list.BeginInvoke(new Action(() => list.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Next").PerformClick()));
                        }) { IsBackground = true }.Start();
                        menu.Go();
                    }
                    // Waits up to 10 seconds for the logout to dispose the menu.
                    Until(() => menu.IsDisposed, 10);
                    Assert.True(menu.IsDisposed && login.Visible && login.Controls["txtUserName"].Visible, "not logged out");
                    // Any message shown must be the notice that the server was modified.
                    Assert.All(TestHost.TakeMessages(), m => Assert.StartsWith("The server has been modified", m));
                    Assert.Empty(TestHost.TakeUiErrors());
                }
                finally
                {
                    TestHost.YesNoAnswer = DialogResult.Yes;
                    TestHost.ServerStore("DELETE FROM DatabaseVersions WHERE DatabaseVersionID = 13");
                    // Both flags are static, so clearing them keeps later sessions from being
                    // asked to log out.
                    GlobalData.SchemaOutOfSync = Upgrade.NeedToLogout = false;
                }
            });
        }
    }
}
