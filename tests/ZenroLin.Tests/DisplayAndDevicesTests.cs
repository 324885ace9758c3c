/*
 * Checks what the program's controls actually paint, how sync copes with a changed server store,
 * and what the GPS and the delivery area map report. Drawing is checked by painting controls into
 * bitmaps and reading their pixels. The GPS reads the process-wide ZENROLIN_GPS variable, which
 * holds either a position or a file path, and each test clears it in finally. Protected mouse
 * handlers are reached by reflection, which stands in for taps on the map.
 */
using System;
using System.Data.SqlServerCe;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Core.Push;
using ZenroLin.Mobile.Devices.GPS;
using ZenroLin.Mobile.Sync;

namespace ZenroLin.Tests
{
    // What the screens show and what the devices and the server connection give.
    public class DisplayAndDevicesTests
    {
        /// <summary>
        /// The bitmap is filled red first, so any pixel the control leaves unpainted stays red; the
        /// main menu tile check below depends on this.
        /// </summary>
        private static Bitmap Draw(Control control)
        {
            var bitmap = new Bitmap(control.Width, control.Height);
            using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.Red); // what was on the screen before
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
            return bitmap;
        }

        [Fact]
        public void TheWorkListsUnselectedRowsAndTheMainMenuTilesCanBeRead()
        {
            TestHost.LoggedInDriver1();
            WIController.Current.Reload(null, true, false, Guid.Empty);
            using (var form = new Form { ClientSize = new Size(240, 300) })
            {
                var list = new WorkItemsControl { Dock = DockStyle.Fill };
                form.Controls.Add(list);
                form.Show();
                // There must be at least two items, or the second row sampled below would be empty
                // space.
                Assert.True(list.LoadItems() && list.Items.Count > 1);
                using (Bitmap shot = Draw(list))
                {
                    // the second row, unselected: its text stands out from its background
                    var row = Enumerable.Range(0, 200).SelectMany(x => Enumerable.Range(StyleConfig.WorkListItemHeight, StyleConfig.WorkListItemHeight).Select(y => shot.GetPixel(x, y)));
                    // The sample covers x 0 to 199 and y from one row height to just under two,
                    // for example 40 to 79 with a 40-pixel row, which is the second row.
                    Assert.True(row.Distinct().Count() > 1, "the unselected row is one colour");
                }
            }
            var menu = new MainMenuForm();
            try
            {
                menu.Show();
                Application.DoEvents();
                // Tiles are looked for two levels down, among the children of the menu's own
                // children. A pixel 5 from the right edge at mid-height that is still red means
                // the tile did not paint its full width.
                foreach (MenuItemControl tile in menu.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<MenuItemControl>())
                    using (Bitmap shot = Draw(tile))
                        Assert.False(shot.GetPixel(tile.Width - 5, tile.Height / 2).ToArgb() == Color.Red.ToArgb(), tile.Text + " leaves the old screen behind");
            }
            finally
            {
                menu.Close();
                // Kept in finally with the menu's Close, so the listener is stopped even when an
                // assertion fails.
                PushListener.Current.Stop();
            }
        }

        [Fact]
        public void TheLocalDatabaseIsRebuiltWhenTheServersStoreHasChanged()
        {
            TestHost.LoggedInDriver1();
            TestHost.DatabaseChanged();
            // A new Epoch value in the server's store marks the store as changed. The sync must
            // still return a result, which it can only do by rebuilding.
            TestHost.ServerStore("UPDATE __Server SET Epoch = @p0", Guid.NewGuid().ToString());
            Assert.True(ClientSyncAgent.Current.SetupPushOrRequestSync());
            Assert.NotNull(ClientSyncAgent.Current.SyncOrInitializeAndSync());
        }

        [Fact]
        public void TheLocalDatabaseIsRebuiltWhenTheServersStoreChangesBeforeTheSync()
        {
            TestHost.LoggedInDriver1();
            TestHost.DatabaseChanged();
            TestHost.ServerStore("UPDATE WorkItems SET WorkItemName = WorkItemName WHERE WorkItemGuid = @p0", TestHost.Trip.ToString()); // a change to fetch
            Assert.True(ClientSyncAgent.Current.SetupPushOrRequestSync());
            // The Epoch changes after the sync was set up but before it runs.
            TestHost.ServerStore("UPDATE __Server SET Epoch = @p0", Guid.NewGuid().ToString());
            Assert.NotNull(ClientSyncAgent.Current.SyncOrInitializeAndSync());
            // The local open count equals the server's, so the rebuilt database holds the server's
            // work.
            Assert.Equal(TestHost.ServerOpenWorkItems(null), QueryHelper.GetCountOpenWorkItems());
        }
        [Fact]
        public void AnOdometerReadingCarriesTheGPSDistanceTravelled()
        {
            TestHost.LoggedInDriver1();
            Environment.SetEnvironmentVariable("ZENROLIN_GPS", "-33.9249,18.4241,25");
            try
            {
                GPSUtil.Current.Open();
                // The wait lets the GPS take up the first position before the input moves.
                Thread.Sleep(2500);
                Environment.SetEnvironmentVariable("ZENROLIN_GPS", "-33.9349,18.4241,25"); // 1.1 km on
                Thread.Sleep(2500);
                WorkItemRunner.Run(WorkItemRunner.Item(2)).AssertCompleted("OdometerReadings");
                // A latitude step of 0.01° is about 1.11 km, so 1100 m is the lower bound.
                Assert.InRange(DataAccess.ExecuteScalarParams<double>("SELECT GPSDistanceTraveled FROM OdometerReadings WHERE WorkItemGuid = @WorkItemGuid",
                    new SqlCeParameter("WorkItemGuid", WorkItemRunner.Item(2))), 1100, double.MaxValue); // and what earlier moves added
            }
            finally
            {
                // Cleared so later tests in the process do not read a fixed position.
                Environment.SetEnvironmentVariable("ZENROLIN_GPS", null);
            }
        }
        [Fact]
        public void TheGPSFollowsItsInputAndEachFixCarriesItsTime()
        {
            TestHost.LoggedInDriver1();
            string input = Path.GetTempFileName();
            File.WriteAllText(input, "-33.9249,18.4241,25\n");
            Environment.SetEnvironmentVariable("ZENROLIN_GPS", input);
            try
            {
                GPSLocationData first = GPSUtil.GetGPSLocationData();
                File.AppendAllText(input, "-33.9349,18.4241,25\n"); // the driver moves on
                // The 2.5 s wait lets the reader pick up the appended line. It also puts the
                // second fix's time more than a second after the first.
                Thread.Sleep(2500);
                GPSLocationData second = GPSUtil.GetGPSLocationData();
                Assert.True(second.LocationValid && second.Latitude == -33.9349, second.Latitude.ToString());
                Assert.True(second.LocationDate > first.LocationDate.AddSeconds(1), first.LocationDate + " then " + second.LocationDate);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ZENROLIN_GPS", null);
                File.Delete(input);
            }
        }
        [Fact]
        public void TappingTheDeliveryAreaMapNamesTheArea()
        {
            string named = null;
            var r = WorkItemRunner.Run(WorkItemRunner.Item(142), form =>
            {
                var map = WorkItemRunner.Find<MapShapeImageControl>(form);
                var flags = BindingFlags.NonPublic | BindingFlags.Instance;
                // Taps along the diagonal from (5,5) in steps of 10 pixels. It stops at the first
                // tap that names an area, or at the map's shorter side.
                for (int at = 5; at < Math.Min(map.Width, map.Height) && string.IsNullOrEmpty(named); at += 10)
                {
                    var tap = new MouseEventArgs(MouseButtons.Left, 1, at, at, 0);
                    // OnMouseDown and OnMouseUp are protected, so they are called by reflection as
                    // a tap would call them.
                    typeof(Control).GetMethod("OnMouseDown", flags).Invoke(map, new object[] { tap });
                    typeof(Control).GetMethod("OnMouseUp", flags).Invoke(map, new object[] { tap });
                    named = (string)typeof(MapShapeImageControl).GetField("lastGeomName", flags).GetValue(map);
                }
                ((IWorkItemForm)form).Next();
                return true;
            });
            r.AssertCompleted();
            Assert.Equal("Cape Town", named);
        }
    }
}
