using System;
using System.Text;

namespace ZenroLin.Mobile.Devices.Scanners
{
    /// <summary>
    /// A barcode that was read: its data and text, and for a decoded document (such as a licence
    /// disc) the document type, the decoded payload and the raw payload.
    /// </summary>
    public class BarcodeReadEventArgs : EventArgs
    {
        public BarcodeReadEventArgs()
        {
        }

        /// <summary>
        /// From a scanner's read: the first bytesInBuffer bytes of the buffer are the data, and
        /// Text is that data as ASCII. The symbology values are the scanner's own and are not
        /// needed here.
        /// </summary>
        public BarcodeReadEventArgs(byte[] dataBuffer, int bytesInBuffer, object symbology, object symbologyDetail, object dataType)
        {
            int length = dataBuffer == null ? 0 : Math.Min(bytesInBuffer, dataBuffer.Length);
            this.DataBuffer = new byte[length];
            if (length > 0)
                Array.Copy(dataBuffer, this.DataBuffer, length);
            this.Text = Encoding.ASCII.GetString(this.DataBuffer, 0, length);
        }

        public string Text { get; set; }

        public byte[] DataBuffer { get; set; }

        /// <summary>
        /// The decoder's document type, e.g. "DL ZA" (driver's licence), "ID ZA" or "VL ZA"
        /// (vehicle licence disc).
        /// </summary>
        public string DocumentType { get; set; }

        public object DecodedPayload { get; set; }

        public byte[] BinaryPayload { get; set; }
    }
}
