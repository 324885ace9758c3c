/*
 * Represents one selectable entry and turns a string dictionary into a list of such entries.
 */
using System;
using System.Collections.Generic;

namespace ZenroLin.Mobile.Core
{
    public class ComboBoxItem
    {
        public int OrderIndex { get; set; }
        public string Value { get; set; }
        public string Text { get; set; }

        public static List<ComboBoxItem> FromDictionary(Dictionary<String, String> items)
        {
            List<ComboBoxItem> m_rtn = new List<ComboBoxItem>();
            foreach (KeyValuePair<String, String> KV in items)
            {
                // OrderIndex stays 0 for every item, and list order follows the dictionary's
                // enumeration order.
                m_rtn.Add(new ComboBoxItem() { Value = KV.Key, Text = KV.Value });
            }
            return m_rtn;
        }
    }
}
