/*
 * Extension methods for the mobile app's WinForms UI, strings, reflection, work items and number
 * sequences, all in one static class. Many helpers build on one another: the non-generic WinForms
 * collections are wrapped by the ToEnumarable overloads so that LINQ and the params-based ForEach
 * can run over them, and the ForEach, AddRange, Find and DoReplace helpers route through those
 * wrappers. The ComboBox helpers assume every item is a ComboBoxItem whose Value and Text are
 * strings. The helpers keep no state of their own; each call works only on the objects passed in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using ZenroLin.Mobile.Devices.Printers;
using System.Reflection;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controller;
using System.Collections;

namespace ZenroLin.Mobile.Core
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Scales the image to fit inside newSize while keeping its aspect ratio, using the smaller
        /// of the two ratios. For example, 200x100 into 100x100 gives ratios 1.0 and 0.5, so the
        /// result is 100x50. Sizes are truncated by the int cast. The Graphics is disposed here,
        /// but the returned bitmap belongs to the caller.
        /// </summary>
        public static Image ResizeBitmap(this Image img, System.Drawing.Size newSize)
        {
            if (img == null) return null;
            float hscalefactor = (float)newSize.Height / (float)img.Height;
            float vscalefactor = (float)newSize.Width / (float)img.Width;
            float scalefactor = Math.Min(hscalefactor, vscalefactor);
            int newwidth = (int)(img.Width * scalefactor);
            int newheight = (int)(img.Height * scalefactor);
            Image bm = new Bitmap(newwidth, newheight);
            Graphics g = Graphics.FromImage(bm);
            try
            {
                g.DrawImage(img, new Rectangle(0, 0, newwidth, newheight), new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
            }
            finally
            {
                g.Dispose();
            }
            return bm;
        }

        /// <summary>
        /// Walks up the Parent chain recursively and returns the nearest ancestor that is a Form,
        /// or null when there is none. The control itself is never returned, even if it is a Form.
        /// </summary>
        public static Form OwnerForm(this Control ctrl)
        {
            if (ctrl.Parent is Form)
                return ctrl.Parent as Form;
            if (ctrl.Parent == null)
                return null;

            return ctrl.Parent.OwnerForm();
        }

        /// <summary>
        /// Replaces each "{key}" placeholder with the matching value's ToString(), so every value
        /// must be non-null. For example, "Hi {name}" with name=Bob gives "Hi Bob". Entries are
        /// applied in dictionary order, so a value that itself contains "{otherKey}" is expanded
        /// only if that entry comes later.
        /// </summary>
        public static string DoReplace(this string value, Dictionary<string, object> replaceValues)
        {
            if (string.IsNullOrEmpty(value) || replaceValues == null || replaceValues.Count == 0)
                return value;

            StringBuilder sb = new StringBuilder(value);
            replaceValues.ForEach(r => sb.Replace("{" + r.Key + "}", r.Value.ToString()));
            return sb.ToString();
        }

        /// <summary>
        /// Same placeholder substitution as the object overload, but the string values are inserted
        /// directly.
        /// </summary>
        public static string DoReplace(this string value, Dictionary<string, string> replaceValues)
        {
            if (string.IsNullOrEmpty(value) || replaceValues == null || replaceValues.Count == 0)
                return value;

            StringBuilder sb = new StringBuilder(value);
            replaceValues.ForEach(r => sb.Replace("{" + r.Key + "}", r.Value));
            return sb.ToString();
        }

        public static void AddOrAssign(this Dictionary<string, object> vals, string key, object value)
        {
            if (vals.ContainsKey(key))
                vals[key] = value;
            else
                vals.Add(key, value);
        }

        /// <summary>
        /// Returns the first attribute of type T, or null when the type has none.
        /// </summary>
        public static T GetCustomAttribute<T>(this Type type, bool inherit)
        {
            return (T)type.GetCustomAttributes(typeof(T), inherit).FirstOrDefault();
        }

        /// <summary>
        /// Passes inherit=false, so attributes declared only on base types are not found.
        /// </summary>
        public static T GetCustomAttribute<T>(this Type type)
        {
            return type.GetCustomAttribute<T>(false);
        }

        public static bool NotLocked(this WorkItemData workitem)
        {
            return !workitem.IsLocked();
        }

        /// <summary>
        /// Only the Completed, Rejected, Closed and Deleted statuses count as locked; every other
        /// status falls to the default and returns false.
        /// </summary>
        public static bool IsLocked(this WorkItemData workitem)
        {
            switch (workitem.WorkItemStatus)
            {
                case enumWorkItemStatusses.Completed:
                case enumWorkItemStatusses.Rejected:
                case enumWorkItemStatusses.Closed:
                case enumWorkItemStatusses.Deleted:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks length alone, so any 36-character string returns true.
        /// </summary>
        public static bool CouldBeGuid(this string value)
        {
            return value.Length == 36;
        }

        /// <summary>
        /// Runs every action, in the order given, on each item before moving to the next item. A
        /// null list, or no actions at all, throws an ArgumentException. An empty list simply does
        /// nothing.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> list, params Action<T>[] actions)
        {
            if (list == null)
                throw new ArgumentException("'list' may not be null", "list");

            if (actions == null || actions.Length == 0)
                throw new ArgumentException("'Actions' may not be null or empty", "actions");
            
            foreach (T actual in list)
                foreach (Action<T> action in actions)
                    action(actual);
        }

        /// <summary>
        /// Prints a two-column text view between two 70-character "=" rules. The second column
        /// starts at position 35: "Qty".PadRight(35) + "5" puts the 5 in column 35. Text longer
        /// than 35 characters is not cut, so it pushes the second column right. Columns and
        /// subitems past the second are not printed.
        /// </summary>
        public static void LinePrint(this ListView lstView, IPrinter printer)
        {
            int lineWidth = 70;
            string marker = "".PadRight(70, '=');
            printer.WriteLine(marker);
            if (lstView.Columns.Count > 0)
            {
                if(lstView.Columns.Count == 1)
                {
                    printer.WriteLine(lstView.Columns[0].Text);
                }
                else
                {
                    printer.WriteLine(lstView.Columns[0].Text.PadRight(lineWidth / 2) + lstView.Columns[1].Text);
                }
                
                
                
                printer.WriteLines(2);
            }

            foreach (ListViewItem item in lstView.Items)
            {
                if (item.SubItems.Count > 1)
                {
                    printer.WriteLine(item.SubItems[0].Text.PadRight(lineWidth / 2) + item.SubItems[1].Text);
                }
                else
                {
                    printer.WriteLine(item.SubItems[0].Text);
                }
                
            }

            printer.WriteLine(marker);
        }

        /// <summary>
        /// Adds the items in order through ForEach. A null array throws an ArgumentException; an
        /// empty one adds nothing.
        /// </summary>
        public static void AddRange(this ListView.ListViewItemCollection collection, params ListViewItem[] items)
        {
            items.ForEach(p => collection.Add(p));
        }

        public static void AddRange(this Menu.MenuItemCollection collection, params MenuItem[] items)
        {
            items.ForEach(p => collection.Add(p));
        }

        /// <summary>
        /// Removes items one at a time from the front until the collection is empty.
        /// </summary>
        public static void Clear(this ComboBox.ObjectCollection collection)
        {
            while (collection.Count > 0)
                collection.RemoveAt(0);
        }

        /// <summary>
        /// ValueMember and DisplayMember name the ComboBoxItem properties. Each result row supplies
        /// Value from column 0 and Text from column 1. Existing items are not removed, so calling
        /// this twice appends the rows again. A null or empty groupName skips the query but still
        /// applies the binding setup.
        /// </summary>
        public static void PopulateFromLookupItems(this ComboBox cbo, string groupName)
        {
            cbo.BindingContext = new BindingContext();
            cbo.ValueMember = "Value";
            cbo.DisplayMember = "Text";

            if (!string.IsNullOrEmpty(groupName))
                DataAccess.ExecuteObjectArrayList(string.Format(QueryHelper.LookupItemsSelect, groupName)).ForEach(p => cbo.Items.Add(new ComboBoxItem() { Value = p[0].ToString(), Text = p[1].ToString() }));
        }

        public static void LockUnselectedTabs(this TabControl tab)
        {
            for (int counter = 0; counter < tab.TabPages.Count; counter++)
            {
            }

        }

        /// <summary>
        /// Searches only the direct children of the collection, not nested controls. If no control
        /// has that name, nothing changes.
        /// </summary>
        public static void SetControlText(this Control.ControlCollection collection, string name, string text)
        {
            Control cntrl = collection.Find(name);
            if (cntrl != null)
                cntrl.Text = text;
        }

        /// <summary>
        /// Matches on each item's ToString() and returns null when none is equal.
        /// </summary>
        public static object Find(this ListBox.ObjectCollection collection, string text)
        {
            return collection.ToEnumarable().FirstOrDefault(p => p.ToString() == text);
        }

        /// <summary>
        /// Throws an InvalidCastException when the control found is not a T. A missing control
        /// yields null.
        /// </summary>
        public static T Find<T>(this Control.ControlCollection collection, string name) where T : Control
        {
            return (T)collection.Find(name);
        }

        /// <summary>
        /// Returns the first direct child whose Name matches, or null.
        /// </summary>
        public static Control Find(this Control.ControlCollection collection, string name)
        {
            return collection.ToEnumarable().FirstOrDefault(p => p.Name == name);
        }

        public static MenuItem Find(this Menu.MenuItemCollection collection, string text)
        {
            return collection.ToEnumarable().FirstOrDefault(p => p.Text == text);
        }

        public static void AddRange(this ComboBox.ObjectCollection collection, IEnumerable<ComboBoxItem> items)
        {
            items.ForEach(p => collection.Add(p));
        }

        public static void AddRange(this ComboBox.ObjectCollection collection, params ComboBoxItem[] items)
        {
            items.ForEach(p => collection.Add(p));
        }    

        /// <summary>
        /// A selected item that is not a ComboBoxItem counts as no selection.
        /// </summary>
        public static bool IsSelected(this ComboBox cbo)
        {
            return cbo.SelectedComboBoxItem() != null;
        }

        public static string SelectedTextOrEmpty(this ComboBox cbo)
        {
            return cbo.IsSelected() ? cbo.SelectedComboBoxItem().Text : string.Empty;
        }

        public static string SelectedValueOrEmpty(this ComboBox cbo)
        {
            return cbo.IsSelected() ? cbo.SelectedComboBoxItem().Value : string.Empty;
        }

        public static ComboBoxItem SelectedComboBoxItem(this ComboBox cbo)
        {
            return cbo.SelectedItem as ComboBoxItem;
        }

        /// <summary>
        /// The ToEnumarable overloads lazily yield the live collection's items typed, so LINQ can
        /// be used on these non-generic WinForms collections. Changing the collection while it is
        /// being enumerated is not supported.
        /// </summary>
        public static IEnumerable<object> ToEnumarable(this ListBox.ObjectCollection list)
        {
            foreach (object item in list)
                yield return item;
        }  
        
        public static IEnumerable<Control> ToEnumarable(this Control.ControlCollection list)
        {
            foreach (Control item in list)
                yield return item;
        }
        
        public static IEnumerable<MenuItem> ToEnumarable(this Menu.MenuItemCollection list)
        {
            foreach (MenuItem item in list)
                yield return item;
        }

        /// <summary>
        /// Each item is cast to ComboBoxItem, so any other item type throws an InvalidCastException
        /// during enumeration.
        /// </summary>
        public static IEnumerable<ComboBoxItem> ToEnumarable(this ComboBox.ObjectCollection list)
        {
            foreach (ComboBoxItem item in list)
                yield return item;
        }

        public static IEnumerable<ListViewItem> ToEnumarable(this ListView.ListViewItemCollection list)
        {
            foreach (ListViewItem item in list)
                yield return item;
        }

        public static IEnumerable<int> ToEnumarable(this ListView.SelectedIndexCollection list)
        {
            foreach (int item in list)
                yield return item;      
        }

        /// <summary>
        /// Calls the generic overload with T set to ListViewItem.
        /// </summary>
        public static IEnumerable<ListViewItem> Where(this ListView.ListViewItemCollection list, Predicate<ListViewItem> predicate)
        {
            return list.Where<ListViewItem>(predicate);
        }

        /// <summary>
        /// Lazily casts each item to T and yields those that pass the predicate.
        /// </summary>
        public static IEnumerable<T> Where<T>(this ListView.ListViewItemCollection list, Predicate<T> predicate)
        {
            foreach (T item in list)
                if (predicate(item))
                    yield return item;
        }

        /// <summary>
        /// Stops at the first match and returns it, or null when none matches.
        /// </summary>
        public static ListViewItem FirstOrDefault(this ListView.ListViewItemCollection list, Predicate<ListViewItem> predicate)
        {
            foreach (ListViewItem item in list.Where(predicate))
                return item;
            return null;
        }

        public static void ForEach(this ListView.SelectedIndexCollection list, params Action<int>[] actions)
        {
            list.ToEnumarable().ForEach(actions);
        }

        public static void ForEach(this ListView.ListViewItemCollection list, params Action<ListViewItem>[] actions)
        {
            list.ToEnumarable().ForEach(actions);
        }

        public static void ClearSelection(this ListView listview)
        {
            // The indices are copied first, as deselecting an item changes SelectedIndices.
            foreach (int i in listview.SelectedIndices.ToEnumarable().ToList())
                listview.Items[i].Selected = false;
        }

        public static void ForEach(this ComboBox.ObjectCollection list, params Action<ComboBoxItem>[] actions)
        {
            list.ToEnumarable().ForEach(actions);
        }

        /// <summary>
        /// Uses ordinal string equality on Value and selects the first match. It returns false and
        /// leaves the selection unchanged when no item matches.
        /// </summary>
        public static bool SelectByValue(this ComboBox cbo, string value)
        {
            for (int index = 0; index < cbo.Items.Count; index++)
            {
                if (((ComboBoxItem)cbo.Items[index]).Value == value)
                {
                    cbo.SelectedIndex = index;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes only the first item whose Text matches; a missing text does nothing.
        /// </summary>
        public static void RemoveByText(this ComboBox cbo, string value)
        {
            var index = cbo.FindIndexByText(value);
            if (index >= 0)
                cbo.Items.RemoveAt(index);
        }

        public static int FindIndexByText(this ComboBox cbo, string text)
        {
            for (int i = 0; i < cbo.Items.Count; i++)
                if (((ComboBoxItem)cbo.Items[i]).Text == text)
                    return i;
            return -1;
        }

        /// <summary>
        /// Selects the first item with matching Text; when none matches, the current selection
        /// stays.
        /// </summary>
        public static void SelectByText(this ComboBox cbo, string text)
        {
            for (int i = 0; i < cbo.Items.Count; i++)
                if (((ComboBoxItem)cbo.Items[i]).Text == text)
                {
                    cbo.SelectedIndex = i;
                    return;
                }
        }

        /// <summary>
        /// Raises Maximum first, because setting Value above Maximum throws. Minimum is not
        /// adjusted, so value must not be below it.
        /// </summary>
        public static void SetValue(this NumericUpDown input, decimal value)
        {
            if (input.Maximum < value)
                input.Maximum = value;

            input.Value = value;
        }

        /// <summary>
        /// Like the one-argument overload, but a value below minimum is raised to it: value 3 with
        /// minimum 5 sets 5. Maximum is raised only to fit value, not minimum.
        /// </summary>
        public static void SetValue(this NumericUpDown input, decimal value, decimal minimum)
        {
            if (input.Maximum < value)
                input.Maximum = value;

            input.Value = minimum > value ? minimum : value;
        }

        /// <summary>
        /// Copies to an array so the string.Join(string, string[]) overload can be used.
        /// </summary>
        public static string Join(this IEnumerable<string> list, string separator)
        {
            return string.Join(separator, list.ToArray());
        }

        /// <summary>
        /// Skips null or disposed controls and ignores any exception from Focus.
        /// </summary>
        public static void TryFocus(this Control cntrl)
        {
            if (cntrl != null && !cntrl.IsDisposed)
            {
                try
                {
                    cntrl.Focus();
                }
                catch (Exception)
                {
                    //Ignore...
                }
            }

        }

        /// <summary>
        /// Population variance, which divides by n through Average. For {1,2,3}, the mean is 2 and
        /// the squared deviations are 1, 0 and 1, so the result is 2/3. The squaring goes through
        /// double, so the result has double precision. An empty sequence makes Average throw an
        /// InvalidOperationException.
        /// </summary>
        public static decimal Variance(this IEnumerable<decimal> vals)
        {
            return vals.Average(v => (decimal)Math.Pow((double)(v - vals.Average()), 2));
        }

        /// <summary>
        /// Same population variance as the decimal overload, computed in double throughout.
        /// </summary>
        public static double Variance(this IEnumerable<double> vals)
        {
            return vals.Average(v => Math.Pow(v - vals.Average(), 2));
        }

        /// <summary>
        /// Returns NaN for a null or empty sequence; otherwise it returns max minus min, so {2, 9,
        /// 4} gives 7.
        /// </summary>
        public static double Range(this IEnumerable<double> vals)
        {
            if (vals == null || vals.Count() == 0)
                return double.NaN;

            return vals.Max() - vals.Min();
        }
    }
}
