// Stand-in for SharpMap 0.9's SharpMap.Layers.VectorLayer: a layer of features from a data source
// (ShapeFile, GeometryProvider), drawn with its Style. Envelope is the box around all its features
// (null when it has none). The map draws every layer in the layer's own coordinates: no coordinate
// transformation is ever set (CoordinateTransformation is null), and SRID is kept as given. The
// layer's name is not shown anywhere.
using System;
using System.Drawing;
using SharpMap.CoordinateSystems.Transformations;
using SharpMap.Data;
using SharpMap.Data.Providers;
using SharpMap.Geometries;
using SharpMap.Rendering;
using SharpMap.Styles;
using Point = SharpMap.Geometries.Point;

namespace SharpMap.Layers
{
    public class VectorLayer : IDisposable
    {
        private static readonly BoundingBox Everywhere = new BoundingBox(new Point(double.MinValue, double.MinValue), new Point(double.MaxValue, double.MaxValue));

        public VectorLayer(string layerName)
        {
            Style = new VectorStyle();
        }

        public IProvider DataSource { get; set; }
        public int SRID { get; set; }
        public VectorStyle Style { get; private set; }

        public ICoordinateTransformation CoordinateTransformation
        {
            get { return null; }
        }

        public BoundingBox Envelope
        {
            get
            {
                BoundingBox envelope = null;
                foreach (FeatureDataRow row in Features(Everywhere).Rows)
                {
                    BoundingBox box = row.Geometry.GetBoundingBox();
                    envelope = envelope == null ? box : envelope.Join(box);
                }
                return envelope;
            }
        }

        // The layer holds nothing that needs releasing: its data source keeps its features in memory.
        public void Dispose()
        {
        }

        internal void Render(Graphics g, Map map)
        {
            foreach (FeatureDataRow row in Features(map.Envelope).Rows)
                VectorRenderer.Draw(g, map, row.Geometry, Style);
        }

        private FeatureDataTable Features(BoundingBox box)
        {
            FeatureDataSet features = new FeatureDataSet();
            DataSource.Open();
            try
            {
                DataSource.ExecuteIntersectionQuery(box, features);
            }
            finally
            {
                DataSource.Close();
            }
            return features.Tables[0];
        }
    }
}
