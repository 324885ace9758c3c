/*
 * Drives an Intermec LinePrinter for a selected PrinterDetail. LinePrinter objects are kept in a
 * static dictionary keyed by printer ID, so every Printer for the same ID shares one LinePrinter
 * and its open state. Text, style and form-feed calls forward directly, and any text output sets a
 * flag that makes Close flush first. Graphics are drawn into an off-screen bitmap from
 * GetGraphics. PrintGraphics then saves that bitmap as a temporary BMP in a PrintTemp folder
 * beside the assembly and sends the file to the printer. If Open fails, PrinterProvider's
 * bluetooth-configured flag is cleared.
 */
using System;
using System.Collections.Generic;
using Intermec.Print;
using ZenroLin.Mobile.Devices.Printers;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Collections.Generic;

namespace ZenroLin.Mobile.Devices.Intermec
{
    /// <summary>
    /// A wrapper for LinePrinter.
    /// </summary>
    public class Printer : IPrinter
    {
        /// <summary>
        /// While this is null the LinePrinter property returns null, so every printing call throws
        /// NullReferenceException. It must be set, through the constructor or directly, before
        /// printing.
        /// </summary>
        public PrinterDetail SelectedPrinter { get; set; }

        /// <summary>
        /// Static and shared by all Printer instances. An entry is added on first use of each
        /// printer ID and is never removed here.
        /// </summary>
        private static Dictionary<string, LinePrinter> printercache = new Dictionary<string, LinePrinter>();



        /// <summary>
        /// Creates the LinePrinter lazily on first access for the current SelectedPrinter.ID and
        /// returns the cached one afterwards. Changing SelectedPrinter switches which cached
        /// printer is used.
        /// </summary>
        private LinePrinter LinePrinter
        {
            get
            {
                if (this.SelectedPrinter != null)
                {
                    if (!printercache.ContainsKey(this.SelectedPrinter.ID))
                    {
                        printercache.Add(this.SelectedPrinter.ID, new LinePrinter(this.SelectedPrinter.ID));
                    }
                    return printercache[this.SelectedPrinter.ID];
                }
                else { return null; }
            }
        }

        public Printer(PrinterDetail selectedPrinter)
        {
            this.SelectedPrinter = selectedPrinter;
        }

        public Printer()
        {
        }

        #region IPrinter Wrapped Implementation
        /// <summary>
        /// Set by Write, NewLine and WriteLine and never reset. Once anything has been written,
        /// every later Close on this instance flushes first.
        /// </summary>
        bool print = false;

        /// <summary>
        /// Calls LinePrinter.Write().
        /// </summary>
        /// <param name="text"></param>
        public void Write(string text, params object[] format)
        {
            this.print = true;
            // String.Format is applied only when arguments are given. For example,
            // Write("{total}") with no arguments prints the braces literally instead of failing in
            // Format.
            if (format != null && format.Length > 0)
            {
                this.LinePrinter.Write(string.Format(text, format));
            }
            else
            {
                this.LinePrinter.Write(text);
            }
        }

        /// <summary>
        /// Calls LinePrinter.Write().
        /// </summary>
        /// <param name="chars"></param>
        public void Write(char[] chars)
        {
            this.print = true;
            this.LinePrinter.Write(chars);
        }

        /// <summary>
        /// Calls LinePrinter.NewLine().
        /// </summary>
        public void NewLine()
        {
            this.print = true;
            this.LinePrinter.NewLine();
        }

        /// <summary>
        /// Calls LinePrinter.Write() & LinePrinter.NewLine().
        /// </summary>
        /// <param name="text"></param>
        public void WriteLine(string text, params object[] format)
        {
            this.print = true;
            // A null or empty text skips Write and emits only the line break, and the print flag
            // is still set.
            if (!string.IsNullOrEmpty(text))
            {
                this.Write(text, format);
            }
            this.LinePrinter.NewLine();
        }

        /// <summary>
        /// Calls LinePrinter.[Style].On().
        /// </summary>
        /// <param name="style"></param>
        public void SetStyleOn(PrintStyle style)
        {
            // Any PrintStyle value without a case here is silently ignored.
            switch (style)
            {
                case PrintStyle.Bold:
                    this.LinePrinter.BoldOn();
                    break;
                case PrintStyle.Compress:
                    this.LinePrinter.CompressOn();
                    break;
                case PrintStyle.DblWide:
                    this.LinePrinter.DoubleWideOn();
                    break;
                case PrintStyle.Italic:
                    this.LinePrinter.ItalicOn();
                    break;
                case PrintStyle.StrikeOut:
                    this.LinePrinter.StrikeOutOn();
                    break;
                case PrintStyle.Underline:
                    this.LinePrinter.UnderlineOn();
                    break;
            }
        }

        /// <summary>
        /// Calls LinePrinter.[Style].Off().
        /// </summary>
        /// <param name="style"></param>
        public void SetStyleOff(PrintStyle style)
        {
            switch (style)
            {
                case PrintStyle.Bold:
                    this.LinePrinter.BoldOff();
                    break;
                case PrintStyle.Compress:
                    this.LinePrinter.CompressOff();
                    break;
                case PrintStyle.DblWide:
                    this.LinePrinter.DoubleWideOff();
                    break;
                case PrintStyle.Italic:
                    this.LinePrinter.ItalicOff();
                    break;
                case PrintStyle.StrikeOut:
                    this.LinePrinter.StrikeOutOff();
                    break;
                case PrintStyle.Underline:
                    this.LinePrinter.UnderlineOff();
                    break;
            }
        }

        public void ResetStyle()
        {
            // Resets the font first, then calls Normal, which clears text styles set by SetStyleOn
            // as far as the printer's Normal does.
            this.LinePrinter.ResetFont();
            this.LinePrinter.Normal();
        }

        public void SetFont(Font font)
        {
            throw new NotImplementedException();
        }

        public void ResetFont()
        {
            this.LinePrinter.ResetFont();
        }

        /// <summary>
        /// Calls LinePrinter.Cancel().
        /// </summary>
        public void Cancel()
        {
            this.LinePrinter.Cancel();
        }

        /// <summary>
        /// Calls LinePrinter.ActualFormFeed().
        /// </summary>
        public void FormFeed()
        {
            // Sends ActualFormFeed to the printer rather than a plain form feed.
            this.LinePrinter.ActualFormFeed();
        }
        /// <summary>
        /// The bitmap lives across GetGraphics calls until PrintGraphics saves and disposes it. The
        /// Graphics object is replaced on each GetGraphics call.
        /// </summary>
        Bitmap bmpBuffer = null;
        Graphics grpBuffer = null;
        /// <summary>
        /// The bitmap is created only when none exists, so width and height are ignored until
        /// PrintGraphics clears it. For example, GetGraphics(200,100) followed by
        /// GetGraphics(400,300) still yields a 200×100 surface. Each call disposes the previous
        /// Graphics and clears the same bitmap to white, which erases anything drawn before.
        /// </summary>
        public Graphics GetGraphics(int width, int height)
        {
            if (this.bmpBuffer == null)
            {
                this.bmpBuffer = new Bitmap(width, height);
            }

            if (this.grpBuffer != null)
            {
                this.grpBuffer.Dispose();
                this.grpBuffer = null;
            }

            this.grpBuffer = Graphics.FromImage(this.bmpBuffer);
            this.grpBuffer.Clear(System.Drawing.Color.White);
            return this.grpBuffer;
        }

        public void PrintGraphics()
        {
            this.PrintGraphics(1, 1);
        }

        /// <summary>
        /// Throws InvalidOperationException if GetGraphics has not been called since the last
        /// print. Afterwards the bitmap is disposed and cleared, so the next GetGraphics allocates
        /// a new bitmap at its requested size.
        /// </summary>
        public void PrintGraphics(float xScaleFactor, float yScaleFactor)
        {
            if (this.bmpBuffer == null)
            {
                throw new InvalidOperationException("Please call GetGraphics and draw something first.");
            }

            // The temporary file path is built from the executing assembly's location, so that
            // folder must be writable.
            string tmpBmpBasePath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + @"\PrintTemp";
            string tmpBmpPath = tmpBmpBasePath + @"\tmpgrph.bmp";
            if (!Directory.Exists(tmpBmpBasePath))
            {
                Directory.CreateDirectory(tmpBmpBasePath);
            }

            // A leftover file from an earlier print is deleted so Save always writes a new image.
            if (File.Exists(tmpBmpPath))
            {
                File.Delete(tmpBmpPath);
            }

            try
            {
                // The Graphics object is disposed before saving so drawing is finished. Any error
                // here is swallowed so the save still runs.
                this.grpBuffer.Dispose();
            }
            catch { }
            this.grpBuffer = null;

            this.bmpBuffer.Save(tmpBmpPath, System.Drawing.Imaging.ImageFormat.Bmp);

            // Passes 0, then the scaled height, then the scaled width, each rounded by
            // Convert.ToInt32. For example, a 200×100 bitmap with x scale 1.5 and y scale 2 sends
            // height 200 and width 300.
            this.LinePrinter.Bitmap((uint)0, (uint)Convert.ToInt32((Convert.ToDouble(this.bmpBuffer.Height) * yScaleFactor)), (uint)Convert.ToInt32((Convert.ToDouble(this.bmpBuffer.Width) * xScaleFactor)), tmpBmpPath);
            this.LinePrinter.FlushBuffer();
            try
            {
                this.bmpBuffer.Dispose();
            }
            catch { }
            // Clearing the bitmap makes a second PrintGraphics without a new GetGraphics throw
            // instead of printing the same image again.
            this.bmpBuffer = null;
        }

        /// <summary>
        /// Calls LinePrinter.Open().
        /// </summary>
        public void Open()
        {
            // On any failure the static configured flag is cleared before the exception is
            // rethrown unchanged, so IsBluetoothPrinterConfigured reports false afterwards.
            try
            {
                this.LinePrinter.Open();
            }
            catch
            {
                PrinterProvider.isBluetoothPrinterConfigured = false;
                throw;
            }
        }

        /// <summary>
        /// Calls LinePrinter.FlushBuffer().
        /// </summary>
        public void Flush()
        {
            this.LinePrinter.FlushBuffer();
        }

        /// <summary>
        /// Calls LinePrinter.Close().
        /// </summary>
        public void Close()
        {
            // The flush runs only if something was written through this instance.
            if (print)
            {
                try
                {
                    // Flush errors are ignored so the printer is still closed.
                    this.LinePrinter.FlushBuffer();
                }
                catch { }
            }
            this.LinePrinter.Close();
        }
        #endregion
    }
}
