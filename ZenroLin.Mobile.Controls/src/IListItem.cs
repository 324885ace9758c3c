/*
 * Extends IBindableComponent with settable Name and Text strings and a Checked flag.
 */
using System.Windows.Forms;

namespace ZenroLin.Mobile.Controls
{
    public interface IListItem : IBindableComponent
    {
        string Name { get; set; }
        string Text { get; set; }
        bool Checked { get; set; }
    }
}
