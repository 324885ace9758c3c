/*
 * Shows a destination label above a multiline message box and sends the box's text as an SMS.
 * Setting Destination stores the recipient and rewrites the label, and SendSMS passes that stored
 * recipient with the current text to Functions.SendSmsMessage.
 */
using System.Drawing;
using System.Windows.Forms;
using ZenroLin.Mobile.WinApi;

namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    public class SMSControl : UserControl, IDirty
    {
        private System.ComponentModel.IContainer components;
        private Label lblDestination;
        private TextBox textBox1;

        public SMSControl()
        {
            InitializeComponent();
        }

        #region IDirty Members

        public bool IsDirty
        {
            get
            {
                // No edits are tracked, so the control never reports unsaved changes.
                return false;
            }
        }

        #endregion

        private string destination;

        public string Destination
        {
            get
            {
                return destination;
            }
            set
            {
                destination = value;
                // Keeps the label in step with the stored recipient.
                DestinationDisplay = destination;
            }
        }

        public string DestinationDisplay
        {
            get
            {
                // Strips the prefix the setter adds, so "Destination: 555" reads back as "555".
                return lblDestination.Text.Remove(0, "Destination: ".Length);
            }
            set
            {
                lblDestination.Text = string.Format("Destination: {0}", value);
            }
        }

        public string Message
        {
            get
            {
                return textBox1.Text;
            }
            set
            {
                textBox1.Text = value;
            }
        }

        public void SendSMS()
        {
            // Uses the field, so text set only through DestinationDisplay never changes the
            // recipient.
            Functions.SendSmsMessage(destination, Message);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lblDestination = new Label();
            textBox1 = new TextBox();
            SuspendLayout();
            // 
            // lblDestination
            // 
            lblDestination.Dock = DockStyle.Top;
            lblDestination.Location = new Point(0, 0);
            lblDestination.Name = "lblDestination";
            lblDestination.Size = new Size(290, 20);
            lblDestination.Text = "Destination:";
            // 
            // textBox1
            // 
            textBox1.Dock = DockStyle.Fill;
            textBox1.Location = new Point(0, 20);
            textBox1.Multiline = true;
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(290, 275);
            textBox1.TabIndex = 1;
            // 
            // SMSControl
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(textBox1);
            Controls.Add(lblDestination);
            Name = "SMSControl";
            Size = new Size(290, 295);
            ResumeLayout(false);
        }
    }
}
