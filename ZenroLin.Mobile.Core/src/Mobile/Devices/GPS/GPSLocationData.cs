/*
 * Carries one location snapshot copied out of the shared GPSUtil by GetGPSLocationData. The
 * constructor sets LocationDate to DateTime.MinValue, which GetGPSLocationData treats as a
 * snapshot that never got a fix and reports with LocationValid false.
 */
using System;

namespace ZenroLin.Mobile.Devices.GPS
{
    public class GPSLocationData
    {
        public GPSLocationData()
        {
            LocationDate = DateTime.MinValue;
        }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public DateTime LocationDate { get; set; }
        public bool Triangulated { get; set; }
        public bool LocationValid { get; set; }
        public string CellTowerID { get; set; }
        public int CellSignalLevel { get; set; }
        public float SpeedKmph { get; set; }
        public float Heading { get; set; }
        public float Altitude { get; set; }
        public int Satelites { get; set; }   
    }
}
