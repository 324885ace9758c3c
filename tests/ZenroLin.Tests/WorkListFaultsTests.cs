/*
 * Drives the work list and work-item screens through WorkItemRunner and TestHost. Each test either
 * runs a seeded item with Run, using Fill or its own user action, or builds a local list and acts
 * on WorkItemListForm directly. WIController.Current is one shared controller, so its current item
 * carries from step to step. Settings, server rows and event handlers a test adds are removed
 * again in using or finally blocks.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using static ZenroLin.Tests.WorkItemRunner;

namespace ZenroLin.Tests
{
    // The work list's menu on a container with no steps yet, a tap whose item leaves fewer rows,
    // a validation the driver confirms, a form's check query, and the list's load notice.
    public class WorkListFaultsTests
    {
        [Fact]
        public void AnEmptyAdHocListDeletesNothingLeavesQuietlyAndAddsTheTemplatesSteps()
        {
            Assert.Equal(3, Run(Item(144)).Status); // Ad-hoc work, no steps yet
            Assert.False(WIController.Current.Work()); // Next
            using (var list = new WorkItemListForm())
            {
                // Flattens each top-level menu's submenu, so Delete and Add are found one level
                // down; Add's own submenu lists the templates.
                var menu = list.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>()).ToList();
                menu.First(m => m.Text == "Delete").PerformClick(); // Yes
                menu.First(m => m.Text == "Add").MenuItems.Cast<MenuItem>().First(m => m.Text == "Rest Break").PerformClick();
            }
            // Run drains the messages when it returns, so only a message shown since then would
            // appear here.
            Assert.Empty(TestHost.TakeMessages());
            IWorkItem step = WIController.Current.CurrentWorkItem;
            Assert.Equal("Rest Break", step.Name);
            // Run's watcher thread is idle once Run has returned, so a timer on this thread fills
            // the screen while Work blocks. Disabling it on the first tick keeps it to one fill.
            using (var timer = new Timer { Interval = 500, Enabled = true }) // the driver fills its screen
            {
                timer.Tick += (s, e) => { timer.Enabled = false; Application.OpenForms.Cast<Form>().Where(f => f is IWorkItemForm).ToList().ForEach(f => Fill(f)); };
                WIController.Current.Work();
            }
            // 5 is the status AssertCompleted treats as completed.
            Assert.Equal(5, TestHost.LocalStatus(step.WorkItemGuid));
        }

        [Fact]
        public void ATapOnTheLastRowWhoseItemLeavesFewerRowsKeepsAValidSelection()
        {
            TestHost.LoggedInDriver1();
            Guid parent = TestHost.AddLocalWorkItem("Collect keys", null, 90);
            Guid first = TestHost.AddLocalWorkItem("Key box", parent, 1);
            TestHost.AddLocalWorkItem("Spare key", parent, 2); // done without a screen
            WIController.Current.Reload(string.Empty, true, false, parent);
            WIController.Current.Down();
            using (TestHost.Setting("ShowWorkListOnWorkItemCompletion", "true"))
            using (var form = new WorkItemListForm())
            {
                var list = Find<WorkItemsControl>(form);
                form.Show();
                list.LoadItems();
                Application.DoEvents();
                // y is 1.5 row heights, the middle of the second and last row, Spare key.
                Cursor.Position = list.PointToScreen(new Point(20, StyleConfig.WorkListItemHeight * 3 / 2));
                // OnClick is protected, so it is invoked by reflection to act like a tap at
                // Cursor.Position.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
                Assert.Equal(first, ((WorkItemsControlItem)list.Items[list.SelectedIndex]).WorkItemGuid);
                // Returns the controller to the root list rather than leaving it inside parent.
                WIController.Current.Reload(null, true, false, Guid.Empty);
            }
        }

        [Fact]
        public void YesToNotAllCollectedSavesAndCompletesTheCollection()
        {
            // Calls Next once and returns true, so the watcher marks this screen done; it skips
            // message boxes, so the confirmation is not handed to the action.
            var r = Run(Item(10), form =>
            {
                ((IWorkItemForm)form).Next(); // WB-7001's parcels not collected: Yes
                return true;
            });
            Assert.Contains("Not all the Consignment has been collected and Signed for.", r.Messages);
            r.AssertCompleted();
        }

        [Fact]
        public void AFormsCheckQueryWithNoRetryCountKeepsTheFormUntilItPasses()
        {
            // A fresh key lets the finally block delete exactly this row.
            string property = Guid.NewGuid().ToString();
            TestHost.ServerStore("INSERT INTO WorkItemProperties (WorkItemPropertyGuid, WorkItemGuid, WorkItemPropertyName, WorkItemPropertyValue) VALUES (@p0, @p1, 'ValidateWorkItemSQL', @p2)",
                property, Item(31).ToString(), "SELECT CASE WHEN @Varchar1 = 'ok' THEN NULL ELSE 'Describe the damage.' END");
            TestHost.DatabaseChanged();
            try
            {
                int tries = 0;
                var r = Run(Item(31), form =>
                {
                    // First call: tries 0 gives "1", tries becomes 1, returns false, so the
                    // watcher calls again; second call types "ok" and returns true.
                    Find<TextBox>(form, "Varchar1").Text = tries++ == 0 ? "1" : "ok";
                    ((IWorkItemForm)form).Next();
                    return tries > 1;
                });
                Assert.Contains("Describe the damage.", r.Messages);
                r.AssertCompleted("WorkItemValues");
            }
            finally
            {
                TestHost.ServerStore("DELETE FROM WorkItemProperties WHERE WorkItemPropertyGuid = @p0", property);
                TestHost.DatabaseChanged();
            }
        }

        [Fact]
        public void EveryWorkListLoadIsAnnouncedAfterTheListBeforeItIsDisposed()
        {
            TestHost.LoggedInDriver1();
            int loads = 0;
            EventHandler<WorkItemsDataLoadedEventArgs> counted = (s, e) => loads++;
            WorkItemsData.WorkItemsDataLoaded += counted;
            try
            {
                WIController.Current.Reload(null, true, false, Guid.Empty);
                WIController.Current.Reload(); // the list before it is disposed
                // Counts the two loads so far; the third reload must raise it.
                int before = loads;
                WIController.Current.Reload();
                Assert.True(before > 0 && loads > before);
            }
            finally
            {
                // The event is static, so the handler must be removed or it outlives the test.
                WorkItemsData.WorkItemsDataLoaded -= counted;
            }
        }
    }
}
