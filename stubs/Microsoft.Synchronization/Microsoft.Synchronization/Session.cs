// Stand-in for Sync Services for ADO.NET (devices): the session stages, states and event
// arguments that SyncAgent reports (namespace Microsoft.Synchronization).
using System;

namespace Microsoft.Synchronization
{
    /// <summary>Stage of a session, reported by SyncAgent.SessionProgress and provider SyncProgress.</summary>
    public enum SyncStage
    {
        UploadingInserts,
        UploadingUpdates,
        UploadingDeletes,
        DownloadingInserts,
        DownloadingUpdates,
        DownloadingDeletes
    }

    public enum SyncSessionState
    {
        Ready,
        Synchronizing
    }

    public class SessionStateChangedEventArgs : EventArgs
    {
        public SessionStateChangedEventArgs(SyncSessionState sessionState)
        {
            SessionState = sessionState;
        }

        public SyncSessionState SessionState { get; private set; }
    }

    public class SessionProgressEventArgs : EventArgs
    {
        public SessionProgressEventArgs(SyncStage syncStage, int percentCompleted)
        {
            SyncStage = syncStage;
            PercentCompleted = percentCompleted;
        }

        public SyncStage SyncStage { get; private set; }

        public int PercentCompleted { get; private set; }
    }
}
