using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.CSharp;
using Xunit;

namespace ZenroLin.Tests
{
    // The configuration program Config.exe (stubs/Config) as the program's calls start it. In a copy
    // of the program's folder, Application.exe is a small program that makes the call when started
    // with an argument, as the program's first start; started again by Config.exe (without one), it
    // goes on as the body says. What they all write comes out once the last one has ended.
    public class ConfigProgramTests
    {
        /// <summary>members: more of the small program's class beside Main.</summary>
        internal static string Copy(string main, bool withConfigs, string members = "")
        {
            string bin = Path.Combine(TestHost.RepositoryRoot, "bin");
            string folder = TestHost.TempFolder();
            foreach (string file in Directory.GetFiles(bin).Where(f => f.EndsWith(".dll") || f.EndsWith(".so") || f.EndsWith(".exe") || withConfigs && (f.EndsWith("/App.config") || f.EndsWith("/Style.config"))))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            var options = new CompilerParameters(Directory.GetFiles(folder, "ZenroLin.Mobile.*.dll").Concat(new[] { "System.dll", "System.Windows.Forms.dll" }).ToArray(), Path.Combine(folder, "Application.exe")) { GenerateExecutable = true };
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options, "static class Program { " + members + " static void Main(string[] args) { " + main + " } }");
            Assert.Empty(compiled.Errors);
            return folder;
        }

        internal static string[] Start(string folder)
        {
            var start = new ProcessStartInfo("mono", "Application.exe first") { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // The copy's named events are its own: the test host may hold the program's (MonoWindowTests).
            start.EnvironmentVariables["XDG_RUNTIME_DIR"] = folder;
            using (Process app = Process.Start(start))
            {
                Task<string> output = app.StandardOutput.ReadToEndAsync();
                bool ended = output.Wait(120000);
                if (!app.HasExited) app.Kill();
                Assert.True(ended, "the program was not started again, or did not end");
                return output.Result.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        [Theory]
        [InlineData("ZenroLin.Mobile.Controls.ZenroLinApplication.RestartZenroLin()", true)] // Config.exe -r
        [InlineData("ZenroLin.Mobile.Core.Upgrade.RunDependencyInstaller()", true)] // Config.exe -u -d -s
        [InlineData("ZenroLin.Mobile.Controls.ZenroLinApplication.Run(null, null)", false)] // Config.exe ""
        public void TheProgramIsStartedAgainWithItsConfigFiles(string call, bool withConfigs)
        {
            string folder = Copy("if (args.Length > 0) " + call + "; else System.Console.WriteLine(\"restarted\");", withConfigs);
            try
            {
                Assert.Equal(new[] { "restarted" }, Start(folder));
                foreach (string config in new[] { "App.config", "Style.config" })
                    Assert.Equal(File.ReadAllText(Path.Combine(TestHost.RepositoryRoot, "Application", config)), File.ReadAllText(Path.Combine(folder, config)));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AnUpgradeOnTheServerIsInstalledAndNotFetchedAgain() // Config.exe -u "<upgrade.xml>" -s
        {
            string upgrade = Path.Combine(Directory.CreateDirectory(Path.Combine(TestHost.RepositoryRoot, "stubs/server/Content/Upgrades")).FullName, "UpgradeTest.txt");
            File.WriteAllText(upgrade, "upgraded");
            string folder = Copy("ZenroLin.Mobile.Core.WebCompression.ZHttpProtocol.Register(); " +
                "System.Console.WriteLine(ZenroLin.Mobile.Core.Upgrade.DoUpgrades(p => { }, System.Console.WriteLine, args.Length > 0));", true);
            try
            {
                Assert.Equal(new[] { "Checking Updates...", "Upgrades Available...", "Downloading (1/1)...", "Packaging...", "Running Installer...",
                    "Checking Updates...", "False" }, Start(folder));
                Assert.Equal("upgraded", File.ReadAllText(Path.Combine(folder, "UpgradeTest.txt")));
                XElement applied = XDocument.Load(Path.Combine(folder, "Upgrade.config")).Descendants("upgrade").Single();
                Assert.Equal("UpgradeTest.txt", (string)applied.Attribute("UpgradeFileDestination"));
                Assert.NotEqual("", (string)applied.Attribute("AppliedDate"));
            }
            finally
            {
                File.Delete(upgrade);
                Directory.Delete(folder, true);
            }
        }
    }
}
