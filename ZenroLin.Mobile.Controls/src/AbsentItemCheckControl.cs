/*
 * Shows a list of check items with quantity columns and lets the user edit one row at a time
 * through a panel docked at the bottom. Mode decides which edit path the context menu offers. In
 * Absent mode, Remove opens pnlRemove to record an absent quantity and a reason code. In Used
 * mode, Use opens pnlUsed to record a used quantity and a status code. In both modes, Select fills
 * in default values in one step. Each panel opener disables the list, and each OK handler re-reads
 * the selected row, writes to that CheckItem and sets IsDirty; the CheckItem setters then refresh
 * the row's image from the same Mode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls.Xml;

namespace ZenroLin.Mobile.Controls
{
    public partial class AbsentItemCheckControl : UserControl, IDirty, IValidateKeyPress
    {
        /// <summary>
        /// Widths of the columns hidden by HideColumn, keyed by column index, so ShowColumn can
        /// restore them; the dictionary is created on the first hide.
        /// </summary>
        private Dictionary<int, int> hiddenColumnWidths;

        public AbsentItemCheckControl()
        {
            // InitializeComponent leaves all three menu items in the context menu and both panels
            // hidden; the Mode assignment below then trims the menu to match the mode.
            InitializeComponent();
            // An absent item check unless the work item picks another mode; the enum has no 0.
            Mode = enumAbsentItemCheckMode.Absent;
        }

        /// <summary>
        /// Populates the code combo box of the current mode with the lookup items of the given code group.
        /// </summary>
        /// <param name="codeGroupName">Name of the code group; when empty the code combo boxes are hidden.</param>
        public void PopulateFromLookupItems(string codeGroupName)
        {
            if (string.IsNullOrEmpty(codeGroupName))
            {
                cboRemoveCode.Visible = cboUseCode.Visible = false;
                return;
            }
            // Only the combo box of the current mode is filled, so Mode should be set first; a
            // call made before that fills the Absent combo. A combo that is left empty lets its OK
            // handler pass without a reason or status, since the handlers demand a selection only
            // when the combo has items.
            switch (Mode)
            {
                case enumAbsentItemCheckMode.Absent:
                    cboRemoveCode.PopulateFromLookupItems(codeGroupName);
                    break;

                case enumAbsentItemCheckMode.Used:
                    cboUseCode.PopulateFromLookupItems(codeGroupName);
                    break;

                default:
                    cboRemoveCode.Visible = cboUseCode.Visible = false;
                    break;

            }
        }

        public void HideColumn(int index)
        {
            if (hiddenColumnWidths == null)
            {
                hiddenColumnWidths = new Dictionary<int, int>();
            }

            // A second call for an index that is already hidden records the current width, which
            // is then 0, so ShowColumn would restore a width of 0.
            if (hiddenColumnWidths.ContainsKey(index))
            {
                hiddenColumnWidths[index] = lstItems.Columns[index].Width;
            }
            else
            {
                hiddenColumnWidths.Add(index, lstItems.Columns[index].Width);
            }
            lstItems.Columns[index].Width = 0;
        }

        public void ShowColumn(int index)
        {
            // Returns silently for an index that was never hidden. The stored width stays in the
            // dictionary after the column is shown again.
            if (hiddenColumnWidths == null || lstItems.Columns.Count < index || !hiddenColumnWidths.ContainsKey(index))
            {
                return;
            }

            lstItems.Columns[index].Width = hiddenColumnWidths[index];
        }

        TagInfo quantityTagInfo;
        public TagInfo QuantityTagInfo
        {
            get
            {
                return quantityTagInfo;
            }
            set
            {
                // The same TagInfo goes on both quantity boxes, so whichever panel is open carries
                // it.
                quantityTagInfo = value;
                txtQuantityAbsent.Tag = value;
                txtQuantityUsed.Tag = value;
            }
        }

        /// <summary>
        /// Status code that Select assigns in Used mode. CheckItem.Status gives image 2 only for a
        /// status code other than this one.
        /// </summary>
        public string SelectUseStatusCode { get; set; }

        private enumAbsentItemCheckMode mode;
        public enumAbsentItemCheckMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                // EnsureUI runs only on a real change, so assigning the current mode again does
                // nothing.
                if (mode != value)
                {
                    mode = value;
                    EnsureUI();
                }
            }
        }

        private void EnsureUI()
        {
            // Keeps Select in the menu in both modes, swaps Remove and Use, and hides the other
            // mode's panel; a re-added item goes to the end of the menu, and the Contains checks
            // make repeated calls have no further effect. Rows already in the list keep their
            // ImageIndex until one of their CheckItem setters runs, because Status reads Mode only
            // then.
            switch (mode)
            {
                case enumAbsentItemCheckMode.Absent:
                    pnlUsed.Visible = false;
                    if (contextItems.MenuItems.Contains(mnuUsedItem))
                    {
                        contextItems.MenuItems.Remove(mnuUsedItem);
                        
                    }
                    if (!contextItems.MenuItems.Contains(mnuRemoveItem))
                    {
                        contextItems.MenuItems.Add(mnuRemoveItem);
                    }
                    break;

                case enumAbsentItemCheckMode.Used:
                    pnlRemove.Visible = false;
                    if (contextItems.MenuItems.Contains(mnuRemoveItem))
                    {
                        contextItems.MenuItems.Remove(mnuRemoveItem);
                    }
                    if (!contextItems.MenuItems.Contains(mnuUsedItem))
                    {
                        contextItems.MenuItems.Add(mnuUsedItem);
                    }
                    break;

            }
        }

        /// <summary>
        /// Set to true here only by Select and by the two OK handlers; nothing in this control
        /// resets it.
        /// </summary>
        public bool IsDirty { get; set; }

        List<CheckItem> items;
        public List<CheckItem> Items
        {
            get
            {
                return items;
            }
            set
            {
                // Each row gets ParentControl before it is added, since CheckItem.Status reads the
                // parent's Mode. A null list throws in the loop after the list view has already
                // been cleared. The getter returns this same list, so edits made through the
                // panels show up in its CheckItem objects.
                items = value;
                lstItems.Items.Clear();
                foreach (CheckItem nextCheckItem in items)
                {
                    nextCheckItem.ParentControl  = this;
                    lstItems.Items.Add(nextCheckItem);
                }
            }
        }

        private void mnuSelectItem_Click(object sender, EventArgs e)
        {
            CheckItem selectedItem = lstItems.GetSelectedListViewItem<CheckItem>();
            if (selectedItem != null)
            {
                
                // Select applies defaults without opening a panel. The reason is cleared first; in
                // Absent mode a QuantityAbsent of 0 then gives image 1.
                selectedItem.ReasonCode = null;
                switch (mode)
                {
                    case enumAbsentItemCheckMode.Absent:
                        selectedItem.QuantityAbsent = 0;
                        break;

                    case enumAbsentItemCheckMode.Used:
                        // No absent quantity counts as 0: allocated 5 and absent 2 give used 3,
                        // which Status maps to image 1 whatever the status code. A null allocated
                        // quantity makes the used quantity null.
                        selectedItem.QuantityUsed = selectedItem.QuantityAllocated - (selectedItem.QuantityAbsent.HasValue ? selectedItem.QuantityAbsent : 0);
                        selectedItem.StatusCode = SelectUseStatusCode;
                        break;

                }
                IsDirty = true;
            }
            pnlRemove.Visible = false;
            lstItems.Enabled = true;
        }

        private void mnuRemoveItem_Click(object sender, EventArgs e)
        {
            CheckItem selectedItem = lstItems.GetSelectedListViewItem<CheckItem>();
            // The panel is preloaded from the selected row. With no row selected, it opens showing
            // whatever the previous edit left, and OK then only closes it.
            if (selectedItem != null)
            {
                if (!String.IsNullOrEmpty(selectedItem.ReasonCode))
                {
                    cboRemoveCode.SelectByValue(selectedItem.ReasonCode);
                }
                else
                {
                    cboRemoveCode.SelectedIndex = -1;
                }
                if (selectedItem.QuantityAbsent.HasValue)
                {
                    txtQuantityAbsent.Text = selectedItem.QuantityAbsent.ToString();
                }
                else
                {
                    txtQuantityAbsent.Text = string.Empty;
                }
            }
            // The list stays disabled while the panel is open, so the row the OK handler reads
            // back is the one being edited.
            pnlRemove.Visible = true;
            lstItems.Enabled = false;
        }

        private void btnRemoveOK_Click(object sender, EventArgs e)
        {
            // A reason is required only when the combo has items; an empty combo lets OK through
            // with an empty ReasonCode.
            if (cboRemoveCode.SelectedIndex < 0 && cboRemoveCode.Items.Count > 0)
            {
                ZenroLin.Mobile.Core.MessageBox.Show("Please select a reason.");
                return;                
            }

            if(string.IsNullOrEmpty(txtQuantityAbsent.Text))
            {
                ZenroLin.Mobile.Core.MessageBox.Show("Quantity cannot be empty.");                
                return;
            }
            double quantityAbsent = Convert.ToDouble(txtQuantityAbsent.Text);
            if (quantityAbsent < 0)
            {
                ZenroLin.Mobile.Core.MessageBox.Show("Quantity absent may not be smaller than zero.");
                return;
            }
            // Input is validated before the selection is checked. With no row selected, invalid
            // input still raises a message, and valid input just closes the panel.
            CheckItem selectedItem = lstItems.GetSelectedListViewItem<CheckItem>();
            if (selectedItem == null)
            {
                pnlRemove.Visible = false;
                lstItems.Enabled = true;
                return;
            }
            selectedItem.QuantityAbsent = quantityAbsent;
            ZenroLin.Mobile.Core.ComboBoxItem selectedSubItem = cboRemoveCode.SelectedItem as ZenroLin.Mobile.Core.ComboBoxItem;
            // With no combo selection, the reason is stored as an empty string rather than null.
            selectedItem.ReasonCode = selectedSubItem == null ? "" : selectedSubItem.Value;

            IsDirty = true;
            pnlRemove.Visible = false;
            lstItems.Enabled = true;
        }

        private void btnRemoveCancel_Click(object sender, EventArgs e)
        {
            pnlRemove.Visible = false;
            lstItems.Enabled = true;
        }

        private void mnuUsedItem_Click(object sender, EventArgs e)
        {
            CheckItem selectedItem = lstItems.GetSelectedListViewItem<CheckItem>();
            if (selectedItem != null)
            {
                if (!string.IsNullOrEmpty(selectedItem.StatusCode))
                {
                    cboUseCode.SelectByValue(selectedItem.StatusCode);
                }
                else
                {
                    cboUseCode.SelectedIndex = -1;
                }
                if (selectedItem.QuantityUsed.HasValue)
                {
                    txtQuantityUsed.Text = selectedItem.QuantityUsed.ToString();
                }
                else
                {
                    // With no used quantity yet, the box is prefilled with what remains: allocated
                    // 5 and absent 2 give 3. A null QuantityAvailable prints as an empty string.
                    txtQuantityUsed.Text = selectedItem.QuantityAvailable.ToString();
                }
            }
            pnlUsed.Visible = true;
            lstItems.Enabled = false;
        }

        private void btnUsedOk_Click(object sender, EventArgs e)
        {
            // Unlike on the remove panel, an empty box is accepted here and sets QuantityUsed to
            // null; null < 0 is false, so null passes the check below.
            double? quantityUsed = null;
            if (!string.IsNullOrEmpty(txtQuantityUsed.Text))
            {
                quantityUsed = Convert.ToDouble(txtQuantityUsed.Text);
            }
            if (quantityUsed < 0)
            {
                ZenroLin.Mobile.Core.MessageBox.Show("Quantity absent may not be smaller than zero.");
                return;
            }
            if (cboUseCode.SelectedIndex < 0 && cboUseCode.Items.Count > 0)
            {
                ZenroLin.Mobile.Core.MessageBox.Show("Please select a status.");
                return;
            }
            CheckItem selectedItem = lstItems.GetSelectedListViewItem<CheckItem>();
            if (selectedItem == null)
            {
                pnlUsed.Visible = false;
                lstItems.Enabled = true;
                return;
            }

            ZenroLin.Mobile.Core.ComboBoxItem selectedSubItem = cboUseCode.SelectedItem as ZenroLin.Mobile.Core.ComboBoxItem;
            // StatusCode is a plain property with no image refresh, so it is written before
            // QuantityUsed, whose setter then recomputes the image with the new status.
            selectedItem.StatusCode = selectedSubItem == null ? "" : selectedSubItem.Value;

            selectedItem.QuantityUsed = quantityUsed;
            
            IsDirty = true;
            pnlUsed.Visible = false;
            lstItems.Enabled = true;
        }

        private void btnUsedCancel_Click(object sender, EventArgs e)
        {
            pnlUsed.Visible = false;
            lstItems.Enabled = true;
        }

        public bool NonNumberEntered { get; set; }

        public string MappedKey { get; set; }
    }
}
