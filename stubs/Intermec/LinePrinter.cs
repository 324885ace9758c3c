// Stand-in for the Intermec Developer Library's Intermec.Print.LinePrinter: the device's line
// printer. This machine has none: what is printed is appended to the file that the environment
// variable ZENROLIN_PRINTER_OUTPUT names (default: zenrolin-printer.txt in the temp folder), one
// byte per character (ISO-8859-1, so the printer codes in the text arrive as they were written).
// - EnumeratePrinters lists one printer, {ID, name} = {"FilePrinter", "Printer (file <path>)"};
//   a LinePrinter of any ID prints to the same file.
// - Open checks that the file can be written (creating it); the text and commands given while open
//   are held in a buffer that FlushBuffer and Close send to the file and Cancel drops. Writing to a
//   printer that is not open throws InvalidOperationException.
// - NewLine sends CR LF, ActualFormFeed a form feed (\f), Bitmap a line naming the picture
//   ("[bitmap WIDTHxHEIGHT: path]"). The font and style commands (bold, compress, double wide,
//   italic, strike-out, underline, ResetFont, Normal) send nothing: a text file has no fonts.
using System;
using System.IO;
using System.Text;

namespace Intermec.Print
{
    public class LinePrinter
    {
        private const string OutputVariable = "ZENROLIN_PRINTER_OUTPUT";
        private const string PrinterId = "FilePrinter";
        private static readonly Encoding OneBytePerChar = Encoding.GetEncoding(28591);
        private static readonly object fileLock = new object();

        private readonly StringBuilder buffer = new StringBuilder();
        private bool open;

        public LinePrinter(string printerId)
        {
        }

        private static string OutputPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(OutputVariable);
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "zenrolin-printer.txt") : path;
            }
        }

        public static string[,] EnumeratePrinters()
        {
            return new string[,] { { PrinterId, "Printer (file " + OutputPath + ")" } };
        }

        public void Open()
        {
            lock (fileLock)
                File.AppendAllText(OutputPath, string.Empty, OneBytePerChar);
            open = true;
        }

        public void Close()
        {
            FlushBuffer();
            open = false;
        }

        public void Write(string text)
        {
            Send(text);
        }

        public void Write(char[] chars)
        {
            Send(new string(chars));
        }

        public void NewLine()
        {
            Send("\r\n");
        }

        public void ActualFormFeed()
        {
            Send("\f");
        }

        public void Bitmap(uint offset, uint height, uint width, string bitmapPath)
        {
            Send(string.Format("[bitmap {0}x{1}: {2}]\r\n", width, height, bitmapPath));
        }

        public void FlushBuffer()
        {
            CheckOpen();
            lock (fileLock)
                File.AppendAllText(OutputPath, buffer.ToString(), OneBytePerChar);
            buffer.Clear();
        }

        public void Cancel()
        {
            buffer.Clear();
        }

        public void BoldOn() { CheckOpen(); }
        public void BoldOff() { CheckOpen(); }
        public void CompressOn() { CheckOpen(); }
        public void CompressOff() { CheckOpen(); }
        public void DoubleWideOn() { CheckOpen(); }
        public void DoubleWideOff() { CheckOpen(); }
        public void ItalicOn() { CheckOpen(); }
        public void ItalicOff() { CheckOpen(); }
        public void StrikeOutOn() { CheckOpen(); }
        public void StrikeOutOff() { CheckOpen(); }
        public void UnderlineOn() { CheckOpen(); }
        public void UnderlineOff() { CheckOpen(); }
        public void ResetFont() { CheckOpen(); }
        public void Normal() { CheckOpen(); }

        private void Send(string text)
        {
            CheckOpen();
            buffer.Append(text);
        }

        private void CheckOpen()
        {
            if (!open)
                throw new InvalidOperationException("The printer is not open.");
        }
    }
}
