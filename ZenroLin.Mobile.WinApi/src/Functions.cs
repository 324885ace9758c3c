/*
 * Declares P/Invoke entry points into Windows CE system libraries for process and thread
 * snapshots, power, time, windows and drawing, hotkeys, TAPI lines, calls and SMS. Most are thin
 * externs whose return codes callers must check themselves. Only MakeCall and SendSmsMessage wrap
 * a private import. Several take structs and enums declared alongside in this namespace, whose
 * layouts must match the native ones exactly.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
namespace ZenroLin.Mobile.WinApi {
	/// <summary>
	/// The Windows CE system calls used by the program (coredll, aygshell, cellcore, sms, phone, toolhelp).
	/// </summary>
	public static class Functions
	{
		/// <summary>
		/// Shared library name for the core imports; the TAPI block names the same DLL literally.
		/// </summary>
		const string Core = "coredll.dll";

#region Process and thread enumeration (toolhelp)
		/// <summary>
		/// SetLastError lets callers read the failure code through Marshal.GetLastWin32Error when
		/// an invalid handle comes back. The snapshot must be released with
		/// CloseToolhelp32Snapshot.
		/// </summary>
		[DllImport("toolhelp.dll", SetLastError = true)]
		public static extern IntPtr CreateToolhelp32Snapshot(uint flags, uint processID);
		[DllImport("toolhelp.dll")]
		public static extern int CloseToolhelp32Snapshot(IntPtr snapshot);
		[DllImport("toolhelp.dll")]
		public static extern int Process32First(IntPtr snapshot, ref PROCESSENTRY processEntry);
		[DllImport("toolhelp.dll")]
		public static extern int Process32Next(IntPtr snapshot, ref PROCESSENTRY processEntry);
		/// <summary>
		/// The thread entry is passed as raw bytes. THREADENTRY32.ToByteArray builds the 28-byte
		/// buffer with dwSize set, and its byte-array constructor reads the result back.
		/// </summary>
		[DllImport("toolhelp.dll")]
		public static extern int Thread32First(IntPtr snapshot, byte[] threadEntry);
		[DllImport("toolhelp.dll")]
		public static extern int Thread32Next(IntPtr snapshot, byte[] threadEntry);
#endregion
#region System
		[DllImport(Core, SetLastError = true)]
		public static extern IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name);
		[DllImport(Core)]
		public static extern void GetSystemInfo(ref SYSTEM_INFO systemInfo);
		[DllImport(Core)]
		public static extern int SystemParametersInfoW(SystemParametersInfoActions action, uint size, StringBuilder buffer, int winIni);
		/// <summary>
		/// appData and its length are passed through together with version. deviceID is a
		/// caller-allocated buffer that the callee fills, and deviceIDLength reports how many bytes
		/// it used.
		/// </summary>
		[DllImport(Core)]
		public static extern int GetDeviceUniqueID(byte[] appData, int appDataLength, int version, byte[] deviceID, out uint deviceIDLength);
		[DllImport(Core)]
		public static extern int SetSystemPowerState(string systemState, PowerState state, PowerRequirement options);
		[DllImport(Core)]
		public static extern int SetSystemTime(ref ZenroLin.Shared.WinApi.SYSTEMTIME systemTime);
		[DllImport(Core)]
		public static extern int SetTimeZoneInformation(ref ZenroLin.Shared.WinApi.TIME_ZONE_INFORMATION timeZoneInformation);
		/// <summary>
		/// LoadLibrary, GetProcAddress and FreeLibrary carry module and function handles as int, so
		/// a zero return is the failure signal callers see.
		/// </summary>
		[DllImport(Core, EntryPoint = "LoadLibraryW")]
		public static extern int LoadLibrary(string fileName);
		[DllImport(Core)]
		public static extern int FreeLibrary(int module);
		[DllImport(Core, EntryPoint = "GetProcAddressW")]
		public static extern int GetProcAddress(int module, string procName);
		[DllImport(Core)]
		public static extern int CeRunAppAtEvent(string appName, NotificationEvent whichEvent);
		[DllImport(Core)]
		public static extern int PowerPolicyNotify(int message, int data);
		/// <summary>
		/// length is the byte size of the struct being filled, normally Marshal.SizeOf of
		/// SYSTEM_POWER_STATUS_EX2.
		/// </summary>
		[DllImport(Core)]
		public static extern int GetSystemPowerStatusEx2(ref SYSTEM_POWER_STATUS_EX2 status, int length, bool update);
		[DllImport(Core)]
		public static extern int GetIdleTime();
		[DllImport(Core)]
		public static extern int GetTickCount();
		[DllImport(Core)]
		public static extern int NLedGetDeviceInfo(int id, ref int count);
		[DllImport(Core)]
		public static extern int NLedSetDevice(int id, ref NLED_SETTINGS_INFO settings);
		[DllImport(Core)]
		public static extern int DevicePowerNotify(string device, int state, int flags);
#endregion
#region Windows and drawing
		[DllImport(Core)]
		public static extern IntPtr FindWindow(string className, string windowName);
		[DllImport(Core)]
		public static extern IntPtr GetForegroundWindow();
		[DllImport(Core)]
		public static extern int SetForegroundWindow(IntPtr hWnd);
		[DllImport(Core)]
		public static extern int SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, SWP flags);
		[DllImport(Core)]
		public static extern int ShowWindow(IntPtr hWnd, ShowWindow cmdShow);
		[DllImport(Core)]
		public static extern IntPtr GetDC(IntPtr hWnd);
		[DllImport(Core)]
		public static extern int ReleaseDC(IntPtr hDC);
		[DllImport(Core)]
		public static extern int BitBlt(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rop);
		[DllImport(Core)]
		public static extern int DrawText(IntPtr hdc, string text, int length, ref Rect rect, int format);
		[DllImport(Core)]
		public static extern int RegisterHotKey(IntPtr hWnd, int id, int modifiers, int virtualKey);
		[DllImport(Core)]
		public static extern int UnregisterFunc1(int modifiers, int id);
		[DllImport("aygshell.dll")]
		public static extern int SHFullScreen(IntPtr hWnd, SHFS state);
		[DllImport("aygshell.dll")]
		public static extern int AllKeys(bool allKeys);
#endregion
#region Phone (TAPI, SMS)
		/// <summary>
		/// apiVersion goes in as the highest version the caller supports and comes back as the one
		/// granted. numDevs reports how many line devices exist.
		/// </summary>
		[DllImport("coredll.dll", EntryPoint = "lineInitializeEx")]
		public static extern LineErrReturn lineInitializeEx(out IntPtr lineApp, IntPtr instance, IntPtr callback, string friendlyAppName, out uint numDevs, ref uint apiVersion, ref LINEINITIALIZEEXPARAMS initParams);
		[DllImport("coredll.dll")]
		public static extern int lineNegotiateAPIVersion(IntPtr lineApp, int deviceID, int apiLowVersion, int apiHighVersion, out int apiVersion, out LINEEXTENSIONID extensionID);
		[DllImport("coredll.dll")]
		public static extern int lineOpen(IntPtr lineApp, int deviceID, out IntPtr line, int apiVersion, int extVersion, int callbackInstance, int privileges, int mediaModes, IntPtr callParams);
		/// <summary>
		/// The caller sizes the byte array and writes its length into the first DWORD, dwTotalSize,
		/// before calling.
		/// </summary>
		[DllImport("coredll.dll")]
		public static extern int lineGetGeneralInfo(IntPtr line, byte[] lineGeneralInfo);
		[DllImport("coredll.dll")]
		public static extern int lineClose(IntPtr line);
		[DllImport("coredll.dll")]
		public static extern int lineShutdown(IntPtr lineApp);
		[DllImport("phone.dll", EntryPoint = "PhoneMakeCall")]
		static extern int PhoneMakeCall(ref PHONEMAKECALLINFO callInfo);
		[DllImport("sms.dll", EntryPoint = "SmsSendMessage")]
		static extern int SmsSendMessage(string destination, string message);

		/// <summary>Dials the number with the phone application.</summary>
		public static void MakeCall(string number)
		{
			// cbSize must hold the marshalled struct size, computed from the instance, so the
			// phone component knows which layout it received.
			PHONEMAKECALLINFO info = new PHONEMAKECALLINFO();
			info.cbSize = Marshal.SizeOf(info);
			info.pszDestAddress = number;
			PhoneMakeCall(ref info);
		}

		/// <summary>Sends a text message to the number.</summary>
		public static void SendSmsMessage(string destination, string message)
		{
			// Any nonzero result from SmsSendMessage counts as failure and raises a general
			// Exception naming the destination.
			if (SmsSendMessage(destination, message) != 0) { throw new Exception("Could not send the SMS to " + destination); }
		}
#endregion
	}
}
