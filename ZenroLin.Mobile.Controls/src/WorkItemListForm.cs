/*
 * Shows the work item list in workItemsControl1 under a header, with a menu for Synchronise, Back,
 * Reject and Back To Menu and a Next soft key. Initialize subscribes to events on
 * WIController.Current, WorkItemsData and ClientSyncAgent.Current, and CloseForm removes the same
 * handlers before closing. The close paths in the menu handlers and event handlers here go through
 * CloseForm. Handlers that may run off the UI thread marshal through Invoke. The Reject entry is
 * added or removed as the current work item's CanReject and lock state change.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.DecoderService.Types;
using ZenroLin.Mobile.Sync;

namespace ZenroLin.Mobile.Controls
{
    public partial class WorkItemListForm : StyledForm
    {
        public String Header
        {
            get { return headerControl1.Text; }
            set { headerControl1.Text = value; }
        }

        /// <summary>
        /// Hides the base member. Initialize sets it, so the most recently constructed form wins,
        /// and nothing here clears it on close.
        /// </summary>
        public static new WorkItemListForm Current { get; set; }

        public event EventHandler ItemCompleted;
        public event EventHandler ItemRejected;

        private Action closeDelegate;

        public WorkItemListForm(Guid[] showOnlyItems)
        {
            Initialize();
            Current = this;
            WIController.Current.ShowAdHoc = true;

            if (showOnlyItems.Length > 0)
            {
                // Builds an OR filter; two ids a and b give "(WorkItemGuid = 'a' OR WorkItemGuid =
                // 'b')". An empty array skips loading and auto-start entirely.
                string guidFilter = "(WorkItemGuid = '" + string.Join("' OR WorkItemGuid = '", showOnlyItems.Select(g => g.ToString()).ToArray()) + "')";

                workItemsControl1.LoadItems(guidFilter);

                // Starts work at once if configured to always do so, or if configured for a single
                // item and the controller holds exactly one after loading.
                if (AppConfig.AlwaysAutoDoWork || (AppConfig.AutoDoWorkOnSingleWorkItem && WIController.Current.Count == 1))
                {
                    workItemsControl1.DoNextItem();
                }
            }
            // Runs after any loading and DoNextItem so the menu reflects the resulting state.
            workItemsControl1.EnsureMenu();
        }

        public WorkItemListForm()
        {
            Initialize();
            workItemsControl1.EnsureMenu();
        }

        /// <summary>
        /// Every subscription here must be matched by a removal in CloseForm, or the shared
        /// controller keeps calling into a closed form.
        /// </summary>
        private void Initialize()
        {
            Current = this;
            InitializeComponent();

            WIController.Current.CurrentWorkItemChanged += WIController_CurrentWorkItemChanged;
            WIController.Current.DepthChanged += WorkItemListForm_DepthChanged;
            WIController.Current.ItemCompleted += WIController_ItemCompleted;
            WIController.Current.CloseForm += WorkItemListForm_CloseForm;
            WIController.Current.DataChanged += WorkItemListForm_DataChanged;
            WorkItemsData.WorkItemsDataLoaded += WorkItemsData_WorkItemsDataLoaded;
            ClientSyncAgent.Current.BeginReinitialize += Current_BeginReinitialize;

            headerControl1.FilterChanged += headerControl1_FilterChanged;
            // Overrides the designer's true.
            headerControl1.PaintWhenWorking = false;

            this.AutoScroll = false;
        }

        void WorkItemListForm_DataChanged(object sender, EventArgs e)
        {
            // Guards against events arriving after the form or the list control has been disposed.
            if (IsDisposed || workItemsControl1.IsDisposed)
                return;

            workItemsControl1.RefreshList();
        }

        void Current_BeginReinitialize(object sender, System.EventArgs e)
        {
            this.CloseForm(); // because reinit will recall all jobs
        }

        void headerControl1_FilterChanged(object sender, TEventArgs<bool> e)
        {
            // True shows completed items as well.
            workItemsControl1.ShowCompleted = e.Value;
        }

        void WorkItemListForm_CloseForm(object sender, EventArgs e)
        {
            CloseForm();
        }

        private void WorkItemsData_WorkItemsDataLoaded(object sender, WorkItemsDataLoadedEventArgs e)
        {
            try
            {
                if (IsDisposed)
                {
                    return;
                }

                // Closes when the root list has nothing to show. Exceptions go to
                // ExceptionHandling instead of propagating into whatever raised the load event.
                if (e.IsRootWorkListEmpty)
                {
                    CloseForm();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        private void WIController_CurrentWorkItemChanged(object sender, EventArgs e)
        {
            CheckReject();
        }

        void WorkItemListForm_DepthChanged(object sender, EventArgs e)
        {
            CheckReject();
        }

        /// <summary>
        /// Both controller events land here. The menu belongs to the UI thread, so calls from other
        /// threads are marshalled.
        /// </summary>
        private void CheckReject()
        {
            if (IsDisposed)
                return;

            if(InvokeRequired)
            {
                Invoke(new Action(CheckRejectInternal));
                return;
            }

            CheckRejectInternal();
        }


        /// <summary>
        /// With a current item that can be rejected, is not locked and has no Reject entry, Reject
        /// is added. It is appended, so it lands after Back To Menu and any added items, not in its
        /// designer position. If the item cannot be rejected or is locked, an existing Reject entry
        /// is removed. A null current item leaves the menu as it is.
        /// </summary>
        private void CheckRejectInternal()
        {
            WorkItemData currentItem = WIController.Current.CurrentWorkItemsData.CurrentWorkItemData;

            if (currentItem != null)
            {
                int indexOfReject = btnMenu.MenuItems.IndexOf(btnReject);

                if (currentItem.CanReject && indexOfReject == -1 && currentItem.NotLocked())
                {
                    btnMenu.MenuItems.Add(btnReject);
                }
                else if (!currentItem.CanReject || currentItem.IsLocked())
                {
                    if (indexOfReject != -1)
                        btnMenu.MenuItems.RemoveAt(indexOfReject);
                }
            }
        }

        /// <summary>
        /// Relays with the controller's sender, not this form.
        /// </summary>
        void WIController_ItemCompleted(object sender, EventArgs e)
        {
            if (ItemCompleted != null)
            {
                ItemCompleted(sender, e);
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // Disabled to ignore repeat taps. It is re-enabled only when the form stays open.
            btnBack.Enabled = false;
            Alert.StopActiveAlert();

            // False from Back means there is no level left to return to, so the form closes.
            if (!workItemsControl1.Back())
            {
                CloseForm();
            }
            else
            {
                btnBack.Enabled = true;
            }
        }

        private void btnReject_Click(object sender, EventArgs e)
        {
            btnReject.Enabled = false;

            Alert.StopActiveAlert();

            // Reject(true) returns whether the rejection went ahead. On false, only the button is
            // re-enabled.
            if (WIController.Current.Reject(true))
            {
                if (ItemRejected != null)
                {
                    ItemRejected(sender, e);
                }

                // Closes only when reloading yields no items and the parent work item type is not
                // ManualComplete. Otherwise the form stays open for further work.
                if (!workItemsControl1.LoadItems() && !WIController.Current.CurrentWorkItemsData.ParentWIType.ManualComplete)
                {
                    CloseForm();
                }
                else
                    btnReject.Enabled = true;
            }
            else
            {
                btnReject.Enabled = true;
            }
        }

        private void mnuComplete_Click(object sender, EventArgs e)
        {
            mnuComplete.Enabled = false;
            Alert.StopActiveAlert();

            // With no current item, or when DoNextItem reports nothing further, the form closes.
            if (WIController.Current.HasCurrentWorkItem)
            {
                if (!workItemsControl1.DoNextItem())
                {
                    CloseForm();
                }
                else
                {
                    mnuComplete.Enabled = true;
                }
            }
            else
            {
                CloseForm();
            }
        }

        /// <summary>
        /// Reloads the list and closes when there is nothing to show.
        /// </summary>
        public void SetRoot()
        {
            if (!workItemsControl1.LoadItems())
            {
                this.CloseForm();
            }
        }

        private void WorkItemListForm_GotFocus(object sender, EventArgs e)
        {
            try
            {
                // Focus is not moved into the list while the controller is working.
                if (!WIController.Current.Working)
                {
                    workItemsControl1.Focus();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        public void CloseForm()
        {
            if (IsDisposed)
            {
                return;
            }

            //invoke needed if this method is called from a thread other than the UI thread, e.g. the DataService thread
            if(InvokeRequired)
            {
                Invoke((Action) ( () => CloseForm()));
                return;
            }

            // Handlers are removed before Close so no controller or sync event reaches the form
            // while it closes.
            WIController.Current.CurrentWorkItemChanged -= WIController_CurrentWorkItemChanged;
            WIController.Current.DepthChanged -= WorkItemListForm_DepthChanged;
            WIController.Current.ItemCompleted -= WIController_ItemCompleted;
            WIController.Current.CloseForm -= WorkItemListForm_CloseForm;
            WIController.Current.DataChanged -= WorkItemListForm_DataChanged;
            WorkItemsData.WorkItemsDataLoaded -= WorkItemsData_WorkItemsDataLoaded;
            ClientSyncAgent.Current.BeginReinitialize -= Current_BeginReinitialize;

            if (IsDisposed)
                return;

            Close();
        }

        /// <summary>
        /// Holds only the last batch added as removable; ResetMenu removes just these.
        /// </summary>
        private MenuItem[] addedMenuItems;

        public void AddMenuItems(MenuItem[] items)
        {
            AddMenuItems(items, true);
        }

        /// <summary>
        /// A removable batch first removes the previous removable batch. Non-removable items are
        /// appended and are never removed by ResetMenu. Adding A,B and then C leaves only C; adding
        /// X as non-removable afterwards keeps both X and C.
        /// </summary>
        public void AddMenuItems(MenuItem[] items, bool removeable)
        {
            if (removeable)
            {
                ResetMenu();
                addedMenuItems = items;
            }

            this.btnMenu.MenuItems.AddRange(items);
        }

        public void ResetMenu()
        {
            if (addedMenuItems != null)
            {
                foreach (MenuItem item in addedMenuItems)
                {
                    this.btnMenu.MenuItems.Remove(item);
                }

                addedMenuItems = null;
            }
        }

        private void mnuBackToMain_Click(object sender, EventArgs e)
        {
            // Left disabled, since the form closes right after.
            mnuBackToMain.Enabled = false;
            WIController.Current.SetRoot();
            CloseForm();
        }

        private void mnuSync_Click(object sender, EventArgs e)
        {
            try
            {
                // Starts sync through the main form held by the LoginForm singleton. The header
                // background is then set from whether a sync is still running.
                SingletonStyledForm<LoginForm>.Instance.mainForm.Sync();
                headerControl1.SetWiBackground(!ClientSyncAgent.IsSyncing);
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        #region Designer Code



        // Required designer variable.
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.btnMenu = new System.Windows.Forms.MenuItem();
            this.btnBack = new System.Windows.Forms.MenuItem();
            this.btnReject = new System.Windows.Forms.MenuItem();
            this.mnuBackToMain = new System.Windows.Forms.MenuItem();
            this.mnuComplete = new System.Windows.Forms.MenuItem();
            this.workItemsControl1 = new ZenroLin.Mobile.Controls.WorkItemsControl();
            this.headerControl1 = new ZenroLin.Mobile.Controls.HeaderControl();
            this.mnuSync = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.btnMenu);
            this.mainMenu1.MenuItems.Add(this.mnuComplete);
            // 
            // btnMenu
            // 
            this.btnMenu.MenuItems.Add(this.mnuSync);
            this.btnMenu.MenuItems.Add(this.btnBack);
            this.btnMenu.MenuItems.Add(this.btnReject);
            this.btnMenu.MenuItems.Add(this.mnuBackToMain);
            this.btnMenu.Text = "Menu";
            // 
            // btnBack
            // 
            this.btnBack.Text = "Back";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnReject
            // 
            this.btnReject.Text = "Reject";
            this.btnReject.Click += new System.EventHandler(this.btnReject_Click);
            // 
            // mnuBackToMain
            // 
            this.mnuBackToMain.Text = "Back To Menu";
            this.mnuBackToMain.Click += new System.EventHandler(this.mnuBackToMain_Click);
            // 
            // mnuComplete
            // 
            this.mnuComplete.Text = "Next";
            this.mnuComplete.Click += new System.EventHandler(this.mnuComplete_Click);
            // 
            // workItemsControl1
            // 
            this.workItemsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.workItemsControl1.Location = new System.Drawing.Point(0, 40);
            this.workItemsControl1.Name = "workItemsControl1";
            this.workItemsControl1.Size = new System.Drawing.Size(240, 228);
            this.workItemsControl1.TabIndex = 0;
            // 
            // headerControl1
            // 
            this.headerControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerControl1.FilterValue = false;
            this.headerControl1.Location = new System.Drawing.Point(0, 0);
            this.headerControl1.Name = "headerControl1";
            this.headerControl1.PaintWhenWorking = true;
            this.headerControl1.ShowFilterForIncompleteOnly = true;
            this.headerControl1.Size = new System.Drawing.Size(240, 40);
            this.headerControl1.TabIndex = 1;
            this.headerControl1.TabStop = false;
            this.headerControl1.Text = null;
            // 
            // mnuSync
            // 
            this.mnuSync.Text = "Synchronise";
            this.mnuSync.Click += new System.EventHandler(this.mnuSync_Click);
            // 
            // WorkItemListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.workItemsControl1);
            this.Controls.Add(this.headerControl1);
            this.Menu = this.mainMenu1;
            this.Name = "WorkItemListForm";
            this.Text = "Work List";
            this.GotFocus += new System.EventHandler(this.WorkItemListForm_GotFocus);
            this.ResumeLayout(false);
		}
        private MainMenu mainMenu1;
        private MenuItem btnBack;
        private MenuItem mnuComplete;
        private WorkItemsControl workItemsControl1;
        private MenuItem btnReject;
        private MenuItem btnMenu;
        private HeaderControl headerControl1;
        private MenuItem mnuBackToMain;
        private MenuItem mnuSync;
        #endregion
    }
}
