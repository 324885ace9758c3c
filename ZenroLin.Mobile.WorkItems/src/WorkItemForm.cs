/*
 * A modal form that hosts one work-item control in its main panel, with the item's name in a
 * header and its description in an instruction strip above. The menu is shaped by the work item:
 * Reject, Print, Goto and the item's own entries are added or removed. Next, Close, Back, Reject
 * and auto-completion all check the item and then end the dialog by setting DialogResult, Cancel,
 * GoBack and ExitToList for the code that opened it. A one-second timer keeps Next disabled until
 * a countdown runs out. Subscribing to the sync agent's reinitialize event lets a running form be
 * closed from outside; OnClosed removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.Sync;
using ZenroLin.Shared;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Mobile.WorkItems
{
    public class WorkItemForm : StyledForm, IWorkItemForm
    {
        public event EventHandler Print;
        protected MenuItem mnuGoto;

        /// <summary>
        /// Set to true by a header double-click and when MinimumHourOfDayIsValid fails after a
        /// validation message; set to false by Next, Cancel and a valid auto-complete.
        /// </summary>
        public bool ExitToList
        {
            get; set;
        }
        private int gotoMax = 10;
        /// <summary>
        /// Tick counter for the Next countdown; it belongs to this instance, so a form that is
        /// still alive cannot change another form's menu text.
        /// </summary>
        private int nextCount;
        private IWorkItem workItem = null;
        /// <summary>
        /// Menu items taken from an IHasMenuItems work item, kept so ResetMenu can take them off
        /// again before a new set is added.
        /// </summary>
        private MenuItem[] addedMenuItems;

        /// <summary>
        /// Setting a work item also refreshes the instruction text, the header and the menu, so
        /// swapping items on an open form keeps all three in step.
        /// </summary>
        public IWorkItem WorkItem
        {
            get { return workItem; }
            set
            {
                workItem = value;
                Instruction = workItem.Description;
                Header.Text = workItem.Name;

                //enable/disable menu items
                EnsureWorkItemMenu();
            }
        }

        public Panel MainPanel
        {
            get { return pnlMain; }
        }

        public ZenroLin.Mobile.Controls.HeaderControl Header
        {
            get { return headerControl1; }
        }

        /// <summary>
        /// Returns the hosted control, which the constructor places first in pnlMain. Returns null
        /// once the form is disposed, so callers' 'is' checks simply fail at that point.
        /// </summary>
        protected Control MainControl
        {
            get
            {
                if (IsDisposed)
                    return null;
                return MainPanel.Controls[0];
            }
        }

        /// <summary>
        /// Exceptions are passed to ExceptionHandling and not rethrown, so a failure partway
        /// through leaves a form that is only partly set up.
        /// </summary>
        public WorkItemForm(IWorkItem workItem, Control control)
        {
            InitializeComponent();

            try
            {
                Instruction = workItem.Description;

                WindowState = FormWindowState.Maximized;

                // The setter repeats the Instruction assignment and also sets up the header and
                // the menu.
                WorkItem = workItem;
                if (control.Dock != DockStyle.Fill)
                    control.Dock = DockStyle.Fill;
                // Must come before SetDynamicFormAuto and any MainControl use, because both read
                // MainPanel.Controls[0].
                control.Parent = MainPanel;

                if (control is XmlRenderControl)
                {
                    //it's a dynamic form
                    SetDynamicFormAuto();
                }
                workItem.UIOwner = this;

                //no control should be scrollable
                this.AutoScroll = false;
                pnlMain.AutoScroll = false;

                if (AppConfig.AllowGoto)
                {
                    mnuGoto = new MenuItem { Text = "Goto" };
                    mnuMenu.MenuItems.Add(mnuGoto);

                    // Builds one Goto entry for each work item under the same parent guid, in
                    // OrderIndex order, skipping items with status 6 or 7. If the item has no
                    // name, the type name is shown instead.
                    List<object[]> parentWorkItems =
                       DataAccess.ExecuteObjectArrayList(
                           string.Format(@"SELECT WorkItems.WorkItemGuid, CASE WHEN WorkItems.WorkItemName IS NULL THEN WorkItemTypes.WorkItemTypeName ELSE WorkItems.WorkItemName END
                         FROM WorkItems 
                            INNER JOIN WorkItemTypes 
                                ON WorkItems.WorkItemTypeID = WorkItemTypes.WorkItemTypeID 
                         WHERE WorkItems.ParentWorkItemGuid = '{0}' AND WorkItems.WorkItemStatusID not in (6,7) 
                         Order BY WorkItems.OrderIndex", WorkItem.ParentWorkItemGuid));

                    foreach (object[] systemMenuItems in parentWorkItems)
                    {
                        MenuItem menu = new MenuItem { Text = Convert.ToString(systemMenuItems[1]) };
                        menu.Click += gotom_Click;
                        mnuGoto.MenuItems.Add(menu);
                    }
                }

                // Removed again in OnClosed, so a closed form no longer reacts to a reinitialize.
                ClientSyncAgent.Current.BeginReinitialize += Current_BeginReinitialize;

                //this ensures the always the right menu applies
                Menu = mainMenu1;
                if (control is IWorkItemMainControl)
                {
                    ((IWorkItemMainControl)control).WorkItemForm = this;
                    ((IWorkItemMainControl)control).FormMainMenu = Menu;
                }
            }
            catch(Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }
        private void mnuGoto_Popup(object sender, EventArgs e)
        {
            if(mnuGoto.MenuItems.Count == 0)
            {
                List<object[]> parentWorkItems =
                    DataAccess.ExecuteObjectArrayList(
                        string.Format(@"SELECT WorkItems.WorkItemGuid, CASE WHEN WorkItems.WorkItemName IS NULL THEN WorkItemTypes.WorkItemTypeName ELSE WorkItems.WorkItemName END
                         FROM WorkItems 
                            INNER JOIN WorkItemTypes 
                                ON WorkItems.WorkItemTypeID = WorkItemTypes.WorkItemTypeID 
                         WHERE WorkItems.ParentWorkItemGuid = '{0}' AND WorkItems.WorkItemStatusID not in (6,7) 
                         Order BY WorkItems.OrderIndex", WorkItem.ParentWorkItemGuid,gotoMax));

                int i = 0;
                foreach (object[] systemMenuItems in parentWorkItems)
                {
                    mnuGoto.MenuItems[i++].Text = Convert.ToString(systemMenuItems[1]);
                }

                Enumerable.Range(i, gotoMax).ToList().ForEach(p => mnuGoto.MenuItems[p].Enabled = false);
            }
        }
        /// <summary>
        /// Adds the spacer and then Print at the end of the menu. The Contains checks keep repeated
        /// calls from adding them twice.
        /// </summary>
        public void ShowPrint()
        {
            if (!mnuMenu.MenuItems.Contains(mnuPrintSpacer))
            {
                mnuMenu.MenuItems.Add(mnuPrintSpacer);
            }

            if (!mnuMenu.MenuItems.Contains(mnuPrint))
            {
                mnuMenu.MenuItems.Add(mnuPrint);
            }
        }
        /// <summary>
        /// A sync reinitialize stops any alert and closes the form with Cancel. CloseForm moves the
        /// work onto the form's thread when needed.
        /// </summary>
        void Current_BeginReinitialize(object sender, EventArgs e)
        {
            Alert.StopActiveAlert();
            CloseForm();
        }

        /// <summary>
        /// A Goto entry only shows its own caption in a message box. The guid from the query is not
        /// kept.
        /// </summary>
        private void gotom_Click(object sender, EventArgs e)
        {
            Alert.StopActiveAlert();
            MessageBox.Show(this, ((MenuItem)sender).Text);
        }
        private void mnuClose_Click(object sender, EventArgs e)
        {
            // Disabled while Cancel runs so that a second tap cannot start a second close; it is
            // enabled again whether or not the form closed.
            mnuClose.Enabled = false;    //Prevent accidental rebound
            Alert.StopActiveAlert();
            Cancel();
            mnuClose.Enabled = true;    //Ensure we can leave this form again
        }
        private void mnuDone_Click(object sender, EventArgs e)
        {
            Alert.StopActiveAlert();
            Next();
        }
        /// <summary>
        /// Only an XmlRenderControl is hooked, so its AutoComplete event can submit the form
        /// without a Next tap.
        /// </summary>
        private void SetDynamicFormAuto()
        {
            XmlRenderControl xmlRenderControl = MainPanel.Controls[0] as XmlRenderControl;
            if (xmlRenderControl != null)
                xmlRenderControl.AutoComplete += rc_AutoComplete;
        }

        /// <summary>
        /// Runs the same checks as Next, but closes at once on success. An invalid item either asks
        /// for confirmation (ValidationConfirm) or only shows the error. After the error, a failed
        /// minimum-hour check cancels the item and sends the user back to the list. With an empty
        /// ValidationError, nothing is shown and the form stays open.
        /// </summary>
        private void rc_AutoComplete(object sender, EventArgs e)
        {
            if (WorkItem.IsValid())
            {
                ExitToList = false;
                //This will also cause panel to close:
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                if (!string.IsNullOrEmpty(WorkItem.ValidationError))
                {
                    if (WorkItem.ValidationConfirm)
                    {
                        if (MessageBox.Show(WorkItem.ValidationError, WorkItem.Name,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, this, 60) == DialogResult.Yes)
                        {
                            ExitToList = false;
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                    }
                    else
                    {
                        MessageBox.Show(this, WorkItem.ValidationError, WorkItem.Name, 60);
                        if (!WorkItem.MinimumHourOfDayIsValid())
                        {
                            Alert.StopActiveAlert();
                            this.ExitToList = true;
                            WorkItem.Cancel = true;
                            this.DialogResult = DialogResult.Cancel;
                            this.Close();

                        }
                    }
                }

                return;
            }
        }

        /// <summary>
        /// Builds the generic form without showing it. ShowControl uses this and adds the modal
        /// display.
        /// </summary>
        public static WorkItemForm<T> GetWIForm<T>(IWorkItem workItem, T control) where T : Control
        {
            return new WorkItemForm<T>(workItem, control);
        }
        /// <summary>
        /// Exits straight to the list without any dirty check or DialogResult assignment.
        /// </summary>
        private void headerControl1_DoubleClick(object sender, EventArgs e)
        {
            //will exit and go back to list page
            ExitToList = true;
            Close();
        }
        /// <summary>
        /// Number of countdown ticks before Next is enabled; it reads AppConfig unless a subclass
        /// overrides it.
        /// </summary>
        protected virtual int NextDelay
        {
            get
            {
                return AppConfig.NextDelay;
            }
        }
        /// <summary>
        /// True only when the hosted control is an IWorkItemMainControl that asks for no delay.
        /// </summary>
        private bool NoDelay
        {
            get
            {
                return (MainControl is IWorkItemMainControl && ((IWorkItemMainControl)MainControl).NoDelay);
            }
        }
        /// <summary>
        /// Runs every 1000 ms from the start. With NextDelay 3, the ticks show "Next (3)", "Next
        /// (2)", "Next (1)" and "Next (0)". After the fourth tick nextCount is 4, which is greater
        /// than 3, so the timer stops and Next becomes "Next" and enabled. With NoDelay, the timer
        /// stops and the menu item is left as it is.
        /// </summary>
        private void nextDelayTimer_Tick(object sender, System.EventArgs e)
        {
            if (NoDelay)
            {
                nextDelayTimer.Enabled = false;
                return;
            }

            //important not to use global variable
            //last form still hanging around and updating the UI if used
            mnuDone.Text = string.Format("Next ({0})", NextDelay - nextCount++);
            if (nextCount > NextDelay)
            {
                nextDelayTimer.Enabled = false;
                mnuDone.Text = "Next";
                mnuDone.Enabled = true;
            }
        }

        /// <summary>
        /// Asks only when the item reports CanSave. Yes saves through ISupportSaveDirty; No does
        /// nothing here, and the caller still closes.
        /// </summary>
        private void SaveDirty()
        {
            if (workItem.CanSave)
            {
                DialogResult result =
                    MessageBox.Show(
                        "[Yes] Save and Close " + Environment.NewLine + "[No] Undo and Close", "Unsaved Data",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, this);

                if (result == DialogResult.Yes)
                {
                    ((ISupportSaveDirty)WorkItem).SaveDirty();
                }
            }
        }
        
        /// <summary>
        /// Mirrors Cancel, but marks the item GoBack instead of Cancel. mnuBack is enabled again
        /// only when the user declines, because otherwise the form is closing.
        /// </summary>
        private void mnuBack_Click(object sender, EventArgs e)
        {
            try
            {
            mnuBack.Enabled = false;
            Alert.StopActiveAlert();

            bool hasUnsavedChanges = false;
            // A control without IDirty is treated as dirty, so leaving always goes through a
            // prompt.
            if ((MainControl as Controls.IDirty) != null)
            {
                hasUnsavedChanges = (MainControl as Controls.IDirty).IsDirty;
            }
            else
            {
                hasUnsavedChanges = true;
            }

            // Once the save prompt has been handled, the item counts as clean, so the second
            // "without saving" prompt is skipped.
            if (hasUnsavedChanges && workItem is ISupportSaveDirty)
            {
                SaveDirty();
                hasUnsavedChanges = false;
            }
            if(!hasUnsavedChanges || MessageBox.Show("Back without saving?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                     MessageBoxDefaultButton.Button1, this) == DialogResult.Yes)
            {
                workItem.GoBack = true;
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else
            {
                mnuBack.Enabled = true;
            }
            }
            catch (Exception wex)
            {
                ZenroLin.Exceptions.ExceptionHandling.HandleException(wex);
            }

        }

        /// <summary>
        /// Raises Print with the menu item as sender. The item is disabled while the handlers run
        /// to block a repeat tap.
        /// </summary>
        private void mnuPrint_Click(object sender, EventArgs e)
        {
            mnuPrint.Enabled = false;

            // Execute attached function
            if (Print != null)
            {
                Print(sender, e);
            }

            mnuPrint.Enabled = true;
        }

        private void mnuReject_Click(object sender, EventArgs e)
        {
            mnuReject.Enabled = false;
            Reject();
            mnuReject.Enabled = true;
        }
        public static WorkItemForm<T> ShowControl<T>(IWorkItem workItem, T control) where T : Control
        {
            return ShowControl(workItem, control, true);
        }

        /// <summary>
        /// With show true, ShowDialog blocks until the form closes, so the returned form is already
        /// closed and its DialogResult and ExitToList can be read. With false, the caller must show
        /// it.
        /// </summary>
        public static WorkItemForm<T> ShowControl<T>(IWorkItem workItem, T control, bool show) where T : Control
        {
            WorkItemForm<T> wif = GetWIForm(workItem, control);
            if (show)
            {
                wif.ShowDialog();
            }

            return wif;
        }
        /// <summary>
        /// Activator.CreateInstance&lt;T&gt; needs a public parameterless constructor on T;
        /// otherwise it throws.
        /// </summary>
        public static WorkItemForm<T> ShowControl<T>(IWorkItem workItem) where T : Control
        {
            T t = Activator.CreateInstance<T>();
            return ShowControl(workItem, t);
        }

        public void Reject()
        {
            Reject(false);
        }
        /// <summary>
        /// Closes only when workItem.Reject(true) returns true. rejectAndNext chooses OK (go on) or
        /// Cancel with the item marked cancelled; if the item does not reject, the form stays open.
        /// </summary>
        public void Reject(bool rejectAndNext)
        {
            try
            {
                Alert.StopActiveAlert();

                if (workItem.Reject(true))
                {
                    if (!rejectAndNext)
                    {
                        workItem.Cancel = true;
                        DialogResult = DialogResult.Cancel; //Mark this dialog as cancel so it doesn't try to save
                        Close();
                    }
                    else
                    {
                        DialogResult = DialogResult.OK; //Exit form
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }
        /// <summary>
        /// Acts on the controller's parent item: it moves up, rejects it and reloads. It does
        /// nothing when the parent guid IsNew. The form then closes the same two ways as Reject.
        /// </summary>
        public void RejectParent(bool rejectAndNext)
        {
            var wic = WIController.Current;
            if (wic.ParentWorkItemGuid.IsNew()) return;
            wic.Up();
            wic.Reject(false);
            wic.Reload();
            if (!rejectAndNext)
            {
                workItem.Cancel = true;
                DialogResult = DialogResult.Cancel; //Mark this dialog as cancel so it doesn't try to save
                Close();
            }
            else
            {
                DialogResult = DialogResult.OK; //Exit form
                Close();
            }
        }

        /// <summary>
        /// Uses the same dirty logic as Back. On close it clears ExitToList and marks the item
        /// Cancel, so the caller can tell this apart from Back or Next.
        /// </summary>
        public void Cancel()
        {
            try
            {
                Alert.StopActiveAlert();

                bool hasUnsavedChanges = false;
                if ((MainControl as Controls.IDirty) != null)
                {
                    hasUnsavedChanges = (MainControl as Controls.IDirty).IsDirty;
                }
                else
                {
                    hasUnsavedChanges = true;
                }
                
                if (hasUnsavedChanges && workItem is ISupportSaveDirty)
                {
                    SaveDirty();
                    hasUnsavedChanges = false;
                }
                if (!hasUnsavedChanges || MessageBox.Show("Close without saving?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                         MessageBoxDefaultButton.Button1, this) == DialogResult.Yes)
                {
                    ExitToList = false;
                    WorkItem.Cancel = true;
                    DialogResult = DialogResult.Cancel;
                    Close();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Order of checks: required value, then the control's own Validate, then WorkItem.IsValid.
        /// Only when all pass does DialogResult OK end the modal dialog.
        /// </summary>
        public void Next()
        {
            if (mnuDone != null) mnuDone.Enabled = false;    //Prevent accidental rebound

            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                System.Windows.Forms.Cursor.Show();

                ExitToList = false;
                // A required control with no value shows its own RequiredMessage, or "<name> is
                // required!" when that is empty. The form stays open.
                if (MainControl is IRequired && ((IRequired)MainControl).IsRequired && !((IRequired)MainControl).HasValue)
                {
                    if(!string.IsNullOrEmpty(((IRequired)MainControl).RequiredMessage))
                        MessageBox.Show(this, ((IRequired)MainControl).RequiredMessage, "Required", 30);
                    else
                        MessageBox.Show(this, string.Format("{0} is required!", WorkItem.Name), "Required", 30);
                }
                else
                {
                    if (MainControl is IValidate && !((IValidate)MainControl).Validate())
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                        return;
                    }

                    if (!WorkItem.IsValid())
                    {
                        if (!string.IsNullOrEmpty(WorkItem.ValidationError))
                        {
                            if (WorkItem.ValidationConfirm)
                            {
                                // Answering Yes accepts the item despite the error; answering No
                                // falls through and leaves the form open.
                                if (MessageBox.Show(WorkItem.ValidationError, WorkItem.Name,
                                                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                                MessageBoxDefaultButton.Button1, this, 60) == DialogResult.Yes)
                                {
                                    DialogResult = DialogResult.OK;
                                    return;
                                }
                            }                            
                            else
                            {
                                MessageBox.Show(this, WorkItem.ValidationError, WorkItem.Name, 30);
                                // After the error is shown, a failed minimum-hour check cancels
                                // the item and returns to the list instead of leaving the user on
                                // the form.
                                if (!WorkItem.MinimumHourOfDayIsValid())
                                {
                                    Alert.StopActiveAlert();
                                    this.ExitToList = true;
                                    WorkItem.Cancel = true;
                                    this.DialogResult = DialogResult.Cancel;
                                    this.Close();

                                }
                            }
                        }

                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                        return;
                    }



                    DialogResult = DialogResult.OK;
                    return;
                }

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
            finally
            {
                //Next() recursively calls rc_AutoComplete(), if the DialogResult is set to OK
                //via rc_AutoComplete(), then WorkItemForm will close. When the form is closed, this
                //method should stop executing.

                if (IsDisposed == false && mnuDone != null && this.Visible)
                {
                    mnuDone.Enabled = true;
                }
            }
        }
        /// <summary>
        /// Unsubscribes before base handling, so a later reinitialize cannot reach a closed form.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            ClientSyncAgent.Current.BeginReinitialize -= Current_BeginReinitialize;
            base.OnClosed(e);
        }

        /// <summary>
        /// Returns early once disposed. From another thread it calls itself again on the form's
        /// thread through Invoke, which blocks until that call finishes.
        /// </summary>
        public void CloseForm()
        {
            if (IsDisposed) return;
            // Call this method to close form from parent
            if (this.InvokeRequired)
            {
                Action action = () => CloseForm();
                Invoke(action);
            }
            else
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// Removes Reject and its spacer when the item cannot reject, then swaps the item's own
        /// menu entries. ResetMenu must run first so that re-setting WorkItem does not stack
        /// duplicate entries.
        /// </summary>
        private void EnsureWorkItemMenu()
        {
            if (workItem != null)
            {
                if (!workItem.CanReject)
                {
                    mnuMenu.MenuItems.Remove(mnuReject);
                    mnuMenu.MenuItems.Remove(mnuRejectSpacer);
                }

                ResetMenu();

                if (workItem is IHasMenuItems)
                {
                    addedMenuItems = ((IHasMenuItems)workItem).GetMenuItems();
                    mnuMenu.MenuItems.AddRange(addedMenuItems);
                }
            }
        }
        private void ResetMenu()
        {
            if (addedMenuItems != null)
            {
                foreach (MenuItem item in addedMenuItems)
                {
                    mnuMenu.MenuItems.Remove(item);
                }
                addedMenuItems = null;
            }
        }

        #region methods
        /// <summary>
        /// Clearing Print drops every subscriber, so the form no longer keeps references to
        /// handlers after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Print = null;

            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        #endregion

        #region Generated Code


        private MainMenu mainMenu1;
        private MenuItem mnuMenu;
        private MenuItem mnuReject;
        private MenuItem mnuRejectSpacer;
        private MenuItem mnuPrint;
        private MenuItem mnuPrintSpacer;
        private MenuItem mnuDone;
        private MenuItem mnuClose;
        private MenuItem mnuBack;
        private System.ComponentModel.IContainer components;
        private Panel pnlInstruction;
        /// <summary>
        /// Hosts exactly the one work-item control; MainControl and SetDynamicFormAuto read it at
        /// index 0.
        /// </summary>
        private Panel pnlMain;
        private Label lblDescription;
        private PictureBox pcbInstruction;
        public Image InstructionIcon
        {
            get
            {
                return this.pcbInstruction.Image;
            }
            set
            {
                this.pcbInstruction.Image = value;
            }
        }

        /// <summary>
        /// Line breaks are represented by '\n'
        /// </summary>
        public string Instruction
        {
            get
            {
                return this.lblDescription.Text;
            }
            set
            {
                // Turns '\n' into Environment.NewLine before display.
                this.lblDescription.Text = value.Replace("\n", Environment.NewLine);

                // An empty instruction hides the whole strip.
                if (string.IsNullOrEmpty(value))
                {
                    pnlInstruction.Visible = false;
                    return;
                }

                // Only text longer than 100 characters grows the strip: each 50 characters beyond
                // the first 50 add a third of a 45-pixel row. For 250 characters, addRows is (250
                // - 50) / 50 = 4, so the height is (45 + 15 * 4) = 105 times the Y scale factor.
                // The label and the panel get the same height.
                if (lblDescription.Text.Length > 100)
                {
                    int rowH = 45;
                    int addRows = (lblDescription.Text.Length - 50) / 50;
                    lblDescription.Height =
                            pnlInstruction.Height = (int)((rowH + (rowH / 3) * addRows) * this.GetYScaleFactor());
                }
            }
        }
        private ZenroLin.Mobile.Controls.HeaderControl headerControl1;
        private System.Windows.Forms.Timer nextDelayTimer;

        #region render controls
        /// <summary>
        /// Moves the label to the top and switches to 22-point bold, centred. The picture box is
        /// refreshed afterwards so the icon is redrawn.
        /// </summary>
        public void InstructionSetBigFontAndBold()
        {
            lblDescription.Top = 0;
            lblDescription.Font = new System.Drawing.Font(lblDescription.Font.Name, 22, FontStyle.Bold);
            lblDescription.TextAlign = ContentAlignment.TopCenter;
            this.pcbInstruction.Refresh();
        }
        /// <summary>
        /// Restores the Tahoma 7 regular font and left alignment that InitializeComponent sets.
        /// </summary>
        public void InstructionSetDefaultFont()
        {
            lblDescription.Font = new System.Drawing.Font("Tahoma", 7, FontStyle.Regular);
            lblDescription.TextAlign = ContentAlignment.TopLeft;
            this.pcbInstruction.Refresh();
        }

        public Color InstructionBackColor
        {
            get
            {
                return this.pnlInstruction.BackColor;
            }
            set
            {
                this.pnlInstruction.BackColor = value;
            }
        }

        public Color InstructionForeColor
        {
            get
            {
                return this.lblDescription.ForeColor;
            }
            set
            {
                this.lblDescription.ForeColor = value;
            }
        }
        #endregion
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkItemForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.mnuMenu = new System.Windows.Forms.MenuItem();
            this.mnuReject = new System.Windows.Forms.MenuItem();
            this.mnuRejectSpacer = new System.Windows.Forms.MenuItem();
            this.mnuPrint = new System.Windows.Forms.MenuItem();
            this.mnuPrintSpacer = new System.Windows.Forms.MenuItem();
            this.mnuClose = new System.Windows.Forms.MenuItem();
            this.mnuBack = new System.Windows.Forms.MenuItem();
            this.mnuDone = new System.Windows.Forms.MenuItem();
            this.pnlInstruction = new System.Windows.Forms.Panel();
            this.lblDescription = new System.Windows.Forms.Label();
            this.pcbInstruction = new System.Windows.Forms.PictureBox();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.headerControl1 = new ZenroLin.Mobile.Controls.HeaderControl();
            this.nextDelayTimer = new System.Windows.Forms.Timer();
            this.pnlInstruction.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.mnuMenu);
            this.mainMenu1.MenuItems.Add(this.mnuDone);
            // 
            // mnuMenu
            // 
            this.mnuMenu.MenuItems.Add(this.mnuReject);
            this.mnuMenu.MenuItems.Add(this.mnuRejectSpacer);
            this.mnuMenu.MenuItems.Add(this.mnuClose);
            this.mnuMenu.MenuItems.Add(this.mnuBack);
            this.mnuMenu.Text = "Menu";
            this.mnuMenu.Click += new System.EventHandler(this.mnuClose_Click);
            // 
            // mnuReject
            // 
            this.mnuReject.Text = "&Reject";
            this.mnuReject.Click += new System.EventHandler(this.mnuReject_Click);
            // 
            // mnuRejectSpacer
            // 
            this.mnuRejectSpacer.Text = "-";
            // 
            // mnuPrint
            // 
            this.mnuPrint.Text = "&Print";
            this.mnuPrint.Click += new System.EventHandler(this.mnuPrint_Click);
            // 
            // mnuPrintSpacer
            // 
            this.mnuPrintSpacer.Text = "-";
            // 
            // mnuClose
            // 
            this.mnuClose.Text = "&Close";
            this.mnuClose.Click += new System.EventHandler(this.mnuClose_Click);
            // 
            // mnuBack
            // 
            this.mnuBack.Text = "&Back";
            this.mnuBack.Click += new System.EventHandler(this.mnuBack_Click);
            // 
            // mnuDone
            // 
            this.mnuDone.Enabled = false;
            this.mnuDone.Text = "Next";
            this.mnuDone.Click += new System.EventHandler(this.mnuDone_Click);
            // 
            // pnlInstruction
            // 
            this.pnlInstruction.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(153)))));
            this.pnlInstruction.Controls.Add(this.lblDescription);
            this.pnlInstruction.Controls.Add(this.pcbInstruction);
            this.pnlInstruction.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlInstruction.Location = new System.Drawing.Point(0, 40);
            this.pnlInstruction.Name = "pnlInstruction";
            this.pnlInstruction.Size = new System.Drawing.Size(240, 43);
            // 
            // lblDescription
            // 
            this.lblDescription.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.lblDescription.ForeColor = System.Drawing.Color.Black;
            this.lblDescription.Location = new System.Drawing.Point(37, 4);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(197, 35);
            // 
            // pcbInstruction
            // 
            this.pcbInstruction.Image = ((System.Drawing.Image)(resources.GetObject("pcbInstruction.Image")));
            this.pcbInstruction.Location = new System.Drawing.Point(5, 8);
            this.pcbInstruction.Name = "pcbInstruction";
            this.pcbInstruction.Size = new System.Drawing.Size(26, 26);
            this.pcbInstruction.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // pnlMain
            // 
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 83);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(240, 185);
            // 
            // headerControl1
            // 
            this.headerControl1.BackColor = System.Drawing.SystemColors.Control;
            this.headerControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerControl1.FilterValue = false;
            this.headerControl1.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.headerControl1.Location = new System.Drawing.Point(0, 0);
            this.headerControl1.Name = "headerControl1";
            this.headerControl1.ShowFilterForIncompleteOnly = false;
            this.headerControl1.Size = new System.Drawing.Size(240, 40);
            this.headerControl1.TabIndex = 2;
            this.headerControl1.TabStop = false;
            this.headerControl1.DoubleClick += new System.EventHandler(this.headerControl1_DoubleClick);
            // 
            // nextDelayTimer
            // 
            this.nextDelayTimer.Enabled = true;
            this.nextDelayTimer.Interval = 1000;
            this.nextDelayTimer.Tick += new System.EventHandler(this.nextDelayTimer_Tick);
            // 
            // WorkItemForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlInstruction);
            this.Controls.Add(this.headerControl1);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "WorkItemForm";
            this.Text = "WorkItemForm";
            this.pnlInstruction.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
