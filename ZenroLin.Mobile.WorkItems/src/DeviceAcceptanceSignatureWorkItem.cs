/*
 * Captures a required signature through a drawing form and stores its point data in the Signatures
 * table, keyed by this work item's guid. DoWork shows the form and keeps the drawn text in points.
 * Save later writes that value, updating an existing row or inserting a new one.
 */
using System;
using ZenroLin.Mobile.Controls.WorkItemControls;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls;
using ZenroLin.Exceptions;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemTypeAttribute(enumWorkItemTypes.DeviceAcceptanceSignature)]
    public class DeviceAcceptanceSignatureWorkItem : WorkItemBase
    {
        private DrawControl MainControl { get; set; }
        string points;

        /// <summary>
        /// The table name is fixed, and assignments are discarded, so callers always read
        /// Signatures.
        /// </summary>
        public override string TableName
        {
            get
            {
                return "Signatures";
            }
            set
            {
                //Ignored
            }
        }

        public override void Save()
        {
            try
            {
                // An existing row for this work item is updated in place, so repeated saves keep
                // one signature. Otherwise a row is inserted with a fresh guid and the current
                // user's display name. Save writes whatever points holds, so it depends on DoWork
                // having returned OK first.
                if((int)DataAccess.ExecuteScalar(String.Format("SELECT count(*) FROM Signatures WHERE WorkItemGuid = '{0}'", WorkItemGuid)) > 0)
                    DataAccess.ExecuteNonQuery(String.Format(QueryHelper.SignatureSave_Update, WorkItemGuid, points));
                else
                    DataAccess.ExecuteNonQuery(String.Format(QueryHelper.SignatureSave_Insert, Guid.NewGuid(), WorkItemGuid, points, GlobalData.CurrentUser.DisplayName));
            }
            catch (Exception ex)
            {
                // On failure the user is told to redo the form and the exception is also passed to
                // ExceptionHandling; it is not rethrown.
                MessageBox.Show(String.Format("Save Failed: {0}. Please recomplete the form and try again.", ex));
                ExceptionHandling.HandleException(ex);
            }
        }

        public override void Delete()
        {
            QueryHelper.DeleteWorkItemData("Signatures","SignatureGuid", this.WorkItemGuid);
        }

        protected override void DoWork()
        {
            MainControl = new DrawControl();
            MainControl.IsRequired = true;
            MainControl.RequiredMessage = "A signature is required!";
            using (WorkItemForm<DrawControl> form = WorkItemForm.GetWIForm(this, MainControl))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    points = form.TypedMainControl.Text;
                }
                else
                {
                    // Any result other than OK marks the item cancelled and leaves points
                    // unchanged.
                    this.Cancel = true;
                }
            }
        }

    }
}
