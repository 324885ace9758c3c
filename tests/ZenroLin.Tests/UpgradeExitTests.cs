using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CSharp;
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
            string upgrade = Path.Combine(Directory.CreateDirectory(Path.Combine(TestHost.RepositoryRoot, "stubs/server/Content/Upgrades")).FullName, "UpgradeExitTest.txt");
            File.WriteAllText(upgrade, "upgraded");
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zenrolin-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                foreach (string file in Directory.GetFiles(Path.Combine(TestHost.RepositoryRoot, "bin")).Where(f => f.EndsWith(".dll") || f.EndsWith(".so") || f.EndsWith(".exe") || f.EndsWith("/App.config") || f.EndsWith("/Style.config")))
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
                // Started with an argument, the program taps Menu > About on the login screen, then
                // Admin Menu > Check Updates in the About box; started again, it says so and ends.
                var options = new CompilerParameters(Directory.GetFiles(folder, "ZenroLin.Mobile.*.dll").Concat(new[] { "System.dll", "System.Windows.Forms.dll" }).ToArray(), Path.Combine(folder, "Application.exe")) { GenerateExecutable = true };
                var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options, @"using System.Windows.Forms;
                    static class Program {
                        static void Tap(string menu, string item) {
                            var timer = new Timer { Interval = 500, Enabled = true };
                            timer.Tick += delegate {
                                foreach (Form form in Application.OpenForms)
                                    if (form.Visible && form.Menu != null) foreach (MenuItem m in form.Menu.MenuItems)
                                        if (m.Text == menu) foreach (MenuItem i in m.MenuItems)
                                            if (i.Text == item) { timer.Stop(); i.PerformClick(); return; }
                            };
                        }
                        static void Main(string[] args) {
                            if (args.Length == 0) { System.Console.WriteLine(""restarted""); return; }
                            Tap(""Menu"", ""About"");
                            Tap(""Admin Menu"", ""Check Updates"");
                            ZenroLin.Mobile.Controls.ZenroLinApplication.Run(null, null);
                        }
                    }");
                Assert.Empty(compiled.Errors);

                var start = new ProcessStartInfo("mono", "Application.exe first") { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (Process app = Process.Start(start))
                {
                    // What Config.exe and the program started again write comes out once both have ended.
                    Task<string> output = app.StandardOutput.ReadToEndAsync();
                    bool ended = output.Wait(60000);
                    if (!app.HasExited) app.Kill();
                    Assert.True(ended, "the program did not end, so Config.exe still waits");
                    Assert.Equal("restarted", output.Result.Trim());
                }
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
