using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;
namespace ZenroLin.Mobile.WinApi {
	/// <summary>
	/// TAPI constants used by TAPIDeviceInfo.
	/// </summary>
	public static class WinApi
	{
		public const uint LINEINITIALIZEEXOPTION_USEEVENT = 2;
		public const int LINECALLPRIVILEGE_MONITOR = 2;
		public const uint LINEMEDIAMODE_INTERACTIVEVOICE = 4;
	}

	/// <summary>
	/// The notification LEDs (NLed API).
	/// </summary>
	public static class LED
	{
		const int NLED_COUNT_INFO_ID = 0;
		const int NLED_SETTINGS_INFO_ID = 2;
		const int Off = 0, Blink = 2;

		public static int LEDCount
		{
			get
			{
				int count = 0;
				Functions.NLedGetDeviceInfo(NLED_COUNT_INFO_ID, ref count);
				return count;
			}
		}
		public static void BlinkOn() { for (int i = 0; i < LEDCount; i++) { BlinkOn(i); } }
		public static void BlinkOn(int led) { Set(led, Blink); }
		public static void LEDOff() { for (int i = 0; i < LEDCount; i++) { LEDOff(i); } }
		public static void LEDOff(int led) { Set(led, Off); }

		static void Set(int led, int state)
		{
			NLED_SETTINGS_INFO settings = new NLED_SETTINGS_INFO();
			settings.LedNum = led;
			settings.OffOnBlink = state;
			Functions.NLedSetDevice(NLED_SETTINGS_INFO_ID, ref settings);
		}
	}

	/// <summary>
	/// The phone radio (RIL device power), switched off and on to reset a connection.
	/// </summary>
	public class PhoneRadio : IDisposable
	{
		const string RadioDevice = "RIL1:";
		const int D0 = 0, D4 = 4, POWER_NAME = 1;
		static PhoneRadio current;

		public static PhoneRadio Current { get { return current ?? (current = new PhoneRadio()); } }
		public void SwitchOn() { Functions.DevicePowerNotify(RadioDevice, D0, POWER_NAME); }
		public void SwitchOff() { Functions.DevicePowerNotify(RadioDevice, D4, POWER_NAME); }
		public void Dispose() { current = null; }
	}

	public static class WifiRadio
	{
		/// <summary>
		/// True when no wireless network adapter is up.
		/// </summary>
		public static bool IsWifiOff()
		{
			return !NetworkInterface.GetAllNetworkInterfaces().Any(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && n.OperationalStatus == OperationalStatus.Up);
		}
	}

	/// <summary>
	/// Watches the battery and the power source, and raises BatteryPercChanged when either changes.
	/// </summary>
	public class PowerMonitor
	{
		const int Interval = 10000;
		static PowerMonitor current;
		readonly Timer timer;

		public event EventHandler BatteryPercChanged;
		public static bool IsActive { get { return current != null; } }
		public static PowerMonitor Current { get { return current ?? (current = new PowerMonitor()); } }
		public int LastBatteryLifePerc { get; private set; }
		public bool PluggedIn { get; private set; }

		PowerMonitor()
		{
			Read();
			timer = new Timer(delegate { if (Read() && BatteryPercChanged != null) { BatteryPercChanged(this, EventArgs.Empty); } }, null, Interval, Interval);
		}

		bool Read()
		{
			SYSTEM_POWER_STATUS_EX2 status = new SYSTEM_POWER_STATUS_EX2();
			Functions.GetSystemPowerStatusEx2(ref status, Marshal.SizeOf(status), true);
			int perc = status.BatteryLifePercent > 100 ? 100 : status.BatteryLifePercent;
			bool plugged = status.ACLineStatus == 1;
			bool changed = perc != LastBatteryLifePerc || plugged != PluggedIn;
			LastBatteryLifePerc = perc;
			PluggedIn = plugged;
			return changed;
		}

		public void Stop()
		{
			timer.Dispose();
			current = null;
		}
	}

	/// <summary>
	/// Samples the CPU load from the idle time, and raises ReadInterval after each sample.
	/// </summary>
	public class CPUUsage : IDisposable
	{
		const int Interval = 1000;
		static CPUUsage current;
		readonly Timer timer;
		int lastTick, lastIdle;

		public event EventHandler ReadInterval;
		public static bool IsActive { get { return current != null; } }
		public static CPUUsage Current { get { return current ?? (current = new CPUUsage()); } }
		public int LastCPUPercentage { get; private set; }

		CPUUsage()
		{
			lastTick = Functions.GetTickCount();
			lastIdle = Functions.GetIdleTime();
			timer = new Timer(delegate { Sample(); }, null, Interval, Interval);
		}

		void Sample()
		{
			int tick = Functions.GetTickCount(), idle = Functions.GetIdleTime();
			int elapsed = tick - lastTick;
			if (elapsed > 0) { LastCPUPercentage = Math.Max(0, Math.Min(100, 100 - (idle - lastIdle) * 100 / elapsed)); }
			lastTick = tick;
			lastIdle = idle;
			if (ReadInterval != null) { ReadInterval(this, EventArgs.Empty); }
		}

		public void Stop()
		{
			timer.Dispose();
			current = null;
		}
		public void Dispose() { Stop(); }
	}

	/// <summary>
	/// Takes the hardware keys for a window, so kiosk mode keeps the phone and record buttons.
	/// </summary>
	public static class RegisterHardwareKeys
	{
		const int MOD_WIN = 8;
		const int VK_TTALK = 0x72, VK_TEND = 0x73, VK_TRECORD = 0xC5;

		public static void CapturePhoneButtons(IntPtr hWnd)
		{
			foreach (int key in new[] { VK_TTALK, VK_TEND }) { Register(hWnd, key); }
		}
		public static void RegisterRecordKeys(IntPtr hWnd) { Register(hWnd, VK_TRECORD); }

		static void Register(IntPtr hWnd, int key)
		{
			Functions.UnregisterFunc1(MOD_WIN, key);
			Functions.RegisterHotKey(hWnd, key, MOD_WIN, key);
		}
	}

	/// <summary>
	/// Keeps the device running unattended (screen may go off, work goes on) while it is alive.
	/// </summary>
	public class UnattendedMode : IDisposable
	{
		const int PPN_UNATTENDEDMODE = 3;
		public UnattendedMode() { Functions.PowerPolicyNotify(PPN_UNATTENDEDMODE, 1); }
		public void Dispose() { Functions.PowerPolicyNotify(PPN_UNATTENDEDMODE, 0); }
	}
}
