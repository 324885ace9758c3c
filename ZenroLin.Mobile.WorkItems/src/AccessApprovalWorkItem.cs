/*
 * Runs a gate access approval on a checkpoint-scan form: it edits the XML form template before
 * rendering, wires up the rendered buttons and contact list, and asks the Cases web service to
 * open a case and wait for a decision. There are two request paths. The app path starts from a
 * button click or from a scan that fills the checkpoint ID, and calls BeginAddCaseWaitForApproval.
 * The phone path calls AddCase synchronously, dials the contact, then calls
 * BeginGetCaseWaitForApproval. Both paths share the one-second timer, the timerCount countdown and
 * the OnAddCaseComplete callback, which moves the result onto the UI thread into updateFields or
 * TimeOut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Data.SqlServerCe;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared;
using ZenroLin.Mobile.Devices.Scanners;
using ZenroLin.Mobile.WinApi;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    /// <summary>
    /// A work item that asks the Cases service for approval and shows the outcome. It saves into
    /// CustomerVisits, but only as a side effect of the form, because SelfPersist and sync are off.
    /// </summary>
    [WorkItemType(enumWorkItemTypes.AccessApprovalWorkItem)]
    public class AccessApprovalWorkItem : ScanCheckPointWorkItem
    {
        /// <summary>
        /// The wait, in seconds, for the app path; the phone path uses 60 instead. The same number
        /// sets the service timeout in milliseconds, so 40 becomes 40000.
        /// </summary>
        const int waitForDefault = 40;
        /// <summary>
        /// Cases service proxy. The constructor derives its URL from the data service URL.
        /// </summary>
        protected WorkItems.wsCases.Cases service;

        /// <summary>
        /// When true, the phone path refuses to run while Wi-Fi is off. It then dials the case
        /// suffix followed by the last nine characters of the number.
        /// </summary>
        public bool VOIPCall { get; set; }

        /// <summary>
        /// Set from the selected contact, or from the account or barcode text on the app path. It
        /// is the number dialled and the number sent to the service.
        /// </summary>
        private string membershipNumber;
        private string customerID;
        private string cellNo;
        private string comments;
        /// <summary>
        /// Looked up for the selected contact. The app button is shown only when this is non-empty.
        /// </summary>
        private string deviceToken;

        private ZenroLin.Mobile.Controls.ImageButton appAuthBtn;
        private ZenroLin.Mobile.Controls.ImageButton phoneAuthBtn;
        private Label serviceCodeLabel;
        private TextBox txtComments;
        private TextBox txtOrderNo;
        private ComboBox cboContacts;
        private Control ctrlAccountNumber;

        /// <summary>
        /// Ticks once a second while a request is pending. Its Enabled flag also works as a busy
        /// flag that stops either button from starting a second request.
        /// </summary>
        protected Timer timer;
        private int timerCount;
        private int waitFor = waitForDefault;

        public AccessApprovalWorkItem()
        {
            XmlForm = "ZenroLin.Mobile.WorkItems.AccessControl.AccessApprovalWorkItem.xml";
            TableName = "CustomerVisits";
            service = new Mobile.WorkItems.wsCases.Cases();
            // The whole URL is lowercased before the replacements, so they match in any case. For
            // example ".../Sync/Data.asmx" becomes ".../services/cases.asmx".
            service.Url = ZenroLin.Mobile.Configuration.AppConfig.ZenroLinServiceDataUrl.ToLower().Replace("/sync", "/services").Replace("/data.asmx", "/Cases.asmx");
            DisableSync = true;

            timer = new Timer();
            timer.Interval = 1000; //1 second;
            timer.Tick += new EventHandler(timer_Tick);

            VOIPCall = false;

            SelfPersist = false;
            // A checkpoint scan does not advance the form by itself. The scan override below
            // starts app authorization instead.
            DoNextOnCheckpointScanned = false;
        }

        /// <summary>
        /// Counts down once a second and redraws the pending banner with the count, for example "39
        /// Auth..." after the first tick of a 40-second wait. Exceptions are handled here because
        /// the handler runs on the UI message loop.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                timerCount--;
                SetStatusPending(null);
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Edits the template before rendering. The ContactNumber filter gets this visit's
        /// CustomerID. The AccountNumber control is kept only if lookup items exist for the
        /// user-specific group name; otherwise it is removed.
        /// </summary>
        protected override XmlDocument GetXMLDocument()
        {
            XmlDocument xmlTemplate = base.GetXMLDocument();

            XmlNode node = xmlTemplate.SelectSingleNode("/Form/Control[@Name='ContactNumber']");
            if (node != null)
            {
                // If no visit row matches, customerID is null, and string.Replace with a null
                // value removes the {CustomerID} placeholder.
                customerID = DataAccess.ExecuteScalar<string>("select CustomerID from CustomerVisits where WorkItemGuid = @WorkItemGuid", new SqlCeParameter("WorkItemGuid", PersistanceGuid));
                node.Attributes["Filter"].Value = node.Attributes["Filter"].Value.Replace("{CustomerID}", customerID);
            }

            // The enter group name is tried first and the exit one second. For user "ops1" the
            // candidates are "Relay_Enter_ops1" and then "Relay_Exit_ops1".
            string groupReplacement = "Relay_Enter_{UserName}".Replace("{UserName}", ZenroLin.Mobile.Core.GlobalData.CurrentUser.UserName);
            node = xmlTemplate.SelectSingleNode("/Form/Control[@Name='AccountNumber' and @GroupName='Relay_Enter_{UserName}']");
            if (node == null)
            {
                groupReplacement = "Relay_Exit_{UserName}".Replace("{UserName}", ZenroLin.Mobile.Core.GlobalData.CurrentUser.UserName);
                node = xmlTemplate.SelectSingleNode("/Form/Control[@Name='AccountNumber' and @GroupName='Relay_Exit_{UserName}']");
            }
            if (node != null)
            {
                string sql = string.Format(Mobile.Core.QueryHelper.LookupItems_Select_Count, groupReplacement);

                // The template's GroupName still holds the literal placeholder. It is rewritten
                // only when the count query finds rows for the user-specific name.
                if (DataAccess.ExecuteScalar<int>(sql) > 0)
                {
                    node.Attributes["GroupName"].Value = groupReplacement;
                }
                else
                {
                    // With the control removed, BeforeDialog finds no AccountNumber, and
                    // appAuth_Click takes the number from the barcode text instead.
                    xmlTemplate.SelectSingleNode("/Form").RemoveChild(node);
                }
            }

            return xmlTemplate;
        }

        /// <summary>
        /// Finds the rendered controls by name; the app button falls back to "Enter" and then
        /// "Exit". It lays out the buttons, reads values passed into the form, and fills in default
        /// comments and the default contact.
        /// </summary>
        public override void BeforeDialog()
        {
            try
            {

                base.BeforeDialog();

                appAuthBtn = xmlRenderControl.Controls.Find("App-Auth") as ZenroLin.Mobile.Controls.ImageButton;
                if (appAuthBtn == null)
                {
                    appAuthBtn = xmlRenderControl.Controls.Find("Enter") as ZenroLin.Mobile.Controls.ImageButton;
                }
                if (appAuthBtn == null)
                {
                    appAuthBtn = xmlRenderControl.Controls.Find("Exit") as ZenroLin.Mobile.Controls.ImageButton;
                }

                phoneAuthBtn = xmlRenderControl.Controls.Find("Phone-Auth") as ZenroLin.Mobile.Controls.ImageButton;
                serviceCodeLabel = xmlRenderControl.Controls.Find("ServiceCode") as Label;
                txtComments = xmlRenderControl.Controls.Find("Comments") as TextBox;
                txtOrderNo = xmlRenderControl.Controls.Find("OrderNumber") as TextBox;
                cboContacts = xmlRenderControl.Controls.Find("ContactNumber") as ComboBox;

                ctrlAccountNumber = xmlRenderControl.Controls.Find("AccountNumber");

                if (serviceCodeLabel != null)
                {
                    // The service code label shows the short case suffix in 30pt bold, and its
                    // height of 60 is scaled by the Y DPI.
                    serviceCodeLabel.Font = new System.Drawing.Font(serviceCodeLabel.Font.Name, 30, System.Drawing.FontStyle.Bold);
                    serviceCodeLabel.Height = (int)(60 * xmlRenderControl.GetYDPI());
                    serviceCodeLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
                }

                if (appAuthBtn != null)
                {
                    appAuthBtn.Click += new System.EventHandler(appAuth_Click);
                }

                if (phoneAuthBtn != null)
                {
                    phoneAuthBtn.Click += new System.EventHandler(phoneAuth_Click);
                }

                // With both buttons, the app button moves down a quarter of the phone button's
                // height, the phone button takes the same top, and the app button sits at a
                // quarter of the free width. For a width of 240 and a button of 80 that is left
                // 40; a lone app button is centred at 80.
                if (appAuthBtn != null && phoneAuthBtn != null)
                {
                    appAuthBtn.Top += (int)(phoneAuthBtn.Height * 0.25);
                    phoneAuthBtn.Top = appAuthBtn.Top;
                    appAuthBtn.Left = (int)((xmlRenderControl.Width - appAuthBtn.Width) * 0.25);
                }
                else if (appAuthBtn != null && phoneAuthBtn == null)
                {
                    appAuthBtn.Left = (int)((xmlRenderControl.Width - appAuthBtn.Width) * 0.5);
                }

                // Values passed into the form override the customerID read in GetXMLDocument.
                if (xmlRenderControl.Values.ContainsKey("CustomerID"))
                {
                    customerID = xmlRenderControl.Values["CustomerID"].ToString();
                }
                if (xmlRenderControl.Values.ContainsKey("CellNo"))
                {
                    cellNo = xmlRenderControl.Values["CellNo"].ToString();
                }
                if (xmlRenderControl.Values.ContainsKey("Comments"))
                {
                    comments = xmlRenderControl.Values["Comments"].ToString();
                }

                // With no comments passed in, builds them from this work item's first driver's
                // licence disk as "First Last (disk data)". If the query gives null, the text is
                // "Unidentified".
                if (string.IsNullOrEmpty(comments) && txtComments != null)
                {
                    object[] identiy = DataAccess.ExecuteObjectArrayParams(@"select top (1) dl.DriversLicenseDiskData, dl.FirstName, dl.LastName
	                    from DriversLicenseDisks dl WHERE dl.WorkItemGuid = @WorkItemGuid",
                    new SqlCeParameter("WorkItemGuid", PersistanceGuid));
                    if (identiy == null)
                    {
                        comments = "Unidentified";
                    }
                    else
                    {
                        comments = string.Format("{1} {2} ({0})", identiy[0], identiy[1], identiy[2]);
                    }

                    txtComments.Text = comments;

                    //if 'txtComments' is changed on the form, this will ensure it is saved.
                    xmlRenderControl.AddChanged(txtComments);
                }

                if (cboContacts != null)
                {
                    // The handler is attached before the default index is set, so choosing the
                    // first contact fills membershipNumber and deviceToken straight away.
                    cboContacts.SelectedIndexChanged += new EventHandler(cboContacts_SelectedIndexChanged);
                    if (cboContacts.Items != null && cboContacts.Items.Count > 0 && cboContacts.SelectedIndex < 0)
                    {
                        cboContacts.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                ZenroLin.Exceptions.ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Keeps membershipNumber and deviceToken in step with the selected contact, and shows the
        /// app button only when the contact has a device token.
        /// </summary>
        private void cboContacts_SelectedIndexChanged(object sender, EventArgs e)
        {
            membershipNumber = cboContacts.SelectedComboBoxItem().Value;
            deviceToken = DataAccess.ExecuteScalar<string>("select DeviceToken from Contacts where CustomerID = @CustomerID and ContactNumber = @ContactNumber", new SqlCeParameter("CustomerID", customerID), new SqlCeParameter("ContactNumber", membershipNumber));
            if (appAuthBtn != null)
            {
                appAuthBtn.Visible = !string.IsNullOrEmpty(deviceToken);
            }
        }

        /// <summary>
        /// Phone approval with a 60-second wait, so the service timeout is 60000 ms. AddCase runs
        /// synchronously first. On return code 200 the case ID is kept and its last dash segment
        /// becomes the VOIP prefix, so "AB-17-5531" gives "5531". Otherwise both stay empty and
        /// dialling still goes ahead.
        /// </summary>
        private void phoneAuth_Click(object sender, EventArgs e)
        {
            if (timer.Enabled) return;

            if (VOIPCall && WifiRadio.IsWifiOff())
            {
                this.SetStatus(false, "Wifi Off");
                return;
            }

            string voipPrefix = "";
            string caseID = "";
            try
            {
                SetStatusPending("Initializing");
                waitFor = 60;
                timerCount = waitFor;
                service.Timeout = waitFor * 1000;
                timer.Enabled = true;

                WorkItems.wsCases.OperationResult result = service.AddCase(GlobalData.CurrentUser.UserName, membershipNumber, phoneAuthBtn.Name, cellNo, comments);
                if (result.ReturnCode == 200)
                {
                    caseID = result.OperationIdentity;
                    voipPrefix = caseID.Split('-').Last();
                }
            }
            catch (Exception ex)
            {
                // Stops the countdown, because no asynchronous callback will come to stop it.
                timer.Enabled = false;
                ExceptionHandling.HandleException(ex);
                this.SetStatus(false, "Error");
                return;
            }
            // Loops only for retries: after a successful dial, or a No answer to the retry prompt,
            // the break ends it.
            while (true)
            {
                SetStatusPending(string.Format("Dialing: {0}", membershipNumber));
                try
                {
                    if (VOIPCall)
                    {
                        // With prefix "5531" and number "0123456789" this dials "5531123456789". A
                        // number shorter than nine characters throws, and the retry prompt handles
                        // it.
                        string phoneNumber = voipPrefix + membershipNumber.Substring(membershipNumber.Length - 9); // Last part of mobile
                        Functions.MakeCall(phoneNumber);
                    }
                    else
                    {
                        Functions.MakeCall(membershipNumber);
                    }
                    AsyncCallback ownerInvoke = new AsyncCallback(OnAddCaseComplete);
                    service.BeginGetCaseWaitForApproval(caseID, ownerInvoke, null);
                    Cursor.Current = Cursors.WaitCursor;
                }
                catch
                {
                    this.SetStatus(false, "Failed!");
                    if (ZenroLin.Mobile.Core.MessageBox.Show("There was a problem dialing the destination, retry?", "Dial", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        continue;
                    }
                    // Answering No stops the countdown. Nothing else ends this attempt, because no
                    // wait call was started.
                    timer.Enabled = false;
                }
                break;
            }
        }

        /// <summary>
        /// A scan that leaves a checkpoint ID starts app authorization as if the app button were
        /// pressed.
        /// </summary>
        protected override void txtBarcode_ScannedWithBarcodeReadEventArgs(object sender, ZenroLin.Mobile.Devices.Scanners.BarcodeReadEventArgs e)
        {
            base.txtBarcode_ScannedWithBarcodeReadEventArgs(sender, e);

            if (!string.IsNullOrEmpty(txtCheckpointID.Text))
            {
                this.appAuth_Click(sender, e);
            }
        }

        /// <summary>
        /// App approval: takes the number from the account control, or else from the barcode. If
        /// neither control exists, the contact chosen earlier is kept. It starts the asynchronous
        /// add-and-wait call, then disables both buttons until updateFields or TimeOut enables them
        /// again.
        /// </summary>
        private void appAuth_Click(object sender, EventArgs e)
        {
            try
            {
                if (timer.Enabled) return;

                if (ctrlAccountNumber != null)
                {
                    membershipNumber = ctrlAccountNumber.Text;
                }
                else if (txtBarcode != null)
                {
                    membershipNumber = txtBarcode.Text;
                }

                // An empty number stops here before the timer starts, so no callback is pending.
                if (string.IsNullOrEmpty(membershipNumber))
                {
                    ZenroLin.Mobile.Core.MessageBox.Show(this.UIOwner as Form, "Please specify the Gate", "Specify Gate", 30);
                    return;
                }

                SetStatusPending("Authorizing...");
                waitFor = waitForDefault;
                timerCount = waitFor;
                service.Timeout = waitFor * 1000;
                timer.Enabled = true;
                AsyncCallback ownerInvoke = new AsyncCallback(OnAddCaseComplete);
                service.BeginAddCaseWaitForApproval(GlobalData.CurrentUser.UserName, membershipNumber, appAuthBtn.Name, cellNo, comments, ownerInvoke, null);

                Cursor.Current = Cursors.WaitCursor;
                if (appAuthBtn != null) appAuthBtn.Enabled = false;
                if (phoneAuthBtn != null) phoneAuthBtn.Enabled = false;
            }
            catch (Exception ex)
            {
                timer.Enabled = false;
                ExceptionHandling.HandleException(ex);
                this.SetStatus(false, "Error");
            }
        }

        /// <summary>
        /// Shows the blue pending banner. A null text shows the countdown instead. It returns at
        /// once if the owner form is already disposed, because the timer or the callback can fire
        /// after the form closes.
        /// </summary>
        protected virtual void SetStatusPending(string text)
        {
            if (((Form)this.UIOwner).IsDisposed) return;

            this.UIOwner.InstructionBackColor = ZenroLin.Shared.ZenroLinExtensionMethods.HexToColor("#0099FF");
            this.UIOwner.InstructionForeColor = System.Drawing.Color.White;
            this.UIOwner.InstructionIcon = ZenroLin.Mobile.Style.StyleManager.GetImage("ZenroLin.Mobile.Style.Icons.icoBroadcast-Blue-64.png", true);
            this.UIOwner.Instruction = text ?? string.Format("{0} Auth...", timerCount);
            this.UIOwner.InstructionSetBigFontAndBold();
            ((Form)this.UIOwner).Refresh();
        }

        /// <summary>
        /// Runs when the asynchronous call completes. It stops the countdown, ends the call and
        /// runs updateFields on the UI thread through Invoke. Timeouts and other failures go to
        /// TimeOut. The two known timeout and send messages are not reported, and the window is
        /// brought to the front in every case.
        /// </summary>
        protected void OnAddCaseComplete(IAsyncResult ar)
        {
            try
            {
                // If the form has already been disposed, there is nothing left to update.
                if (xmlRenderControl == null || xmlRenderControl.IsDisposed)
                {
                    return;
                }

                timer.Enabled = false;
                WorkItems.wsCases.CaseContract contract = service.EndAddCaseWaitForApproval(ar);
                Func<WorkItems.wsCases.CaseContract, bool> ownerInvoke = updateFields;
                xmlRenderControl.Invoke(ownerInvoke, new object[] { contract });
            }
            catch (TimeoutException)
            {
                xmlRenderControl.Invoke(new Action(TimeOut));
            }
            catch (Exception Ex)
            {
                if (!"The operation has timed-out.".Equals(Ex.Message) && !"An unexpected error occurred on a send".Equals(Ex.Message))
                {
                    ExceptionHandling.HandleException(Ex);
                }

                try
                {
                    xmlRenderControl.Invoke(new Action(TimeOut));
                }
                catch (Exception ie)
                {
                    ExceptionHandling.HandleException(ie);
                }
            }
            finally
            {
                SetForegroundWindow();
            }
        }


        /// <summary>
        /// Sends the foreground call to the owner form's thread. Errors are ignored because the
        /// form may be closing.
        /// </summary>
        protected virtual void SetForegroundWindow()
        {
            try
            {
                Form control = this.UIOwner as Form;
                if (control != null && !control.IsDisposed)
                {
                    Action action = new Action(this.setForegroundWindow);
                    control.Invoke(action);
                }
            }
            catch(Exception)
            {

            }
        }

        protected virtual void setForegroundWindow()
        {
            try
            {
                Functions.SetForegroundWindow(wi.Handle);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Shows "Timeout" and makes both buttons enabled and visible again so the user can retry.
        /// </summary>
        protected void TimeOut()
        {
            this.SetStatus(false, "Timeout");
            if (appAuthBtn != null)
            {
                appAuthBtn.Enabled = true;
                appAuthBtn.Visible = true;
            }
            if (phoneAuthBtn != null)
            {
                phoneAuthBtn.Enabled = true;
                phoneAuthBtn.Visible = true;
            }
        }

        /// <summary>
        /// Adds the shown service code to the saved values when the base did not supply one and the
        /// label has text.
        /// </summary>
        protected override Dictionary<string, object> GetChangedValues(Dictionary<string, object> values)
        {
            Dictionary<string, object> newValues = base.GetChangedValues(values);

            if (!newValues.ContainsKey("ServiceCode") && serviceCodeLabel != null && !string.IsNullOrEmpty(serviceCodeLabel.Text))
            {
                newValues["ServiceCode"] = serviceCodeLabel.Text;
            }

            return newValues;
        }

        /// <summary>
        /// Applies the service result on the UI thread. A null contract shows "Error" and an empty
        /// CaseID shows "Timeout". Otherwise the full CaseID goes to the order number, and its last
        /// dash segment goes to the service code label, which takes the buttons' place. "Approved"
        /// sends the code by SMS, "Opened" moves the form on, and any other status is shown. It
        /// returns false only when an exception is caught.
        /// </summary>
        protected bool updateFields(WorkItems.wsCases.CaseContract contract)
        {
            try
            {
                SetForegroundWindow();

                if (contract == null)
                {
                    this.SetStatus(false, "Error");
                    return true;
                }

                if (string.IsNullOrEmpty(contract.CaseID))
                {
                    this.SetStatus(false, "Timeout");
                    return true;
                }

                if (this.txtOrderNo != null)
                {
                    this.txtOrderNo.Text = contract.CaseID;
                    this.xmlRenderControl.AddChanged(txtOrderNo);
                }

                if (this.serviceCodeLabel != null)
                {
                    this.serviceCodeLabel.Text = contract.CaseID.Split('-').Last();
                    this.xmlRenderControl.AddChanged("ServiceCode");
                }

                if (appAuthBtn != null && phoneAuthBtn != null)
                {
                    serviceCodeLabel.Top = appAuthBtn.Top;
                    appAuthBtn.Visible = false;
                    phoneAuthBtn.Visible = false;
                }


                if ("Approved".Equals(contract.StatusCode))
                {
                    this.SetStatus(true, "Sending SMS");
                    serviceCodeLabel.Visible = true;
                    bool smsResult = SendSMSWorkItem.SendSMS(cellNo, "Temporary pin for 1 Entrance and Exit : " + this.serviceCodeLabel.Text);
                    if (smsResult)
                    {
                        this.SetStatus(true, "SMS Sent");
                    }
                    else
                    {
                        this.SetStatus(false, "SMS Failed");
                    }
                }
                else if ("Opened".Equals(contract.StatusCode))
                {
                    this.SetStatus(true, "Opened");
                    Cursor.Current = Cursors.Default;
                    this.UIOwner.Next();
                }
                else
                {
                    // An empty status brings both buttons back so the user can try again; a
                    // non-empty status leaves them hidden.
                    if (string.IsNullOrEmpty(contract.StatusCode))
                    {
                        if (appAuthBtn != null)
                        {
                            appAuthBtn.Visible = true;
                        }
                        if (phoneAuthBtn != null)
                        {
                            phoneAuthBtn.Visible = true;
                        }
                    }
                    this.SetStatus(false, contract.StatusCode ?? "Timeout");
                }
              
                return true;
            }
            catch (Exception Ex)
            {
                ExceptionHandling.HandleException(Ex);
                    this.SetStatus(false, "Error");
                return false;
            }
            finally
            {
                // Runs after every outcome, including the early returns, so the buttons and cursor
                // never stay in the busy state.
                if (appAuthBtn != null) appAuthBtn.Enabled = true;
                if (phoneAuthBtn != null) phoneAuthBtn.Enabled = true;
                Cursor.Current = Cursors.Default;
                SetForegroundWindow();
            }
        }

    }
}
