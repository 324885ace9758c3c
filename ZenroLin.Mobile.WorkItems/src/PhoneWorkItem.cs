using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls.WorkItemControls;

namespace ZenroLin.Mobile.WorkItems
{
	///<summary>
	/// A work item that allows for a call to be made; 
	///</summary>
	[WorkItemType(ZenroLin.Shared.Enums.enumWorkItemTypes.Phone)]
	public class PhoneWorkItem : WorkItemBase
	{
		/// <summary>
		/// Only used for displaying the numbers on the UI control; separate variable cause only some times we want a pseudonym for the NumberDisplay
		/// </summary>
		public string NumberDisplay { get; set; }
		/// <summary>
		/// The Phone number being called; or one to be called.
		/// </summary>
		public string Number { get; set; }


		protected override void DoWork()
		{
			PhoneControl ctl = new PhoneControl();
			ctl.Destination = this.Number;

			// The display text replaces the dialled number on screen only when one is given; the
			// call always goes to Number.
			if (!string.IsNullOrEmpty(this.NumberDisplay))
			{
				ctl.DestinationDisplay = this.NumberDisplay;
			}

			WorkItemForm wiForm = WorkItemForm.ShowControl<PhoneControl>(this, ctl, false);
			// The call is started before the modal dialog opens, because ShowDialog blocks until
			// the user closes it.
			ctl.Phone();
			wiForm.ShowDialog();
			wiForm.Dispose();
			wiForm = null;
		}
		public override void Save()
		{
		}
		public override void Delete()
		{
		}
	}
}
