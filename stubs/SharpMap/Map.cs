// Stand-in for SharpMap 0.9's SharpMap.Map: a map image of the given size showing its layers.
// Center is the world position at the middle of the image and Zoom the width of the image in world
// units (y grows upwards in the world, downwards in the image). GetMap draws the layers, first
// one first, on a transparent bitmap.
using System;
using System.Collections.Generic;
using System.Drawing;
using SharpMap.Layers;
using Point = SharpMap.Geometries.Point;
using BoundingBox = SharpMap.Geometries.BoundingBox;

namespace SharpMap
{
    public class Map
    {
        private readonly Size size;

        public Map(Size size)
        {
            this.size = size;
            Center = new Point(0, 0);
            Zoom = 1;
            Layers = new List<VectorLayer>();
        }

        public List<VectorLayer> Layers { get; private set; }
        public Point Center { get; private set; }
        public double Zoom { get; set; }

        private double PixelSize
        {
            get { return Zoom / size.Width; }
        }

        // The world area that the image shows.
        internal BoundingBox Envelope
        {
            get
            {
                double halfWidth = Zoom / 2, halfHeight = PixelSize * size.Height / 2;
                return new BoundingBox(new Point(Center.X - halfWidth, Center.Y - halfHeight), new Point(Center.X + halfWidth, Center.Y + halfHeight));
            }
        }

        // Shows all that the layers hold; no change when they hold nothing.
        public void ZoomToExtents()
        {
            BoundingBox extents = null;
            foreach (VectorLayer layer in Layers)
            {
                BoundingBox envelope = layer.Envelope;
                if (envelope != null)
                    extents = extents == null ? envelope : extents.Join(envelope);
            }
            if (extents != null)
                ZoomToBox(extents);
        }

        // Centres the box and zooms so that all of it shows.
        public void ZoomToBox(BoundingBox box)
        {
            Center.X = (box.Left + box.Right) / 2;
            Center.Y = (box.Bottom + box.Top) / 2;
            double zoom = Math.Max(box.Right - box.Left, (box.Top - box.Bottom) * size.Width / size.Height);
            if (zoom > 0)
                Zoom = zoom;
        }

        public Image GetMap()
        {
            Bitmap image = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.Transparent);
                foreach (VectorLayer layer in Layers)
                    layer.Render(g, this);
            }
            return image;
        }

        public Point ImageToWorld(System.Drawing.Point p)
        {
            return new Point(Center.X + (p.X - size.Width / 2.0) * PixelSize, Center.Y - (p.Y - size.Height / 2.0) * PixelSize);
        }

        public System.Drawing.Point WorldToImage(Point p)
        {
            PointF f = WorldToImageF(p);
            return new System.Drawing.Point((int)Math.Round(f.X), (int)Math.Round(f.Y));
        }

        internal PointF WorldToImageF(Point p)
        {
            return new PointF((float)((p.X - Center.X) / PixelSize + size.Width / 2.0), (float)((Center.Y - p.Y) / PixelSize + size.Height / 2.0));
        }
    }
}
