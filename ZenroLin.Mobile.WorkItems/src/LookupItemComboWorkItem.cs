/*
 * Shows a form holding one lookup combo that is configured at run time. The form XML is loaded
 * once, then the attributes of the first Form/Control node are overwritten from the GroupName,
 * Title, LookupTable, ValueField and DisplayField properties, and the changed document is cached.
 * The group defaults to YesNos, and the work item persists its own values to WorkItemValues.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.LookupItemCombo)]
    public class LookupItemComboWorkItem : DynamicFormWorkItem
    {
        protected XmlDocument xmlDoc;
        public string GroupName { get; set; }
        public string LookupTable { get; set; }
        public string ValueField { get; set; }
        public string DisplayField { get; set; }
        public string Title { get; set; }

        public LookupItemComboWorkItem()
        {
            XmlForm = "ZenroLin.Mobile.WorkItems.DynamicForms.LookupItemComboWorkItem.xml";
            TableName = "WorkItemValues";
            GroupName = "YesNos";
            this.SelfPersist = true;
        }

        protected override XmlDocument GetXMLDocument()
        {
            // Because the document is cached, property changes made after the first call don't
            // reach the form.
            if (xmlDoc == null)
            {
                try
                {
                    xmlDoc = base.GetXMLDocument();
                    var node = xmlDoc.SelectSingleNode("/Form/Control");
                    // GroupName is written only if the attribute already exists; the other four
                    // are written only when set and expect the attribute to be in the XML.
                    if (node.Attributes["GroupName"] != null)
                        node.Attributes["GroupName"].Value = GroupName;
                    if (!string.IsNullOrEmpty(Title))
                        node.Attributes["Title"].Value = Title;
                    if (!string.IsNullOrEmpty(LookupTable))
                        node.Attributes["LookupTable"].Value = LookupTable;
                    if (!string.IsNullOrEmpty(ValueField))
                        node.Attributes["ValueField"].Value = ValueField;
                    if (!string.IsNullOrEmpty(DisplayField))
                        node.Attributes["DisplayField"].Value = DisplayField;
                }
                catch (Exception ex)
                {
                    // The failure is reported with the group name. If the base load had already
                    // succeeded, the partly edited document stays cached; only a null xmlDoc is
                    // retried on the next call.
                    ExceptionHandling.HandleException(new Exception("Error in 'LookupItemComboWorkItem.GetXMLDocument' for group : "
                        + GroupName, ex));
                }
            }

            return xmlDoc;

        }
    }
}
