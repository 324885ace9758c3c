using System.IO;
using Xunit;

namespace ZenroLin.Tests
{
    // An upgrade started from a dialog: the program (its login form's Application.Run) must end,
    // so that Config.exe (stubs/Config), which waits for that, installs it and starts it again.
    public class UpgradeExitTests
    {
        [Fact]
        public void CheckUpdatesInTheAboutBoxEndsTheProgramAndInstallsTheUpgrade()
        {
            // Started with an argument, the program taps Menu > About on the login screen, then
            // Admin Menu > Check Updates in the About box; started again, it says so and ends.
            string folder = ConfigProgramTests.Copy(@"
                if (args.Length == 0) { System.Console.WriteLine(""restarted""); return; }
                Tap(""Menu"", ""About"");
                Tap(""Admin Menu"", ""Check Updates"");
                ZenroLin.Mobile.Controls.ZenroLinApplication.Run(null, null);", true, @"
                static void Tap(string menu, string item) {
                    var timer = new System.Windows.Forms.Timer { Interval = 500, Enabled = true };
                    timer.Tick += delegate {
                        foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
                            if (form.Visible && form.Menu != null) foreach (System.Windows.Forms.MenuItem m in form.Menu.MenuItems)
                                if (m.Text == menu) foreach (System.Windows.Forms.MenuItem i in m.MenuItems)
                                    if (i.Text == item) { timer.Stop(); i.PerformClick(); return; }
                    };
                }");
            string upgrade = Path.Combine(Directory.CreateDirectory(Path.Combine(TestHost.RepositoryRoot, "stubs/server/Content/Upgrades")).FullName, "UpgradeExitTest.txt");
            File.WriteAllText(upgrade, "upgraded");
            try
            {
                Assert.Equal(new[] { "restarted" }, ConfigProgramTests.Start(folder));
                Assert.Equal("upgraded", File.ReadAllText(Path.Combine(folder, "UpgradeExitTest.txt")));
            }
            finally
            {
                File.Delete(upgrade);
                Directory.Delete(folder, true);
            }
        }
    }
}
