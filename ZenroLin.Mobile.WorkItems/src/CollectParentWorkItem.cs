/*
 * Acts as a container work item with no form of its own, driven by menu items that add child work
 * items from templates, delete the selected child, or complete the container. GetMenuItems builds
 * those items from the templates linked to this work item and wires their click handlers. The
 * handlers act on the controller's current work item and then reload or navigate. Reject also
 * closes out a linked customer work item found through a naming convention.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controller;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemTypeAttribute(enumWorkItemTypes.CollectParentWorkItem)]
    public class CollectParentWorkItem : WorkItemBase, IHasMenuItems
    {

        public CollectParentWorkItem() : base()
        {
            AddDelete = true;
            AddComplete = true;
        }

        public string TemplateFilter { get; set; }


        /// <summary>
        /// Data for this item is persisted under its parent when it has one, otherwise under its
        /// own guid.
        /// </summary>
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                if (this.ParentWorkItemGuid != Guid.Empty)
                    return this.ParentWorkItemGuid;
                else
                    return this.WorkItemGuid;
            }
        }

        public override bool Reject(bool confirm)
        {
            // The linked-item update runs only when the base reject succeeded; if it returned
            // false nothing else changes.
            bool rejected = base.Reject(confirm);

            //This is a HACK, but its done in SW code anyway
            if (rejected)
            {
                string workitemName = DataAccess.ExecuteScalar<String>("SELECT WorkItemName FROM WorkItems WHERE ParentWorkItemGuid = '{0}' AND WorkItemTypeID = 41", this.WorkItemGuid);
                // Pairs are found by name: a type 41 child named with a _c suffix points to the
                // work item named with _c removed and _d added, so Visit12_c leads to Visit12_d.
                // The parent of that _d item is the customer work item. A null name, meaning no
                // matching row, skips the update.
                if (workitemName != null && workitemName.EndsWith("_c"))
                {
                    Guid customerWorkItemGuid = DataAccess.ExecuteScalarParams<Guid>("SELECT ParentWorkItemGuid FROM WorkItems WHERE WorkItemName = @WorkItemName",
                        new SqlCeParameter("WorkItemName", workitemName.Replace("_c", "") + "_d"));
                    List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();
                    // The reject reason becomes the customer visit status code. The customer work
                    // item is then marked Completed with the current UTC time.
                    values.Add("CustomerVisitStatusCode".ToKeyValuePair(this.RejectReason));
                    //Update customer visit
                    DataAccess.Update(values, "CustomerVisits", "WorkItemGuid".ToKeyValuePair(customerWorkItemGuid));
                    //Update customer workitem status
                    DataAccess.ExecuteNonQueryParams(QueryHelper.WorkItem_Update_WorkItemStatus_DateCompleted,
                        new SqlCeParameter("WorkItemGuid", customerWorkItemGuid), new SqlCeParameter("DateCompleted", DateTimeUtil.DateTimeUtcNow),
                        new SqlCeParameter("WorkItemStatusID", (int)enumWorkItemStatusses.Completed));
                }
            }
            return rejected;
        }

        #region NotImplemented

        protected override void DoWork()
        {
            //no UI, hence do nothing
        }

        public override void Save()
        {
            //no UI, hence do nothing - this is handled via the GetMenuItems methods
        }

        public override void Delete()
        {
            //no UI, hence do nothing
        }

        #endregion

        #region IHasMenuItems Members
        public bool AddDelete { get; set; }
        public bool AddComplete { get; set; }

        public MenuItem[] GetMenuItems()
        {
            StringBuilder query = new StringBuilder();
            query.Append(QueryHelper.WorkItemTemplatesSelect_FromParentWorkitemGuid);
            // The filter is appended raw as an extra AND condition. AppendLine puts a newline
            // after it, so the ORDER BY added next lands on its own line.
            if (!String.IsNullOrEmpty(this.TemplateFilter))
                query.AppendLine(" AND " + this.TemplateFilter);
            // ORDER BY is added only if neither the base query nor the filter already contains
            // this exact clause.
            if (!query.ToString().Contains("ORDER BY WorkItemTemplates.WorkItemTemplateName"))
                query.Append(" ORDER BY WorkItemTemplates.WorkItemTemplateName");

            List<Object[]> templates = DataAccess.ExecuteObjectArrayList(query.ToString(), new SqlCeParameter("ParentWorkItemGuid", this.WorkItemGuid));

            MenuItem addMenuItem = null;

            // With no templates the method returns an empty array, so Delete and Complete are not
            // offered either.
            if (templates.Count == 0)
                return new MenuItem[0];

            // Column 0 is the template guid as text and column 1 its display name. One template
            // gives a single clickable "Add <name>" item. Several give an "Add" parent with one
            // clickable child per template, each carrying its guid for mnuAddWorkItem_Click.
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

            // Both flags default to true from the constructor, so the usual menu is Add, Delete,
            // Complete in that order.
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

            return menuItems.ToArray();
        }

        private void mnuCompleteWorkItem_Click(object sender, EventArgs e)
        {
            // The active alert is stopped before completing, and the controller then moves up a
            // level away from this item.
            Alert.StopActiveAlert();
            this.Complete();
            WIController.Current.Up();
        }

        private void mnuDeleteWorkItem_Click(object sender, EventArgs e)
        {
            if (WIController.Current.CurrentWorkItem != null &&
                            MessageBox.Show("Delete item?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                // Deletion targets the controller's current work item, not this container, and
                // removes it recursively before reloading. When the current item is the container
                // itself, a confirmed delete does nothing.
                if (WIController.Current.CurrentWorkItem.WorkItemGuid != this.WorkItemGuid)
                {
                    QueryHelper.DeleteSingleWorkItemRecursive(WIController.Current.CurrentWorkItem.WorkItemGuid);
                    WIController.Current.Reload();
                }
            }
        }

        private void mnuAddWorkItem_Click(object sender, EventArgs e)
        {
            Guid templateGuid = ((TemplateMenuItem)sender).WorkItemTemplateGuid;

            // New items are ordered right after the currently selected work item, so an OrderIndex
            // of 4 gives 5. The created items get this container as parent, and the controller
            // runs the creation and reloads.
            int orderIndex = DataAccess.ExecuteScalarParams<Int32>("SELECT OrderIndex + 1 FROM WorkItems WHERE WorkItemGuid = @WorkItemGuid",
                new SqlCeParameter("WorkItemGuid", WIController.Current.CurrentWorkItemsData.CurrentWorkItemData.WorkItemGuid));

            WIController.Current.ExecuteAndReload(DataAccess.CreateWorkItemsFromTemplate(templateGuid, false, orderIndex, this.WorkItemGuid));
        }

        #endregion
    }
}
