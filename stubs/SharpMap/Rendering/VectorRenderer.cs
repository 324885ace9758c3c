// Part of the SharpMap 0.9 stand-in: draws one geometry of a layer on the map image with
// System.Drawing, as the layer's VectorStyle says.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using SharpMap.Geometries;
using SharpMap.Styles;
using Point = SharpMap.Geometries.Point;

namespace SharpMap.Rendering
{
    internal static class VectorRenderer
    {
        private const float DotSize = 8;

        internal static void Draw(Graphics g, Map map, Geometry geometry, VectorStyle style)
        {
            Point point = geometry as Point;
            if (point != null)
            {
                // A point is drawn here as a fixed 8-pixel dot in the Fill brush, or not at all
                // when Fill is null, while SharpMap's vector renderer draws the style's symbol
                // image at the point.
                PointF p = map.WorldToImageF(point);
                if (style.Fill != null)
                    g.FillEllipse(style.Fill, p.X - DotSize / 2, p.Y - DotSize / 2, DotSize, DotSize);
                return;
            }
            Shape shape = (Shape)geometry;
            using (GraphicsPath path = new GraphicsPath(FillMode.Alternate))
            {
                foreach (Point[] part in shape.Parts.Where(part => part.Length > 1))
                {
                    path.StartFigure();
                    path.AddLines(part.Select(map.WorldToImageF).ToArray());
                    if (shape.Polygon)
                        path.CloseFigure();
                }
                if (shape.Polygon && style.Fill != null)
                    g.FillPath(style.Fill, path);
                if ((style.EnableOutline || !shape.Polygon) && style.Outline != null)
                    g.DrawPath(style.Outline, path);
            }
        }
    }
}
