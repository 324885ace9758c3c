// Part of the Intermec Developer Library stand-in: where the barcode reader and the document
// imager get what they "read". This machine has neither, so each reads lines from the file or FIFO
// that an environment variable names; a line is one read (bytes as written, without its line
// end; empty lines are skipped). A file is read from its start and then followed as lines are
// appended to it (a file cut short is read again from its start); a FIFO is read as writers send
// lines. The variable is looked up on every attempt: when it names another file, that one is read.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Intermec.DataCollection
{
    internal sealed class LineSource
    {
        private const int PollInterval = 100;

        private readonly string variable;
        private readonly object sync = new object();
        private readonly List<byte> pending = new List<byte>();
        private readonly byte[] buffer = new byte[4096];
        private FileStream stream;
        private string openPath;

        public LineSource(string variable)
        {
            this.variable = variable;
        }

        // The next line; null when none came within timeout milliseconds (Timeout.Infinite: wait
        // for one). A FIFO without a writer blocks the open, and one with a silent writer blocks
        // the read, past the timeout.
        public byte[] ReadLine(int timeout)
        {
            lock (sync)
            {
                Stopwatch waited = Stopwatch.StartNew();
                while (true)
                {
                    int end = pending.IndexOf((byte)'\n');
                    if (end >= 0)
                    {
                        int length = end > 0 && pending[end - 1] == '\r' ? end - 1 : end;
                        byte[] line = pending.GetRange(0, length).ToArray();
                        pending.RemoveRange(0, end + 1);
                        if (line.Length > 0)
                            return line;
                        continue;
                    }
                    if (!Fill())
                    {
                        if (timeout != Timeout.Infinite && waited.ElapsedMilliseconds >= timeout)
                            return null;
                        Thread.Sleep(PollInterval);
                    }
                }
            }
        }

        // Reads what is there; false when nothing was.
        private bool Fill()
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (stream != null && path != openPath)
            {
                // The variable names another input now: read that one from its start.
                stream.Dispose();
                stream = null;
                pending.Clear();
            }
            if (stream == null)
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                    return false;
                stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                openPath = path;
            }
            if (stream.CanSeek && stream.Length < stream.Position)
            {
                stream.Position = 0;
                pending.Clear();
            }
            int count = stream.Read(buffer, 0, buffer.Length);
            for (int i = 0; i < count; i++)
                pending.Add(buffer[i]);
            return count > 0;
        }
    }
}
