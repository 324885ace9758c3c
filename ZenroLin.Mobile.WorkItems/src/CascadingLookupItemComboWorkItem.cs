/*
 * Drives a two-combo form in which picking a group in Varchar2 refills the Varchar1 list with that
 * group's lookup items, and the chosen item's Value becomes the saved Data. GetXMLDocument builds
 * and caches the form XML with the configured group and titles. BeforeDialog then finds both
 * combos, wires the group change handler and fills the list once. Save copies the selection into
 * Data before calling the base save.
 */
using System;
using ZenroLin.Mobile.Core;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;
using System.Xml;

namespace ZenroLin.Mobile.WorkItems
{
    /// <summary>
    /// Work item for the CascadingLookupItemCombo type: the value list in Varchar1 is filtered by the group
    /// picked in Varchar2, and the picked value is stored as Data.
    /// </summary>
    [WorkItemTypeAttribute(enumWorkItemTypes.CascadingLookupItemCombo)]
    public class CascadingLookupItemComboWorkItem : DynamicFormWorkItem
    {
        // Created a constructor to assign values to the properties
        public CascadingLookupItemComboWorkItem()
        {
            // Sets the embedded form definition, the target table and the self-persist flag.
            // GetXMLDocument later edits the Varchar2 and Varchar1 controls of that form.
            this.XmlForm = "ZenroLin.Mobile.WorkItems.DynamicForms.CascadingLookupItemComboWorkItem.xml";
            this.TableName = "WorkItemValues";
            this.SelfPersist = true;
        }
        public string GroupName { get; set; }
        public string GroupTitle { get; set; }
        public string Title { get; set; }
        // Reading the ComboBox controls 'Varchar2' and 'Varchar1' and attaching a SelectedIndexChanged event handler with 'Varchar2' control
        protected XmlDocument xmlDoc;
        /// <summary>
        /// Group selector (Varchar2) and dependent value list (Varchar1), both found by name in
        /// BeforeDialog. They stay null until then, so DoGroupIndexChanged and Save rely on
        /// BeforeDialog having run.
        /// </summary>
        protected ComboBox cboGroupNames;
        protected ComboBox cboLookupItem;

        public override void BeforeDialog()
        {
            try
            {
                base.BeforeDialog();
                this.cboGroupNames = this.xmlRenderControl.Controls.Find("Varchar2") as ComboBox;
                this.cboLookupItem = this.xmlRenderControl.Controls.Find("Varchar1") as ComboBox;

                // The handler is attached before the initial fill. The explicit call below then
                // populates the list for whatever group is already selected, since no change event
                // fires for it.
                this.cboGroupNames.SelectedIndexChanged += new EventHandler(groupCbo_SelectedIndexChanged);

                DoGroupIndexChanged();
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        private void groupCbo_SelectedIndexChanged(object sender, EventArgs e)
        {
            DoGroupIndexChanged();
        }
        // Fetching the lookupitems linked to the selected GroupName
        protected void DoGroupIndexChanged()
        {
            try
            {
                // The list is cleared first, so with no group selected (index -1) it stays empty
                // rather than keeping the previous group's items.
                cboLookupItem.Items.Clear();
                if (cboGroupNames.SelectedIndex != -1)
                    cboLookupItem.PopulateFromLookupItems(((ComboBoxItem)cboGroupNames.SelectedItem).Value);
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }
        public override void Save()
        {
            try
            {
                // With nothing picked, the exception goes to ExceptionHandling and Data is left
                // unchanged. base.Save below still runs because it sits outside the try.
                if (cboLookupItem.SelectedIndex == -1 || cboLookupItem.SelectedItem == null)
                    throw new Exception("Error in 'CascadingLookupItemComboWorkItem' cboLookupItem.SelectedIndex == -1, WorkItemGuid : " + this.WorkItemGuid);
                this.Data = ((ComboBoxItem)cboLookupItem.SelectedItem).Value;
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
            base.Save();
        }

        // Creating the xml document based on the values assigned to GroupName, Title & GroupTitle columns
        protected override XmlDocument GetXMLDocument()
        {
            if (xmlDoc == null)
            {
                try
                {
                    xmlDoc = base.GetXMLDocument();

                    XmlNode groupNode = xmlDoc.SelectSingleNode("/Form/Control[@Name='Varchar2']");
                    // GroupName is always written, even when null or empty. The two titles replace
                    // the XML defaults only when they are set.
                    groupNode.Attributes["GroupName"].Value = this.GroupName;
                    if (!String.IsNullOrEmpty(GroupTitle))
                        groupNode.Attributes["Title"].Value = GroupTitle;

                    if (!String.IsNullOrEmpty(Title))
                    {
                        XmlNode lookupItemNode = xmlDoc.SelectSingleNode("/Form/Control[@Name='Varchar1']");
                        lookupItemNode.Attributes["Title"].Value = this.Title;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandling.HandleException(new Exception("Error in 'LookupItemComboWorkItem.GetXMLDocument' for group : " + this.GroupName, ex));
                }
            }
            return xmlDoc;
        }
    }
}
