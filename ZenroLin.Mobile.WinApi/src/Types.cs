/*
 * Defines the enums, sequential structs, a byte-packed thread entry and COM interfaces that the
 * imports in the Functions class exchange with native code. Field order, widths and string sizes
 * mirror the native layouts, so sequential layout and the MarshalAs sizes must stay as written.
 * Enum members carry the native constant values, some under two names for the same bit. The second
 * namespace holds time types shared with server data, including a DateTime-to-SYSTEMTIME
 * converter.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
namespace ZenroLin.Mobile.WinApi {
#region Enums
	/// <summary>CeRunAppAtEvent events: NONE removes the registration, INKODEVICE is the wake-up event.</summary>
	public enum NotificationEvent { NONE = 0, INKODEVICE = 11 }
	/// <summary>
	/// These values are passed straight to SetSystemPowerState, so they must equal the native
	/// POWER_STATE flags.
	/// </summary>
	public enum PowerState : uint { POWER_STATE_OFF = 0x00020000, POWER_STATE_RESET = 0x00800000 }
	public enum PowerRequirement : uint { POWER_FORCE = 0x00001000 }
	[Flags]
	public enum SHFS : uint
	{
		SHFS_SHOWTASKBAR = 0x01, SHFS_HIDETASKBAR = 0x02, SHFS_SHOWSIPBUTTON = 0x04, SHFS_HIDESIPBUTTON = 0x08, SHFS_SHOWSTARTICON = 0x10, SHFS_HIDESTARTICON = 0x20,
		/// <summary>
		/// The aliases reuse the flag values above. For example, HideTaskbar and SHFS_HIDETASKBAR
		/// are both 0x02 and can be combined with other flags by bitwise OR.
		/// </summary>
		ShowTaskbar = SHFS_SHOWTASKBAR, HideTaskbar = SHFS_HIDETASKBAR, Showsipbutton = SHFS_SHOWSIPBUTTON, ShowsipbuttonNot = SHFS_HIDESIPBUTTON, ShowStartIcon = SHFS_SHOWSTARTICON, Hidebottomtoolbar = SHFS_HIDESTARTICON
	}
	[Flags]
	public enum SWP : uint { SWP_SHOWWINDOW = 0x0040, SWP_HIDEWINDOW = 0x0080, SHOWWINDOW = SWP_SHOWWINDOW, HIDEWINDOW = SWP_HIDEWINDOW }
	public enum ShowWindow { Show = 5 }
	public enum SystemParametersInfoActions : uint { SPI_GETPLATFORMTYPE = 257, SPI_GETOEMINFO = 258 }
	public enum PROCESSOR_ARCHITECTURE : ushort { PROCESSOR_ARCHITECTURE_INTEL = 0, PROCESSOR_ARCHITECTURE_ARM = 5 }
	public enum LineErrReturn : uint { LINE_OK = 0, LINEERR_NODEVICE = 0x80000035 }
	public enum BufferDisposalFlag { BufferDisposalFlagNone = 0 }
#endregion
#region Structs
	[StructLayout(LayoutKind.Sequential)]
	public struct Rect
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
		/// <summary>
		/// Rectangle.Right and Bottom are exclusive edges (X+Width, Y+Height). A 10x20 rectangle at
		/// (5,5) gives Left 5, Top 5, Right 15 and Bottom 25.
		/// </summary>
		public Rect(Rectangle r) { Left = r.Left; Top = r.Top; Right = r.Right; Bottom = r.Bottom; }
	}

	/// <summary>
	/// Callers set dwSize to the marshalled size before Process32First. The Unicode charset makes
	/// szExeFile an inline buffer of 260 characters.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct PROCESSENTRY
	{
		public uint dwSize;
		public uint cntUsage;
		public uint th32ProcessID;
		public uint th32DefaultHeapID;
		public uint th32ModuleID;
		public uint cntThreads;
		public uint th32ParentProcessID;
		public int pcPriClassBase;
		public uint dwFlags;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string szExeFile;
		public uint th32MemoryBase;
		public uint th32AccessKey;
	}

	/// <summary>
	/// Toolhelp THREADENTRY32, passed to Thread32First/Next as its raw bytes (7 DWORDs).
	/// </summary>
	public class THREADENTRY32
	{
		/// <summary>
		/// Seven 4-byte fields make 28 bytes, the length ToByteArray produces and the byte
		/// constructor reads.
		/// </summary>
		const int Size = 28;
		public uint dwSize = Size;
		public uint cntUsage;
		public uint th32ThreadID;
		public uint th32OwnerProcessID;
		public int tpBasePri;
		public int tpDeltaPri;
		public uint dwFlags;

		public THREADENTRY32() { }
		/// <summary>
		/// Reads each field at offset four times its position, in host byte order. An array shorter
		/// than 28 bytes makes BitConverter throw.
		/// </summary>
		public THREADENTRY32(byte[] data)
		{
			dwSize = BitConverter.ToUInt32(data, 0);
			cntUsage = BitConverter.ToUInt32(data, 4);
			th32ThreadID = BitConverter.ToUInt32(data, 8);
			th32OwnerProcessID = BitConverter.ToUInt32(data, 12);
			tpBasePri = BitConverter.ToInt32(data, 16);
			tpDeltaPri = BitConverter.ToInt32(data, 20);
			dwFlags = BitConverter.ToUInt32(data, 24);
		}
		public byte[] ToByteArray()
		{
			byte[] data = new byte[Size];
			// The priorities are cast to uint without changing their bits, so a tpDeltaPri of -1
			// becomes 0xFFFFFFFF and reads back as -1 through ToInt32.
			uint[] fields = { dwSize, cntUsage, th32ThreadID, th32OwnerProcessID, (uint)tpBasePri, (uint)tpDeltaPri, dwFlags };
			for (int i = 0; i < fields.Length; i++) { BitConverter.GetBytes(fields[i]).CopyTo(data, i * 4); }
			return data;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct SYSTEM_INFO
	{
		public ushort wProcessorArchitecture;
		public ushort wReserved;
		public uint dwPageSize;
		/// <summary>
		/// The IntPtr fields make the struct size follow the pointer width of the process.
		/// </summary>
		public IntPtr lpMinimumApplicationAddress;
		public IntPtr lpMaximumApplicationAddress;
		public IntPtr dwActiveProcessorMask;
		public uint dwNumberOfProcessors;
		public uint dwProcessorType;
		public uint dwAllocationGranularity;
		public ushort wProcessorLevel;
		public ushort wProcessorRevision;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct SYSTEM_POWER_STATUS_EX2
	{
		public byte ACLineStatus;
		public byte BatteryFlag;
		public byte BatteryLifePercent;
		public byte Reserved1;
		public int BatteryLifeTime;
		public int BatteryFullLifeTime;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct NLED_SETTINGS_INFO
	{
		public int LedNum;
		public int OffOnBlink;
		public int TotalCycleTime;
		public int OnTime;
		public int OffTime;
		public int MetaCycleOn;
		public int MetaCycleOff;
	}

	/// <summary>
	/// Strings in this struct marshal as pointers to Unicode text. MakeCall fills only cbSize and
	/// pszDestAddress, leaving the rest null or zero.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	struct PHONEMAKECALLINFO
	{
		public int cbSize;
		public int dwFlags;
		public string pszDestAddress;
		public string pszAppName;
		public string pszCalledParty;
		public string pszComment;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct LINEINITIALIZEEXPARAMS
	{
		/// <summary>
		/// dwTotalSize must hold the struct size before lineInitializeEx is called. dwOptions
		/// chooses how events are delivered, through hEvent or hCompletionPort.
		/// </summary>
		public uint dwTotalSize;
		public uint dwNeededSize;
		public uint dwUsedSize;
		public uint dwOptions;
		public IntPtr hEvent;
		public IntPtr hCompletionPort;
		public uint dwCompletionKey;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct LINEEXTENSIONID { public uint dwExtensionID0, dwExtensionID1, dwExtensionID2, dwExtensionID3; }

	/// <summary>
	/// TAPI LINEGENERALINFO header; the strings follow it in the same buffer at the offsets it gives.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LINEGENERALINFO
	{
		/// <summary>
		/// Each string's Offset counts bytes from the start of the whole buffer, not from the end
		/// of this header.
		/// </summary>
		public int dwTotalSize, dwNeededSize, dwUsedSize;
		public int dwManufacturerSize, dwManufacturerOffset, dwModelSize, dwModelOffset, dwRevisionSize, dwRevisionOffset;
		public int dwSerialNumberSize, dwSerialNumberOffset, dwSubscriberNumberSize, dwSubscriberNumberOffset;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct ImageInfo
	{
		public Guid RawDataFormat;
		public int PixelFormat;
		public uint Width;
		public uint Height;
		public uint TileWidth;
		public uint TileHeight;
		public double Xdpi;
		public double Ydpi;
		public uint Flags;
	}
#endregion
#region Imaging (COM)
	/// <summary>
	/// Methods map to COM vtable slots in declaration order, so entries must not be reordered or
	/// removed.
	/// </summary>
	[ComImport, Guid("327ABDA7-072B-11D3-9D7B-0000F81EF32E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IImagingFactory
	{
		void CreateImageFromStream();
		void CreateImageFromFile(string filename, out IImage image);
		void CreateImageFromBuffer(byte[] buffer, uint size, BufferDisposalFlag disposalFlag, out IImage image);
	}

	[ComImport, Guid("327ABDA9-072B-11D3-9D7B-0000F81EF32E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IImage
	{
		void GetPhysicalDimension(out Size size);
		void GetImageInfo(out ImageInfo info);
		void SetImageFlags(uint flags);
		void Draw(IntPtr hdc, ref Rect dstRect, IntPtr srcRect);
	}
#endregion
}
namespace ZenroLin.Shared.WinApi {
	[StructLayout(LayoutKind.Sequential)]
	public struct SYSTEMTIME
	{
		public ushort wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
		/// <summary>
		/// Copies the calendar fields as they are, with no time zone conversion. DayOfWeek casts
		/// directly because Sunday is 0 in both.
		/// </summary>
		public static SYSTEMTIME FromDateTime(DateTime time)
		{
			SYSTEMTIME s = new SYSTEMTIME();
			s.wYear = (ushort)time.Year; s.wMonth = (ushort)time.Month; s.wDayOfWeek = (ushort)time.DayOfWeek; s.wDay = (ushort)time.Day;
			s.wHour = (ushort)time.Hour; s.wMinute = (ushort)time.Minute; s.wSecond = (ushort)time.Second; s.wMilliseconds = (ushort)time.Millisecond;
			return s;
		}
	}

	/// <summary>
	/// Win32 TIME_ZONE_INFORMATION; the server sends it in LoginResult, so its fields are plain and serialisable.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct TIME_ZONE_INFORMATION
	{
		/// <summary>
		/// Bias is in minutes, with UTC equal to local time plus Bias. The names are inline
		/// 32-character Unicode buffers.
		/// </summary>
		public int Bias;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string StandardName;
		public SYSTEMTIME StandardDate;
		public int StandardBias;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string DaylightName;
		public SYSTEMTIME DaylightDate;
		public int DaylightBias;
	}
}
