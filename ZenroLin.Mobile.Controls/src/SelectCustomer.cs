/*
 * Lets the user choose a customer and shows that customer's details. LoadCustomers stores the
 * customers and adds one auto-complete entry per customer. When an entry is picked, the Selected
 * handler copies that customer's fields into the read-only boxes and records it as
 * SelectedCustomer. Validate, from IValidate, requires a selection unless ReadOnly has locked the
 * box. For ReadOnly, SelectedCustomer must be set first; it then fills the same boxes. Both paths
 * build the address with CheckAddToAddress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// Lets the user pick a customer from an auto-complete list and shows the chosen customer's
    /// contact details, address and visiting hours.
    /// </summary>
    public class SelectCustomer : UserControl, IValidate
    {
        private IContainer components;
        private AutoCompleteTextBox autoCompleteTextBox1;
        private Panel panel1;
        private Label label1;
        private Label label2;
        private TextBox txtName;
        private TextBox txtContactNum;
        private TextBox txtContactName;
        private Label label4;
        private Label label3;
        private TextBox txtTimeTo;
        private TextBox txtTimeFrom;
        private Label label6;
        private Label label5;
        private TextBox txtAddress;

        /// <summary>
        /// Disposes components only on an explicit dispose and only if it was set, then passes the
        /// rest to base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The detail boxes and their labels sit inside panel1, so their positions are relative to
        /// the panel. label1 and the auto-complete box sit on the control above it. Dpi scaling
        /// against 96 DPI resizes these pixel positions on other screens.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.txtTimeTo = new TextBox();
            this.txtContactNum = new TextBox();
            this.txtTimeFrom = new TextBox();
            this.txtContactName = new TextBox();
            this.label6 = new Label();
            this.txtName = new TextBox();
            this.label5 = new Label();
            this.label4 = new Label();
            this.label3 = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            this.autoCompleteTextBox1 = new AutoCompleteTextBox();
            this.txtAddress = new TextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.txtTimeTo);
            this.panel1.Controls.Add(this.txtAddress);
            this.panel1.Controls.Add(this.txtContactNum);
            this.panel1.Controls.Add(this.txtTimeFrom);
            this.panel1.Controls.Add(this.txtContactName);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.txtName);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Location = new Point(19, 45);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(200, 159);
            // 
            // txtTimeTo
            // 
            this.txtTimeTo.Location = new Point(131, 72);
            this.txtTimeTo.Name = "txtTimeTo";
            this.txtTimeTo.ReadOnly = true;
            this.txtTimeTo.Size = new Size(51, 21);
            this.txtTimeTo.TabIndex = 2;
            // 
            // txtContactNum
            // 
            this.txtContactNum.Location = new Point(79, 48);
            this.txtContactNum.Name = "txtContactNum";
            this.txtContactNum.ReadOnly = true;
            this.txtContactNum.Size = new Size(103, 21);
            this.txtContactNum.TabIndex = 2;
            // 
            // txtTimeFrom
            // 
            this.txtTimeFrom.Location = new Point(50, 72);
            this.txtTimeFrom.Name = "txtTimeFrom";
            this.txtTimeFrom.ReadOnly = true;
            this.txtTimeFrom.Size = new Size(41, 21);
            this.txtTimeFrom.TabIndex = 2;
            // 
            // txtContactName
            // 
            this.txtContactName.Location = new Point(79, 25);
            this.txtContactName.Name = "txtContactName";
            this.txtContactName.ReadOnly = true;
            this.txtContactName.Size = new Size(103, 21);
            this.txtContactName.TabIndex = 2;
            // 
            // label6
            // 
            this.label6.Location = new Point(97, 73);
            this.label6.Name = "label6";
            this.label6.Size = new Size(70, 20);
            this.label6.Text = "To:";
            // 
            // txtName
            // 
            this.txtName.Location = new Point(79, 2);
            this.txtName.Name = "txtName";
            this.txtName.ReadOnly = true;
            this.txtName.Size = new Size(103, 21);
            this.txtName.TabIndex = 2;
            // 
            // label5
            // 
            this.label5.Location = new Point(12, 73);
            this.label5.Name = "label5";
            this.label5.Size = new Size(70, 20);
            this.label5.Text = "From:";
            // 
            // label4
            // 
            this.label4.Location = new Point(12, 50);
            this.label4.Name = "label4";
            this.label4.Size = new Size(70, 20);
            this.label4.Text = "Tel:";
            // 
            // label3
            // 
            this.label3.Location = new Point(12, 27);
            this.label3.Name = "label3";
            this.label3.Size = new Size(70, 20);
            this.label3.Text = "Contact:";
            // 
            // label2
            // 
            this.label2.Location = new Point(12, 4);
            this.label2.Name = "label2";
            this.label2.Size = new Size(70, 20);
            this.label2.Text = "Customer:";
            // 
            // label1
            // 
            this.label1.Location = new Point(18, 5);
            this.label1.Name = "label1";
            this.label1.Size = new Size(120, 20);
            this.label1.Text = "Specify Customer:";
            // 
            // autoCompleteTextBox1
            // 
            this.autoCompleteTextBox1.Location = new Point(19, 21);
            this.autoCompleteTextBox1.Name = "autoCompleteTextBox1";
            this.autoCompleteTextBox1.Size = new Size(200, 20);
            this.autoCompleteTextBox1.TabIndex = 0;
            // 
            // txtAddress
            // 
            this.txtAddress.Location = new Point(12, 96);
            this.txtAddress.Multiline = true;
            this.txtAddress.Name = "txtAddress";
            this.txtAddress.ReadOnly = true;
            this.txtAddress.Size = new Size(170, 63);
            this.txtAddress.TabIndex = 2;
            // 
            // SelectCustomer
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            this.Controls.Add(this.autoCompleteTextBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.Name = "SelectCustomer";
            this.Size = new Size(240, 242);
            this.Click += new EventHandler(this.SelectCustomer_Click);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Private, starts empty in the constructor, and is replaced whole by each LoadCustomers
        /// call.
        /// </summary>
        List<Customer> Customers { get; set; }
        /// <summary>
        /// Set either by picking an entry or directly by the caller before calling ReadOnly;
        /// Validate fails while it is null.
        /// </summary>
        public Customer SelectedCustomer { get; set; }

        public SelectCustomer()
        {
            InitializeComponent();
            Customers = new List<Customer>();
            // The handler is attached after InitializeComponent because autoCompleteTextBox1
            // exists only after that call.
            this.autoCompleteTextBox1.Selected += new EventHandler(autoCompleteTextBox1_Selected);
        }
        
        void autoCompleteTextBox1_Selected(object sender, EventArgs e)
        {
            // Assumes the item came from LoadCustomers; any other Tag type makes this cast throw.
            var customer = (Customer)this.autoCompleteTextBox1.SelectedItem.Tag;
            this.txtName.Text = customer.Name;
            this.txtContactName.Text = customer.ContactName;
            this.txtContactNum.Text = customer.ContactNumber;
            // Clearing first stops the previous customer's lines from staying in front of the new
            // ones.
            this.txtAddress.Text = "";
            this.txtAddress.Text = CheckAddToAddress(this.txtAddress.Text, customer.Address1);
            this.txtAddress.Text = CheckAddToAddress(this.txtAddress.Text, customer.Address2);
            this.txtAddress.Text = CheckAddToAddress(this.txtAddress.Text, customer.Address3);
            this.txtAddress.Text = CheckAddToAddress(this.txtAddress.Text, customer.Address4);
            this.txtAddress.Text = CheckAddToAddress(this.txtAddress.Text, customer.Address5);
            // Missing times show 08:00 and 17:00. ReadOnly uses the same defaults, so change both
            // together.
            if (customer.TimeFrom != null)
            {
                // HH gives the 24-hour clock, so 2:30 pm shows as 14:30.
                this.txtTimeFrom.Text = customer.TimeFrom.Value.ToString("HH:mm");
            }
            else
            {
                this.txtTimeFrom.Text = "08:00";
            }
            if (customer.TimeTo != null)
            {
                this.txtTimeTo.Text = customer.TimeTo.Value.ToString("HH:mm");
            }
            else
            {
                this.txtTimeTo.Text = "17:00";
            }

            // Set only after every box is filled, so if the cast above throws, the previous
            // SelectedCustomer stays.
            this.SelectedCustomer = customer;
        }

        private void SelectCustomer_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// A null array makes ToList throw ArgumentNullException; an empty array adds no entries.
        /// </summary>
        public void LoadCustomers(Customer[] customers)
        {
            // The list is replaced, but the auto-complete entries are appended, so calling this
            // twice keeps the earlier names.
            Customers = customers.ToList();

            var autoCompleteItems = new List<AutoCompleteItem>();
            // Each Customer goes in with its Name so the selection handler can cast it back from
            // the item's Tag.
            Customers.ForEach(f => autoCompleteItems.Add(new AutoCompleteItem(f.Name, f)));

            this.autoCompleteTextBox1.AutoCompleteItems.AddRange(autoCompleteItems);
        }

        /// <summary>
        /// In read-only mode the check is skipped. On success, the selected customer's
        /// CustomerVisitTypeID is set to 1.
        /// </summary>
        public bool Validate()
        {
            // Read-only means a preset customer is already shown, so no choice is needed and
            // CustomerVisitTypeID is left as it was.
            if(this.autoCompleteTextBox1.ReadOnly)
            {
                return true;
            }

            if (this.SelectedCustomer == null)
            {
                // Returning false after the message tells the caller that the input is not valid.
                Core.MessageBox.Show("Please select a customer.");
                return false;
            }

            this.SelectedCustomer.CustomerVisitTypeID = 1;

            return true;
        }

        /// <summary>
        /// SelectedCustomer must be set first, or this throws NullReferenceException.
        /// </summary>
        public void ReadOnly()
        {
            // This sets the box to read-only first, so later Validate calls pass without a
            // selection.
            this.autoCompleteTextBox1.ReadOnly = true;
            this.autoCompleteTextBox1.Text = this.SelectedCustomer.Name;
            this.txtContactName.Text = this.SelectedCustomer.ContactName;
            this.txtContactNum.Text = this.SelectedCustomer.ContactNumber;
            this.txtName.Text = this.SelectedCustomer.Name;
            this.txtAddress.Text = "";
            this.txtAddress.Text = CheckAddToAddress(this.txtAddress.Text, this.SelectedCustomer.Address1);
            this.txtAddress.Text = CheckAddToAddress(this.txtAddress.Text, this.SelectedCustomer.Address2);
            this.txtAddress.Text = CheckAddToAddress(this.txtAddress.Text, this.SelectedCustomer.Address3);
            this.txtAddress.Text = CheckAddToAddress(this.txtAddress.Text, this.SelectedCustomer.Address4);
            this.txtAddress.Text = CheckAddToAddress(this.txtAddress.Text, this.SelectedCustomer.Address5);
            this.txtTimeFrom.Text = this.SelectedCustomer.TimeFrom != null ? this.SelectedCustomer.TimeFrom.Value.ToString("HH:mm") : "08:00";
            this.txtTimeTo.Text = this.SelectedCustomer.TimeTo != null ? this.SelectedCustomer.TimeTo.Value.ToString("HH:mm") : "17:00";
        }

        /// <summary>
        /// Null or empty lines are skipped. Every kept line is prefixed with a newline, including
        /// the first, so "A", null, "B" gives NewLine+"A"+NewLine+"B".
        /// </summary>
        static string CheckAddToAddress(string address, string addressLine)
        {
            // Only null and empty lines are dropped, so a line of spaces is still added after its
            // own newline.
            if (!String.IsNullOrEmpty(addressLine))
            {
                address += Environment.NewLine;
                address += addressLine;
            }

            return address;
        }
    }
}
