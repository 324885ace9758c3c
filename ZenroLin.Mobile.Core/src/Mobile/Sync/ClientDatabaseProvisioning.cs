/*
 * Replaces the local database with a fresh copy that the server builds for the current user. The
 * constructor derives the provisioning address from the data service URL. Provision downloads
 * synchronously, records the user, reports the elapsed time and checks the inbox. ProvisionAsync
 * downloads through a background helper and reports through a callback. Both pass download
 * progress on to Progress subscribers.
 */
using System;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Core.Push;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using System.Text.RegularExpressions;

namespace ZenroLin.Mobile.Sync
{
	/// <summary>
	/// Creates a client database from the server database
	/// </summary>
	public class ClientDatabaseProvisioning
	{
        /// <summary>
        /// The provisioning URL
        /// </summary>
        public string ProvisioningUrl { get; set; }

		private EventHandler<SynchronizationProgressEventArgs> cb;

		/// <summary>
		/// Occurs when progress is made.
		/// </summary>
		public event EventHandler<SynchronizationProgressEventArgs> Progress
		{
			add { cb += value; }
			remove { cb -= value; }
		}

		private DownloadHelper dl;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZenroLin.Mobile.Sync.ClientDatabaseProvisioning"/> class.
        /// </summary>
        public ClientDatabaseProvisioning()
        {
            // Swaps the data service endpoint for the provisioning handler, ignoring case:
            // ".../Data.asmx" becomes ".../ProvisionDatabase.ashx". Each instance generates a new
            // ClientGuid, so each provisioning is requested as a new client.
            Regex rx = new Regex(@"\/data\.asmx", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            this.ProvisioningUrl = rx.Replace(AppConfig.ZenroLinServiceDataUrl, "/ProvisionDatabase.ashx");
            this.ProvisioningUrl += String.Format("?UserGuid={0}&ClientGuid={1}&RetentionInDays={2}", GlobalData.CurrentUser.UserGuid, Guid.NewGuid(), AppConfig.SyncChangeRetentionInDays);
        }

		/// <summary>
		/// Aborts the provisioning.
		/// </summary>
		public void AbortProvision()
		{
			// Needs an earlier ProvisionAsync call, which creates dl.
			this.dl.Abort();
		}

        /// <summary>
        /// Provisions the database on a background thread, calling the subscriber when completed.
        /// </summary>
        /// <param name="completionHandler">Completion handler.</param>
		public void ProvisionAsync(Action<bool> completionHandler)
        {
			this.dl = new DownloadHelper();

            // Progress of 0 or 1 percent is labelled Provisioning; anything higher is labelled
            // Downloading.
            var progressHandler = new Action<int>( ((p) => { if (null != cb) { cb(this, new SynchronizationProgressEventArgs { PercentCompleted = p, SyncStage = (p > 1) ? "Downloading" : "Provisioning" }); } }));
            this.dl.DownloadAsync(this.ProvisioningUrl, AppConfig.LocalDatabaseLocalFullPath, progressHandler, completionHandler);
        }

		/// <summary>
		/// Provisions the database.
		/// </summary>
		/// <returns><c>true</c>, if database was provisioned, <c>false</c> otherwise.</returns>
		public bool Provision()
		{
			try
			{
				Action<int> a = ((p) =>
				{
					if (null != cb)
					{ cb(this, new SynchronizationProgressEventArgs { PercentCompleted = p, SyncStage = (p > 1) ? "Downloading" : "Provisioning" }); }
				});

				// The start time feeds both the elapsed seconds reported below and the last-sync
				// value PushListener sends with ping replies. Reading Current may also rebuild the
				// listener if the push server has changed.
				PushListener.Current.LastStartFullSync = DateTime.UtcNow;
				DownloadHelper.Download(this.ProvisioningUrl, AppConfig.LocalDatabaseLocalFullPath, a);

				DataAccess.ExecuteNonQuery(String.Format(QueryHelper.UserSelect, GlobalData.CurrentUser.UserGuid));

				int databaseVersionNo = GlobalData.ClientDatabaseVersionNo;

				// Only a version above -1 counts as success; the report and the inbox check cannot
				// turn success into failure, because their errors are ignored.
				if (databaseVersionNo > -1)
				{
					try
					{
						// Example: a download started 90 s ago reports 90.
						DataAccess.ZenroLinServiceData.BeginSyncCompleted(GlobalData.CurrentUser.UserGuid, (int)(DateTime.UtcNow - PushListener.Current.LastStartFullSync).TotalSeconds, "Provision", null, null);
					}
					catch { }

					try { ClientSyncAgent.Current.CheckInbox(); }
					catch { }

					return true;
				}

				return false;
			}
			catch (Exception exc)
			{
				ExceptionHandling.HandleException(exc);
				return false;
			}
		}
    }
}
