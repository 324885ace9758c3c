// Stand-in for the Windows Mobile SDK's Microsoft.WindowsMobile.Status.SystemState: the device
// state that the project reads, taken from this machine.
// - PowerBatteryStrength: the level of the first battery in /sys/class/power_supply (its
//   "capacity"); no battery there: BatteryLevel.VeryHigh.
// - PowerSource: 2 (what the project takes for "plugged in") unless a battery there reports
//   "Discharging", then 1.
// - ConnectionsCount: the network interfaces that are up, loopback not counted
//   (System.Net.NetworkInformation).
// - GsmNetworkStatus: 1 when a network is available, else 0.
// Changed: while it has handlers, a System.Windows.Forms.Timer on the subscribing thread reads the
// value every 5 seconds and raises Changed there when it differs from the last reading.
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.Status
{
    public class SystemState
    {
        private const string PowerSupplies = "/sys/class/power_supply";

        private readonly SystemProperty property;
        private ChangeEventHandler changed;
        private Timer timer;
        private int lastValue;

        public SystemState(SystemProperty property)
        {
            this.property = property;
        }

        public event ChangeEventHandler Changed
        {
            add
            {
                changed += value;
                if (changed != null && timer == null)
                {
                    lastValue = (int)GetValue(property);
                    timer = new Timer { Interval = 5000 };
                    timer.Tick += Poll;
                    timer.Enabled = true;
                }
            }
            remove
            {
                changed -= value;
                if (changed == null && timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        private void Poll(object sender, System.EventArgs e)
        {
            int value = (int)GetValue(property);
            if (value != lastValue)
            {
                lastValue = value;
                ChangeEventHandler handlers = changed;
                if (handlers != null)
                    handlers(this, new ChangeEventArgs());
            }
        }

        public static object GetValue(SystemProperty property)
        {
            switch (property)
            {
                case SystemProperty.PowerBatteryStrength:
                    return (int)Strength(BatteryFile("capacity"));
                case SystemProperty.PowerSource:
                    return BatteryFile("status") == "Discharging" ? 1 : 2;
                case SystemProperty.ConnectionsCount:
                    return NetworkInterface.GetAllNetworkInterfaces().Count(n =>
                        n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                default:
                    return NetworkInterface.GetIsNetworkAvailable() ? 1 : 0;
            }
        }

        private static BatteryLevel Strength(string capacity)
        {
            int percent;
            if (!int.TryParse(capacity, out percent))
                return BatteryLevel.VeryHigh;
            if (percent >= (int)BatteryLevel.VeryHigh) return BatteryLevel.VeryHigh;
            if (percent >= (int)BatteryLevel.High) return BatteryLevel.High;
            if (percent >= (int)BatteryLevel.Medium) return BatteryLevel.Medium;
            if (percent >= (int)BatteryLevel.Low) return BatteryLevel.Low;
            return BatteryLevel.VeryLow;
        }

        // The named file of the first battery in /sys/class/power_supply, trimmed; null when
        // there is none.
        private static string BatteryFile(string name)
        {
            if (!Directory.Exists(PowerSupplies))
                return null;
            foreach (string supply in Directory.GetDirectories(PowerSupplies).OrderBy(d => d))
            {
                string type = Path.Combine(supply, "type");
                string file = Path.Combine(supply, name);
                if (File.Exists(type) && File.ReadAllText(type).Trim() == "Battery" && File.Exists(file))
                    return File.ReadAllText(file).Trim();
            }
            return null;
        }
    }
}
