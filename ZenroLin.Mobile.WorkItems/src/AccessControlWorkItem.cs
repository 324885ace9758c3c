/*
 * Access-control step of a customer visit form. A five-character code typed or scanned into the
 * ServiceCode field is looked up through the Cases web service; an acceptable case fills the
 * reference, customer, cell number and comment fields. Scanned disables the scanner and starts an
 * asynchronous BeginGetCase. OnGetCaseComplete ends the call on the callback thread and passes the
 * result to updateFields, or on failure to TimeOut, through the render control's Invoke. While the
 * scanner is disabled IsValid blocks moving on, and lastServiceCode stops the same code being
 * looked up again until TimeOut clears it. The configured supervisor PIN skips the service and
 * feeds a locally built case to updateFields.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.Collections.Generic;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.Devices.GPS;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.WorkItems.wsCases;
using ZenroLin.Shared;
using ZenroLin.Exceptions;

namespace ZenroLin.Mobile.WorkItems
{
    /// <summary>
    /// AccessControlWorkItem
    /// </summary>
    [WorkItemType(enumWorkItemTypes.AccessControlWorkItem)]
    public class AccessControlWorkItem : CustomerVisitDynamicFormWorkItem
    {
        /// <summary>
        /// Proxy shared by Scanned, which begins the lookup, and OnGetCaseComplete, which ends it
        /// with the same instance.
        /// </summary>
        protected Cases service;

        /// <summary>
        /// Wether to 'force' the Next() button to go to the next workitem.
        /// </summary>
        public bool DoNextOnValidPin { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessControlWorkItem"/> class.
        /// </summary>
        public AccessControlWorkItem()
        {
            XmlForm = "ZenroLin.Mobile.WorkItems.AccessControl.EnterPAC.xml";
            scannerName = "ServiceCode";
            service = new Cases();
            service.Url = AppConfig.ZenroLinServiceDataUrl.ToLower().Replace("/sync", "/services").Replace("/data.asmx", "/Cases.asmx");

            // Web service proxy timeouts are in milliseconds, so a lookup gives up after five
            // seconds and ends in TimeOut.
            service.Timeout = 5000;

            DisableSync = true;
            DoNextOnValidPin = true;
        }

        /// <summary>
        /// Called just before showing the XmlDialog.
        /// </summary>
        public override void BeforeDialog()
        {
            base.BeforeDialog();

            // With no scanner field but a customer already chosen, the customer and cell number
            // are locked so they cannot be edited.
            if (txtScanner == null && cboCustomerID != null && cboCustomerID.SelectedItem != null)
            {
                cboCustomerID.ReadOnly = true;
                TextBox textBox = xmlRenderControl.Controls.Find("CellNo") as TextBox;

                if (textBox != null)
                {
                    textBox.ReadOnly = true;
                }
            }

            if (txtScanner != null)
            {
                txtScanner.SwitchScannerOn();
            }
        }

        #region Validation

        /// <summary>
        /// Triggers the scan once the code has its exact length
        /// </summary>
        private void txtScanner_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                var tag = txtScanner.Tag as TagInfo;
                // Fires the lookup as soon as the text reaches the tag's ExactLength, so no enter
                // key is needed; a missing tag or a length of zero disables this.
                if (tag != null && tag.ExactLength > 0 && txtScanner.Text.Length == tag.ExactLength)
                {
                    Scanned();
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Last code sent for lookup; compared in Scanned to skip repeats and reset to empty by
        /// TimeOut so a failed code can be retried.
        /// </summary>
        private string lastServiceCode = "";

        #endregion

        #region Overrides

        /// <summary>
        /// We do this AFTER we have the reference
        /// </summary>
        protected override void selectLastCustomer()
        {

        }

        /// <summary>
        /// We do this AFTER we have the reference
        /// </summary>
        protected override void createRoute()
        {

        }

        /// <summary>
        /// The user cannot move on while the pin is still being validated
        /// </summary>
        public override bool IsValid()
        {
            bool r = base.IsValid();
            // The scanner is disabled from the start of a lookup until updateFields or TimeOut
            // re-enables it, so a pending lookup makes the step invalid even if the base checks
            // pass.
            if (r && txtScanner != null && !txtScanner.Enabled)
            {
                ValidationError = "Please wait for validation.";
                return false;
            }
            return r;
        }

        /// <summary>
        /// Send off the Scanned code for validation
        /// </summary>
        protected override void Scanned()
        {
            try
            {
                // Guards against the form having been closed, since this can run from a KeyUp
                // after disposal.
                if (xmlRenderControl == null || xmlRenderControl.IsDisposed) return;
                if (txtScanner == null || txtScanner.IsDisposed) return;

                // Only exactly five-character codes that differ from the last one sent are looked
                // up; anything else is ignored without feedback.
                if (!string.IsNullOrEmpty(txtScanner.Text) && txtScanner.Text != lastServiceCode && txtScanner.Text.Length == 5)
                {
                    // The code is recorded before the call, so the same code is not resent unless
                    // its lookup timed out or failed to send.
                    lastServiceCode = txtScanner.Text;

                    Cursor.Current = Cursors.WaitCursor;
                    // Disabling the field both stops further input and makes IsValid report a
                    // pending validation.
                    txtScanner.Enabled = false;

                    SetStatusPending("Validating");
                    // Pumps pending messages so the wait cursor and pending status paint before
                    // the lookup starts.
                    Application.DoEvents();

                    if (txtScanner.Text.Equals(AppConfig.SupervisorPin))
                    {
                        // Supervisor path: the built case has Symptom "Supervisor" and no status
                        // code, so it passes every rejection check in updateFields; its ID is the
                        // user name, a yyyyMMddHHmmss timestamp and "-99999", and its CustomerID
                        // and Comments stay null.
                        updateFields(new CaseContract
                        {
                            CaseID = GlobalData.CurrentUser.UserName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "-99999",
                            DayID = 99999,
                            Symptom = "Supervisor",
                            StatusCode = "",
                            Cellphone = "0820000000"
                        });
                    }
                    else
                    {
                        AsyncCallback ac = new AsyncCallback(OnGetCaseComplete);
                        // The result arrives in OnGetCaseComplete; no state object is passed
                        // because the proxy is held in the service field.
                        service.BeginGetCase(txtScanner.Text, ac, null);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Shows the pending look in the owner's instruction area (colours, broadcast icon, big
        /// bold text) and refreshes at once; does nothing once the owner is disposed.
        /// </summary>
        protected virtual void SetStatusPending(string text)
        {
            if (UIOwner.IsDisposed) return;
            UIOwner.InstructionBackColor = ZenroLin.Shared.ZenroLinExtensionMethods.HexToColor("#0099FF");
            UIOwner.InstructionForeColor = Color.White;
            UIOwner.InstructionIcon = StyleManager.GetImage("ZenroLin.Mobile.Style.Icons.icoBroadcast-Blue-64.png", true);
            UIOwner.Instruction = text;
            UIOwner.InstructionSetBigFontAndBold();
            UIOwner.Refresh();
        }

        /// <summary>
        /// Handles the case returned by the service
        /// </summary>
        /// <param name="ar">IAsyncResult</param>
        protected void OnGetCaseComplete(IAsyncResult ar)
        {
            try
            {
                if (xmlRenderControl == null || xmlRenderControl.IsDisposed) return;
                if (txtScanner == null || txtScanner.IsDisposed) return;

                // This runs on the async callback thread, so the result is handed to updateFields
                // through Invoke rather than touching controls here.
                CaseContract result = service.EndGetCase(ar);
                xmlRenderControl.Invoke(new Func<CaseContract, bool>(updateFields), result);
            }
            catch (System.TimeoutException)
            {
                xmlRenderControl.Invoke(new Action(TimeOut));
            }
            catch (System.Exception ex)
            {
                // Timeout and send failures, matched by their exact messages, are expected network
                // outcomes and are not reported; every failure still reaches TimeOut so the user
                // can retry.
                if (!"The operation has timed-out.".Equals(ex.Message) && !"An unexpected error occurred on a send".Equals(ex.Message))
                {
                    ExceptionHandling.HandleException(ex);
                }

                try
                {
                    // Invoke can itself throw, for example if the control was disposed meanwhile,
                    // hence the inner handler.
                    xmlRenderControl.Invoke(new Action(TimeOut));
                }
                catch (System.Exception tex)
                {
                    ExceptionHandling.HandleException(tex);
                }
            }
        }

        /// <summary>
        /// Timeout performed when no connection could be made within specified timelimit.
        /// </summary>
        protected void TimeOut()
        {
            this.SetStatus(false, "Timeout");
            // Clearing the last code lets the same code be sent again on the next scan.
            lastServiceCode = "";
            Cursor.Current = Cursors.Default;
            if (txtScanner != null && !txtScanner.IsDisposed)
            {
                txtScanner.Enabled = true;
                txtScanner.TryFocus();
            }
        }

        /// <summary>
        /// Creates the work items of the reject template after the existing ones of the parent.
        /// </summary>
        protected override void DoRejectWorkItemTemplateGuid()
        {
            if (!string.IsNullOrEmpty(RejectWorkItemTemplateGuid) && Fenriria.Shared.Core.SharedExtensionMethods.IsGuid(RejectWorkItemTemplateGuid))
            {
                Guid workItemTemplateGuid = new Guid(RejectWorkItemTemplateGuid);

                // Reject items are appended after the parent's existing children: with sibling
                // indexes 0 to 3 the new items start at 4.
                int orderIndex = DataAccess.ExecuteScalarParams<int>("SELECT max(OrderIndex) + 1 FROM WorkItems WHERE ParentWorkItemGuid = @ParentWorkItemGuid",
                    new SqlCeParameter("ParentWorkItemGuid", ParentWorkItemGuid));

                DataAccess.CreateWorkItemsFromTemplate(workItemTemplateGuid,
                                                                      false, orderIndex,
                                                                      ParentWorkItemGuid);
            }
        }

        public override void Save()
        {
            base.Save();
        }

        #endregion

        /// <summary>
        /// Runs on the UI thread and returns true unless an exception occurs; the finally block
        /// re-enables and refocuses the scanner on every path, so a rejected or unknown code can be
        /// corrected at once.
        /// </summary>
        protected bool updateFields(CaseContract contract)
        {
            try
            {
                if (contract == null)
                {
                    // A null contract from the service is shown as a timeout, but lastServiceCode
                    // is kept, so the same code is not resent.
                    this.SetStatus(false, "Timeout");
                }
                else if (string.IsNullOrEmpty(contract.CaseID))
                {
                    // No case ID means the code is unknown: the code itself is shown as the
                    // failure text and the filled fields are cleared.
                    this.SetStatus(false, lastServiceCode);
                    var r = new Dictionary<string, string>();
                    r["ReferenceID"] = "";
                    r["CustomerID"] = "";
                    r["CellNo"] = "";
                    r["Comments"] = "";
                    xmlRenderControl.AssignValuesThreadSafe(r);
                }
                else if ("Redeemed".Equals(contract.StatusCode, StringComparison.OrdinalIgnoreCase))
                {
                    this.SetStatus(false, "Already Redeemed");
                }
                else if ("Enter".Equals(contract.Symptom, StringComparison.OrdinalIgnoreCase) || "Panic".Equals(contract.Symptom, StringComparison.OrdinalIgnoreCase))
                {
                    this.SetStatus(false, "Invalid Pin Type");
                }
                else
                {
                    var u = new Dictionary<string, string>();
                    // Each field is also marked as changed so the values are saved.
                    u["ReferenceID"] = contract.CaseID; AddChanged("ReferenceID");
                    u["CustomerID"] = contract.CustomerID; AddChanged("CustomerID");
                    u["CellNo"] = contract.Cellphone; AddChanged("CellNo");
                    u["Comments"] = contract.Comments; AddChanged("Comments");

                    xmlRenderControl.AssignValuesThreadSafe(u);

                    this.SetStatus(true, "");
                    // A valid code is locked as read-only but the field stays enabled, which keeps
                    // IsValid from reporting a pending validation.
                    txtScanner.ReadOnly = true;
                    txtScanner.Enabled = true;
                    // When set, a valid code moves straight to the next work item without a
                    // further tap.
                    if (DoNextOnValidPin)
                    {
                        UIOwner.Next();
                    }
                }
                Cursor.Current = Cursors.Default;
                return true;
            }
            catch (System.Exception ex)
            {

                ExceptionHandling.HandleException(ex);
                return false;
            }
            finally
            {
                if (txtScanner != null && !txtScanner.IsDisposed)
                {
                    txtScanner.Enabled = true;
                    txtScanner.TryFocus();
                }
            }
        }
    }
}
