/*
 * Records pallet quantities per pallet type and collected flag for a work item, together with a
 * signature, and stores them in a local SQL CE database. DoWork builds the control from a cached
 * pallet type lookup and the stored pallets, then shows it in a modal form; any result other than
 * OK sets Cancel. IsValid holds completion back until the add panel is closed and, when pallets
 * exist, a signature is captured. Save compares the edited pallets with the stored ones, then
 * writes the signature and marks the work item completed.
 */
namespace ZenroLin.Mobile.WorkItems
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlServerCe;
    using System.Linq;
    using System.Windows.Forms;

    using ZenroLin.Mobile.Controls;
    using ZenroLin.Mobile.Core;
    using ZenroLin.Mobile.Style;
    using ZenroLin.Shared.Enums;

	using ComboBoxItem = ZenroLin.Mobile.Core.ComboBoxItem;

    [WorkItemType(enumWorkItemTypes.Pallet)]
	public class PalletWorkItem : WorkItemBase
	{

		#region Fields
		protected PalletControl ctrl;
		private WorkItemForm<PalletControl> wi;

		private Dictionary<string, string> palletTypes;

		private List<PalletControl.Pallet> originalPallets;
		#endregion Fields

		#region Public Properties
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                // A child work item reads and writes its pallets and signature under its parent's
                // guid, so both share the same rows.
                return (ParentWorkItemGuid != Guid.Empty) ? ParentWorkItemGuid : WorkItemGuid;
            }
        }
		#endregion Public Properties

		#region Protected Properties
		protected Dictionary<string, string> PalletTypes
		{
			get
			{
				// Queried once per instance, and later reads reuse the cache. If a code appears
				// twice, the last row's name wins because the indexer overwrites it.
				if (palletTypes == null)
				{
					palletTypes = new Dictionary<string, string>();

                    var values =
                        DataAccess.ExecuteObjectArrayList(
                            "SELECT [PalletTypeCode], [PalletTypeName] FROM PalletTypes");
					values.ForEach(p => palletTypes[p[0].ToString()] = p[1].ToString());
				}

				return palletTypes;
			}
		}

		protected List<PalletControl.Pallet> OriginalPallets
		{
			get
			{
				// This list is the baseline that Save compares against, so it has to reflect the
				// database before any edits.
				if (originalPallets == null)
				{
					originalPallets = new List<PalletControl.Pallet>();

                    var values = DataAccess.ExecuteObjectArrayList(string.Format("SELECT [PalletTypeCode], [Quantity], [Collected] FROM Pallets WHERE WorkItemGuid = '{0}'",
																			  PersistanceWorkItemGuid));

					values.ForEach(p => 
						{
							// A stored code that is missing from the PalletTypes table makes the
							// lookup below throw KeyNotFoundException.
							originalPallets.Add(new PalletControl.Pallet { 
								PalletTypeCode = p[0].ToString(), 
								PalletTypeName = PalletTypes[p[0].ToString()],
								Quantity = Convert.ToInt32(p[1]),
								Collected = Convert.ToBoolean(p[2])
							});
						});
				}

				return originalPallets;
			}
		}
		#endregion Protected Properties

		#region Public Methods
		public void LoadTest()
		{
			ctrl = new PalletControl();
			ctrl.LoadTest();

			ctrl.SignatureControl.Load(StyleManager.GetXmlRenderDocument("ZenroLin.Mobile.WorkItems.Signature.Signature.xml"));
		}
		#endregion Public Methods

		#region Protected Methods
		protected void Load()
		{
			// A completed work item is shown read-only.
			ctrl = new PalletControl { Enabled = WorkItemStatus != enumWorkItemStatusses.Completed }; //Enable control if not complete status

			ctrl.PalletTypes = ComboBoxItem.FromDictionary(PalletTypes);
			ctrl.Pallets = OriginalPallets;
			ctrl.SignatureControl.Load(StyleManager.GetXmlRenderDocument("ZenroLin.Mobile.WorkItems.Signature.Signature.xml"));
			ctrl.Load();
		}
		protected override void DoWork()
		{
			Load();

			wi = WorkItemForm.GetWIForm(this, ctrl);

			// Cancel is set on any non-OK result.
			if (wi.ShowDialog() != DialogResult.OK)
				Cancel = true;
		}

		#endregion Protected Methods

		#region Public Methods
		public override bool IsValid()
		{
			// For example, with the control enabled, two pallets and an empty SignatureBy,
			// signature capture opens and false is returned. When the control is disabled, no
			// signature is required.
			if (ctrl.pnlAdd.Visible || (ctrl.Enabled && ctrl.Pallets.Count > 0 && (string.IsNullOrEmpty(ctrl.SignatureControl.SignatureBy) || string.IsNullOrEmpty(ctrl.SignatureControl.SignatureData))))
			{
				ctrl.CaptureSignature();
				return false;
			}

			return base.IsValid();
		}
		
		public override void Save()
		{
			// Without edits, nothing is written and the status stays as it is.
			if (ctrl.IsDirty)
			{
				foreach (var pallet in ctrl.Pallets)
				{
					// Rows are keyed by type code plus the collected flag, so the same type with
					// Collected true and with Collected false gives two separate rows. If a key
					// appears more than once, only the first match is used.
					var orig = OriginalPallets.FirstOrDefault(p => p.PalletTypeCode == pallet.PalletTypeCode && p.Collected == pallet.Collected);

					if (orig != null)
					{
						//Update Pallet Quantity
						if (orig.Quantity != pallet.Quantity)
						{
							DataAccess.ExecuteNonQueryParams(@"UPDATE Pallets SET Quantity = @Quantity WHERE [WorkItemGuid] = @WorkItemGuid and [PalletTypeCode] = @PalletTypeCode and [Collected] = @Collected",
																	  new SqlCeParameter("WorkItemGuid", PersistanceWorkItemGuid),
																	  new SqlCeParameter("PalletTypeCode", (object)pallet.PalletTypeCode ?? DBNull.Value),
																	  new SqlCeParameter("Quantity", pallet.Quantity),
																	  new SqlCeParameter("Collected", pallet.Collected));
						}
					}
					else
					{
						// newid() creates the row guid inside the database.
						DataAccess.ExecuteNonQueryParams(@"INSERT INTO Pallets (
                        PalletGuid, 
                        WorkItemGuid,
                        PalletTypeCode,
                        Quantity,
                        Collected)
                        VALUES(newid(),@WorkItemGuid,@PalletTypeCode,@Quantity,@Collected)",
																  new SqlCeParameter("WorkItemGuid", PersistanceWorkItemGuid),
																  new SqlCeParameter("PalletTypeCode", (object)pallet.PalletTypeCode ?? DBNull.Value),
																  new SqlCeParameter("Quantity", pallet.Quantity),
																  new SqlCeParameter("Collected", pallet.Collected));
					}
				}

				// This second pass deletes stored rows whose key no longer appears in the control.
				foreach (var original in OriginalPallets)
				{
					var pallet = ctrl.Pallets.FirstOrDefault(p => p.PalletTypeCode == original.PalletTypeCode && p.Collected == original.Collected);

					//Delete Pallet
					if (pallet == null)
					{
                        DataAccess.ExecuteNonQueryParams(@"Delete FROM Pallets WHERE [WorkItemGuid] = @WorkItemGuid and [PalletTypeCode] = @PalletTypeCode and [Collected] = @Collected",
                                 new SqlCeParameter("WorkItemGuid", PersistanceWorkItemGuid),
                                 new SqlCeParameter("PalletTypeCode", (object)original.PalletTypeCode ?? DBNull.Value),
																 new SqlCeParameter("Collected", original.Collected));
					}
				}

                DataAccess.SaveWorkItemData(
                    PersistanceWorkItemGuid, "Signatures",
					new KeyValuePair<string, object>("SignatureBy", ctrl.SignatureControl.SignatureBy),
					new KeyValuePair<string, object>("SignatureData", ctrl.SignatureControl.SignatureData));

				// Clearing the cache makes the next read of OriginalPallets query again, so a
				// later Save compares against the rows just written.
				originalPallets = null; //Make sure it gets reloaded

                //Mark it completed
                WorkItemProvider.SetWorkitemStatus(this, enumWorkItemStatusses.Completed);
			}
		}
		public override void Delete()
		{
			// This work item type cannot be deleted.
			throw new NotSupportedException();
		}
		#endregion Public Methods
	}
}
