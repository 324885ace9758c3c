// Stand-in for the Intermec Developer Library's Intermec.DataCollection.DocumentCapture: the
// device's document imager. This machine has none: a capture is a line written to the file or
// FIFO that the environment variable ZENROLIN_DOCUMENT_INPUT names (see LineSource), the line being
// the path of a picture file (UTF-8), e.g. `echo /tmp/invoice.png >> "$ZENROLIN_DOCUMENT_INPUT"`.
// While EnableDocumentCapture is On, a background thread takes each line and raises Capture with
// DocCapInProcess true, then conditions the picture (ImageConditioning: a new file in the folder
// zenrolin-documents under the temp folder) and raises Capture with DocCapInProcess false and
// DocCapFile set to the new file; a picture that cannot be read raises Error with the reason.
// Events are raised through the SynchronizationContext of the thread that created the imager (the
// UI thread, whose handlers touch controls), else on the background thread. Guidance is never
// raised: there is no imager to aim. FocusCheck, PerspectiveCorrection, ImageAreaCaptureRatio and
// FolderMemoryLimit are kept as given.
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Intermec.DataCollection
{
    public class DocumentCapture : ImageConditioning, IDisposable
    {
        public enum EnableDocumentCaptureValue { Off, On }
        public enum FocusCheckValue { Off }
        public enum PerspectiveCorrectionValue { GuidanceMode }

        private const string InputVariable = "ZENROLIN_DOCUMENT_INPUT";
        private const int PollInterval = 100;

        private readonly LineSource source = new LineSource(InputVariable);
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly object sync = new object();
        private volatile EnableDocumentCaptureValue enable;
        private volatile bool disposed;
        private Thread thread;

        public event DocumentCaptureEventHandler Capture;
        public event DocumentCaptureGuidanceEventHandler Guidance;
        public event DocumentCaptureErrorEventHandler Error;

        public EnableDocumentCaptureValue EnableDocumentCapture
        {
            get { return enable; }
            set
            {
                enable = value;
                lock (sync)
                {
                    if (value == EnableDocumentCaptureValue.On && thread == null)
                    {
                        thread = new Thread(CaptureLoop) { IsBackground = true, Name = "DocumentCapture" };
                        thread.Start();
                    }
                }
            }
        }

        public FocusCheckValue FocusCheck { get; set; }
        public PerspectiveCorrectionValue PerspectiveCorrection { get; set; }
        public int ImageAreaCaptureRatio { get; set; }
        public int FolderMemoryLimit { get; set; }

        // Ends the background thread; nothing is captured afterwards.
        public void Dispose()
        {
            disposed = true;
        }

        private void CaptureLoop()
        {
            string folder = Path.Combine(Path.GetTempPath(), "zenrolin-documents");
            while (!disposed)
            {
                if (enable == EnableDocumentCaptureValue.Off)
                {
                    Thread.Sleep(PollInterval);
                    continue;
                }
                byte[] line = source.ReadLine(PollInterval);
                if (line == null)
                    continue;
                Raise(() => Capture?.Invoke(this, new DocumentCaptureEventArgs(true, null)));
                try
                {
                    string file = Condition(Encoding.UTF8.GetString(line).Trim(), folder);
                    Raise(() => Capture?.Invoke(this, new DocumentCaptureEventArgs(false, file)));
                }
                catch (Exception ex)
                {
                    Raise(() => Error?.Invoke(this, new ErrorEventArgs(ex.Message)));
                }
            }
        }

        private void Raise(Action raise)
        {
            if (context != null)
                context.Post(state => raise(), null);
            else
                raise();
        }
    }
}
