// Stand-in for the Intermec Developer Library's Intermec.DataCollection.BarcodeReader: the
// device's barcode scanner. This machine has none: a read is a line written to the file or FIFO
// that the environment variable ZENROLIN_SCANNER_INPUT names (see LineSource), its bytes being
// the barcode's data; e.g. `echo 'ABC123' >> "$ZENROLIN_SCANNER_INPUT"`.
// - ThreadedRead(true) starts a background thread that reads while ScannerEnable is true (as the
//   device's trigger scans while the scanner is enabled) and raises BarcodeRead on that thread for
//   each line; ThreadedRead(false) stops it. Lines sent while the scanner is disabled wait.
// - Read() waits for one line and raises BarcodeRead on the calling thread; Read(timeout) waits at
//   most timeout milliseconds and raises BarcodeReadCanceled when none came.
// - ScannerOn (the software trigger) goes back to false after each read. A new reader is enabled.
// The name given to the constructor ("AllScanners") is not used: the one input stands for every
// scanner.
using System.Threading;

namespace Intermec.DataCollection
{
    public class BarcodeReader
    {
        private const string InputVariable = "ZENROLIN_SCANNER_INPUT";
        private const int PollInterval = 100;

        private readonly LineSource source = new LineSource(InputVariable);
        private readonly object sync = new object();
        private volatile bool scannerOn;
        private volatile bool scannerEnable = true;
        private bool threaded;
        private Thread thread;

        public event BarcodeReadEventHandler BarcodeRead;
        public event BarcodeReadCancelEventHandler BarcodeReadCanceled;

        public BarcodeReader(string deviceName)
        {
        }

        public bool ScannerOn
        {
            get { return scannerOn; }
            set { scannerOn = value; }
        }

        public bool ScannerEnable
        {
            get { return scannerEnable; }
            set { scannerEnable = value; }
        }

        public void ThreadedRead(bool on)
        {
            lock (sync)
            {
                threaded = on;
                if (on && thread == null)
                {
                    thread = new Thread(ReadLoop) { IsBackground = true, Name = "BarcodeReader" };
                    thread.Start();
                }
            }
        }

        public void Read()
        {
            Read(Timeout.Infinite);
        }

        public void Read(int timeout)
        {
            byte[] data = source.ReadLine(timeout);
            if (data != null)
                Deliver(data);
            else
                BarcodeReadCanceled?.Invoke(this, new BarcodeReadCancelEventArgs());
        }

        private void ReadLoop()
        {
            while (true)
            {
                lock (sync)
                {
                    if (!threaded)
                    {
                        thread = null;
                        return;
                    }
                }
                if (!scannerEnable)
                {
                    Thread.Sleep(PollInterval);
                    continue;
                }
                byte[] data = source.ReadLine(PollInterval);
                if (data != null)
                    Deliver(data);
            }
        }

        private void Deliver(byte[] data)
        {
            scannerOn = false;
            BarcodeRead?.Invoke(this, new BarcodeReadEventArgs(data));
        }
    }
}
