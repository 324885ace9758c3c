/*
 * Adapts the Intermec BarcodeReader to IBarcodeScanner. The constructor creates one reader for
 * "AllScanners", attaches its read and cancel handlers, and then starts a threaded read. Each
 * decoded read comes in through reader_BarcodeRead, is copied into the library's own
 * BarcodeReadEventArgs and is raised again as BarcodeRead with this wrapper as sender. ScannerOn,
 * ScannerEnable and both Read overloads pass straight through to the same reader.
 */
using System;
using ZenroLin.Mobile.Devices.Scanners;
using System.Windows.Forms;
using Intermec.DataCollection;

namespace ZenroLin.Mobile.Devices.Intermec
{
    /// <summary>
    /// A wrapper for the Intermec BarcodeReader.
    /// </summary>
    public class BarcodeScanner : IBarcodeScanner
    {
        #region IBarcodeScanner Members

        public event EventHandler<Scanners.BarcodeReadEventArgs> BarcodeRead;
        public event EventHandler<EventArgs<string>> StatusChanged;

        public Form EventsForm
        {
            get;
            set;
        }


        public Func<bool> ScannerMayScan { get; set; }


        private BarcodeReader reader;

        public BarcodeScanner()
        {
            reader = new BarcodeReader("AllScanners");
            reader.BarcodeRead += new BarcodeReadEventHandler(reader_BarcodeRead);
            reader.BarcodeReadCanceled += new BarcodeReadCancelEventHandler(reader_BarcodeReadCanceled);
            // The threaded read starts only after both handlers are attached, so a read cannot
            // arrive before forwarding is in place.
            this.reader.ThreadedRead(true);
        }

        private void reader_BarcodeReadCanceled(object sender, BarcodeReadCancelEventArgs bce)
        {
          
        }

        /// <summary>
        /// Passes the data buffer, byte count, symbology, symbology detail and data type through
        /// unchanged. If BarcodeRead has no subscribers, the read is dropped.
        /// </summary>
        private void reader_BarcodeRead(object sender, global::Intermec.DataCollection.BarcodeReadEventArgs bre)
        {
            if (BarcodeRead != null)
            {
                BarcodeRead(this, new Scanners.BarcodeReadEventArgs(bre.DataBuffer, bre.BytesInBuffer, bre.Symbology, bre.SymbologyDetail, bre.DataType));
            }
        }
        
        public bool ScannerOn
        {
            get
            {
                return reader.ScannerOn;
            }
            set
            {
                 reader.ScannerOn = value;
            }
        }

        public bool ScannerEnable
        {
            get
            {
                return reader.ScannerEnable;
            }
            set
            {
                reader.ScannerEnable = value;
            }
        }

        /// <summary>
        /// This is a constant, so it stays true even if the reader could not be opened.
        /// </summary>
        public bool HasScanner
        {
            get { return true; }
        }

        public void Read()
        {
            reader.Read();
        }

        /// <summary>
        /// The timeout is handed to the reader as it is, with no range check here.
        /// </summary>
        public void Read(int timeout)
        {
            reader.Read(timeout);
        }

        #endregion
    }

}
