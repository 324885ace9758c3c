/*
 * Checks behaviour where Mono's WinForms differs from the Compact Framework: whether the login
 * window takes input after an automatic login, that the upgrade check and the printer search run
 * without errors, that another process can read the debug log, that dialogs size and centre
 * themselves through coredll's SetWindowPos, and that the product grid accepts a line. TakesInput
 * asks Mono's internal XplatUI, by reflection, whether the window behind a control's handle is
 * enabled. The test compares this with the form's Enabled property.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static ZenroLin.Tests.WorkItemRunner;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Core.Push;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.WinApi;

namespace ZenroLin.Tests
{
    // Windows as Mono's WinForms makes them, where they differ from the Compact Framework's: a
    // window made only when first needed, forms run by Application.Run, sizes set through coredll.
    public class MonoWindowTests
    {
        /// <summary>Whether Mono's window system lets input reach the control.</summary>
        private static bool TakesInput(Control control) =>
            (bool)typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("IsEnabled", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { control.Handle });

        [Fact]
        public void TheAutoLoginScreenTakesInputAfterItsLogin()
        {
            TestHost.LoggedInDriver1();
            using (TestHost.Setting("AutoLogin", "true"))
            {
                var login = TestHost.LoginForm();
                bool? takesInput = null;
                var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
                // Once the form reports Enabled, the timer stops, records whether the window
                // system lets input through, and closes the form, which ends Application.Run.
                timer.Tick += (s, e) => { if (login.Enabled) { timer.Enabled = false; takesInput = TakesInput(login); login.Close(); } };
                try
                {
                    Application.Run(login);
                }
                finally
                {
                    TestHost.EndSession(null); // the timer closed the login form
                }
                Assert.True(takesInput);
            }
        }

        [Fact]
        public void PrinterSearchWithoutARadioPrints()
        {
            WorkItemRunner.Run(Item(138)).AssertCompleted();
        }

        [Fact]
        public void TheUpgradeCheckOfTheLoginScreenRunsWithoutErrors()
        {
            TestHost.LoggedInDriver1();
            string log = ExceptionHandling.ExceptionLogFileNameFullPath;
            // Records the exception log's length before the check, with a missing log counting as
            // 0; any growth afterwards means an error was logged.
            long logged = File.Exists(log) ? new FileInfo(log).Length : 0;
            // EnsureUpgrades is found by reflection in the application assembly and run on its own
            // thread with a null argument; Join waits for it to finish.
            var check = new Thread(() => typeof(ZenroLinApplication).Assembly.GetType("ZenroLin.Mobile.Controls.UpgradeAndDownload").GetMethod("EnsureUpgrades").Invoke(null, new object[] { null }));
            check.Start();
            check.Join();
            Assert.Equal(logged, File.Exists(log) ? new FileInfo(log).Length : 0);
        }

        [Fact]
        public void TheDebugLogGetsTheMemoryReadings()
        {
            Functions.CreateEvent(IntPtr.Zero, false, false, "ZenroLin"); // as if the program runs: Run sets up its log and returns
            using (TestHost.Setting("DebugApplicationLog", "true"))
                ZenroLinApplication.Run(null, null);
            // A reading logged after Run must reach the debugging.log file.
            MemoryDebugger.Current.LogReading("reading");
            // read by another process: the program keeps the file open to itself
            var cat = Process.Start(new ProcessStartInfo("cat", Path.Combine(AppConfig.ApplicationStartupPath, "debugging.log")) { UseShellExecute = false, RedirectStandardOutput = true });
            Assert.Contains("reading", cat.StandardOutput.ReadToEnd());
        }
        // The dialogs that size and centre themselves through coredll's SetWindowPos (225x97 at 96 DPI).
        [Theory]
        [InlineData(typeof(SupervisorAuthorization))]
        [InlineData(typeof(LookupMessagebox))]
        [InlineData(typeof(WorkItemRejectLookupItems))]
        public void ADialogTakesTheSizeAndPlaceItSetsThroughCoredll(Type dialog)
        {
            // Each dialog is made with its parameterless constructor and disposed after the check.
            using (var form = (Form)Activator.CreateInstance(dialog))
            {
                form.Show();
                Application.DoEvents();
                Rectangle screen = Screen.PrimaryScreen.WorkingArea;
                // The expected bounds centre a 225 by 97 window in the working area; for a 1024 by
                // 768 area, integer division gives x 399 and y 335.
                Assert.Equal(new Rectangle((screen.Width - 225) / 2, (screen.Height - 97) / 2, 225, 97), form.Bounds);
            }
        }
        [Fact]
        public void TheProductGridTakesAProductLine()
        {
            // Counts the callback's calls, so each call makes the next edit to the grid row.
            int step = 0;
            var r = WorkItemRunner.Run(Item(39), form =>
            {
                var grid = Find<XmlDataGridControl>(form);
                switch (step++)
                {
                    // Adds a row and moves to its first cell so that the cell's editor appears.
                    case 0: grid.btnAdd.PerformClick(); grid.dataGrid1.CurrentCell = new DataGridCell(0, 0); return false;
                    // Picks the first entry in the visible combo box, then moves to the second
                    // cell.
                    case 1: Descendants(grid).OfType<ComboBox>().First(c => c.Visible).SelectedIndex = 0; grid.dataGrid1.CurrentCell = new DataGridCell(0, 1); return false;
                    // Sets the quantity to 3, then moves back to the first cell so the quantity
                    // cell is left before Fill.
                    case 2: Descendants(grid).OfType<NumericUpDown>().First(c => c.Visible).Value = 3; grid.dataGrid1.CurrentCell = new DataGridCell(0, 0); return false;
                    default: return WorkItemRunner.Fill(form);
                }
            });
            r.AssertCompleted("ProductEntries");
            // Exactly one product entry of the item must have a product and a quantity of 3.
            Assert.Equal(1, DataAccess.ExecuteScalar<int>("SELECT count(*) FROM ProductEntries WHERE WorkItemGuid = '" + Item(39) + "' AND ProductGuid IS NOT NULL AND Quantity = 3"));
        }
    }
}
