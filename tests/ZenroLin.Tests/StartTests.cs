/*
 * Covers program start: the login form run inside the test process with the server reachable and
 * unreachable, and the Restore program run as a separate mono process. For the Restore test, a
 * generated assembly that only sleeps is saved as Application.exe in a temp folder and started
 * first. Restore must then end it. Started processes are killed and the folder is deleted in
 * finally, so a failure leaves nothing running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Core.Push;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.WinApi;

namespace ZenroLin.Tests
{
    // The programs: Application.exe's start, the login screen, and the Restore program.
    public class StartTests
    {
        /// <summary>
        /// The built Restore program is looked for in the repository's bin folder.
        /// </summary>
        private static string ProgramFolder => Path.Combine(TestHost.RepositoryRoot, "bin");

        private static Process Mono(string exe, string folder)
        {
            // The exe path is quoted so a path with spaces stays one argument. MONO_IOMAP=all lets
            // Mono resolve Windows-style paths without regard to case or separators.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\"") { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardError = true };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(start);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheLoginFormLogsInAndOpensTheMainMenu(bool serverReachable)
        {
            TestHost.LoggedInDriver1();
            // Drains messages left over from LoggedInDriver1, so the asserts below see only this
            // login's messages.
            TestHost.TakeMessages();
            var login = TestHost.LoginForm();
            // A using on null does nothing, so the service URL is replaced by an unreachable one
            // only in the offline case, and only for this block.
            using (serverReachable ? null : TestHost.Setting("ZenroLinServiceDataUrl", TestHost.UnreachableServiceUrl()))
            {
                try
                {
                    login.Show();
                    Application.DoEvents();
                    MenuItem loginMenu = login.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Login");

                    login.Controls["txtUserName"].Text = "driver1";
                    login.Controls["txtPassword"].Text = "wrong";
                    loginMenu.PerformClick();
                    Assert.Equal("Login Failed", login.Controls["lblStatus"].Text);
                    // Exactly one message is expected, and its text depends on whether the server
                    // can be reached.
                    Assert.Equal(new[] { serverReachable ? "Invalid user name or password." : "Cannot contact server as no connection available." },
                        TestHost.TakeMessages());

                    login.Controls["txtPassword"].Text = "pass1";
                    loginMenu.PerformClick();
                    Assert.Empty(TestHost.TakeMessages());
                    // A visible, undisposed MainMenuForm among the static references shows that
                    // the main menu opened.
                    Assert.Contains(StyledForm.GetStaticReferences(typeof(MainMenuForm)), f => !f.IsDisposed && f.Visible);
                    Assert.Equal(TestHost.Driver1, GlobalData.CurrentUser.UserGuid);
                    // ServerUtcDateTime must stay DateTime.MinValue exactly when the login was
                    // made without the server.
                    Assert.Equal(serverReachable, GlobalData.LoginResult.ServerUtcDateTime != DateTime.MinValue);
                    Assert.True(GlobalData.LoginProcessComplete);
                    Assert.Empty(TestHost.TakeUiErrors());
                }
                finally
                {
                    TestHost.EndSession(login);
                }
            }
        }

        [Fact]
        public void RestoreEndsARunningApplicationExe()
        {
            string folder = TestHost.TempFolder();
            SleepingProgram(folder, "Application.exe");
            try
            {
                using (Process app = Mono(Path.Combine(folder, "Application.exe"), folder))
                {
                    try
                    {
                        // Polls up to 100 times at 100 ms (about 10 s) until the process list
                        // shows this process id under the exe name Application.exe.
                        for (int i = 0; i < 100 && !WinHelper.EnumerateProcesses().Any(p => p.ID == app.Id && p.ExeName == "Application.exe"); i++)
                            Thread.Sleep(100);
                        // Requires a single Application.exe, since Restore would end whichever one
                        // it finds.
                        Assert.True(WinHelper.EnumerateProcesses().Count(p => p.ExeName == "Application.exe") == 1,
                            "another Application.exe runs on this machine; the Restore program would end that one");

                        // Restore gets 60 s to finish. The sleeper then has 10 s to exit, well
                        // before its own 60 s sleep ends, so its exit must come from Restore.
                        using (Process restore = Mono("ZenroLin.Mobile.Restore.exe", ProgramFolder))
                            Assert.True(restore.WaitForExit(60000), "the Restore program did not end");

                        Assert.True(app.WaitForExit(10000), "Application.exe still runs");
                    }
                    finally
                    {
                        // Kills the sleeper if it is still running, so a failed run does not leave
                        // it alive for its full minute.
                        if (!app.HasExited) app.Kill();
                    }
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>Writes a program that only sleeps for a minute.</summary>
        private static void SleepingProgram(string folder, string fileName)
        {
            // Save access with folder as the output directory; the module file name equals
            // fileName, so Save writes folder/fileName.
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Application"), AssemblyBuilderAccess.Save, folder);
            var type = assembly.DefineDynamicModule("Application", fileName).DefineType("Program", TypeAttributes.Public);
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            ILGenerator il = main.GetILGenerator();
            // The IL of Main: push 60000, call Thread.Sleep(int), return, so the process just
            // sleeps 60 s.
            il.Emit(OpCodes.Ldc_I4, 60000);
            il.Emit(OpCodes.Call, typeof(Thread).GetMethod("Sleep", new[] { typeof(int) }));
            il.Emit(OpCodes.Ret);
            // The type is created before the entry point is set and the assembly saved. It is
            // saved as a console application.
            type.CreateType();
            assembly.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
            assembly.Save(fileName);
        }
    }
}
