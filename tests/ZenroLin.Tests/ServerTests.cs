/*
 * Logs in, provisions a local SQL Server CE database, and syncs it with the server's store.
 * Provisioning and sync tests start from a fresh Provision call. The sync test writes straight
 * into the server's store and deletes its rows in finally.
 */
using System;
using System.Data.SqlServerCe;
using Xunit;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Sync;
using ZenroLin.Shared.Core;

namespace ZenroLin.Tests
{
    // The client against the server stand-in: login, provisioning and sync.
    public class ServerTests
    {
        [Fact]
        public void ServerLoginAcceptsTheRightPasswordOnly()
        {
            TestHost.Init();
            LoginResult login = DataAccess.Login("driver1", "pass1");
            Assert.True(login.Success(), login.Message);
            Assert.Equal(TestHost.Driver1, login.UserGuid);
            Assert.Equal(1, login.UserTypeID);
            Assert.True(GlobalData.ServerDatabaseVersionNo > 0);
            Assert.Equal("driver1", GlobalData.CurrentUser.UserName);

            // Differs from the right password only in case. It must be refused as invalid, not as
            // a web exception.
            LoginResult wrong = DataAccess.Login("driver1", "Pass1");
            Assert.False(wrong.Success());
            Assert.False(wrong.WebException);
            Assert.Equal("Invalid user name or password.", wrong.GetMessage("no message"));
        }

        [Fact]
        public void ProvisioningGivesADatabaseThatValidatesAndAMissingTableIsNamed()
        {
            TestHost.Provision("driver1", "pass1");
            Assert.True(DataAccess.LocalDatabaseExists());
            Assert.Equal(GlobalData.ServerDatabaseVersionNo, GlobalData.ClientDatabaseVersionNo);
            DataAccess.ValidateDatabase();

            // Dropping Signatures must make validation throw an error that names the table. It
            // must also reset the client version to 0.
            TestHost.DatabaseChanged();
            DataAccess.ExecuteNonQuery("DROP TABLE [Signatures]");
            Exception missing = Assert.ThrowsAny<Exception>(() => DataAccess.ValidateDatabase());
            Assert.Equal("The table/s 'Signatures' is missing after synchronization completed.", missing.Message);
            Assert.Equal(0, GlobalData.ClientDatabaseVersionNo);
        }

        [Fact]
        public void SyncBringsDownWorkIssuedOnTheServerAndTakesUpItsStatus()
        {
            TestHost.Provision("driver1", "pass1");
            Guid added = TestHost.AddLocalWorkItem("Added on the device", null, 61);
            // Taken before the server issues its item, so each later count can be compared with
            // it.
            int open = QueryHelper.GetCountOpenWorkItems();
            Guid issued = Guid.NewGuid();
            // Inserted only into the server's store and owned by driver1, so only a sync can bring
            // it to the device.
            TestHost.ServerStore(@"INSERT INTO WorkItems (WorkItemGuid, WorkItemName, WorkItemTypeID, WorkItemSystemTypeID, OrderIndex,
                UserGuid, WorkItemStatusID, IsAdHoc, CanReject, NotifyOnStatusChanged, CreationDate)
                VALUES (@p0, @p1, 0, 0, 60, @p2, 1, 0, 0, 0, @p3)",
                issued.ToString(), "Return the keys", TestHost.Driver1.ToString(), DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
            try
            {
                // the logoff sync takes the device's work up and brings nothing down
                Assert.True(ClientSyncAgent.Current.SetupLogoffSync());
                Assert.NotNull(ClientSyncAgent.Current.SyncOrInitializeAndSync());
                // Exactly one server row proves the device's item went up once.
                Assert.Equal(1L, Convert.ToInt64(TestHost.ServerStore("SELECT count(*) FROM WorkItems WHERE WorkItemGuid = @p0", added.ToString())));
                Assert.Equal(open, QueryHelper.GetCountOpenWorkItems());

                Assert.True(ClientSyncAgent.Current.SetupPushOrRequestSync());
                Assert.NotNull(ClientSyncAgent.Current.SyncOrInitializeAndSync());
                Assert.Equal("Return the keys", DataAccess.ExecuteScalarParams<string>(
                    "SELECT WorkItemName FROM WorkItems WHERE WorkItemGuid = @WorkItemGuid", new SqlCeParameter("WorkItemGuid", issued)));
                // The issued item is now one more open item on the device.
                Assert.Equal(open + 1, QueryHelper.GetCountOpenWorkItems());

                // Completed locally; the next sync must carry the status up, which the server then
                // reads as 5.
                WIController.GetIWorkItem(issued).Complete();
                Assert.True(ClientSyncAgent.Current.SetupPushOrRequestSync());
                Assert.NotNull(ClientSyncAgent.Current.SyncOrInitializeAndSync());
                Assert.Equal(5L, Convert.ToInt64(TestHost.ServerStore("SELECT WorkItemStatusID FROM WorkItems WHERE WorkItemGuid = @p0", issued.ToString())));
            }
            finally
            {
                // Removes both items from the server's store, so later tests see it as it was.
                TestHost.ServerStore("DELETE FROM WorkItems WHERE WorkItemGuid IN (@p0, @p1)", issued.ToString(), added.ToString());
            }
        }
    }
}
