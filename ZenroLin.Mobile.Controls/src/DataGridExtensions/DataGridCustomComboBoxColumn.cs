/*
 * Maps a stored lookup value to and from a hosted drop-down list. The combo's items are searched
 * by value to select an item, to read the chosen value back, and to turn a cell's value into an
 * item's display text. ItemValue is the one place that pulls a value out of an item, so bound rows
 * and ComboBoxItems behave the same on all three paths.
 */
namespace ZenroLin.Mobile.DataGridExtensions
{
    using System;
    using System.Data;
    using System.Windows.Forms;

    using ZenroLin.Mobile.Core;

    /// <summary>
    /// A column whose cells hold the value of a lookup and show its text; a ComboBox picks the
    /// value. The combo is filled by its caller, bound to a table or with ComboBoxItems.
    /// </summary>
    public class DataGridCustomComboBoxColumn : DataGridCustomColumnBase
    {
        protected override Control CreateHostedControl()
        {
            ComboBox comboBox = new ComboBox();
            // DropDownList limits entry to the listed items, so SelectedIndex is either -1 or a
            // real item.
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            return comboBox;
        }

        private ComboBox ComboBox
        {
            get { return (ComboBox)this.HostedControl; }
        }

        private object ItemValue(object item)
        {
            if (item is DataRowView && !string.IsNullOrEmpty(this.ComboBox.ValueMember))
            {
                return ((DataRowView)item)[this.ComboBox.ValueMember];
            }

            if (item is ComboBoxItem)
            {
                return ((ComboBoxItem)item).Value;
            }

            return item;
        }

        private int IndexOfValue(object value)
        {
            for (int i = 0; i < this.ComboBox.Items.Count; i++)
            {
                // Values are compared as strings, so an int 5 in the cell matches the string "5"
                // in an item; the first match wins when values repeat.
                if (Convert.ToString(this.ItemValue(this.ComboBox.Items[i])) == Convert.ToString(value))
                {
                    return i;
                }
            }

            return -1;
        }

        protected override object GetHostedControlValue()
        {
            if (this.ComboBox.SelectedIndex < 0)
            {
                return DBNull.Value;
            }

            return this.ItemValue(this.ComboBox.SelectedItem);
        }

        protected override void SetHostedControlValue(object value)
        {
            this.ComboBox.SelectedIndex = IsNull(value) ? -1 : this.IndexOfValue(value);
        }

        protected override string GetCellText(object value)
        {
            if (IsNull(value))
            {
                return this.NullText;
            }

            int index = this.IndexOfValue(value);
            // A value not found in the list shows as its own string rather than blank.
            return index < 0 ? Convert.ToString(value) : this.ComboBox.GetItemText(this.ComboBox.Items[index]);
        }
    }
}
