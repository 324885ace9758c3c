/*
 * A text box usable as an IListItem; the explicit Name passes through to the base control, while
 * DbText, HasDbValue and Checked are plain stored flags.
 */
using System;
using System.Windows.Forms;

namespace ZenroLin.Mobile.Controls
{
    public class TextBoxListItem : TextBox, ZenroLin.Mobile.Controls.IListItem
    {
        public Boolean DbText { get; set; }
        public Boolean HasDbValue { get; set; }
        public Boolean Checked { get; set; }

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
    }
}
