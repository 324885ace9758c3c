using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text;
namespace ZenroLin.Mobile.WinApi { public static class WinHelper {
#region Constants
		const int SRCCOPY = 0x00CC0020;
		const uint TH32CS_SNAPPROCESS = 2;
		const uint TH32CS_SNAPTHREAD = 4;
		const string WM61EmulatorID = "+Hkfm9jFr/iJk9XbXFKIgHjzKRw=";
		const int SYS_HANDLE_BASE = 64;
		const int SH_WIN32 = 0;
		const int SH_CURTHREAD = 1;
		const int SH_CURPROC = 2;
		const uint SYSHANDLE_OFFSET = 0x00000004;
		const uint PUserKDataARM = 0xFFFFC800;
		const uint PUserKDataX86 = 0x5800;
		const int DT_CALCRECT =1024;
		const int DT_WORDBREAK =16;
		const int DT_EDITCONTROL = 0x00002000;
#endregion
#region WM6.1 DeviceID
		/// <summary>
		/// Returns the device's unique ID hashed with a fixed application key, encoded in Base64.
		/// When the result equals the known emulator ID, the caller's username is returned instead,
		/// so each emulator user gets a distinct ID.
		/// </summary>
		public static string GetDeviceID(string username)
		{
			byte[] id = Encoding.Default.GetBytes("fenriria_zenrolin");
			byte[] buffer = new byte[100];
			// The call overwrites bufferSize with the number of bytes written, so the Base64
			// conversion below covers only the filled part of the buffer.
			uint bufferSize = 42;
			Functions.GetDeviceUniqueID(id, id.Length, 1, buffer, out bufferSize);
			string result = Convert.ToBase64String(buffer, 0, (int)bufferSize);
			//WM6.1 has a bug taking the DeviceID always from the Register, we have to prevent set it for all Emulators
			if (result == WM61EmulatorID) {
				return username;
			}
			return Convert.ToBase64String(buffer, 0, (int)bufferSize);
		}
		/// <summary>
		/// Passing "!" works as a marker: only the emulator branch hands the argument back
		/// unchanged, because a Base64 string never contains '!'.
		/// </summary>
		public static bool IsEmulator() { return GetDeviceID("!") == "!"; }

		/// <summary>
		/// Powers the device down. DOESN'T WORK ON EMULATOR AS WELL.
		/// </summary>
		public static void Shutdown() { Functions.SetSystemPowerState(null, PowerState.POWER_STATE_OFF, PowerRequirement.POWER_FORCE); }
		/// <summary>
		/// Reboot the device. DOESN'T WORK ON EMULATOR!
		/// </summary>
		public static void Reboot() { Functions.SetSystemPowerState(null, PowerState.POWER_STATE_RESET, PowerRequirement.POWER_FORCE); }
#endregion
#region Graphics
		/// <summary>
		/// Capture the screen to an image; use in place of Screen.CaptureScreen()
		/// </summary>
		/// <returns>The captured image</returns>
		public static Image CaptureScreen() { return CaptureScreen(Screen.PrimaryScreen.Bounds); }

		/// <summary>
		/// Captures the specified rectangular area of the screen to an image; use in place of Screen.CaptureScreen(Rectangle rect)
		/// </summary>
		/// <param name="rect">The target rectangle</param>
		/// <returns>The captured image</returns>
		public static Image CaptureScreen(Rectangle rect) {
			// Takes the DC of the whole screen. The finally block must release it even when
			// creating the bitmap throws.
			IntPtr desktop = Functions.GetDC(IntPtr.Zero);
			try {
				Bitmap BmpScreenshot = new Bitmap(rect.Width, rect.Height);

				using (Graphics gd = Graphics.FromHdc(desktop))
				using (Graphics gs = Graphics.FromImage(BmpScreenshot)) {
					// The source offset is rect.Left and rect.Top, so the area is copied to (0,0)
					// of the bitmap. The bitmap's HDC is released after the copy.
					IntPtr hdc = gs.GetHdc();
					try { Functions.BitBlt(hdc, 0, 0, rect.Width, rect.Height, desktop, rect.Left, rect.Top, SRCCOPY); }
					finally { gs.ReleaseHdc(hdc); }
				}
				return BmpScreenshot;
			}
			finally { Functions.ReleaseDC(desktop); }
		}
#endregion
#region PROCESS

#region Enumerate Processes
		public static List<ProcEntry> EnumerateProcesses()
		{
			List<ProcEntry> list = new List<ProcEntry>();
			IntPtr hSnapshot = Functions.CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
			if (hSnapshot == IntPtr.Zero) { return list; }
			PROCESSENTRY lppe = new PROCESSENTRY();
			// dwSize must be set before every Toolhelp call, or the API rejects the structure. It
			// is reset on each pass for the same reason.
			lppe.dwSize = (uint)Marshal.SizeOf(lppe);
			if (Functions.Process32First(hSnapshot, ref lppe) == 0) {
				Functions.CloseToolhelp32Snapshot(hSnapshot);
				return list;
			}
			do {
				ProcEntry entry = new ProcEntry();
				entry.ExeName = lppe.szExeFile;
				entry.ID = lppe.th32ProcessID;
				list.Add(entry);
				lppe.dwSize = (uint)Marshal.SizeOf(lppe);
			}
			while (Functions.Process32Next(hSnapshot, ref lppe) != 0);
			// The snapshot handle has to be closed on every exit path, including the early return
			// above.
			Functions.CloseToolhelp32Snapshot(hSnapshot);
			return list;
		}
#endregion

		/// <summary>
		/// Kill a Process by ID
		/// </summary>
		/// <param name="procID">The process ID</param>
		public static bool KillProcess(uint procID)
		{
			try
			{
				using (Process kproc = Process.GetProcessById((int)procID))
				{
					kproc.Kill();
				}
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static int GetCurrentProcessID()
		{
			// Reads the current process handle straight from the kernel's user data page. The page
			// sits at a different fixed address on ARM than on x86, so the CPU type picks the
			// base.
			uint userKData = (uint)(GetCPUArchitecture() == PROCESSOR_ARCHITECTURE.PROCESSOR_ARCHITECTURE_ARM ? PUserKDataARM : PUserKDataX86);
			IntPtr data = new IntPtr((int)userKData + (int)SYSHANDLE_OFFSET);
			// Each slot in the system handle table is 4 bytes, so slot SH_CURPROC (2) is at byte
			// offset 8.
			return Marshal.ReadInt32(data, (int)(SH_CURPROC * 4));
		}

		public static int GetCurrentThreadID()
		{
			uint userKData = (uint)(GetCPUArchitecture() == PROCESSOR_ARCHITECTURE.PROCESSOR_ARCHITECTURE_ARM ? PUserKDataARM : PUserKDataX86);
			IntPtr data = new IntPtr((int)userKData + (int)SYSHANDLE_OFFSET);
			// SH_CURTHREAD (1) gives byte offset 4 into the same table.
			return Marshal.ReadInt32(data, (int)(SH_CURTHREAD * 4));
		}

#region Enumerate Threads
		public static PROCESSOR_ARCHITECTURE GetCPUArchitecture()
		{
			SYSTEM_INFO sysinfo = new SYSTEM_INFO();
			Functions.GetSystemInfo(ref sysinfo);
			return (PROCESSOR_ARCHITECTURE)sysinfo.wProcessorArchitecture;
		}

		public static List<ThreadEntry> EnumerateThreads()
		{
			return EnumerateThreads(Process.GetCurrentProcess().Id);
		}

		public static List<ThreadEntry> EnumerateThreads(int processId)
		{
			List<ThreadEntry> list = new List<ThreadEntry>();
			// A processId of 0 is passed through and makes the filter below accept threads of
			// every process.
			IntPtr hSnapshot = Functions.CreateToolhelp32Snapshot(TH32CS_SNAPTHREAD, (uint)processId);
			if (hSnapshot == IntPtr.Zero) { return list; }
			try {
				byte[] THREADENTRY = new THREADENTRY32().ToByteArray();
				int ret = Functions.Thread32First(hSnapshot, THREADENTRY);
				// Thread32First and Thread32Next return 1 while there are entries. Any other value
				// ends the loop.
				while (ret == 1) {
					THREADENTRY32 it = new THREADENTRY32(THREADENTRY);
					if (processId == 0 || (int)it.th32OwnerProcessID == processId) {
						ThreadEntry entry = new ThreadEntry();
						entry.Usage = it.cntUsage;
						entry.ThreadID = it.th32ThreadID;
						entry.OwnerProcessID = it.th32OwnerProcessID;
						entry.BasePri = it.tpBasePri;
						entry.DeltaPri = it.tpDeltaPri;
						list.Add(entry);
					}
					ret = Functions.Thread32Next(hSnapshot, THREADENTRY);
				}
			} catch {
				
			}
			// Every exception inside the loop is swallowed, so the snapshot is always closed. The
			// caller gets whatever threads were read before the failure.
			Functions.CloseToolhelp32Snapshot(hSnapshot);
			return list;
		}
#endregion
#endregion
#region Text Handling
		/// <summary>
		/// Measures the size of a string based on a bounding rectangle.
		/// </summary>
		/// <param name="gr"> The graphics object to which we wish to draw the string.</param>
		/// <param name="text">The string in question.</param>
		/// <param name="rect"> The bounding rectangle.</param>
		/// <returns>The recommended size for the drawing area.</returns>
		public static Size MeasureString(Graphics gr, string text, Rectangle rect, bool textboxControl) {
			Rect recout = new Rect(rect);
			IntPtr hdc = gr.GetHdc();
			try {
				// DT_CALCRECT only measures and draws nothing. Width and height come back in
				// recout.
				int flags = DT_CALCRECT | DT_WORDBREAK;
				if (textboxControl) { flags |= DT_EDITCONTROL; }
				Functions.DrawText(hdc, text, text.Length, ref recout, flags);
				gr.ReleaseHdc(hdc);
			} catch {
				// The HDC must be released on both paths, or later drawing on gr fails. An error
				// during release is ignored so that the original exception is rethrown.
				try { gr.ReleaseHdc(hdc); } catch { }
				throw;
			}
			// For edit-control measuring, 6 pixels are added to the height as a margin.
			return new Size(recout.Right - recout.Left, recout.Bottom - recout.Top + (textboxControl ? 6 : 0));
		}
#endregion
		/// <summary>
		/// Returns onError when the call fails. The capacity passed to the call matches the
		/// StringBuilder's 256 characters.
		/// </summary>
		public static string GetOemInfo(string onError) {
			StringBuilder resultingValue = new StringBuilder(256);
			
			if (Functions.SystemParametersInfoW(SystemParametersInfoActions.SPI_GETOEMINFO, (uint)resultingValue.Capacity, resultingValue, 0) == 0) 
			{ 
				return onError; 
			}
			return resultingValue.ToString().Trim();
		}
		public static string GetOemInfo()
		{
			string T = GetOemInfo(null);
			// Null is used as the failure marker, so failure turns into an exception.
			if (T == null) { throw new Exception("Error getting OEM info."); }
			return T;
		}
		public static string GetPlatformType(string onError)
		{
			StringBuilder resultingValue = new StringBuilder(50);

			if (Functions.SystemParametersInfoW(SystemParametersInfoActions.SPI_GETPLATFORMTYPE, (uint)resultingValue.Capacity, resultingValue, 0) == 0)
			{
				return onError;
			}
			return resultingValue.ToString();
		}
		public static string GetPlatformType()
		{
			string T = GetPlatformType(null);
			if (T == null) { throw new Exception("Error getting platform info."); }
			return T;
		}

		public static string GetDeviceString()
		{
			return GetOemInfo("Unknown");
		}
	}
}
