using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Tests
{
    // Yes to "The server has been modified… Logout now?": where the program goes on from it, and
    // what it asks after the next login.
    public class LogoutFlowTests
    {
        static LogoutFlowTests() { TestHost.Init(); }

        private static void Until(Func<bool> done, int seconds)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !done() && DateTime.Now < end; Thread.Sleep(50))
                Application.DoEvents();
        }

        /// <summary>driver1 logged in at the login form, the server then modified (a newer
        /// DatabaseVersions row), the body run with the main menu; then all is undone.</summary>
        private static void ServerModified(Action<Form, MainMenuForm> body)
        {
            TestHost.LoggedInDriver1();
            GlobalData.LoginProcessComplete = false;
            Form login = TestHost.LoginForm();
            try
            {
                login.Show();
                Application.DoEvents();
                body(login, LogIn(login));
            }
            finally
            {
                TestHost.YesNoAnswer = DialogResult.Yes;
                TestHost.ServerStore("DELETE FROM DatabaseVersions WHERE DatabaseVersionID >= 13");
                GlobalData.SchemaOutOfSync = Upgrade.NeedToLogout = false;
                TestHost.EndSession(login);
                TestHost.DatabaseChanged();
            }
        }

        private static MainMenuForm LogIn(Form login)
        {
            login.Controls["txtUserName"].Text = "driver1";
            login.Controls["txtPassword"].Text = "pass1";
            login.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Login").PerformClick();
            TestHost.ServerStore("INSERT OR IGNORE INTO DatabaseVersions (DatabaseVersionID, CreationDate) VALUES (13, '2030-01-01 00:00:00')");
            return (MainMenuForm)StyledForm.GetStaticReferences(typeof(MainMenuForm)).Single(f => !f.IsDisposed && f.Visible);
        }

        /// <summary>Opens the work list, taps Next there, which runs its first item and on, and
        /// leaves the list by its Back To Menu, which unhooks it from the controller.</summary>
        private static void NextOnTheWorkList(MainMenuForm menu)
        {
            new Thread(() =>
            {
                Form list;
                while ((list = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is WorkItemListForm && f.Visible)) == null) Thread.Sleep(100);
                list.BeginInvoke(new Action(() =>
                {
                    list.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Next").PerformClick();
                    list.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Menu")
                        .MenuItems.Cast<MenuItem>().Single(m => m.Text == "Back To Menu").PerformClick();
                }));
            }) { IsBackground = true }.Start();
            menu.Go();
        }

        [Fact]
        public void YesAsAnItemIsAcceptedRunsNeitherItNorAFurtherItem()
        {
            ServerModified((login, menu) =>
            {
                TestHost.YesNoAnswer = DialogResult.No;
                menu.Sync(); // No: asked again at the next status change, answered Yes
                TestHost.YesNoAnswer = DialogResult.Yes;
                Guid first = TestHost.AddLocalWorkItem("First", null, -2);
                Guid second = TestHost.AddLocalWorkItem("Second", null, -1);
                NextOnTheWorkList(menu); // Yes as First is accepted
                Until(() => menu.IsDisposed, 10);
                Assert.True(menu.IsDisposed && login.Visible, "not logged out");
                Assert.Equal(3, TestHost.LocalStatus(first)); // Accepted, not run on to Completed
                Assert.Equal(1, TestHost.LocalStatus(second));
            });
        }

        [Fact]
        public void AfterTheLogoutOnlyANewerServerVersionIsAskedAbout()
        {
            ServerModified((login, menu) =>
            {
                menu.Sync(); // Yes: logged out; the next login brings the server's version down
                Until(() => menu.IsDisposed, 10);
                menu = LogIn(login);
                TestHost.TakeMessages();
                menu.Sync();
                TestHost.AddLocalWorkItem("First", null, -1);
                using (TestHost.Setting("ShowWorkListOnWorkItemCompletion", "true")) // not on into the trip, which the next sync would take up
                    NextOnTheWorkList(menu);
                Assert.Empty(TestHost.TakeMessages());
                TestHost.ServerStore("INSERT INTO DatabaseVersions (DatabaseVersionID, CreationDate) VALUES (14, '2030-01-02 00:00:00')");
                TestHost.YesNoAnswer = DialogResult.No;
                menu.Sync(); // a newer version, after the syncs that renewed the agent, is asked about
                Assert.Contains(TestHost.TakeMessages(), m => m.StartsWith("The server has been modified"));
            });
        }
    }
}
