/*
 * Wraps the Intermec DocumentCapture engine behind IDocumentScanner. The constructor creates the
 * engine, attaches its capture, guidance and error handlers, and applies defaults with capture
 * switched off. Engine callbacks become the two public events. A finished capture is read from the
 * file the engine names and raised as ImageRead with the bytes, and an engine error is raised as
 * ImageRead with Success false. In-progress notices and guidance flags are raised as Feedback with
 * short text. ScannerOn and ScannerEnable both drive the same EnableDocumentCapture setting, and
 * Dispose releases the engine.
 */
using System;
using ZenroLin.Mobile.Devices.Scanners;
using Intermec.DataCollection;
using System.IO;
using System.Drawing.Imaging;
namespace ZenroLin.Mobile.Devices.Intermec
{
    /// <summary>
    /// Intermec document capture implementation.
    /// </summary>
    public class DocumentScanner : IDocumentScanner, IDisposable
    {
        public event EventHandler<DocumentReadEventArgs> ImageRead;
        public event EventHandler<FeedbackArgs> Feedback;

        /// <summary>
        /// Created once in the constructor and used by every member. Dispose releases it, and
        /// nothing here recreates it.
        /// </summary>
        private DocumentCapture capture;

        /// <summary>
        /// The getter maps engine compression to a System.Drawing format: DoNot gives Bmp, Jpeg
        /// gives Jpeg, Png gives Png. Any other engine value throws NotSupportedException.
        /// </summary>
        public ImageFormat ImageFormat
        {
            get
            {
                if (this.capture.OutputCompression == global::Intermec.DataCollection.ImageConditioning.OutputCompressionValue.DoNot)
                {
                    return ImageFormat.Bmp;
                }
                else if (this.capture.OutputCompression == global::Intermec.DataCollection.ImageConditioning.OutputCompressionValue.Jpeg)
                {
                    return ImageFormat.Jpeg;
                }
                else if (this.capture.OutputCompression == global::Intermec.DataCollection.ImageConditioning.OutputCompressionValue.Png)
                {
                    return ImageFormat.Png;
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            // A null value is ignored and Gif throws NotSupportedException. Any other unmatched
            // format leaves the engine's compression unchanged, so a later get returns the
            // previous format.
            set
            {
                if (value != null)
                {
                    if (value == ImageFormat.Bmp)
                    {
                        this.capture.OutputCompression = global::Intermec.DataCollection.ImageConditioning.OutputCompressionValue.DoNot;
                    }
                    else if (value == ImageFormat.Jpeg)
                    {
                        this.capture.OutputCompression = global::Intermec.DataCollection.ImageConditioning.OutputCompressionValue.Jpeg;
                    }
                    else if (value == ImageFormat.Png)
                    {
                        this.capture.OutputCompression = global::Intermec.DataCollection.ImageConditioning.OutputCompressionValue.Png;
                    }
                    else if (value == ImageFormat.Gif) { throw new NotSupportedException(); }
                }
            }
        }
        public DocumentScanner()
        {
            capture = new global::Intermec.DataCollection.DocumentCapture();
            capture.Capture += new global::Intermec.DataCollection.DocumentCaptureEventHandler(capture_Capture);
            capture.Guidance += new global::Intermec.DataCollection.DocumentCaptureGuidanceEventHandler(capture_Guidance);
            capture.Error += new global::Intermec.DataCollection.DocumentCaptureErrorEventHandler(capture_Error);

            // PNG output is the default, so the ImageFormat getter returns ImageFormat.Png until
            // it is changed.
            capture.OutputCompression = global::Intermec.DataCollection.ImageConditioning.OutputCompressionValue.Png;
            // Capture starts off; setting ScannerOn or ScannerEnable to true switches it on.
            capture.EnableDocumentCapture = global::Intermec.DataCollection.DocumentCapture.EnableDocumentCaptureValue.Off;
            capture.FocusCheck = global::Intermec.DataCollection.DocumentCapture.FocusCheckValue.Off;
            capture.ImageAreaCaptureRatio = 50;
            capture.OutputCompressionQuality = 60;
            capture.PerspectiveCorrection = global::Intermec.DataCollection.DocumentCapture.PerspectiveCorrectionValue.GuidanceMode;
            capture.ColorMode = global::Intermec.DataCollection.ImageConditioning.ColorModeValue.GrayScale;
            capture.ColorModeBrightnessThreshold = global::Intermec.DataCollection.ImageConditioning.ColorModeBrightnessThresholdValue.Auto;
            capture.TextEnhancement = global::Intermec.DataCollection.ImageConditioning.TextEnhancementValue.Auto;
            capture.NoiseReduction = global::Intermec.DataCollection.ImageConditioning.NoiseReductionValue.Off;
            capture.ImageRotation = global::Intermec.DataCollection.ImageConditioning.ImageRotationValue.Auto;
            capture.ImageLightingCorrection = global::Intermec.DataCollection.ImageConditioning.ImageLightingCorrectionValue.Auto;
            capture.FolderMemoryLimit = 13;
        }

        /// <summary>
        /// An engine error reaches callers only as a failed ImageRead carrying the engine's
        /// message, with no Image or FileName set. If ImageRead has no subscribers, the error is
        /// not reported.
        /// </summary>
        private void capture_Error(object sender, global::Intermec.DataCollection.ErrorEventArgs DocCapErrorArgs)
        {
            try
            {
                if (ImageRead != null)
                {
                    ImageRead(this, new DocumentReadEventArgs
                    {
                        ErrorMessage = DocCapErrorArgs.ErrorMessage,
                        Success = false
                    });
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Flags are checked in a fixed priority and only the first one set is reported. For
        /// example, when FocusCheckFailure and ImagerFar are both true, only "Focus Check Failure"
        /// is sent. If none of the four flags is set, the text stays empty and no Feedback is
        /// raised.
        /// </summary>
        private void capture_Guidance(object sender, global::Intermec.DataCollection.GuidanceEventArgs DocCaptureGuidanceArgs)
        {
            string feedback = "";

            if (DocCaptureGuidanceArgs.FocusCheckFailure)
            {
                feedback = "Focus Check Failure";
            }
            else if (DocCaptureGuidanceArgs.ImagerFar)
            {
                feedback = "Imager too Far";
            }
            else if (DocCaptureGuidanceArgs.InternalError)
            {
                feedback = "Internal Error";
            }
            else if (DocCaptureGuidanceArgs.ImagerSharp)
            {
                feedback = "Imager Sharp";
            }

            if (Feedback != null && !String.IsNullOrEmpty(feedback))
                Feedback(this, new FeedbackArgs { FeedbackMessage = feedback });
        }

        /// <summary>
        /// While the engine reports DocCapInProcess, only a "please wait" Feedback is raised. When
        /// processing is done, the whole output file is loaded into memory and delivered through
        /// ImageRead together with its path.
        /// </summary>
        private void capture_Capture(object sender, global::Intermec.DataCollection.DocumentCaptureEventArgs DocCaptureEventArgs)
        {
            try
            {
                if (DocCaptureEventArgs.DocCapInProcess)
                {
                    if (Feedback != null)
                    {
                        Feedback(this, new FeedbackArgs { FeedbackMessage = "Processing document. Please wait." });
                    }
                }
                else
                {
                    // An empty path or a file that no longer exists produces no event at all,
                    // neither success nor failure.
                    if (!string.IsNullOrEmpty(DocCaptureEventArgs.DocCapFile) && File.Exists(DocCaptureEventArgs.DocCapFile))
                    {
                        FileStream f;
                        byte[] b;
                        f = File.OpenRead(DocCaptureEventArgs.DocCapFile);

                        // The buffer is sized from the stream length before reading, so it holds
                        // the whole file.
                        b = new byte[f.Length];
                        // The using block disposes the stream even if Read throws, which releases
                        // the file before ImageRead handlers run.
                        using (f)
                        {
                            f.Read(b, 0, (int)f.Length);
                            f.Close();
                        }

                        if (ImageRead != null)
                        {
                            ImageRead(this, new DocumentReadEventArgs
                            {
                                Success = true,
                                Image = b,
                                FileName = DocCaptureEventArgs.DocCapFile
                            });
                        }
                    } // inner if
                } // else
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region IScanner Members

        /// <summary>
        /// Reports on for any engine state other than Off. Setting it maps true to On and false to
        /// Off.
        /// </summary>
        public bool ScannerOn
        {
            get
            {
                return (capture.EnableDocumentCapture != global::Intermec.DataCollection.DocumentCapture.EnableDocumentCaptureValue.Off);
            }
            set
            {
                if (value)
                {
                    capture.EnableDocumentCapture = global::Intermec.DataCollection.DocumentCapture.EnableDocumentCaptureValue.On;
                }
                else
                {
                    capture.EnableDocumentCapture = global::Intermec.DataCollection.DocumentCapture.EnableDocumentCaptureValue.Off;
                }
            }
        }

        /// <summary>
        /// Reads and writes the same EnableDocumentCapture value as ScannerOn, so changing either
        /// one changes both. ScannerProvider.GetBarcodeScanner sets this to false, which turns
        /// document capture off.
        /// </summary>
        public bool ScannerEnable
        {
            get
            {
                return (capture.EnableDocumentCapture != global::Intermec.DataCollection.DocumentCapture.EnableDocumentCaptureValue.Off);
            }
            set
            {
                if (value)
                {
                    capture.EnableDocumentCapture = global::Intermec.DataCollection.DocumentCapture.EnableDocumentCaptureValue.On;
                }
                else
                {
                    capture.EnableDocumentCapture = global::Intermec.DataCollection.DocumentCapture.EnableDocumentCaptureValue.Off;
                }
            }
        }

        public bool HasScanner
        {
            get { return true; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the engine; every later member call still goes to the disposed capture object.
        /// </summary>
        public void Dispose()
        {
            capture.Dispose();
        }

        #endregion
    }
}
