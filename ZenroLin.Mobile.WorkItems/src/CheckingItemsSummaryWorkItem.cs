using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls;
using ZenroLin.Shared;
using ZenroLin.Exceptions;

namespace ZenroLin.Mobile.WorkItems
{
	/// <summary>
	/// Summary screen for a parent job: averages the risk of every checklist answer that missed its
	/// ideal result, picks a colour from the RiskRankings lookup, and asks for completion only when
	/// nothing is high risk.
	/// </summary>
	[WorkItemType(ZenroLin.Shared.Enums.enumWorkItemTypes.CheckingItemsSummaryWorkItem)]
	public class CheckingItemsSummaryWorkItem : SelfPersistableDynamicFormWorkItem
	{
		/// <summary>
		/// Gets or sets the results.
		/// </summary>
		/// <value>The results.</value>
		public List<CheckingItemSummaryItem> Results { get; set; }
		/// <summary>
		/// Gets or sets the risk rankings.
		/// </summary>
		/// <value>The risk rankings.</value>
		public List<ComboBoxItem> RiskRankings { get; set; }
		/// <summary>
		/// colour to be displayed as a part of the risk index
		/// </summary>
		private string color = default(string);
		/// <summary>
		/// risk index
		/// </summary>
		private string riskIndex = default(string);
		/// <summary>
		/// Whether the completion is successful.
		/// </summary>
		private bool completionSuccess = default(bool);
		/// <summary>
		/// Checkbox: Complete
		/// </summary>
		public System.Windows.Forms.CheckBox chkComplete = default(System.Windows.Forms.CheckBox);
		/// <summary>
		/// TextBox: CompletionFailReason
		/// </summary>
		public System.Windows.Forms.TextBox txtCompletionFailReason = default(System.Windows.Forms.TextBox);
		/// <summary>
		/// Label: CompletionFailReason
		/// </summary>
		public System.Windows.Forms.Label lblCompletionFailReason = default(System.Windows.Forms.Label);
		/// <summary>
		/// CheckboxList: CompletionFailureReasons
		/// </summary>
		public ZenroLin.Mobile.Controls.CheckBoxList chkCompletionFailureReasons = default(ZenroLin.Mobile.Controls.CheckBoxList);
		/// <summary>
		/// Label: CompletionFailureReasons
		/// </summary>
		public System.Windows.Forms.Label lblCompletionFailureReasons = default(System.Windows.Forms.Label);
		/// <summary>
		/// Label: CompletionFailureReasonsRequired
		/// </summary>
		public System.Windows.Forms.Label lblCompletionFailureReasonsRequired = default(System.Windows.Forms.Label);
		/// <summary>
		/// DropDown: CompletionFailureResult
		/// </summary>
		public System.Windows.Forms.ComboBox cboCompletionFailureResult = default(System.Windows.Forms.ComboBox);
		/// <summary>
		/// Label: CompletionFailureResult
		/// </summary>
		public System.Windows.Forms.Label lblCompletionFailureResult = default(System.Windows.Forms.Label);
		/// <summary>
		/// Label: CompletionFailureResultRequired
		/// </summary>
		public System.Windows.Forms.Label lblCompletionFailureResultRequired = default(System.Windows.Forms.Label);
		/// <summary>
		/// TextBox: AverageRiskIndex
		/// </summary>
		public System.Windows.Forms.TextBox txtAverageRiskIndex = default(System.Windows.Forms.TextBox);

		/// <summary>
		/// Initializes a new instance of the <see cref="ZenroLin.Mobile.WorkItems.CheckingItemsSummaryWorkItem"/> class.
		/// </summary>
		public CheckingItemsSummaryWorkItem()
		{
			// The form layout is loaded from this embedded XML name, and SelfPersist saves the
			// Bit1, Text1 and Int1 columns into WorkItemValues.
			this.XmlForm = "ZenroLin.Mobile.WorkItems.CheckingItems.CheckingItemsSummaryWorkItem.xml";
			this.TableName = "WorkItemValues";
			this.SelfPersist = true;
		}
		/// <summary>
		/// Called before the dialog is shown.
		/// </summary>
		public override void BeforeDialog()
		{
			try
			{
				// Controls are matched by their generic column names from the XML form; any
				// control missing here stays null and fails later when its Visible property is
				// set.
				foreach (Control control in xmlRenderControl.Controls)
				{
                    if ("Bit1".Equals(control.Name, StringComparison.CurrentCultureIgnoreCase)) chkComplete = (System.Windows.Forms.CheckBox)control;
					else if ("Text1".Equals(control.Name, StringComparison.CurrentCultureIgnoreCase)) txtCompletionFailReason = (System.Windows.Forms.TextBox)control;
					else if ("Text1_Label".Equals(control.Name, StringComparison.CurrentCultureIgnoreCase)) lblCompletionFailReason = (System.Windows.Forms.Label)control;
					else if ("Text2".Equals(control.Name, StringComparison.CurrentCultureIgnoreCase)) chkCompletionFailureReasons = (ZenroLin.Mobile.Controls.CheckBoxList)control;
					else if ("Text2_Label".Equals(control.Name, StringComparison.CurrentCultureIgnoreCase)) lblCompletionFailureReasons = (System.Windows.Forms.Label)control;
					else if ("Text2_RequiredLabel".Equals(control.Name, StringComparison.CurrentCultureIgnoreCase)) lblCompletionFailureReasonsRequired = (System.Windows.Forms.Label)control;
					else if ("Varchar1".Equals(control.Name, StringComparison.CurrentCultureIgnoreCase)) cboCompletionFailureResult = (System.Windows.Forms.ComboBox)control;
					else if ("Varchar1_Label".Equals(control.Name, StringComparison.CurrentCultureIgnoreCase)) lblCompletionFailureResult = (System.Windows.Forms.Label)control;
					else if ("Varchar1_RequiredLabel".Equals(control.Name, StringComparison.CurrentCultureIgnoreCase)) lblCompletionFailureResultRequired = (System.Windows.Forms.Label)control;
					else if ("Int1".Equals(control.Name, StringComparison.CurrentCultureIgnoreCase)) txtAverageRiskIndex = (System.Windows.Forms.TextBox)control;

				}

				// An answer counts as ideal when it equals IdealResult (1 when none is stored, as on
				// the check form) or is -1. Items with
				// RiskIndex 0 or less are left out, so they never affect the average.
				Results = DataAccess.ExecuteObjectArrayList((string.Format(@"select wi.WorkItemDescription, ci.RiskIndex, CASE WHEN COALESCE(ci.IdealResult, 1) = wiv.Int1 or wiv.Int1 = -1 THEN 1 ELSE 0 END as IsIdeal, wiv.Int1 as Result from WorkItems wi 
	INNER JOIN CheckingItems ci
		on wi.WorkItemGuid = ci.WorkItemGuid
		AND wi.WorkItemTypeID = 93
        AND ci.RiskIndex > 0
        AND wi.ParentWorkItemGuid = '{0}'
	INNER JOIN WorkItemValues wiv
		ON wiv.WorkItemGuid = wi.WorkItemGuid
	    ", ParentWorkItemGuid)))
	.Select(p => new CheckingItemSummaryItem {
		Question = p[0].ToString(),
		RiskIndex = Convert.ToInt32(p[1]),
		IsIdeal = CoreConvert.ToBoolean(p[2]),
		Result = Convert.ToInt32(p[3]) 
	}).ToList();

				// Each ranking's Value holds a colour name and its OrderIndex is the upper risk
				// bound for that colour.
				RiskRankings = DataAccess.ExecuteObjectArrayList(string.Format(QueryHelper.LookupItemsSelect, "RiskRankings"))
					.Select(p => new ComboBoxItem
					{
						Value = p[0].ToString(), //colour 
						Text = p[1].ToString(), //risk
						OrderIndex = Convert.ToInt32(p[2]) //order index
					})
					.ToList();

				#region processing
				// Green and success are the defaults, kept when every answer is ideal.
				color = "Green"; //assume it's going to be green risk ranking wise
				completionSuccess = true; //assume it will go good 

				// Deferred query: it is enumerated again by Count, Sum and the second Count,
				// always against the same Results list.
				var nonIdeals = Results.Where(p => !p.IsIdeal);

				if (nonIdeals.Count() == 0)
				{
					//hmm ok it's all fine - there are no non-ideals at all.
					riskIndex = "1";
					completionSuccess = true;
				}
				else
				{
					// The threshold is the largest ranking bound below 25; Max throws if no
					// ranking qualifies, and the catch below then reports it.
					var maxRiskIndex = RiskRankings.Where(p => p.OrderIndex < 25).Max(p => p.OrderIndex);

					// Any non-ideal answer at or above the threshold stops the work, and its
					// question is listed with the answer given, where 1 shows as [YES].
					foreach (var nonIdeal in Results.Where(p => !p.IsIdeal && p.RiskIndex >= maxRiskIndex))
					{
						txtCompletionFailReason.Text += nonIdeal.Question + (nonIdeal.Result == 1 ? " [YES]" : " [NO]") + Environment.NewLine;
						this.completionSuccess = false;
					}

					var sum = nonIdeals.Select(p => (double)p.RiskIndex).Sum();
					// Example: non-ideal risks 4, 9 and 20 give 33 / 3 = 11.0.
					var result = sum / nonIdeals.Count();

					// Convert.ToInt32 rounds half to even, so 2.5 gives 2 and 3.5 gives 4.
					var resultFormatted = Convert.ToInt32(result);

					riskIndex = resultFormatted.ToString();

					// Bounds are walked from highest to lowest, so the last match is the smallest
					// bound not below the result. With bounds 5, 10 and 20, a score of 11 gives
					// the colour for 20.
					foreach (var ranking in RiskRankings.OrderByDescending(p => p.OrderIndex))
					{
						if (resultFormatted <= ranking.OrderIndex) this.color = ranking.Value;
					}
				}

				//if we're still ok - then don't show the operator the completion things to fill in
				if (completionSuccess)
				{
					// Only the completion checkbox is shown; IsValid then requires it to be
					// ticked.
					this.chkComplete.Visible = true;
					this.lblCompletionFailReason.Visible = false;
					this.txtCompletionFailReason.Visible = false;
					this.chkCompletionFailureReasons.Visible = false;
					this.lblCompletionFailureReasons.Visible = false;
					this.lblCompletionFailureReasonsRequired.Visible = false;
					this.cboCompletionFailureResult.Visible = false;
					this.lblCompletionFailureResult.Visible = false;
					this.lblCompletionFailureResultRequired.Visible = false;
				}
				else
				{
					this.chkComplete.Visible = false;
				}
				#endregion

				UIOwner.InstructionBackColor = color.ColorFromName();
				UIOwner.InstructionForeColor = UIOwner.InstructionBackColor.GetTextColorContrast_Color();
				UIOwner.Instruction = completionSuccess ? "Is Safe." : "Should be STOPPED.";

				UIOwner.InstructionIcon = CheckingDynamicFormWorkItem.DrawText(
					riskIndex,
                    new Font(FontFamily.GenericSerif, 15f, FontStyle.Bold),
					UIOwner.InstructionForeColor,
					UIOwner.InstructionBackColor);

				// The stored average is -1 when no numeric index was produced.
				txtAverageRiskIndex.Text = riskIndex == "-" || riskIndex == "" ? "-1" : riskIndex;

				// These columns are marked changed so the self-persisting save writes them even if
				// the user edits nothing.
				AddChanged("Bit1");
				AddChanged("Text1");
				AddChanged("Int1");
			}
			catch (Exception ex)
			{
				ExceptionHandling.HandleException(ex);
			}
			// Runs even after a handled exception, so the dialog still opens.
			base.BeforeDialog();
		}
		/// <summary>
		/// Determines whether this instance is valid.
		/// </summary>
		public override bool IsValid()
		{
			// The tick is only required while the checkbox is visible, which happens only when the
			// work is safe.
			if (this.chkComplete.Visible && this.chkComplete.Checked == false)
			{
				this.ValidationError = this.chkComplete.Text + " Is Required.";
				return false;
			}

			return base.IsValid ();
		}
	}
}
