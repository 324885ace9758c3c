// Part of the SharpMap 0.9 stand-in: the lines (a shapefile PolyLine, one or more parts) or the
// polygon (a shapefile Polygon, its rings outer and inner alike) of one feature.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SharpMap.Geometries
{
    internal sealed class Shape : Geometry
    {
        private readonly BoundingBox box;

        internal Shape(bool polygon, List<Point[]> parts)
        {
            Polygon = polygon;
            Parts = parts;
            IEnumerable<Point> all = parts.SelectMany(part => part);
            if (all.Any())
                box = new BoundingBox(new Point(all.Min(p => p.X), all.Min(p => p.Y)), new Point(all.Max(p => p.X), all.Max(p => p.Y)));
        }

        internal bool Polygon { get; private set; }
        internal List<Point[]> Parts { get; private set; }

        // A shape without points is at no place: its box is empty (null).
        public override BoundingBox GetBoundingBox()
        {
            return box;
        }

        internal override void WriteWkb(BinaryWriter writer)
        {
            WriteHeader(writer, Polygon ? 3u : 5u);
            writer.Write((uint)Parts.Count);
            foreach (Point[] part in Parts)
            {
                if (!Polygon)
                    WriteHeader(writer, 2);
                writer.Write((uint)part.Length);
                foreach (Point p in part)
                {
                    writer.Write(p.X);
                    writer.Write(p.Y);
                }
            }
        }
    }
}
