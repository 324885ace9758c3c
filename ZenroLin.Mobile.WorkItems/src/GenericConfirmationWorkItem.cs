/*
 * Shows a confirmation form that passes validation only when its Bit1 checkbox is ticked. The
 * repeat-confirmation prompt reuses that same check, and saving is left to the self-persisting
 * base class.
 */
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;
using System.Windows.Forms;
using System.Data.SqlServerCe;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.GenericConfirmation)]
    public class GenericConfirmationWorkItem : SelfPersistableDynamicFormWorkItem
    {
        public GenericConfirmationWorkItem() {
            XmlForm = "ZenroLin.Mobile.WorkItems.DynamicForms.GenericConfirmationWorkItem.xml";
        }

        public override bool IsValid()
        {
            var c = xmlRenderControl.Controls.Find("Bit1") as CheckBox;
            // A form without a Bit1 checkbox passes; only an unticked checkbox fails, and its
            // label is put into the error message.
            if (c != null && !c.Checked)
            {
                ValidationError = "Please Confirm by Checking " + c.Text;
                return false;
            }
            return true;
        }

        protected override bool PromptRepeatConfirmation()
        {
            return IsValid();
        }

        public override void Save()
        {
            base.Save();
        }
    }
}
