// Stand-in for SharpMap 0.9's SharpMap.Data.Providers.IProvider: a layer's data source.
// ExecuteIntersectionQuery adds to the data set a table of the features whose bounding box meets
// the given box.
using SharpMap.Geometries;

namespace SharpMap.Data.Providers
{
    public interface IProvider
    {
        void Open();
        void Close();
        void ExecuteIntersectionQuery(BoundingBox box, FeatureDataSet ds);
    }
}
