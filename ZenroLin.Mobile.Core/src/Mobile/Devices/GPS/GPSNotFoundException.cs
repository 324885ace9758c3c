using System;

namespace ZenroLin.Mobile.Devices.GPS
{
    /// <summary>
    /// Thrown when no GPS device or GPS driver is present.
    /// </summary>
    public class GPSNotFoundException : Exception
    {
        public GPSNotFoundException(string message) : base(message)
        {
        }
    }
}
