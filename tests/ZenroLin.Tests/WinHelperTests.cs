/*
 * Starts a real sleep process, finds it through WinHelper.EnumerateProcesses, ends it with
 * WinHelper.KillProcess, and checks that the list no longer shows it.
 */
using System.Diagnostics;
using System.Linq;
using Xunit;
using ZenroLin.Mobile.WinApi;

namespace ZenroLin.Tests
{
    public class WinHelperTests
    {
        [Fact]
        public void EnumerateProcessesListsAStartedProcessAndKillProcessEndsIt()
        {
            using (Process started = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false }))
            {
                // Until the child has run exec, /proc still names it after the thread that forked it.
                ProcEntry entry = null;
                // Up to 50 tries at 100 ms apiece. Single throws if the pid is missing from the
                // list altogether, so only the exe name is waited for.
                for (int i = 0; i < 50 && (entry == null || entry.ExeName != "sleep"); i++, System.Threading.Thread.Sleep(100))
                    entry = WinHelper.EnumerateProcesses().Single(p => p.ID == (uint)started.Id);
                Assert.Equal("sleep", entry.ExeName);

                Assert.True(WinHelper.KillProcess(entry.ID));
                Assert.True(started.WaitForExit(5000));
                // After the process has exited, its id must be gone from the process list.
                Assert.DoesNotContain(WinHelper.EnumerateProcesses(), p => p.ID == entry.ID);
            }
        }
    }
}
