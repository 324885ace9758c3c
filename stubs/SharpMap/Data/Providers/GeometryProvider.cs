// Stand-in for SharpMap 0.9's SharpMap.Data.Providers.GeometryProvider: a data source of one
// geometry held in memory (Open and Close have nothing to do). Its feature has no attributes.
using SharpMap.Geometries;

namespace SharpMap.Data.Providers
{
    public class GeometryProvider : IProvider
    {
        private readonly Geometry geometry;

        public GeometryProvider(Geometry geometry)
        {
            this.geometry = geometry;
        }

        public void Open()
        {
        }

        public void Close()
        {
        }

        public void ExecuteIntersectionQuery(BoundingBox box, FeatureDataSet ds)
        {
            FeatureDataTable table = new FeatureDataTable();
            table.Columns.Add("Oid", typeof(int));
            if (box.Intersects(geometry.GetBoundingBox()))
            {
                FeatureDataRow row = (FeatureDataRow)table.NewRow();
                row[0] = 0;
                row.Geometry = geometry;
                table.Rows.Add(row);
            }
            ds.Tables.Add(table);
        }
    }
}
