// Stand-in for SharpMap 0.9's SharpMap.Data.FeatureDataSet, FeatureDataTable and FeatureDataRow:
// what a data source's query fills. Each query adds one table, whose rows are the features found:
// column 0 "Oid" (the feature's number in its source), then the source's attributes, and the
// feature's Geometry.
using System;
using System.Collections.Generic;
using System.Data;
using SharpMap.Geometries;

namespace SharpMap.Data
{
    public class FeatureDataSet
    {
        public FeatureDataSet()
        {
            Tables = new List<FeatureDataTable>();
        }

        public List<FeatureDataTable> Tables { get; private set; }
    }

    public class FeatureDataTable : DataTable
    {
        public FeatureDataRow this[int index]
        {
            get { return (FeatureDataRow)Rows[index]; }
        }

        protected override Type GetRowType()
        {
            return typeof(FeatureDataRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new FeatureDataRow(builder);
        }
    }

    public class FeatureDataRow : DataRow
    {
        internal FeatureDataRow(DataRowBuilder builder) : base(builder)
        {
        }

        public Geometry Geometry { get; internal set; }
    }
}
