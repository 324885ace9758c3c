/*
 * Keeps PageSetup items in insertion order and also allows lookup by their PageType string, using
 * a list for storage and a dictionary from PageType to list index. Every change keeps the two in
 * step. Add appends the item and records its index. Both Remove overloads delete from the list and
 * then rebuild the whole index map, because removal shifts later items down.
 */
#region

using System.Collections;
using System.Collections.Generic;

#endregion

namespace ZenroLin.Mobile.Devices.Printers
{
    public class PageSetupCollection : ICollection<PageSetup>
    {
        /// <summary>
        /// Items in insertion order; innerLookup points at these index positions.
        /// </summary>
        private List<PageSetup> innerList;
        /// <summary>
        /// Maps each PageType to its item's index in innerList, so each PageType must be unique in
        /// the collection.
        /// </summary>
        private Dictionary<string, int> innerLookup;

        #region Constructor

        public PageSetupCollection()
        {
            innerList = new List<PageSetup>();
            innerLookup = new Dictionary<string, int>();
        }

        #endregion

        #region ICollection<PageSetup> Members

        public void Add(PageSetup item)
        {
            innerList.Add(item);
            // The new item is last, so its index is Count - 1. A repeated PageType makes
            // Dictionary.Add throw ArgumentException.
            innerLookup.Add(item.PageType, innerList.Count - 1);
        }

        public void Clear()
        {
            innerList.Clear();
            innerLookup.Clear();
        }

        public bool Contains(PageSetup item)
        {
            return innerList.Contains(item);
        }

        public void CopyTo(PageSetup[] array, int arrayIndex)
        {
            innerList.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return innerList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(PageSetup item)
        {
            innerLookup.Remove(item.PageType);
            var removed = innerList.Remove(item);
            // Removal shifts later items down, so every index is rebuilt. Example: with A, B and C
            // at 0, 1 and 2, removing B leaves C at 1, and the rebuild maps C to 1.
            RebuildLookup();
            return removed;
        }

        #endregion

        #region IEnumerable<PageSetup> Members

        public IEnumerator<PageSetup> GetEnumerator()
        {
            return innerList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return innerList.GetEnumerator();
        }

        #endregion

        #region Dictionary like Properties

        public bool ContainsKey(string key)
        {
            return innerLookup.ContainsKey(key);
        }

        public ICollection<string> Keys
        {
            get { return innerLookup.Keys; }
        }

        public bool Remove(string key)
        {
            // The key must exist; otherwise the dictionary indexer throws KeyNotFoundException
            // before anything is removed.
            innerList.RemoveAt(innerLookup[key]);
            var removed = innerLookup.Remove(key);
            RebuildLookup();
            return removed;
        }

        public bool TryGetValue(string key, out PageSetup value)
        {
            if (innerLookup.ContainsKey(key))
            {
                value = innerList[innerLookup[key]];
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }

        public PageSetup this[string key]
        {
            get { return innerList[innerLookup[key]]; }
        }

        public PageSetup this[int index]
        {
            get { return innerList[index]; }
        }

        #endregion

        /// <summary>
        /// Rebuilds the PageType-to-index map from list order, walking the whole list on each
        /// removal.
        /// </summary>
        private void RebuildLookup()
        {
            innerLookup.Clear();
            for (int i = 0; i < innerList.Count; i++)
            {
                innerLookup.Add(innerList[i].PageType, i);
            }
        }
    }
}
