/*
 * Runs against the provisioned local SQL CE database and the test copy of App.config, and most
 * tests start from TestHost.LoggedInDriver1. Expected counts and names are taken from the server
 * store through TestHost.ServerStore and ServerOpenWorkItems rather than fixed. Settings are
 * overridden inside using blocks of TestHost.Setting. The App.config test rewrites the file and
 * restores it in finally, calling ResetConfig each time so AppConfig reads the file then in place.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.WorkItems;
using ZenroLin.Shared.Core;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Tests
{
    // The core part (006): settings, local login, the queries on a provisioned database, the work
    // item types of ZenroLin.Mobile.WorkItems.dll and the controller that works them.
    public class CoreTests
    {
        /// <summary>
        /// Entries apply in document order. DeviceAssembly is added before clear and so comes back
        /// null. The later of two WorkItemListHeader adds wins. KioskMode is added, then removed,
        /// and falls back to false. Removing a key never added does nothing, and an add without a
        /// value gives an empty string. Keys missing from the file take defaults, such as
        /// ClientSyncFrequency 300000 and AllowLocalLogin true.
        /// </summary>
        [Fact]
        public void AppConfigAppliesAddRemoveAndClearInOrderAndDefaultsAMissingKey()
        {
            string path = Path.Combine(AppConfig.ApplicationStartupPath, "App.config");
            string original = File.ReadAllText(path);
            try
            {
                File.WriteAllText(path, @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <appSettings>
    <add key=""DeviceAssembly"" value=""Before.Clear.dll"" />
    <clear />
    <add key=""WorkItemListHeader"" value=""First"" />
    <add key=""WorkItemListHeader"" value=""Jobs"" />
    <add key=""KioskMode"" value=""true"" />
    <remove key=""KioskMode"" />
    <remove key=""NeverAdded"" />
    <add key=""ClientCode"" />
  </appSettings>
</configuration>");
                AppConfig.ResetConfig();

                Assert.Equal("Jobs", AppConfig.WorkItemListHeader);
                Assert.Null(AppConfig.DeviceAssembly);
                Assert.False(AppConfig.KioskMode);
                Assert.Equal("", AppConfig.ClientCode);
                Assert.Equal(300000, AppConfig.ClientSyncFrequency);
                Assert.True(AppConfig.AllowLocalLogin);
            }
            finally
            {
                File.WriteAllText(path, original);
                AppConfig.ResetConfig();
            }
            // The restored file's settings are back, showing the second ResetConfig took effect.
            Assert.Equal("Work List", AppConfig.WorkItemListHeader);
            Assert.Equal("127.0.0.1", AppConfig.PushServerIP);
        }

        [Fact]
        public void WithoutTheServerLoginChecksTheLocalDatabase()
        {
            TestHost.LoggedInDriver1();
            TestHost.TakeMessages();
            // An unreachable service URL makes each Login below fall back to the local database.
            using (TestHost.Setting("ZenroLinServiceDataUrl", TestHost.UnreachableServiceUrl()))
            {
                LoginResult local = DataAccess.Login("driver1", "pass1");
                Assert.True(local.Success(), local.Message);
                Assert.Equal(TestHost.Driver1, local.UserGuid);
                // A local login gets no server time, so ServerUtcDateTime stays DateTime.MinValue.
                Assert.Equal(DateTime.MinValue, local.ServerUtcDateTime);
                Assert.Equal("driver1", GlobalData.CurrentUser.UserName);

                // A known user with a wrong password and an unknown user get different messages.
                LoginResult wrong = DataAccess.Login("driver1", "wrong");
                Assert.False(wrong.Success());
                Assert.Equal("Cannot contact server as no connection available.", wrong.Message);

                LoginResult unknown = DataAccess.Login("nobody", "pass1");
                Assert.False(unknown.Success());
                Assert.StartsWith("Unable to connect to the Server and Unable to login locally.", unknown.Message);

                // With AllowedUserTypes 4, the driver is refused despite a correct password while
                // super1 is let in.
                using (TestHost.Setting("AllowedUserTypes", "4"))
                {
                    LoginResult driver = DataAccess.Login("driver1", "pass1");
                    Assert.False(driver.Success());
                    Assert.Equal("User Type not allowed", driver.Message);
                    Assert.True(DataAccess.Login("super1", "4321").Success());
                }

                // With local login off, the failed server call is reported as a WebException.
                using (TestHost.Setting("AllowLocalLogin", "false"))
                {
                    LoginResult serverOnly = DataAccess.Login("driver1", "pass1");
                    Assert.False(serverOnly.Success());
                    Assert.True(serverOnly.WebException);
                }
            }
            // None of these logins put up a message; earlier ones were cleared right after logging
            // in.
            Assert.Empty(TestHost.TakeMessages());
        }

        /// <summary>
        /// The stored pin holds a single quote and is set through a parameter. The same text is
        /// typed into the dialog's scanner box and its private OK handler is invoked by reflection.
        /// The pin must match and fill UserName with the supervisor's full name.
        /// </summary>
        [Fact]
        public void TheSupervisorsPinIsCheckedAsTyped()
        {
            TestHost.LoggedInDriver1();
            TestHost.DatabaseChanged();
            DataAccess.ExecuteNonQueryParams("UPDATE Users SET Password = @Password WHERE UserName = 'super1'", new SqlCeParameter("Password", "43'21"));
            using (var pin = new SupervisorAuthorization())
            {
                WorkItemRunner.Find<BarcodeScannerTextBox>(pin).Text = "43'21";
                typeof(SupervisorAuthorization).GetMethod("btnOk_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pin, new object[] { null, EventArgs.Empty });
                Assert.Equal("Sipho Dlamini", pin.UserName);
            }
        }

        [Fact]
        public void QueryHelperQueriesRunOnTheProvisionedDatabase()
        {
            TestHost.LoggedInDriver1();

            // Null stands for the top level, as TestHost.Trip stands for the trip's children
            // below.
            Assert.Equal(TestHost.ServerOpenWorkItems(null), QueryHelper.GetCountOpenWorkItems());

            // Column 1 is the name and column 3 the status id; the trip's work item type is 0.
            object[] trip = DataAccess.ExecuteObjectArray(QueryHelper.WorkItem_Select_CurrentWorkItem, TestHost.Trip);
            Assert.Equal("Trip TRP-0001", trip[1]);
            Assert.Equal((int)enumWorkItemStatusses.Issued, Convert.ToInt32(trip[3]));
            Assert.Equal("0", DataAccess.ExecuteScalar(QueryHelper.WorkItem_Select_WorkItemType, TestHost.Trip).ToString());

            // The format slot takes a quoted guid, and column 11 holds the count of the trip's
            // open child items.
            object[] current = DataAccess.ExecuteObjectArrayList(string.Format(QueryHelper.WorkItems_Select_Current, "'" + TestHost.Trip + "'")).Single();
            Assert.Equal(TestHost.ServerOpenWorkItems(TestHost.Trip), Convert.ToInt32(current[11]));

            // DriversSelect must give the full names of users of type 1, ordered by first name, in
            // column 1; both sides are joined with ';' to compare.
            Assert.Equal(TestHost.ServerStore("SELECT group_concat(n, ';') FROM (SELECT FirstName || ' ' || LastName AS n FROM Users WHERE UserTypeID = @p0 ORDER BY FirstName)", 1),
                string.Join(";", DataAccess.ExecuteObjectArrayList(QueryHelper.DriversSelect).Select(r => (string)r[1])));

            object[] user = DataAccess.ExecuteObjectArray(QueryHelper.UserSelect, TestHost.Driver1);
            Assert.Equal("driver1", user[1]);

            // The stamp is read back within a minute either side of UTC now, and the driver
            // becomes LastLoggedInUser.
            DataAccess.ExecuteNonQuery(QueryHelper.SetLastLogin, TestHost.Driver1);
            DateTime lastLogin = DataAccess.ExecuteScalar<DateTime>(QueryHelper.GetLastLogin, TestHost.Driver1);
            Assert.InRange(lastLogin, DateTimeUtil.DateTimeUtcNow.AddMinutes(-1), DateTimeUtil.DateTimeUtcNow.AddMinutes(1));
            Assert.Equal("driver1", DataAccess.LastLoggedInUser);
        }

        [Fact]
        public void WorkItemProviderResolvesTypesByIdAndNameAndGivesAMessageForAnUnknownOne()
        {
            TestHost.LoggedInDriver1();
            Guid guid = Guid.NewGuid(), parent = Guid.NewGuid();

            // The type id picks the class, and the new item carries the given guid and parent and
            // starts as Issued.
            IWorkItem byId = WorkItemProvider.GetWorkItem(null, (int)enumWorkItemTypes.ExecuteSQL, guid, parent);
            Assert.Equal("ZenroLin.Mobile.WorkItems.ExecuteSQLWorkItem", byId.GetType().FullName);
            Assert.Equal(guid, byId.WorkItemGuid);
            Assert.Equal(parent, byId.ParentWorkItemGuid);
            Assert.Equal(enumWorkItemStatusses.Issued, byId.WorkItemStatus);

            // A type name wins over the type id.
            IWorkItem byName = WorkItemProvider.GetWorkItem("ZenroLin.Mobile.WorkItems.ManualWorkItem", (int)enumWorkItemTypes.ExecuteSQL, guid, parent);
            Assert.Equal("ZenroLin.Mobile.WorkItems.ManualWorkItem", byName.GetType().FullName);
            IWorkItem client = WorkItemProvider.GetWorkItem(null, (int)enumWorkItemTypes.CellTest, guid, parent);
            Assert.Equal("ZenroLin.Mobile.AA", client.GetType().Assembly.GetName().Name); // App.config's ClientWorkItemAssembly

            // An unknown name does not throw here. It gives a MessageBoxWorkItem that names it,
            // targets Rejected and keeps the guid, while GetWorkItemType throws for the same name.
            var unknown = Assert.IsType<MessageBoxWorkItem>(WorkItemProvider.GetWorkItem("No.Such.WorkItem", 0, guid, parent));
            Assert.Equal(enumWorkItemStatusses.Rejected, unknown.TargetWorkItemStatus);
            Assert.Contains("No.Such.WorkItem", unknown.Message);
            Assert.Equal(guid, unknown.WorkItemGuid);

            Assert.Throws<KeyNotFoundException>(() => WorkItemProvider.GetWorkItemType("No.Such.WorkItem"));
        }

        /// <summary>
        /// The open count is read before the three items are added. Reload makes the parent
        /// current, and the first Work goes one Level down to its first child. The second Work
        /// completes both children and the parent and returns to Level 0, so the open count is back
        /// where it started.
        /// </summary>
        [Fact]
        public void WIControllerWorksAParentsChildrenAndCompletesTheParent()
        {
            TestHost.LoggedInDriver1();
            int open = QueryHelper.GetCountOpenWorkItems();
            Guid parent = TestHost.AddLocalWorkItem("Parent", null, 1);
            Guid first = TestHost.AddLocalWorkItem("First", parent, 1);
            Guid second = TestHost.AddLocalWorkItem("Second", parent, 2);
            WIController controller = WIController.Current;
            controller.Reload(null, true, false, parent);
            Assert.Equal(parent, controller.CurrentWorkItem.WorkItemGuid);

            controller.Work();
            Assert.Equal(1, controller.Level);
            Assert.Equal(parent, controller.ParentWorkItemGuid);
            Assert.Equal(first, controller.CurrentWorkItem.WorkItemGuid);

            controller.Work();
            Assert.Equal((int)enumWorkItemStatusses.Completed, TestHost.LocalStatus(first));
            Assert.Equal((int)enumWorkItemStatusses.Completed, TestHost.LocalStatus(second));
            Assert.Equal((int)enumWorkItemStatusses.Completed, TestHost.LocalStatus(parent));
            Assert.Equal(0, controller.Level);
            Assert.Equal(open, QueryHelper.GetCountOpenWorkItems());
        }
    }
}
