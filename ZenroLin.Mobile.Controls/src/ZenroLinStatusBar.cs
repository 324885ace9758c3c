/*
 * Shows synchronization and push connection state as status bar text. The constructor subscribes
 * to the shared ClientSyncAgent state and progress events, and RemoveHandlers detaches them.
 * Handlers marshal to the UI thread before rewriting the text. Dispose only calls the base, so
 * IsDisposed checks make late events return early.
 */
using System;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Core.Push;
using ZenroLin.Mobile.Sync;

namespace ZenroLin.Mobile.Controls
{
	public class ZenroLinStatusBar : StatusBar, IRemoveHandlers
	{
		Action ucDelegate;
		/// <summary>
		/// Stays -1 until a progress event arrives, so the percentage form is shown only after real
		/// progress.
		/// </summary>
		int syncProgress = -1;

		public ZenroLinStatusBar()
			: base()
		{
			Load();
		}

		public void Load()
		{
			Text = "Idle";
			ClientSyncAgent.Current.StateChanged += Current_StateChanged;
			ClientSyncAgent.Current.SessionProgress += new EventHandler<ZenroLin.Mobile.Sync.SynchronizationProgressEventArgs>(Current_SessionProgress);
		}

		void Current_SessionProgress(object sender, ZenroLin.Mobile.Sync.SynchronizationProgressEventArgs e)
		{
			if (IsDisposed)
				return;

			syncProgress = e.PercentCompleted;
			// Events may arrive off the UI thread, so the text update is invoked on the control's
			// thread.
			if (InvokeRequired)
				Invoke(new Action(UpdateConnectionStatus));
			else
				UpdateConnectionStatus();
		}

		void Current_StateChanged(object sender, Microsoft.Synchronization.SessionStateChangedEventArgs e)
		{
			if (IsDisposed)
				return;
			if (InvokeRequired)
				Invoke(new Action(UpdateConnectionStatus));
			else
				UpdateConnectionStatus();
		}

		void UpdateConnectionStatus()
		{
			if (IsDisposed)
				return;
			// Example: syncing at 40 percent shows "Connection: Synchronizing (40%)"; otherwise
			// the push listener decides between Connected and Disconnected.
			if (ClientSyncAgent.IsSyncing && syncProgress >= 0)
				Text = string.Format("Connection: Synchronizing ({0}%)", syncProgress);
			else
				Text = string.Format("Connection: {0}",
					ClientSyncAgent.IsSyncing ? "Synchronizing" :
					PushListener.Current.Connected ? "Connected" : "Disconnected");
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		public void RemoveHandlers()
		{
			try
			{
				ClientSyncAgent.Current.StateChanged -= Current_StateChanged;
			}
			catch
			{
			}
			try
			{
				// A new delegate for the same target and method still matches the subscribed one,
				// so removal works.
				ClientSyncAgent.Current.SessionProgress -= new EventHandler<ZenroLin.Mobile.Sync.SynchronizationProgressEventArgs>(Current_SessionProgress);
			}
			catch
			{
			}
		}
	}
}
