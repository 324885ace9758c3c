/*
 * Logout work item with no data of its own: it refuses to proceed while a background sync runs,
 * and once completed it flags the controller as logging out.
 */
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Sync;

namespace ZenroLin.Mobile.WorkItems
{
	[WorkItemType(enumWorkItemTypes.Logout)]
	public class LogoutWorkItem : WorkItemBase
	{
		protected override void DoWork() { }
		public override void Save() { }
		public override bool IsValid()
		{
			if (ClientSyncAgent.IsSyncing)
			{
				MessageBox.Show(UIOwner as System.Windows.Forms.Form, "Cannot logout while a background sync is in progress!", "Background Sync", 30);
				return false;
			}

			return base.IsValid();
		}

		public override void Delete() { }
		public override void Complete()
		{
			// Base completion runs first, so the logout flag is set only after it.
			base.Complete();
			WIController.Current.LoggingOut = true;
		}
	}
}
