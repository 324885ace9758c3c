/*
 * Holds one auto-complete entry: the text shown to the user plus an optional attached object,
 * whose text, when present, becomes the entry's value.
 */
using System.Windows.Forms;


namespace ZenroLin.Mobile.Controls
{
    public class AutoCompleteItem
    {
        public string Display { get; set; }
        public object Tag { get; set; }
        /// <summary>
        /// Example: Display "Red" with Tag 3 gives "3"; with Tag null it gives "Red".
        /// </summary>
        public string Value
        {
            get
            {
                if (Tag != null)
                {
                    return Tag.ToString();
                }
                else
                {
                    return Display;
                }
            }
        }

        public AutoCompleteItem() { }

        public AutoCompleteItem(string display)
        {
            Display = display;
        }


        public AutoCompleteItem(string display, object tag)
        {
            Display = display;
            Tag = tag;
        }

        public override string ToString()
        {
            return Display;
        }
    }
}
