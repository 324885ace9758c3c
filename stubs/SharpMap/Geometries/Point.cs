// Stand-in for SharpMap 0.9's SharpMap.Geometries.Point: a position in world units.
using System.IO;

namespace SharpMap.Geometries
{
    /// <summary>
    /// A world position whose bounding box is the point itself and whose WKB form is a
    /// little-endian Point.
    /// </summary>
    public class Point : Geometry
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public override BoundingBox GetBoundingBox()
        {
            return new BoundingBox(this, this);
        }

        public System.Drawing.Point TransformToImage(Map map)
        {
            return map.WorldToImage(this);
        }

        internal override void WriteWkb(BinaryWriter writer)
        {
            WriteHeader(writer, 1);
            writer.Write(X);
            writer.Write(Y);
        }
    }
}
