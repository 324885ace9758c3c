/*
 * A checkbox that can serve as an IListItem: the interface's Name and Checked read and write the
 * base CheckBox properties, and DbChecked and HasDbValue are plain stored flags.
 */
using System;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.Controls
{
    public class CheckBoxListItem : CheckBox, ZenroLin.Mobile.Controls.IListItem, IRemoveHandlers
    {
        public Boolean DbChecked { get; set; }
        public Boolean HasDbValue { get; set; }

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

        /// <summary>
        /// Has no body, because this control attaches no handlers of its own that would need
        /// detaching.
        /// </summary>
        public void RemoveHandlers()
        {
        }
    }
}
