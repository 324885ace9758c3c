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
                ProcEntry entry = WinHelper.EnumerateProcesses().Single(p => p.ID == (uint)started.Id);
                Assert.Equal("sleep", entry.ExeName);

                Assert.True(WinHelper.KillProcess(entry.ID));
                Assert.True(started.WaitForExit(5000));
                Assert.DoesNotContain(WinHelper.EnumerateProcesses(), p => p.ID == entry.ID);
            }
        }
    }
}
