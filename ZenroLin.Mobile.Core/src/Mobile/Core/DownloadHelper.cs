using System;
using System.IO;
using System.Net;
using System.Threading;

namespace ZenroLin.Mobile.Core
{
    /// <summary>
    /// Downloads a URL (http:// or zhttp://) into a file, reporting the percentage received while
    /// the size is known. The static Download blocks and throws on failure; DownloadAsync runs on
    /// a background thread, reports the outcome to its completion callback and can be aborted.
    /// </summary>
    public class DownloadHelper
    {
        private const int BufferSize = 8192;

        private WebRequest request;
        private bool aborted;

        public static void Download(string url, string fileName)
        {
            Download(url, fileName, null);
        }

        public static void Download(string url, string fileName, Action<int> progress)
        {
            new DownloadHelper().DownloadFile(url, fileName, progress);
        }

        /// <summary>
        /// Downloads on a background thread; completed gets true once the file is written, false
        /// when the download failed or was aborted.
        /// </summary>
        public void DownloadAsync(string url, string fileName, Action<int> progress, Action<bool> completed)
        {
            Thread thread = new Thread(() =>
            {
                bool success = false;
                try
                {
                    DownloadFile(url, fileName, progress);
                    success = !aborted;
                }
                catch (Exception ex)
                {
                    if (!aborted)
                        ZenroLin.Exceptions.ExceptionHandling.HandleException(ex);
                }
                if (completed != null)
                    completed(success);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Stops a running download.
        /// </summary>
        public void Abort()
        {
            aborted = true;
            WebRequest running = request;
            if (running != null)
                running.Abort();
        }

        private void DownloadFile(string url, string fileName, Action<int> progress)
        {
            if (progress != null)
                progress(0);

            int lastPercentage = 0;
            request = WebRequest.Create(url);
            using (WebResponse response = request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(fileName))
            {
                long length = response.ContentLength;
                long received = 0;
                byte[] buffer = new byte[BufferSize];
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    received += read;
                    if (progress != null && length > 0)
                    {
                        int percentage = (int)Math.Min(100, received * 100 / length);
                        if (percentage != lastPercentage)
                        {
                            lastPercentage = percentage;
                            progress(percentage);
                        }
                    }
                }
            }

            if (progress != null && lastPercentage != 100)
                progress(100);
        }
    }
}
