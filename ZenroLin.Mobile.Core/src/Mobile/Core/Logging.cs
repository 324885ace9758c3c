/*
 * Appends one line of text to a log file, creating the file if it does not exist. LogToFile writes
 * only when AppConfig.EnableLogging is on, while ForceLogToFile always writes.
 */
using System.IO;
using System.Xml.XPath;
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.Core
{
    public static class Logging
    {
        public static void LogToFile(string fileName, string data)
        {
            if (AppConfig.EnableLogging)
            {
                ForceLogToFile(fileName, data);
            }
        }

        public static void ForceLogToFile(string fileName, string data)
        {
            // Both branches write the line and then flush before the writer is disposed. They
            // differ only in whether an existing file is appended to or a new one is created.
            if (File.Exists(fileName))
            {
                using (StreamWriter log = File.AppendText(fileName))
                {
                    log.WriteLine(data);
                    log.Flush();
                }
            }
            else
            {
                using (StreamWriter log = File.CreateText(fileName))
                {
                    log.WriteLine(data);
                    log.Flush();
                }
            }
        }
    }
}
