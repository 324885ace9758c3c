/*
 * Shows the template item list under a header titled for creating new items, and loads the items
 * when the form is built. The Create menu hands off to the item control, Back closes the form, and
 * gaining focus passes focus on to the item control.
 */
using System;
using System.Windows.Forms;

namespace ZenroLin.Mobile.Controls
{
    public partial class TemplateItemListForm : Style.StyledForm
    {
        

        public TemplateItemListForm()
        {
            InitializeComponent();
            headerControl1.Text = "Create New";
            this.headerControl1.ShowFilterForIncompleteOnly = false;
            this.templateItemsControl1.Width = this.Width;
            templateItemsControl1.LoadItems();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void mnuCreate_Click(object sender, EventArgs e)
        {
            // Creating the items and any steps after it are left entirely to the item control.
            this.templateItemsControl1.CreateAndDoItems();
        }

        private void TemplateItemListForm_GotFocus(object sender, EventArgs e)
        {
            try
            {
                //Focus while device is closed results in an exception
                if (templateItemsControl1 != null && !templateItemsControl1.IsDisposed)
                    this.templateItemsControl1.Focus();
            }
            catch (Exception ex)
            {
                Exceptions.ExceptionHandling.HandleException(ex);
            }
        }

    }
}
