using System;

namespace ZenroLin.Mobile.Sync
{
	/// <summary>
    /// Progress of a synchronization or database provisioning, on one 0-100 scale.
	/// </summary>
	public class SynchronizationProgressEventArgs : EventArgs
	{
        /// <summary>
        /// Gets or sets the percentage completed.
        /// </summary>
        /// <value>0 to 100.</value>
		public int PercentCompleted
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the stage text shown to the user.
        /// </summary>
        /// <value>The sync stage.</value>
        public string SyncStage
        {
            get;
            set;
        }
	}
}
