/*
 * Shows a file, a URL or raw HTML in an HTMLControl inside a work item form, and disposes the form
 * once it returns; Save and Delete do nothing.
 */
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls;

using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.Browser)]
    public class BrowserWorkItem : WorkItemBase
    {
        public string Url { get; set; }
        public string Html { get; set; }
        public string File { get; set; }
        protected override void DoWork()
        {
            HTMLControl control = new HTMLControl();
            // Only the first non-empty source counts, in the order File, Url, Html; if all three
            // are empty the control is shown blank.
            if (!string.IsNullOrEmpty(File))
                control.LoadFile(File);
            else if(!string.IsNullOrEmpty(Url))
                control.LoadUrl(Url);
            else if (!string.IsNullOrEmpty(Html))
                control.Text = Html;            
            WorkItemForm form = WorkItemForm.ShowControl(this, control);
            form.Dispose();
        }

        public override void Save()
        {
        }

        public override void Delete()
        {

        }
    }
}
