using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// The work list: one WorkItemsControlItem per work item of the controller's current level,
    /// in the controller's order, with the controller's current item selected. Automatic items are
    /// run by the controller and are not listed. A tap selects an item; with
    /// WorkItemListSingleClick it also runs it, otherwise a second tap on the selected item does.
    /// When a work item has asked for a logout (LogoutWorkItem sets LoggingOut), the list closes
    /// and the main menu logs out once the list is gone.
    /// </summary>
    public class WorkItemsControl : ZenroLin.Mobile.Controls.ParentDrawnList
    {
        /// <summary>
        /// Set while the list is being built, so a reload raised by the controller during the build
        /// (automatic items run while the rows are read) does not build it again inside.
        /// </summary>
        private bool loading;

        /// <summary>
        /// Set while a tapped item runs. The list then repairs the selection that the tap sets
        /// afterwards, because the rows have been rebuilt under it.
        /// </summary>
        private bool restoreSelection;
        private bool depthChanged;

        private bool logoutPending;
        private Guid? menuParentWorkItemGuid;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkItemsControl"/> class.
        /// </summary>
        public WorkItemsControl()
        {
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ItemHeight = Convert.ToInt32(Convert.ToDouble(StyleConfig.WorkListItemHeight) * ZenroLin.Mobile.Style.ExtensionMethods.GetYScaleFactor(this));
            this.ItemColor = StyleManager.WorkItemUnSelectedColor;
            this.ItemSelectedColor = StyleManager.WorkItemSelectedColor;

            this.SelectedIndexChanged += new EventHandler(this.WorkItemsControl_SelectedIndexChanged);
            WIController.Current.DepthChanged += new EventHandler(this.Current_DepthChanged);
        }

        /// <summary>
        /// Whether completed, rejected and closed items are listed too. Setting it reloads the
        /// controller, which refreshes the list.
        /// </summary>
        public bool ShowCompleted
        {
            get { return WIController.Current.ShowCompleted; }
            set { WIController.Current.ShowCompleted = value; }
        }

        /// <summary>
        /// Shows only the work items that match the filter, a condition on WorkItems, from the
        /// root.
        /// </summary>
        public void LoadItems(string filter)
        {
            WIController.Current.Reload(filter, true, null, Guid.Empty);
            this.LoadItems();
        }

        /// <summary>
        /// Builds the list from the controller's current level. Returns false when there is
        /// nothing left to show (or a logout is under way), so the list can close.
        /// </summary>
        public bool LoadItems()
        {
            if (this.loading || this.IsDisposed)
            {
                return this.Items != null && this.Items.Count > 0;
            }

            this.loading = true;
            try
            {
                List<object[]> rows = WIController.Current.GetWIData() ?? new List<object[]>();

                // An empty root closes the list while the rows are read.
                if (this.IsDisposed)
                {
                    return false;
                }

                this.Items.Clear();
                foreach (object[] row in rows)
                {
                    // Automatic items are run by the controller; the user never works them.
                    if (CoreConvert.ChangeType<bool>(row[4]))
                    {
                        continue;
                    }

                    WorkItemsControlItem wic = new WorkItemsControlItem();
                    wic.LoadFromObjectArr(row);
                    wic.Tag = row;
                    wic.Click += new EventHandler(this.wic_Click);
                    wic.RejectClick += new EventHandler(this.wic_RejectClick);
                    this.Items.Add(wic);
                }

                // The scroll range and the drawing buffer follow the number of rows.
                this.OnResize(EventArgs.Empty);
                this.SelectCurrent();

                if (this.menuParentWorkItemGuid != WIController.Current.ParentWorkItemGuid)
                {
                    this.EnsureMenu();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
            finally
            {
                this.loading = false;
            }

            if (this.IsDisposed)
            {
                return false;
            }

            this.Refresh();

            if (this.LogoutRequested())
            {
                return false;
            }

            return this.Items.Count > 0;
        }

        /// <summary>
        /// Rebuilds the rows after the controller's data changed; may be called from any thread.
        /// </summary>
        public void RefreshList()
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                this.Invoke(new Action(this.RefreshList));
                return;
            }

            this.LoadItems();
        }

        /// <summary>
        /// Runs the current work item and those that follow it, as far as the controller goes, then
        /// shows the list again. Returns false when the list should close: nothing is left at this
        /// level, or a logout was asked for.
        /// </summary>
        public bool DoNextItem()
        {
            try
            {
                Alert.StopActiveAlert();
                WIController.Current.Work();
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }

            if (this.IsDisposed)
            {
                return false;
            }

            return this.LoadItems() || (!this.LogoutRequested() && WIController.Current.CurrentWorkItemsData.ParentWIType.ManualComplete);
        }

        /// <summary>
        /// Goes one level up. Returns false at the root, where the list should close.
        /// </summary>
        public bool Back()
        {
            if (WIController.Current.Level == 0)
            {
                return false;
            }

            WIController.Current.Up();
            return this.LoadItems() || WIController.Current.CurrentWorkItemsData.ParentWIType.ManualComplete;
        }

        /// <summary>
        /// Puts the menu entries of the parent work item of this level (Add, Delete, Complete of an
        /// editable work list) on the list's menu, in place of the previous level's.
        /// </summary>
        public void EnsureMenu()
        {
            WorkItemListForm form = this.FindForm() as WorkItemListForm;
            if (form == null)
            {
                return;
            }

            try
            {
                this.menuParentWorkItemGuid = WIController.Current.ParentWorkItemGuid;
                IHasMenuItems parent = WIController.Current.ParentWorkItem as IHasMenuItems;
                if (parent != null)
                {
                    form.AddMenuItems(parent.GetMenuItems());
                }
                else
                {
                    form.ResetMenu();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Selects the row of the controller's current work item.
        /// </summary>
        private void SelectCurrent()
        {
            WorkItemData current = WIController.Current.CurrentWorkItemsData.CurrentWorkItemData;
            int index = current == null ? -1 : this.Items.FindIndex(p => ((WorkItemsControlItem)p).WorkItemGuid == current.WorkItemGuid);
            if (index >= 0)
            {
                this.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Makes the work item the controller's current one.
        /// </summary>
        private void SelectWorkItem(Guid workItemGuid)
        {
            WorkItemsData data = WIController.Current.CurrentWorkItemsData;
            int index = data.WorkItems.FindIndex(p => p.WorkItemGuid == workItemGuid);
            if (index >= 0 && index != WIController.Current.CurrentWorkItemDataIndex)
            {
                data.SetCurrentWorkItemDataIndex(index, 0);
            }
        }

        private void WorkItemsControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.restoreSelection)
            {
                // The tap that ran an item selects its old row number afterwards; the selection
                // goes back to the controller's current item instead.
                this.restoreSelection = false;
                this.SelectCurrent();
                return;
            }

            if (this.SelectedIndex >= 0 && this.SelectedIndex < this.Items.Count && !WIController.Current.Working)
            {
                this.SelectWorkItem(((WorkItemsControlItem)this.Items[this.SelectedIndex]).WorkItemGuid);
            }
        }

        private void Current_DepthChanged(object sender, EventArgs e)
        {
            this.depthChanged = true;
        }

        private void wic_Click(object sender, EventArgs e)
        {
            try
            {
                WorkItemsControlItem wic = (WorkItemsControlItem)sender;
                WorkItemData current = WIController.Current.CurrentWorkItemsData.CurrentWorkItemData;
                bool wasSelected = current != null && current.WorkItemGuid == wic.WorkItemGuid;

                this.SelectWorkItem(wic.WorkItemGuid);

                if (AppConfig.WorkItemListSingleClick || wasSelected)
                {
                    this.depthChanged = false;
                    this.DoItem();
                    // When the level changed, the list does not select the tapped row afterwards,
                    // so there is nothing to repair.
                    this.restoreSelection = !this.depthChanged && !this.IsDisposed;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        private void wic_RejectClick(object sender, EventArgs e)
        {
            try
            {
                Alert.StopActiveAlert();
                this.SelectWorkItem(((WorkItemsControlItem)sender).WorkItemGuid);

                if (WIController.Current.Reject(true))
                {
                    if (!this.LoadItems() && !WIController.Current.CurrentWorkItemsData.ParentWIType.ManualComplete)
                    {
                        this.CloseOwnerForm();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        private void DoItem()
        {
            if (!WIController.Current.HasCurrentWorkItem || !this.DoNextItem())
            {
                this.CloseOwnerForm();
            }
        }

        private void CloseOwnerForm()
        {
            WorkItemListForm form = this.FindForm() as WorkItemListForm;
            if (form != null)
            {
                form.CloseForm();
            }
        }

        /// <summary>
        /// True once a completed LogoutWorkItem has set LoggingOut. The logout itself is left to
        /// the main menu and posted for when the list has closed, since the main menu shows the
        /// list and goes on with it after it closes.
        /// </summary>
        private bool LogoutRequested()
        {
            if (!WIController.Current.LoggingOut)
            {
                return false;
            }

            if (!this.logoutPending)
            {
                this.logoutPending = true;

                StyledForm mainMenu = StyledForm.GetStaticReference(typeof(MainMenuForm));
                Form form = this.FindForm();
                if (mainMenu != null && form != null)
                {
                    form.Closed += (s, e) => mainMenu.BeginInvoke(new Action(MainMenuForm.LogOut));
                }
                else
                {
                    MainMenuForm.LogOut();
                }
            }

            return true;
        }

        /// <summary>
        /// Down and Up move the selection (see ParentDrawnList); Enter and Right run the selected
        /// item.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Enter)
            {
                this.DoItem();
            }

            base.OnKeyDown(e);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                WIController.Current.DepthChanged -= new EventHandler(this.Current_DepthChanged);
            }
            catch { }

            base.Dispose(disposing);
        }
    }
}
