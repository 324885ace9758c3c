// Stand-in for SharpMap 0.9's SharpMap.Geometries.Geometry: the base of the map's shapes (Point,
// and the lines and polygons of a shapefile), with their bounding box and their Well-Known Binary
// form (little-endian; a Point is WKB Point, a polygon WKB Polygon with all its rings, lines WKB
// MultiLineString). GeomFromWKB reads those three forms.
using System;
using System.Collections.Generic;
using System.IO;

namespace SharpMap.Geometries
{
    public abstract class Geometry
    {
        public abstract BoundingBox GetBoundingBox();

        internal abstract void WriteWkb(BinaryWriter writer);

        public byte[] AsBinary()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                    WriteWkb(writer);
                return stream.ToArray();
            }
        }

        public static Geometry GeomFromWKB(byte[] data)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
            {
                uint type = ReadHeader(reader);
                if (type == 1)
                    return new Point(reader.ReadDouble(), reader.ReadDouble());
                if (type != 3 && type != 5)
                    throw new NotSupportedException("WKB geometry type " + type + " is not read here.");
                List<Point[]> parts = new List<Point[]>();
                uint count = reader.ReadUInt32();
                for (uint i = 0; i < count; i++)
                {
                    if (type == 5 && ReadHeader(reader) != 2)
                        throw new NotSupportedException("A WKB MultiLineString holds only LineStrings.");
                    Point[] points = new Point[reader.ReadUInt32()];
                    for (int k = 0; k < points.Length; k++)
                        points[k] = new Point(reader.ReadDouble(), reader.ReadDouble());
                    parts.Add(points);
                }
                return new Shape(type == 3, parts);
            }
        }

        private static uint ReadHeader(BinaryReader reader)
        {
            if (reader.ReadByte() != 1)
                throw new NotSupportedException("Only little-endian WKB is read here.");
            return reader.ReadUInt32();
        }

        internal static void WriteHeader(BinaryWriter writer, uint type)
        {
            writer.Write((byte)1);
            writer.Write(type);
        }
    }
}
