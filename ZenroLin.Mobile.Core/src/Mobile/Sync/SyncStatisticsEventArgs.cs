/*
 * Carries the counts and the start and end times of one finished synchronization as plain settable
 * properties. The uploaded and downloaded totals each sit beside separate applied and failed
 * counts.
 */
using System;

namespace ZenroLin.Mobile.Sync
{
	/// <summary>
    /// The statistics of a completed synchronization session.
	/// </summary>
	public class SyncStatisticsEventArgs : EventArgs
	{
        public DateTime SyncStartTime { get; set; }

        public DateTime SyncCompleteTime { get; set; }

        public int TotalChangesUploaded { get; set; }

        public int UploadChangesApplied { get; set; }

        public int UploadChangesFailed { get; set; }

        public int TotalChangesDownloaded { get; set; }

        public int DownloadChangesApplied { get; set; }

        public int DownloadChangesFailed { get; set; }
	}
}
