/*
 * Reads phone identity strings through TAPI: initialize a line application, negotiate an API
 * version for device 0, open that line with monitor privilege, then query general line info and
 * slice five Unicode strings out of the returned buffer. Every failing step releases whatever
 * handles it already holds and returns early, so the related fields stay null. The fields are
 * written only by GetDeviceInfo, so callers must go through GetInfo or LoadDeviceInfo before
 * reading the properties.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
namespace ZenroLin.Mobile.WinApi {
	public class TAPIDeviceInfo
	{
		private string _manufacture;
		private string _model;
		private string _revision;
		private string _serialNumber;
		private string _subscriberID;

		public string Manufacture { get { return _manufacture; } }
		public string Model { get { return _model; } }
		/// <summary>
		/// The comparison ignores case, and it returns false while Model is still null.
		/// </summary>
		public bool IsEmulator() { return "Microsoft DeviceEmulator".Equals(Model, StringComparison.InvariantCultureIgnoreCase); }
		public string Revision { get { return _revision; } }
		public string SerialNumber { get { return _serialNumber; } }
		public string SubscriberID { get { return _subscriberID; } }

		public void LoadDeviceInfo()
		{
			GetDeviceInfo();
		}

		public static TAPIDeviceInfo GetInfo() {
			TAPIDeviceInfo R = new TAPIDeviceInfo();
			R.GetDeviceInfo();
			return R;
		}
		private void GetDeviceInfo()
		{
			IntPtr hLineApp;
			uint NumberOfDevicesAvailable;
			// TAPI packs the major version in the high word and the minor in the low word, so this
			// asks for 2.0.
			uint ApiVersion = 0x00020000;
			LINEINITIALIZEEXPARAMS InitParams;
			InitParams = new LINEINITIALIZEEXPARAMS();
			// The API reads dwTotalSize to learn how large the structure it was handed is.
			InitParams.dwTotalSize = (uint)Marshal.SizeOf(InitParams);
			InitParams.dwNeededSize = InitParams.dwTotalSize;
			InitParams.dwOptions = WinApi.LINEINITIALIZEEXOPTION_USEEVENT;
			InitParams.hEvent = IntPtr.Zero;
			InitParams.hCompletionPort = IntPtr.Zero;

			LineErrReturn returnvalue = Functions.lineInitializeEx(out hLineApp, IntPtr.Zero, IntPtr.Zero, null, out NumberOfDevicesAvailable, ref ApiVersion, ref InitParams);
			// No handle exists yet on failure, so there is nothing to shut down.
			if (returnvalue != LineErrReturn.LINE_OK) {
				return;
			}
			int rtnValue = 0;
			int APIVersion;
			// Accepts versions from 1.4 through 2.0.
			int lowVersion = 0x00010004;
			int highVersion = 0x00020000;
			LINEEXTENSIONID extensionId;
			rtnValue = Functions.lineNegotiateAPIVersion(hLineApp, 0, lowVersion, highVersion, out APIVersion, out extensionId);
			if (rtnValue != 0) {
				Functions.lineShutdown(hLineApp);
				return;
			}
			IntPtr hLine = IntPtr.Zero;
			// This opens device 0 with monitor privilege only, which reads line info without
			// taking ownership of calls.
			rtnValue = Functions.lineOpen(hLineApp, 0, out hLine, APIVersion, 0, 0, WinApi.LINECALLPRIVILEGE_MONITOR, (int) WinApi.LINEMEDIAMODE_INTERACTIVEVOICE, IntPtr.Zero);
			if (rtnValue != 0) {
				Functions.lineShutdown(hLineApp);
				return;
			}
		    //create lineGetGeneralInfo buffer
			// first informs API how big the real size is
			int lineGenInfoSize = Marshal.SizeOf(new LINEGENERALINFO());
			byte[] lpBuff = new byte[lineGenInfoSize];
			byte[] sizeBytes = BitConverter.GetBytes(lineGenInfoSize);
			int i;
			// The buffer length is written little-endian into the first four bytes (dwTotalSize),
			// as the API expects.
			for (i = 0; i < sizeBytes.Length; i++) { lpBuff[i] = sizeBytes[i]; }
			rtnValue = Functions.lineGetGeneralInfo(hLine, lpBuff);
			// Bytes 4 to 7 hold dwNeededSize; for example, a 52-byte probe that reports 300 leads
			// to a 300-byte buffer on the next call.
			int lineGenInfoSizeTotal = System.BitConverter.ToInt32(lpBuff, 4);
			// now lpBuff is updated to real size
			lpBuff = new byte[lineGenInfoSizeTotal];
			sizeBytes = BitConverter.GetBytes(lineGenInfoSizeTotal);
			for (i = 0; i < sizeBytes.Length; i++) { lpBuff[i] = sizeBytes[i]; }
			// the real lineGetGeneralInfo call
			rtnValue = Functions.lineGetGeneralInfo(hLine, lpBuff);
			// Only this second call's result is checked.
			if (rtnValue != 0) {
				Functions.lineClose(hLine);
				Functions.lineShutdown(hLineApp);
				return;
			}
			// lineGetGeneralInfo returns: manufacturer, model name, model number,
			// serial number and subscriber number in the buffer. for simplicity, 
			// ignores all other data
			int tempSize = System.BitConverter.ToInt32(lpBuff, 12);
			// Each field is a size/offset pair of ints, with the offset counted from the start of
			// the buffer; the text is cut at its first NUL character.
			int tempOffset = System.BitConverter.ToInt32(lpBuff, 16);
			if (tempSize > 0 && tempOffset > 0) {
				this._manufacture = Encoding.Unicode.GetString(lpBuff, tempOffset, tempSize);
				this._manufacture = this._manufacture.Substring(0, this._manufacture.IndexOf('\0'));
			}
			// The pair at 20/24 holds the model.
			tempSize = System.BitConverter.ToInt32(lpBuff, 20);
			tempOffset = System.BitConverter.ToInt32(lpBuff, 24);
			if (tempSize > 0 && tempOffset > 0) {
				this._model = Encoding.Unicode.GetString(lpBuff, tempOffset, tempSize);
				this._model = this._model.Substring(0, this._model.IndexOf('\0'));
			}
			// The pair at 28/32 fills Revision.
			tempSize = System.BitConverter.ToInt32(lpBuff, 28);
			tempOffset = System.BitConverter.ToInt32(lpBuff, 32);
			if (tempSize > 0 && tempOffset > 0) {
				this._revision = Encoding.Unicode.GetString(lpBuff, tempOffset, tempSize);
				this._revision = this._revision.Substring(0, this._revision.IndexOf('\0'));
			}
			// The pair at 36/40 holds the serial number.
			tempSize = System.BitConverter.ToInt32(lpBuff, 36);
			tempOffset = System.BitConverter.ToInt32(lpBuff, 40);
			if (tempSize > 0 && tempOffset > 0) {
				this._serialNumber = Encoding.Unicode.GetString(lpBuff, tempOffset, tempSize);
				this._serialNumber = this._serialNumber.Substring(0, this._serialNumber.IndexOf('\0'));
			}
			// The pair at 44/48 holds the subscriber ID.
			tempSize = System.BitConverter.ToInt32(lpBuff, 44);
			tempOffset = System.BitConverter.ToInt32(lpBuff, 48);
			if (tempSize > 0 && tempOffset > 0) {
				this._subscriberID = Encoding.Unicode.GetString(lpBuff, tempOffset, tempSize);
				this._subscriberID = this._subscriberID.Substring(0, this._subscriberID.IndexOf('\0'));
			}
			// The line is closed before the application handle is shut down, the reverse of the
			// order in which they were opened.
			Functions.lineClose(hLine);
			Functions.lineShutdown(hLineApp);
		}
	}
}
