/*
 * Shows a dial target and dials it on request, reporting each attempt in the status bar and asking
 * whether to retry after a failed call.
 */
using System.Windows.Forms;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.WinApi;
using ZenroLin.Mobile.Core;


namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    public partial class PhoneControl : UserControl, IDirty
    {
        private string destination = null;
        private Label lblDestination;
        private PictureBox pcbPhone;
        private StatusBar stbStatus;

        public bool IsDirty
        {
            get { return false; }
        }

        public string Destination
        {
            get { return destination; }
            set
            {
                destination = value;
                // Setting the destination also rewrites the label, so the two stay in step.
                DestinationDisplay = destination;
            }
        }

        public string DestinationDisplay
        {
            // Drops the prefix the setter writes; after setting "555" the label reads
            // "Destination: 555" and this returns "555".
            get { return lblDestination.Text.Remove(0, "Destination: ".Length); }
            set { lblDestination.Text = string.Format("Destination: {0}", value); }
        }

        public PhoneControl()
        {
            InitializeComponent();
        }

        public void Phone()
        {
            bool failed;
            // Repeats until a call returns without throwing or the user declines a retry; any
            // exception counts as failure.
            do
            {
                stbStatus.Text = string.Format("Dialing: {0}", destination);

                try
                {
                    Functions.MakeCall(destination);
                    stbStatus.Text = "Done. ";
                    failed = false;
                }
                catch
                {
                    stbStatus.Text = "Failed!";
                    failed = true;
                    if (ZenroLin.Mobile.Core.MessageBox.Show("There was a problem dialing the destination, retry?", "Dial", MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) != System.Windows.Forms.DialogResult.Yes)
                    {
                        // Any answer but Yes ends the loop with the status left at "Failed!".
                        break;
                    }
                }
            } while (failed);
        }
    }
}
