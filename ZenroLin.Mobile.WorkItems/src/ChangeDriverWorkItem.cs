/*
 * Hands a driver's work over to another user. A dialog collects the new driver and a handover
 * signature. Validation then checks the new driver's password against the Users table. Saving
 * records the signature, reassigns the work item tree and its route to the new driver,
 * synchronizes, switches the signed-in user and restarts push listening. DoWork must run first,
 * because IsValid and Save both read the control it creates.
 */
using System;
using System.Windows.Forms;
using Microsoft.Synchronization;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Core.Push;
using ZenroLin.Mobile.Sync;
using ZenroLin.Mobile.Controller;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.ChangeDriver)]
    public class ChangeDriverWorkItem : WorkItemBase
    {
        private WorkItemForm<ZenroLin.Mobile.Controls.ChangeDriverControl> wi;
        /// <summary>
        /// Created in DoWork; IsValid and Save read it without a null check.
        /// </summary>
        private ZenroLin.Mobile.Controls.ChangeDriverControl changeDriverCtrl;

        protected override void DoWork()
        {
           changeDriverCtrl = new ZenroLin.Mobile.Controls.ChangeDriverControl();

            wi = WorkItemForm.GetWIForm(this, changeDriverCtrl);
            // Any dialog result other than OK marks the work item as cancelled.
            if (wi.ShowDialog() != DialogResult.OK)
                Cancel = true;
        }

        public override bool IsValid()
        {
            var ReassignToUserID = changeDriverCtrl.NewDriver;

            // Guid.Empty means no driver was chosen in the control.
            if (changeDriverCtrl.NewDriver == Guid.Empty)
            {
                this.ValidationError = "Please select a driver to hand over to";
                return false;
            }

            if (string.IsNullOrEmpty(changeDriverCtrl.SignatureBy) || string.IsNullOrEmpty(changeDriverCtrl.SignatureData))
            {
                this.ValidationError = "Hand over signature and name is required";
                return false;
            }

            var form = new SupervisorAuthorization();
            form.Text = "New Driver Password:";
            form.Label = "Pass:";
            // SkipValidation leaves the form to accept any entry; the code is checked by the Users
            // query below.
            form.SkipValidation = true;
            if (form.ShowDialog() == DialogResult.OK)
            {
                // Doubling single quotes keeps the typed code inside the SQL string literal; a
                // null code stays null.
                var code = form.Code == null ? null : form.Code.Replace("'", "''");
                // Validation passes only when a Users row matches both the selected driver's guid
                // and the entered password; zero rows fails.
                if (DataAccess.ExecuteObjectArrayList(string.Format("SELECT userGuid FROM Users WHERE userGuid = '{0}' and password = '{1}'", changeDriverCtrl.NewDriver, code)).Count == 0)
                {
                    this.ValidationError = "Invalid password for new driver.";
                    return false;
                }
            }
            else
            {
                this.ValidationError = "New driver password required.";
                return false;
            }

            // The driver, signature and password checks all run before base validation, so the
            // password prompt appears even if base validation fails afterwards.
            return base.IsValid();
        }

        public override void Save()
        {
            var signatureData = EscapeSqlLiteral(changeDriverCtrl.SignatureData);
            var signatureBy = EscapeSqlLiteral(changeDriverCtrl.SignatureBy);

            // One Signatures row per WorkItemGuid: update it if present, otherwise insert one with
            // a fresh guid; the update passes only the signature data, while the name is written
            // on insert.
            if (System.Convert.ToInt32(DataAccess.ExecuteScalar(string.Format("SELECT count(*) FROM Signatures WHERE WorkItemGuid = '{0}'", this.WorkItemGuid))) > 0)
            {
                // update
                DataAccess.ExecuteNonQuery(
                    string.Format(
                        QueryHelper.SignatureSave_Update,
                        this.WorkItemGuid,
                        signatureData));
            }
            else
            {
                // insert
                DataAccess.ExecuteNonQuery(
                    string.Format(
                        QueryHelper.SignatureSave_Insert,
                        Guid.NewGuid(),
                        this.WorkItemGuid,
                        signatureData,
                        signatureBy));
            }

            // Make sure all data is reassigned for to the new driver
            DataAccess.ReAssignWorkItems(
                this.ParentWorkItemGuid, // Root id
                changeDriverCtrl.NewDriver); // new Driver/UserGuid

// Update the Routes table as well..
            DataAccess.ExecuteNonQuery(
                @"UPDATE [Routes] SET UserGuid = '{0}' WHERE WorkItemGuid = '{1}'",
                changeDriverCtrl.NewDriver,
                DataAccess.GetRootWorkItem(this.WorkItemGuid));



            // Sync everything..
            ClientSyncAgent.Current.SetupSync
                (
                 enumSyncEvents.ChangeDriver,
                 enumSyncEvents.FullSync,
                 enumSyncEvents.Patch
                );

            // Synchronization runs after the reassignment is written and while the outgoing driver
            // is still the current user.
            ClientSyncAgent.Current.Synchronize();

            // Switch User
            if (!DataAccess.SwitchUser(changeDriverCtrl.NewDriver))
            {
                // A failed switch returns here, so the ClientID reset, user reload and push
                // restart below are all skipped.
                ZenroLin.Mobile.Core.MessageBox.Show("Could not switch user, you will have to Synchronize, then logout and in to view remaining work items.");
                return;
            }

            // Switch ClientID
            GlobalData.ClientID = 0;

            // Reloads the current user after ClientID is reset to 0 for the newly switched user.
            DataAccess.PopulateCurrentUser();

            // Re-start push
            PushListener.Current.Stop();
            // The listener is stopped and reset before Current is started again, so push restarts
            // after the user switch.
            PushListener.Reset();
            PushListener.Current.Start();

        }

        public override void Delete()
        {
        }

        /// <summary>
        /// Returns null for null; otherwise doubles every single quote, e.g. O'Neil becomes
        /// O''Neil.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
