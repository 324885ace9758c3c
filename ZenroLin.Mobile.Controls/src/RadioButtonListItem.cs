using System;
using System.Windows.Forms;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// One option of a RadioButtonList. The list reads the option's value from Name and shows
    /// Text beside the button.
    /// </summary>
    public class RadioButtonListItem : RadioButton, ZenroLin.Mobile.Controls.IListItem
    {
        string IListItem.Name
        {
            get
            {
                return base.Name;
            }

            set
            {
                base.Name = value;
            }
        }

        bool IListItem.Checked
        {
            get
            {
                return base.Checked;
            }

            set
            {
                base.Checked = value;
            }
        }
    }
}
