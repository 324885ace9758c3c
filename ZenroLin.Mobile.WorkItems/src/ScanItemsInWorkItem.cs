/*
 * Collects scanned item codes in a ScanControl shown in a modal form and saves each one as a row
 * in ScanItems, tied to PersistanceWorkItemGuid. DoWork builds the control through the overridable
 * Load and sets Cancel unless the dialog returns OK. IsValid and Save read that control, so DoWork
 * must run first.
 */
using Microsoft.Synchronization.Data;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;
using System;
using System.Windows.Forms;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.ScanIn)]
    public class ScanItemsInWorkItem : WorkItemBase
    {
        protected ScanControl ctrl;
        private WorkItemForm<ZenroLin.Mobile.Controls.WorkItemControls.ScanControl> wi;
        
        public ScanItemsInWorkItem()
        {
            DisableSync = true;
        }
        protected Guid? persistanceWorkItemGuid = null;
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                // Falls back to this work item's own guid on first read and keeps that value
                // afterwards.
                if (persistanceWorkItemGuid == null)
                {
                    persistanceWorkItemGuid = this.WorkItemGuid;
                }
                return persistanceWorkItemGuid.Value;
            }
        }

        public virtual void LoadTest()
        {
            ctrl = new ScanControl(); 
        }

        protected virtual void Load()
        {
            ctrl = new ScanControl();       
        }

        protected override void DoWork()
        {
            Load();
            wi = WorkItemForm.GetWIForm<ZenroLin.Mobile.Controls.WorkItemControls.ScanControl>(this, ctrl);
            if (wi.ShowDialog() != DialogResult.OK)
            {
                Cancel = true;
            }            
        }

        public override bool IsValid()
        {
            // Text left in the scan entry is passed to Scanned and this call reports invalid; only
            // with an empty entry does the base check decide.
            if (!string.IsNullOrEmpty(ctrl.Text))
            {
                ctrl.Scanned();
                return false;
            }
            return base.IsValid();
        }

        public override void Save()
        {
            foreach (string item in ctrl.ScannedCodes)
            {
                try
                {
                    // Each code is saved under a fresh ScanItemGuid with ScanInNumber 1.
                    DataAccess.SaveWorkItemData(Guid.NewGuid(), "ScanItems", "ScanItemGuid",
                        "WorkItemGuid".ToKeyValuePair(PersistanceWorkItemGuid),
                        "ScanItemCode".ToKeyValuePair(item),
                        "ScanInNumber".ToKeyValuePair(1)
                        );
                }
                catch (Exception exc)
                {
                    // The first failure stops the loop, and only the inner exception's message is
                    // kept in the new exception.
                    throw new Exception(string.Format("Error in ScanItemsInWorkItem.Save : {0}", exc.Message));
                }
            }
        }

        public override void Delete()
        {
        }
    }
}
