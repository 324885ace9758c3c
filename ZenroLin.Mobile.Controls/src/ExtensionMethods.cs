/*
 * Extension helpers for list views, tagged controls and autocomplete text boxes: keyed lookup over
 * ListView items, reading a TagInfo kept in Control.Tag, filling an autocomplete box from rows of
 * a data-access query, and selecting its entry by tag or display text.
 */
using System;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls.Xml;

namespace ZenroLin.Mobile.Controls
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Each item is cast to T, so every item in the list must be a T; keys match ignoring case,
        /// the first match wins, and default(T) comes back when none matches.
        /// </summary>
        public static T GetListViewItem<T>(this ListView lv, string key)
            where T : IHasKey
        {
            foreach (T i in lv.Items)
            {
                if (i.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return default(T);
        }
        public static bool HasListViewItem<T>(this ListView lv, string key)
            where T : IHasKey
        {
            foreach (T i in lv.Items)
            {
                if (i.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        public static T GetSelectedListViewItem<T>(this ListView lv)
            where T : ListViewItem
        {
            // Gives the first selected item in list order, or default(T) when nothing is selected.
            foreach (T i in lv.Items)
            {
                if (i.Selected == true)
                {
                    return i;
                }
            }
            return default(T);
        }
        public static bool HasTagInfo(this Control ctrl)
        {
            if (ctrl.Tag is TagInfo)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Gives null when Tag is unset or holds something other than a TagInfo.
        /// </summary>
        public static TagInfo GetTagInfo(this Control ctrl)
        {
            return ctrl.Tag as TagInfo;
        }
        public static void PopulateFromLookupItems(this AutoCompleteTextBox cbo, string groupName)
        {
            if (!String.IsNullOrEmpty(groupName))
            {
                // Each row supplies the tag in column 0 and the display text in column 1; items
                // are appended without clearing existing ones.
                var results = ZenroLin.Mobile.Core.DataAccess.ExecuteObjectArrayList(string.Format(ZenroLin.Mobile.Core.QueryHelper.LookupItemsSelect, groupName));

                results.ForEach(p => cbo.AutoCompleteItems.Add(new AutoCompleteItem { Tag = p[0].ToString(), Display = p[1].ToString() }));
            }
        }
        public static void SelectByValue(this AutoCompleteTextBox cbo, string value)
        {
            // The loop never breaks, so the last item whose string Tag or Display equals the value
            // (case-sensitive) ends up selected.
            for (int i = 0; i < cbo.AutoCompleteItems.Count; i++)
            {
                if (cbo.AutoCompleteItems[i].Tag is string && (string)cbo.AutoCompleteItems[i].Tag == value)
                {
                    cbo.SelectedItem = cbo.AutoCompleteItems[i];
                    cbo.Text = cbo.SelectedItem.Display;
                }
                else if (cbo.AutoCompleteItems[i].Display == value)
                {
                    cbo.SelectedItem = cbo.AutoCompleteItems[i];
                    cbo.Text = cbo.SelectedItem.Display;
                }
            }
            cbo.HidePopup();
        }
    }
}
