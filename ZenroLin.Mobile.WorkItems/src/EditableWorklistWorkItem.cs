/*
 * Builds the menu for a worklist step that has no form of its own: GetMenuItems queries the
 * templates available under this step and returns Add entries plus optional Delete and Complete
 * entries. Adding creates steps from the chosen template just after the selected step and reloads
 * the controller. Deleting recursively removes the selected child step after confirmation.
 * Completing finishes this step and moves the controller up a level. DoWork, Save and Delete do
 * nothing, so every change goes through the menu handlers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controller;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;
using System.Data.SqlServerCe;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Mobile.WorkItems
{
    /// <summary>
    /// Worklist container marked for manual completion; child steps are added, deleted and
    /// completed from the menu.
    /// </summary>
    [WorkItemTypeAttribute(enumWorkItemTypes.EditableWorklist, ManualComplete=true)]
    public class EditableWorklistWorkItem : WorkItemBase, IHasMenuItems
    {

        /// <summary>
        /// Both menu flags start true; clearing AddComplete makes GetMenuItems complete the step
        /// automatically once the controller has no children.
        /// </summary>
        public EditableWorklistWorkItem() : base()
        {
            AddDelete = true;
            AddComplete = true;
        }

        /// <summary>
        /// Appended as raw SQL text after " AND ", so it must be a valid condition on the template
        /// query.
        /// </summary>
        public string TemplateFilter { get; set; }

        #region NotImplemented
        protected override void DoWork()
        {
            //no UI, hence do nothing
        }

        public override void Save()
        {
            //no UI, hence do nothing
        }

        public override void Delete()
        {
            //no UI, hence do nothing
        }
        #endregion

        #region IHasMenuItems Members
        public bool AddDelete { get; set; }
        public bool AddComplete { get; set; }

        /// <summary>
        /// Carries the template guid from the menu entry to mnuAddWorkItem_Click, which reads it
        /// back by casting the sender.
        /// </summary>
        public class TemplateMenuItem : MenuItem
        {
            public Guid WorkItemTemplateGuid { get; set; }
        }

        public MenuItem[] GetMenuItems()
        {
            StringBuilder query = new StringBuilder();
            query.Append(QueryHelper.WorkItemTemplatesSelect_FromParentWorkitemGuid);
            if(!String.IsNullOrEmpty(this.TemplateFilter))
                query.Append(" AND " + this.TemplateFilter);
            // The sort clause is added only when the text is not already present, so the menu is
            // ordered by template name without a duplicate ORDER BY.
            if (!query.ToString().Contains("ORDER BY WorkItemTemplates.WorkItemTemplateName"))
                query.Append(" ORDER BY WorkItemTemplates.WorkItemTemplateName");

            List<Object[]> templates = DataAccess.ExecuteObjectArrayList(query.ToString(), new SqlCeParameter("ParentWorkItemGuid", this.WorkItemGuid));

            MenuItem addMenuItem = null;

            // With no templates the menu is empty, and the automatic completion further down is
            // skipped as well.
            if (templates.Count == 0)
                return new MenuItem[0];

            // One template gives a single direct "Add <name>" entry; several templates are placed
            // under an "Add" submenu, one entry each.
            if(templates.Count == 1)
            {
                Object[] template = templates[0];
                addMenuItem = new TemplateMenuItem();
                addMenuItem.Text = string.Format("Add {0}", template[1]);
                ((TemplateMenuItem)addMenuItem).WorkItemTemplateGuid = new Guid(Convert.ToString(template[0]));
                addMenuItem.Click += new EventHandler(mnuAddWorkItem_Click);
            }
            else
            {
                addMenuItem = new MenuItem();
                addMenuItem.Text = "Add";

                foreach (object[] template in templates)
                {
                    TemplateMenuItem template_MenuItem = new TemplateMenuItem();
                    template_MenuItem.Text = Convert.ToString(template[1]);
                    template_MenuItem.WorkItemTemplateGuid = new Guid(Convert.ToString(template[0]));
                    template_MenuItem.Click += new EventHandler(mnuAddWorkItem_Click);
                    addMenuItem.MenuItems.Add(template_MenuItem);
                }
            }

            List<MenuItem> menuItems = new List<MenuItem>();
            menuItems.Add(addMenuItem);

            if (this.AddDelete)
            {
                MenuItem mnuDeleteWorkItem = new MenuItem();
                mnuDeleteWorkItem.Text = "Delete";
                mnuDeleteWorkItem.Click += new EventHandler(mnuDeleteWorkItem_Click);
                menuItems.Add(mnuDeleteWorkItem);
            }

            if (this.AddComplete)
            {
                MenuItem mnuCompleteWorkItem = new MenuItem();
                mnuCompleteWorkItem.Text = "Complete";
                mnuCompleteWorkItem.Click += new EventHandler(mnuCompleteWorkItem_Click);
                menuItems.Add(mnuCompleteWorkItem);
            }
            else
            {
                // With AddComplete off, this step completes itself during menu building whenever
                // WIController.Current.HasChildren is false.
                if (!WIController.Current.HasChildren)
                    this.CompleteWorkItem();
            }

            return menuItems.ToArray();
        }

        /// <summary>
        /// The active alert is stopped before completion, and Up runs last so the controller leaves
        /// the step only after it is marked complete.
        /// </summary>
        private void CompleteWorkItem()
        {
            Alert.StopActiveAlert();
            this.Complete();
            WIController.Current.Up();
        }

        private void mnuCompleteWorkItem_Click(object sender, EventArgs e)
        {
            CompleteWorkItem();
        }

        private void mnuDeleteWorkItem_Click(object sender, EventArgs e)
        {
            if (WIController.Current.CurrentWorkItem != null &&
                            MessageBox.Show("Delete item?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                // The delete is refused when the current step is this container, so only child
                // steps are removed here.
                if (WIController.Current.CurrentWorkItem.WorkItemGuid != this.WorkItemGuid)
                {
                    QueryHelper.DeleteSingleWorkItemRecursive(WIController.Current.CurrentWorkItem.WorkItemGuid);
                    WIController.Current.Reload();
                }
            }
        }

        private void mnuAddWorkItem_Click(object sender, EventArgs e)
        {
            // Only TemplateMenuItem entries are wired to this handler, so the cast holds for every
            // click it receives.
            Guid templateGuid = ((TemplateMenuItem)sender).WorkItemTemplateGuid;

            // Steps from the chosen template are placed right after the selected step: an
            // OrderIndex of 2 gives 3.
            int orderIndex = DataAccess.ExecuteScalarParams<Int32>("SELECT OrderIndex + 1 FROM WorkItems WHERE WorkItemGuid = @WorkItemGuid",
                new SqlCeParameter("WorkItemGuid", WIController.Current.CurrentWorkItemsData.CurrentWorkItemData.WorkItemGuid));

            // The new steps are created with this container's guid as their parent, and
            // ExecuteAndReload then refreshes the controller so they appear in the list.
            WIController.Current.ExecuteAndReload(DataAccess.CreateWorkItemsFromTemplate(templateGuid, false, orderIndex, this.WorkItemGuid));
        }

        #endregion
    }
}
