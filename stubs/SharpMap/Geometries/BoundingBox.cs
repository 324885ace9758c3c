// Stand-in for SharpMap 0.9's SharpMap.Geometries.BoundingBox: an upright rectangle in world
// units, given by two opposite corners in any order. Left is its least x, Top its greatest y.
using System;

namespace SharpMap.Geometries
{
    public class BoundingBox
    {
        public BoundingBox(Point corner, Point opposite)
        {
            Left = Math.Min(corner.X, opposite.X);
            Right = Math.Max(corner.X, opposite.X);
            Bottom = Math.Min(corner.Y, opposite.Y);
            Top = Math.Max(corner.Y, opposite.Y);
        }

        public double Left { get; private set; }
        public double Top { get; private set; }
        internal double Right { get; private set; }
        internal double Bottom { get; private set; }

        public bool Contains(Point p)
        {
            return p.X >= Left && p.X <= Right && p.Y >= Bottom && p.Y <= Top;
        }

        // The box with x widened by dx and y by dy on each side.
        public BoundingBox Grow(double dx, double dy)
        {
            return new BoundingBox(new Point(Left - dx, Bottom - dy), new Point(Right + dx, Top + dy));
        }

        internal bool Intersects(BoundingBox other)
        {
            return other != null && other.Left <= Right && other.Right >= Left && other.Bottom <= Top && other.Top >= Bottom;
        }

        internal BoundingBox Join(BoundingBox other)
        {
            return new BoundingBox(new Point(Math.Min(Left, other.Left), Math.Min(Bottom, other.Bottom)), new Point(Math.Max(Right, other.Right), Math.Max(Top, other.Top)));
        }
    }
}
