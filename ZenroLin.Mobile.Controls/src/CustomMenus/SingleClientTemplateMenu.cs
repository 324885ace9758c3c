/*
 * Main menu with four entries: create from the configured single-client template, work list,
 * synchronize and messages. AppConfig.MainMenuSingleClick decides whether a click or a
 * double-click performs an entry's action. Selecting an entry recolours the old and new entries
 * and records the choice on ParentMainMenuForm; the create entry then runs DoTemplate, while the
 * others call ParentMainMenuForm.Go. The constructor centres the entries vertically and, when a
 * template is configured, renames two of them after it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls.CustomMenus
{
    public  class SingleClientTemplateMenu : UserControl,IMenuControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlMain;
        private MenuItemControl mnuiMessages;
        private MenuItemControl mnuiSynchronize;
        private MenuItemControl mnuiWorkList;
        private MenuItemControl mnuiCreate;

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
            this.pnlMain = new System.Windows.Forms.Panel();
            this.mnuiMessages = new MenuItemControl();
            this.mnuiSynchronize = new MenuItemControl();
            this.mnuiWorkList = new MenuItemControl();
            this.mnuiCreate = new MenuItemControl();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.mnuiCreate);
            this.pnlMain.Controls.Add(this.mnuiMessages);
            this.pnlMain.Controls.Add(this.mnuiSynchronize);
            this.pnlMain.Controls.Add(this.mnuiWorkList);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(240, 186);
            // 
            // mnuiMessages
            // 
            this.mnuiMessages.Location = new System.Drawing.Point(8, 148);
            this.mnuiMessages.Name = "mnuiMessages";
            this.mnuiMessages.Size = new System.Drawing.Size(240, 45);
            this.mnuiMessages.TabIndex = 19;
            this.mnuiMessages.Text = "Messages";
            this.mnuiMessages.Click += new System.EventHandler(this.mnuiMessages_Click);
            this.mnuiMessages.DoubleClick += new System.EventHandler(this.mnuiMessages_DoubleClick);
            // 
            // mnuiSynchronize
            // 
            this.mnuiSynchronize.Location = new System.Drawing.Point(8, 101);
            this.mnuiSynchronize.Name = "mnuiSynchronize";
            this.mnuiSynchronize.Size = new System.Drawing.Size(240, 45);
            this.mnuiSynchronize.TabIndex = 20;
            this.mnuiSynchronize.Text = "Synchronize";
            this.mnuiSynchronize.Click += new System.EventHandler(this.mnuiSync_Click);
            this.mnuiSynchronize.DoubleClick += new System.EventHandler(this.mnuiSync_DoubleClick);
            // 
            // mnuiWorkList
            // 
            this.mnuiWorkList.Location = new System.Drawing.Point(8, 53);
            this.mnuiWorkList.Name = "mnuiWorkList";
            this.mnuiWorkList.Size = new System.Drawing.Size(240, 45);
            this.mnuiWorkList.TabIndex = 18;
            this.mnuiWorkList.Text = "Work List";
            this.mnuiWorkList.Click += new System.EventHandler(this.mnuiWorkList_Click);
            this.mnuiWorkList.DoubleClick += new System.EventHandler(this.mnuiWorkList_DoubleClick);
            // 
            // mnuiCreate
            // 
            this.mnuiCreate.Location = new System.Drawing.Point(8, 5);
            this.mnuiCreate.Name = "mnuiCreate";
            this.mnuiCreate.Size = new System.Drawing.Size(240, 45);
            this.mnuiCreate.TabIndex = 17;
            this.mnuiCreate.Text = "Create New";
            this.mnuiCreate.Click += new System.EventHandler(this.mnuiLogs_Click);
            this.mnuiCreate.DoubleClick += new System.EventHandler(this.mnuiLogs_DoubleClick);
            // 
            // SingleClientTemplateMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.pnlMain);
            this.Name = "SingleClientTemplateMenu";
            this.Size = new System.Drawing.Size(240, 186);
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Must be set before any entry is clicked, because every handler reads or calls it.
        /// </summary>
        public MainMenuForm ParentMainMenuForm { get; set; }

        public SingleClientTemplateMenu()
        {
            InitializeComponent();
            // Turns on ShowAdHoc on the shared WIController as soon as the menu is built.
            WIController.Current.ShowAdHoc = true;
            this.Dock = System.Windows.Forms.DockStyle.Fill;

            
            MenuItemControl control = (MenuItemControl)this.MenuByItem(Enums.enumMainMenuItem.Templates);
            // Centres four entries in the panel and adds 5; with the designer's panel height 186
            // and entry height 45, (186 - 180) / 2 + 5 = 8.
            int top = Convert.ToInt32((Convert.ToDouble(this.pnlMain.Height) - 4 * control.Height) / 2) + 5;
            // The index jumps: after value 1 it is set to -1, so the loop handles 0 next, then
            // sets 1 and resumes at 2. Entries are stacked in that visiting order, and every value
            // visited must map to an entry in MenuByItem, or the cast yields null and the next
            // line throws.
            for (int i = (int)Enums.enumMainMenuItem.Templates; i <= (int)Enums.enumMainMenuItem.Messages; i++)
            {
                control = (MenuItemControl)this.MenuByItem((Enums.enumMainMenuItem)i);
                control.MenuItem = (Enums.enumMainMenuItem)i;
                control.Width = this.pnlMain.ClientRectangle.Width - 3;
                control.Top = top;
                control.Left = 1;
                control.ForeColor = StyleManager.MainMenuUnSelectedColor;
                top = top + control.Height + 1;
                if (i == 1)
                    i = -1;
                if (i == 0)
                    i = 1;
            }

            string templateName = string.Empty;
            // With an empty GUID the designer texts "Create New" and "Work List" stay.
            if (AppConfig.SingleClientTemplateGuid != Guid.Empty)
            {
                templateName = DataAccess.ExecuteScalar<string>(QueryHelper.WorkItemTemplate_Select_WorkItemTemplateName, AppConfig.SingleClientTemplateGuid);
                mnuiCreate.Text = string.Format("New {0}", templateName);
                mnuiWorkList.Text = string.Format("{0} List", templateName);

            }
            
        }

        /// <summary>
        /// Any other enum value gives null, which SetColorAndMenuItem skips.
        /// </summary>
        private Control MenuByItem(Enums.enumMainMenuItem item)
        {
            switch (item)
            {
                case Enums.enumMainMenuItem.WorkList:
                    return this.mnuiWorkList;

                case Enums.enumMainMenuItem.Sync:
                    return this.mnuiSynchronize;

                case Enums.enumMainMenuItem.Messages:
                    return this.mnuiMessages;

                case Enums.enumMainMenuItem.Templates:
                    return this.mnuiCreate;
            }
            return null;
        }

        

        public void DoTemplate()
        {

            Guid[] workItemGuids = null;
            // The cursor is reset and pending messages are processed even if creation throws; the
            // exception still propagates.
            try
            {
                workItemGuids = DataAccess.CreateWorkItemsFromTemplate(AppConfig.SingleClientTemplateGuid, true);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                Application.DoEvents();
            }


            // Several new work items, or one that has child work items, open a list form, shown
            // only when the controller's Count is non-zero. One childless item is opened directly,
            // and an empty result does nothing.
            if ((workItemGuids.Length > 1) || (workItemGuids.Length > 0 && QueryHelper.GetCount("WorkItems", string.Format("ParentWorkItemGuid = '{0}'", workItemGuids[0])) > 0))
            {
                WorkItemListForm form = new WorkItemListForm(workItemGuids);
                if (WIController.Current.Count != 0)
                    form.ShowDialog();
            }
            else if (workItemGuids.Length > 0)
            {

                // Relies on fixed column positions in the row returned by WorkItemsCurrentSelect;
                // changing that query's column order changes which values reach GetWorkItem.
                var workItems = DataAccess.ExecuteObjectArrayList(string.Format(QueryHelper.WorkItemsCurrentSelect, string.Format(" AND WorkItemGuid = '{0}'", workItemGuids[0])));
                IWorkItem workItem = WorkItemProvider.GetWorkItem(Convert.ToString(workItems[0][11])
                                                                , Convert.ToInt32(workItems[0][1])
                                                                , workItemGuids[0]
                                                                , Guid.Empty
                                                                , Convert.ToString(workItems[0][2])
                                                                , Convert.ToString(workItems[0][3])
                                                                , Convert.ToBoolean(workItems[0][9])
                                                                , (ZenroLin.Shared.Enums.enumWorkItemSystemTypes)workItems[0][10]
                                                                , Convert.ToBoolean(workItems[0][8])
                                                                , (ZenroLin.Shared.Enums.enumWorkItemStatusses)workItems[0][7]);


                DataAccess.SetWorkItemProperties(ref workItem);
                workItem.DoWorkItem();
                // Save and Complete run only when the work item was not cancelled.
                if (!workItem.Cancel)
                {
                    workItem.Save();
                    workItem.Complete();

                }


            }
        }

        private void SetColorAndMenuItem(Enums.enumMainMenuItem item)
        {
            // Reads the previous selection before overwriting it, so the old entry gets the
            // unselected colour first and the new one then gets the selected colour.
            Control control = this.MenuByItem(ParentMainMenuForm.SelectedMenuItem);
            if (control != null)
            {
                control.ForeColor = StyleManager.MainMenuUnSelectedColor;
            }
            ParentMainMenuForm.SelectedMenuItem = item;

            control = this.MenuByItem(ParentMainMenuForm.SelectedMenuItem);
            if (control != null)
            {
                control.ForeColor = StyleManager.MainMenuSelectedColor;
            }

        }


        private void mnuiWorkList_Click(object sender, EventArgs e)
        {
            SetColorAndMenuItem(Enums.enumMainMenuItem.WorkList);
            // With no open work items after login, a flag is set and the controller is reloaded
            // before any navigation.
            if ((ParentMainMenuForm.CountOpenWorkItems == 0) && GlobalData.LoginProcessComplete)
            {
                GlobalData.DoEmptyWorkListWorkItem = true;
                WIController.Current.Reload();
            }
            if (AppConfig.MainMenuSingleClick)
            {
                ParentMainMenuForm.Go();
            }
        }

        /// <summary>
        /// Wired to mnuiCreate; it runs the template directly instead of calling Go.
        /// </summary>
        private void mnuiLogs_Click(object sender, EventArgs e)
        {
            SetColorAndMenuItem(Enums.enumMainMenuItem.Templates);
            if (AppConfig.MainMenuSingleClick)
            {
                DoTemplate();
            }

        }

        private void mnuiSync_Click(object sender, EventArgs e)
        {
            SetColorAndMenuItem(Enums.enumMainMenuItem.Sync);
            if (AppConfig.MainMenuSingleClick)
            {
                ParentMainMenuForm.Go();
            }
        }

        private void mnuiMessages_Click(object sender, EventArgs e)
        {
            SetColorAndMenuItem(Enums.enumMainMenuItem.Messages);

            if (AppConfig.MainMenuSingleClick)
            {
                ParentMainMenuForm.Go();
            }

        }

        /// <summary>
        /// The double-click handlers act only when single-click mode is off, mirroring the click
        /// handlers.
        /// </summary>
        private void mnuiWorkList_DoubleClick(object sender, EventArgs e)
        {
            SetColorAndMenuItem(Enums.enumMainMenuItem.WorkList);
            if (!AppConfig.MainMenuSingleClick)
            {
                ParentMainMenuForm.Go();
            }
        }

        private void mnuiLogs_DoubleClick(object sender, EventArgs e)
        {
            SetColorAndMenuItem(Enums.enumMainMenuItem.Templates);
            if (!AppConfig.MainMenuSingleClick)
            {
                DoTemplate();

            }
        }

        private void mnuiSync_DoubleClick(object sender, EventArgs e)
        {
            SetColorAndMenuItem(Enums.enumMainMenuItem.Sync);
            if (!AppConfig.MainMenuSingleClick)
            {
                ParentMainMenuForm.Go();
            }
        }

        private void mnuiMessages_DoubleClick(object sender, EventArgs e)
        {
            SetColorAndMenuItem(Enums.enumMainMenuItem.Messages);
            if (!AppConfig.MainMenuSingleClick)
            {
                ParentMainMenuForm.Go();
            }
        }

    }
}
