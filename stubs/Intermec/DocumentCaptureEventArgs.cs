// Stand-in for the Intermec Developer Library's Intermec.DataCollection document-capture event
// arguments and handlers: DocumentCaptureEventArgs (a capture in progress, or its file),
// GuidanceEventArgs (aiming hints; DocumentCapture never raises Guidance, so all are false) and
// ErrorEventArgs (why a capture failed).
using System;

namespace Intermec.DataCollection
{
    public delegate void DocumentCaptureEventHandler(object sender, DocumentCaptureEventArgs DocCaptureEventArgs);

    public delegate void DocumentCaptureGuidanceEventHandler(object sender, GuidanceEventArgs DocCaptureGuidanceArgs);

    public delegate void DocumentCaptureErrorEventHandler(object sender, ErrorEventArgs DocCapErrorArgs);

    public class DocumentCaptureEventArgs : EventArgs
    {
        internal DocumentCaptureEventArgs(bool inProcess, string file)
        {
            DocCapInProcess = inProcess;
            DocCapFile = file;
        }

        public bool DocCapInProcess { get; private set; }
        public string DocCapFile { get; private set; }
    }

    public class GuidanceEventArgs : EventArgs
    {
        public bool FocusCheckFailure { get; private set; }
        public bool ImagerFar { get; private set; }
        public bool InternalError { get; private set; }
        public bool ImagerSharp { get; private set; }
    }

    public class ErrorEventArgs : EventArgs
    {
        internal ErrorEventArgs(string message)
        {
            ErrorMessage = message;
        }

        public string ErrorMessage { get; private set; }
    }
}
