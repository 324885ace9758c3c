/*
 * Lists the work item templates from the local SQL CE database, lets the user pick one by tapping
 * or with the arrow keys, and creates work items from the chosen template. LoadItems fills the
 * list from GetData and wires each row's click handlers. currentTemplateItem is shared by
 * highlighting (SetCurrent), key navigation and CreateAndDoItems, and every change of selection
 * un-highlights the old index before highlighting the new one. CreateAndDoItems either opens a
 * list form or runs a single new work item directly, and then closes the hosting form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// Represents the items which are used for the event
    /// </summary>
    public class TemplateItemsControl : ZenroLin.Mobile.Controls.ParentDrawnList
    {
        /// <summary>
        /// Index into Items of the highlighted row. It starts at 0 and LoadItems does not reset it,
        /// so SetCurrent and CreateAndDoItems check it against Items.Count.
        /// </summary>
        public int currentTemplateItem;

        /// <summary>
        /// Most recently added row; cleared at the start of each reload.
        /// </summary>
        private TemplateItemControlItem lastItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateItemsControl"/> class.
        /// </summary>
        public TemplateItemsControl()
        {
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            // The configured height is scaled by the vertical factor, so a height of 40 at scale
            // 1.5 gives rows of 60.
            this.ItemHeight = Convert.ToInt32(Convert.ToDouble(ZenroLin.Mobile.Configuration.StyleConfig.TemplateItemHeight) * ZenroLin.Mobile.Style.ExtensionMethods.GetYScaleFactor(this));
            this.ItemColor = ZenroLin.Mobile.Style.StyleManager.WorkItemTemplateUnSelectedColor;
            this.ItemSelectedColor = ZenroLin.Mobile.Style.StyleManager.WorkItemTemplateSelectedColor;
        }

        /// <summary>
        /// Loads the controls.
        /// </summary>
        public void LoadItems()
        {
            this.lastItem = null;
            // Clearing first keeps repeated calls from adding duplicate rows.
            this.Items.Clear();

            List<object[]> result = GetData();

            // The helper adds row i and returns i unchanged, and then i++ moves on, so this adds
            // one item per result row. An empty result adds none.
            for (int i = 0; i < result.Count; i = this.LoadItems(result, i), i++)
            {
            }

            // The scroll range and the drawing buffer follow the number of rows, as in the work list.
            this.OnResize(EventArgs.Empty);
            // Highlights whichever row currentTemplateItem points at after the reload.
            this.SetCurrent(ZenroLin.Mobile.Style.StyleManager.WorkItemTemplateSelectedColor);
        }

        private int LoadItems(List<object[]> data, int i)
        {
            object[] templateData = data[i];

            TemplateItemControlItem wic = new TemplateItemControlItem();
            wic.LoadFromObjectArr(templateData);

            // The first two columns of the row are kept together as the item's Tag.
            wic.Tag = new object[] { templateData[0], templateData[1] };
            wic.Click += new EventHandler(this.wic_Click);
            wic.DoubleClick += new EventHandler(this.wic_DoubleClick);
            // Row 0 is coloured as selected while loading; SetCurrent afterwards colours the row
            // at currentTemplateItem.
            wic.ForeColor = i == 0 ? ZenroLin.Mobile.Style.StyleManager.WorkItemTemplateSelectedColor : ZenroLin.Mobile.Style.StyleManager.WorkItemTemplateUnSelectedColor;

            this.Items.Add(wic);
            this.lastItem = wic;

            // Returned unchanged so that the loop's own i++ does the advancing.
            return i;
        }

        /// <summary>
        /// Handles the Click event of the wic control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void wic_Click(object sender, EventArgs e)
        {
            // Un-highlights the old row before the index changes, then highlights the clicked row.
            this.SetCurrent(ZenroLin.Mobile.Style.StyleManager.WorkItemTemplateUnSelectedColor);
            TemplateItemControlItem wic = (TemplateItemControlItem)sender;
            this.currentTemplateItem = this.Items.IndexOf(wic);
            this.SetCurrent(ZenroLin.Mobile.Style.StyleManager.WorkItemTemplateSelectedColor);

            // In single-click mode a tap both selects and creates; otherwise it only selects.
            if (ZenroLin.Mobile.Configuration.AppConfig.WorkItemListSingleClick)
            {
                this.CreateAndDoItems();
            }
        }

        /// <summary>
        /// Handles the DoubleClick event of the wic control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void wic_DoubleClick(object sender, EventArgs e)
        {
            // A double click first selects the item through the click handler, then creates from
            // it unless the click handler already did so.
            this.wic_Click(sender, e);

            // In single-click mode the click handler already created the items, so they are
            // created here only when that mode is off.
            if (!ZenroLin.Mobile.Configuration.AppConfig.WorkItemListSingleClick)
            {
                this.CreateAndDoItems();
            }
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <returns></returns>
        private List<object[]> GetData()
        {
            try
            {
                System.Text.StringBuilder sbFilter = new System.Text.StringBuilder();
                // Query text: the base select, then " AND " plus the configured filter if one is
                // set, then an ORDER BY on template name unless base and filter already contain
                // that exact clause.
                sbFilter.Append(ZenroLin.Mobile.Core.QueryHelper.WorkItemTemplatesSelect);

                if (!String.IsNullOrEmpty(ZenroLin.Mobile.Configuration.AppConfig.EventsWorkItemTemplateFilter))
                {
                    sbFilter.Append(" AND ");
                    sbFilter.AppendLine(ZenroLin.Mobile.Configuration.AppConfig.EventsWorkItemTemplateFilter);
                }

                if (!sbFilter.ToString().Contains("ORDER BY WorkItemTemplates.WorkItemTemplateName"))
                {
                    sbFilter.Append(" ORDER BY WorkItemTemplates.WorkItemTemplateName");
                }

                // The current user's type is bound to the UserTypeID parameter.
                return ZenroLin.Mobile.Core.DataAccess.ExecuteObjectArrayList(sbFilter.ToString(), new SqlCeParameter[] { new SqlCeParameter("UserTypeID", ZenroLin.Mobile.Core.GlobalData.CurrentUser.UserTypeID) });
            }
            catch (Exception ex)
            {
                // Errors are reported against the parent form, and an empty list comes back, so
                // LoadItems then shows no rows.
                ZenroLin.Exceptions.ExceptionHandling.HandleExceptionWithOwnerForm(ex, false, this.Parent as Form);
                return new List<object[]>();
            }
        }

        public void CreateAndDoItems()
        {
            // Stops when the index is past the end, which includes an empty list.
            if (this.Items.Count <= this.currentTemplateItem)
            {
                return;
            }

            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            TemplateItemControlItem wic = (TemplateItemControlItem)this.Items[this.currentTemplateItem];
            Guid[] guids = null;

            try
            {
                // The finally block restores the cursor and redraws even if creation throws; the
                // exception still propagates.
                guids = ZenroLin.Mobile.Core.DataAccess.CreateWorkItemsFromTemplate(wic.TemplateGuid, true);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = Cursors.Default;
                this.Refresh();
            }

            // A list form is used for several new items, or for one item that has child work
            // items. For example, one GUID with two children opens the list.
            if (guids.Length > 1 || (guids.Length > 0 && ZenroLin.Mobile.Core.QueryHelper.GetCount("WorkItems", string.Format("ParentWorkItemGuid = '{0}'", guids[0])) > 0))
            {
                var wilistform = new WorkItemListForm(guids);

                // The dialog, titled with the template's display text, opens only when the
                // controller's current collection is not empty.
                if (Controller.WIController.Current.Count != 0)
                {
                    wilistform.Header = wic.Display;
                    wilistform.ShowDialog();
                }
            }
            else if (guids.Length > 0)
            {

                // A single item without children is loaded by its GUID, and the first returned row
                // is mapped by column position into an IWorkItem.
                List<object[]> wiResult = ZenroLin.Mobile.Core.DataAccess.ExecuteObjectArrayList(string.Format(ZenroLin.Mobile.Core.QueryHelper.WorkItemsCurrentSelect, string.Format(" AND WorkItemGuid = '{0}'", guids[0].ToString())));
                object[] objects = wiResult[0];

                IWorkItem wiItem = WorkItemProvider.GetWorkItem(Convert.ToString(objects[11]), Convert.ToInt32(objects[1]), guids[0], Guid.Empty, Convert.ToString(objects[2]), Convert.ToString(objects[3]), Convert.ToBoolean(objects[9]), (ZenroLin.Shared.Enums.enumWorkItemSystemTypes)objects[10], Convert.ToBoolean(objects[8]), (ZenroLin.Shared.Enums.enumWorkItemStatusses)objects[7]);
                DataAccess.SetWorkItemProperties(ref wiItem);
                wiItem.DoWorkItem();
                // Saves and completes only when the user did not cancel the work item.
                if (!wiItem.Cancel)
                {
                    wiItem.Save();
                    wiItem.Complete();
                }
            }

            // Closes the hosting form on every path past the guard, including when no GUIDs came
            // back.
            this.Back();
        }

        /// <summary>
        /// Sets the color of the current.
        /// </summary>
        /// <param name="color">
        /// The color.
        /// </param>
        private void SetCurrent(Color color)
        {
            // With no items, or an index past the end, nothing is recoloured.
            if (this.Items.Count > currentTemplateItem && this.Items.Count > 0)
            {
                TemplateItemControlItem wic = (TemplateItemControlItem)this.Items[this.currentTemplateItem];
                wic.ForeColor = color;
                this.Refresh();
            }
        }

        /// <summary>
        /// Backs thisinstance.
        /// </summary>
        public void Back()
        {
            // Closes the top-level form only when it is a Form.
            System.Windows.Forms.Form f = this.TopLevelControl as Form;

            if (f != null)
            {
                f.Close();
                f = null;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.KeyDown"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="T:System.Windows.Forms.KeyEventArgs"/> that contains the event data.
        /// </param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down)
            {
                this.SetCurrent(ZenroLin.Mobile.Style.StyleManager.WorkItemTemplateUnSelectedColor);
                // Down wraps from the last row to the first; with three rows, index 2 goes to 0.
                if (this.currentTemplateItem >= this.Items.Count - 1)
                {
                    this.currentTemplateItem = 0;
                }
                else
                {
                    this.currentTemplateItem++;
                }

                this.SetCurrent(ZenroLin.Mobile.Style.StyleManager.WorkItemTemplateSelectedColor);
            }
            else if (e.KeyCode == Keys.Up)
            {
                this.SetCurrent(ZenroLin.Mobile.Style.StyleManager.WorkItemTemplateUnSelectedColor);
                // Up wraps from 0 to the last row; with an empty list the index stays as it is.
                if (this.Items.Count > 0)
                {
                    if (this.currentTemplateItem == 0)
                    {
                        this.currentTemplateItem = this.Items.Count - 1;
                    }
                    else
                    {
                        this.currentTemplateItem--;
                    }
                }
                this.SetCurrent(ZenroLin.Mobile.Style.StyleManager.WorkItemTemplateSelectedColor);
            }
            else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Enter)
            {
                // Right and Enter act like choosing the highlighted row.
                this.CreateAndDoItems();
            }

            // The base KeyDown event is raised after this handling.
            base.OnKeyDown(e);
        }
    }
}
