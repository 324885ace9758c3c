using System;

namespace ZenroLin.Mobile.Devices.Scanners
{
    /// <summary>
    /// Carries the outcome of a camera scan to event handlers; every member is optional and
    /// settable after construction.
    /// </summary>
    public class FeedbackArgs : EventArgs
    {
        public string FeedbackMessage { get; set; }
        /// <summary>
        /// Nullable so a result can be reported without a pass or fail, for example while a scan is
        /// still in progress.
        /// </summary>
        public bool? Status { get; set; }

        /// <summary>
        /// This is the detected language that is returned from the camera provider
        /// </summary>
        public string CountryCode { get; set; }

        /// <summary>
        /// This is the confidence level that the camera provider has determined in regards to the scan.
        /// </summary>
        public int ConfidenceLevel { get; set; }

        /// <summary>
        /// This is the scan time recorded.
        /// </summary>
        public int RecognitionTime { get; set; }
    }
}
