using System.Windows.Forms;

namespace ZenroLin.Mobile.Devices.GPS
{
    /// <summary>
    /// Shown while the GPS searches for satellites: how many it has found and what it waits for.
    /// </summary>
    public partial class GPSSearch : Form
    {
        public GPSSearch()
        {
            InitializeComponent();
        }

        public string SatelliteCount
        {
            get { return this.lblSatelliteCount.Text; }
            set { this.lblSatelliteCount.Text = value; }
        }

        public string Status
        {
            get { return this.lblStatus.Text; }
            set { this.lblStatus.Text = value; }
        }
    }
}
