/*
 * Presents editable customer details: first name, surname, multi-line address and contact
 * telephone. Each property reads and writes its text box directly, so the control keeps no
 * separate copy of the values.
 */
using System.Windows.Forms;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    public partial class CustomerDetailControl : UserControl
    {
    
        public CustomerDetailControl()
        {
            InitializeComponent();
        }

        public string FirstName { get { return txtFirstName.Text; } set { txtFirstName.Text = value; }}
        public string Surname { get { return txtSurname.Text; } set { txtSurname.Text = value; }}
        public string Address { get { return txtAddress.Text; } set { txtAddress.Text = value; }}
        public string ContactTel { get { return txtContactTel.Text; } set { txtContactTel.Text = value; }}
    }
}
