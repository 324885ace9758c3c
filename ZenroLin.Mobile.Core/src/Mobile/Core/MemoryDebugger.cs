using System;
using System.IO;
using System.Threading;
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.Core
{
    /// <summary>
    /// Logs memory readings for debugging (DebugMemoryUsage): once started, a reading every
    /// DebugMemoryUsageInterval seconds, and one for each LogReading call. Readings go to
    /// MemoryUsage.log beside the application when WriteMemoryUsageToFile is set, otherwise to the
    /// debug output.
    /// </summary>
    public class MemoryDebugger
    {
        private const string MemoryLogFileName = "MemoryUsage.log";

        private static readonly object lockObject = new object();
        private static MemoryDebugger current;

        private Timer timer;

        private MemoryDebugger()
        {
        }

        public static MemoryDebugger Current
        {
            get
            {
                lock (lockObject)
                {
                    if (current == null)
                        current = new MemoryDebugger();
                }
                return current;
            }
        }

        public void Start()
        {
            lock (lockObject)
            {
                if (timer == null)
                {
                    int interval = AppConfig.DebugMemoryUsageInterval * 1000;
                    timer = new Timer(state => LogReading("Interval"), null, 0, interval);
                }
            }
        }

        /// <summary>
        /// Stops the interval readings; does nothing when they were never started.
        /// </summary>
        public void Stop()
        {
            lock (lockObject)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        /// <summary>
        /// Logs the managed heap and the process working set, labelled with the text.
        /// </summary>
        public void LogReading(string text)
        {
            try
            {
                string reading = String.Format("{0:yyyy/MM/dd HH:mm:ss} Managed : {1:N0} bytes. Working set : {2:N0} bytes. {3}",
                    DateTime.Now, GC.GetTotalMemory(false), Environment.WorkingSet, text);

                if (AppConfig.WriteMemoryUsageToFile)
                {
                    lock (lockObject)
                    {
                        Logging.ForceLogToFile(Path.Combine(AppConfig.ApplicationStartupPath, MemoryLogFileName), reading);
                    }
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine(reading);
                }
            }
            catch (Exception ex)
            {
                ZenroLin.Exceptions.ExceptionHandling.LogDataToLocalLogFile(ex);
            }
        }
    }
}
