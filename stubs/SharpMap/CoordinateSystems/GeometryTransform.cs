// Stand-in for SharpMap 0.9's coordinate transformation types in
// SharpMap.CoordinateSystems.Transformations: ICoordinateTransformation (its MathTransform),
// IMathTransform (a transform of [x, y] and its inverse) and GeometryTransform, which moves a
// point, or a box (the box around its four moved corners), through a transform.
using System;
using SharpMap.Geometries;

namespace SharpMap.CoordinateSystems.Transformations
{
    public interface ICoordinateTransformation
    {
        IMathTransform MathTransform { get; }
    }

    public interface IMathTransform
    {
        IMathTransform Inverse();
        double[] Transform(double[] point);
    }

    public static class GeometryTransform
    {
        public static Point TransformPoint(Point p, IMathTransform transform)
        {
            double[] moved = transform.Transform(new[] { p.X, p.Y });
            return new Point(moved[0], moved[1]);
        }

        public static BoundingBox TransformBox(BoundingBox box, IMathTransform transform)
        {
            Point[] corners =
            {
                TransformPoint(new Point(box.Left, box.Bottom), transform),
                TransformPoint(new Point(box.Left, box.Top), transform),
                TransformPoint(new Point(box.Right, box.Bottom), transform),
                TransformPoint(new Point(box.Right, box.Top), transform)
            };
            BoundingBox moved = corners[0].GetBoundingBox();
            for (int i = 1; i < corners.Length; i++)
                moved = moved.Join(corners[i].GetBoundingBox());
            return moved;
        }
    }
}
