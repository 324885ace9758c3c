using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace ZenroLin.Mobile.Devices.Network
{
    /// <summary>
    /// The serving cell tower as the phone radio reports it (Radio Interface Layer, ril.dll).
    /// </summary>
    public class CellTowerInfo
    {
        /// <summary>
        /// "MCC-MNC-LAC-CellID", e.g. "655-1-1234-56789".
        /// </summary>
        public string TowerID { get; set; }

        /// <summary>
        /// The received signal level the radio reports.
        /// </summary>
        public int SignalLevel { get; set; }
    }

    /// <summary>
    /// Reads the serving cell tower from the phone radio. A device without a phone radio (no
    /// ril.dll, or no answer within 5 seconds) has no tower: the methods then return null.
    /// </summary>
    public static class CellTowerLocationUtil
    {
        private const int RILResultOK = 1;
        private const int RILTimeout = 5000;

        private delegate void RILResultCallback(uint dwCode, int hrCmdID, IntPtr lpData, uint cbData, uint dwParam);
        private delegate void RILNotifyCallback(uint dwCode, IntPtr lpData, uint cbData, uint dwParam);

        [DllImport("ril.dll")]
        private static extern int RIL_Initialize(uint dwIndex, RILResultCallback pfnResult, RILNotifyCallback pfnNotify, uint dwNotificationClasses, uint dwParam, out IntPtr lphRil);

        [DllImport("ril.dll")]
        private static extern int RIL_GetCellTowerInfo(IntPtr hRil);

        [DllImport("ril.dll")]
        private static extern int RIL_Deinitialize(IntPtr hRil);

        /// <summary>
        /// RILCELLTOWERINFO as far as it is read here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RILCELLTOWERINFO
        {
            public uint cbSize;
            public uint dwParams;
            public uint dwMobileCountryCode;
            public uint dwMobileNetworkCode;
            public uint dwLocationAreaCode;
            public uint dwCellID;
            public uint dwBaseStationID;
            public uint dwBroadcastControlChannel;
            public uint dwRxLevel;
        }

        private static readonly object lockObject = new object();

        /// <summary>
        /// The serving cell tower, or null when there is none.
        /// </summary>
        public static CellTowerInfo GetCellTowerInfo()
        {
            lock (lockObject)
            {
                CellTowerInfo info = null;
                IntPtr hRil = IntPtr.Zero;
                using (ManualResetEvent answered = new ManualResetEvent(false))
                {
                    RILResultCallback result = (dwCode, hrCmdID, lpData, cbData, dwParam) =>
                    {
                        if (dwCode == RILResultOK && lpData != IntPtr.Zero)
                        {
                            RILCELLTOWERINFO tower = (RILCELLTOWERINFO)Marshal.PtrToStructure(lpData, typeof(RILCELLTOWERINFO));
                            info = new CellTowerInfo
                            {
                                TowerID = String.Format("{0}-{1}-{2}-{3}", tower.dwMobileCountryCode, tower.dwMobileNetworkCode, tower.dwLocationAreaCode, tower.dwCellID),
                                SignalLevel = (int)tower.dwRxLevel
                            };
                        }
                        answered.Set();
                    };
                    RILNotifyCallback notify = (dwCode, lpData, cbData, dwParam) => { };

                    try
                    {
                        if (RIL_Initialize(1, result, notify, 0, 0, out hRil) < 0)
                            return null;
                        if (RIL_GetCellTowerInfo(hRil) < 0)
                            return null;
                        answered.WaitOne(RILTimeout, false);
                    }
                    catch (DllNotFoundException)
                    {
                        return null;
                    }
                    catch (EntryPointNotFoundException)
                    {
                        return null;
                    }
                    finally
                    {
                        if (hRil != IntPtr.Zero)
                            RIL_Deinitialize(hRil);
                        GC.KeepAlive(result);
                        GC.KeepAlive(notify);
                    }
                }
                return info;
            }
        }

        /// <summary>
        /// The position of the serving cell tower as { latitude, longitude }, or null: the radio
        /// tells the tower, not where it stands, and this device has no source that resolves a
        /// tower to a position.
        /// </summary>
        public static double[] GetCellTowerLocation()
        {
            return null;
        }
    }
}
