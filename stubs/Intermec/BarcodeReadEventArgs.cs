// Stand-in for the Intermec Developer Library's Intermec.DataCollection.BarcodeReadEventArgs,
// BarcodeReadCancelEventArgs and their handlers: what BarcodeReader passes with a read. The input
// carries only the data, so the symbology, its detail and the data type are 0 (not known).
using System;

namespace Intermec.DataCollection
{
    public delegate void BarcodeReadEventHandler(object sender, BarcodeReadEventArgs bre);

    public delegate void BarcodeReadCancelEventHandler(object sender, BarcodeReadCancelEventArgs bce);

    public class BarcodeReadEventArgs : EventArgs
    {
        internal BarcodeReadEventArgs(byte[] data)
        {
            DataBuffer = data;
            BytesInBuffer = data.Length;
        }

        public byte[] DataBuffer { get; private set; }
        public int BytesInBuffer { get; private set; }
        public int Symbology { get { return 0; } }
        public int SymbologyDetail { get { return 0; } }
        public int DataType { get { return 0; } }
    }

    // Raised when Read(timeout) ends without a read; it carries nothing.
    public class BarcodeReadCancelEventArgs : EventArgs
    {
    }
}
