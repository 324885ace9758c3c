namespace ZenroLin.Mobile.Devices.GPS
{
    /// <summary>
    /// A position in three dimensions: X is the longitude and Y the latitude in degrees, Z the
    /// altitude in metres.
    /// </summary>
    public class ThreeDPoint
    {
        public ThreeDPoint(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
    }
}
