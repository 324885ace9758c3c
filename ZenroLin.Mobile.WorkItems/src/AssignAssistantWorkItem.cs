/*
 * Lets the user either accept the assistant already linked to this work item or pick another
 * recovery assistant. BeforeDialog binds the three named form controls and fills the combo.
 * Ticking or clearing the accept box shows or hides the combo and its label. IsValid asks for a
 * selection only when the box is clear, and Save writes the chosen user to WorkItemAssistants only
 * in that case. GetSelectStatement supplies the current assistant's name for display.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.WorkItems 
{    
    [WorkItemType(ZenroLin.Shared.Enums.enumWorkItemTypes.AssignAssistant)]
    public class AssignAssistantWorkItem:DynamicFormWorkItem
    {
        /// <summary>
        /// These three fields are bound by name in BeforeDialog; the handler, IsValid and Save all
        /// assume the form defines all three controls.
        /// </summary>
        private ComboBox cboSelectAssistant;
        private Label lblSelectAssistant_Label;
        private CheckBox chkAcceptAssistant;
        public AssignAssistantWorkItem()
        {
            XmlForm = "ZenroLin.Mobile.WorkItems.AssignAssistant.AssignAssistant.xml";
            TableName = "WorkItemAssistants";
        }

        /// <summary>
        /// Ignores columns and returns the linked assistant's first and last name joined by a
        /// space, found through the WorkItemAssistants rows for PersistanceWorkItemGuid.
        /// </summary>
        protected override string GetSelectStatement(XmlRenderControl rc, string tableName, string[] columns)
        {
            return string.Format("SELECT u.[FirstName] + ' ' + u.[LastName] as Assistant FROM [Users] u INNER JOIN [{0}] wa on u.UserGuid = wa.AssistantUserGuid  AND wa.WorkItemGuid = '{1}'", tableName, PersistanceWorkItemGuid);
        }

        public override void BeforeDialog()
        {
            foreach (Control ctrl in xmlRenderControl.Controls)
            {
                if (ctrl.Name == "SelectAssistant")
                {
                    cboSelectAssistant = (ComboBox)ctrl;
                    cboSelectAssistant.ValueMember = "Value";
                    cboSelectAssistant.DisplayMember = "Text";

                    // Each item keeps the user's guid as text in Value and the full name in Text,
                    // ordered by first name; Save reads Value back.
                    Core.DataAccess.ExecuteObjectArrayList(
                        string.Format("SELECT [UserGuid], [FirstName] + ' ' + [LastName] as DisplayName FROM Users WHERE UserTypeID = {0} ORDER BY [FirstName]", (int)ZenroLin.Shared.Enums.enumUserTypes.RecoveryAssistant)).ForEach(p => cboSelectAssistant.Items.Add(new ComboBoxItem() { Value = p[0].ToString(), Text = p[1].ToString() }));
                }
                else if (ctrl.Name == "SelectAssistant_Label")
                {
                    lblSelectAssistant_Label = (Label)ctrl;
                }
                else if (ctrl.Name == "AcceptAssistant")
                {
                    this.chkAcceptAssistant = (CheckBox)ctrl;
                    // Checked is set before the handler is attached, so this assignment does not
                    // run it and the combo's starting visibility comes from the form.
                    this.chkAcceptAssistant.Checked = true;
                    this.chkAcceptAssistant.CheckStateChanged += new System.EventHandler(this.chkAcceptAssistant_CheckStateChanged);
                }
            }
        }

        private void chkAcceptAssistant_CheckStateChanged(object sender, System.EventArgs e)
        {
            cboSelectAssistant.Visible = lblSelectAssistant_Label.Visible = !chkAcceptAssistant.Checked;
        }

        public override bool IsValid()
        {
            if (!base.IsValid()) return false;

            if (!chkAcceptAssistant.Checked)
            {
                ComboBoxItem cbi = cboSelectAssistant.SelectedItem as ComboBoxItem;
                if (cbi == null)
                {
                    ValidationError = "Please select an Assistant or Accept the allocated Assistant";

                    return false;
                }
            }
            return true;
        }

        public override void Save()
        {
            // When the assistant is accepted nothing is written; otherwise SelectedItem is
            // non-null only because IsValid checked it first.
            if (!chkAcceptAssistant.Checked)
            {
                Core.DataAccess.SaveWorkItemData(this.PersistanceWorkItemGuid, TableName,
                                                       new KeyValuePair<string, object>("AssistantUserGuid",
                                                           ((ComboBoxItem)cboSelectAssistant.SelectedItem).Value));
            }
        }
    }
}
