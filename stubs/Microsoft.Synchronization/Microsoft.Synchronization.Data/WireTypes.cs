// Stand-in for Sync Services for ADO.NET (devices): the types that travel between the client and
// the server sync service (see ServerSyncProviderProxy.cs for the contract). Plain classes for
// XmlSerializer: public parameterless constructors and read/write members only.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;

namespace Microsoft.Synchronization.Data
{
    /// <summary>An opaque position in a change stream. An empty anchor (Anchor null) means "from the start".</summary>
    public class SyncAnchor
    {
        public byte[] Anchor { get; set; }
    }

    public class SyncSession
    {
        public Guid ClientId { get; set; }
    }

    public class SyncTableMetadata
    {
        public string TableName { get; set; }

        public SyncAnchor LastReceivedAnchor { get; set; }
    }

    public class SyncGroupMetadata
    {
        public SyncGroupMetadata()
        {
            TablesMetadata = new List<SyncTableMetadata>();
        }

        public string GroupName { get; set; }

        public SyncAnchor NewAnchor { get; set; }

        public SyncAnchor MaxAnchor { get; set; }

        public List<SyncTableMetadata> TablesMetadata { get; set; }
    }

    public class SyncTableProgress
    {
        public string TableName { get; set; }

        public int Inserts { get; set; }

        public int Updates { get; set; }

        public int Deletes { get; set; }

        public int ChangesApplied { get; set; }

        public int ChangesFailed { get; set; }

        [XmlIgnore]
        public int TotalChanges
        {
            get { return Inserts + Updates + Deletes; }
        }
    }

    public class SyncGroupProgress
    {
        public SyncGroupProgress()
        {
            TablesProgress = new List<SyncTableProgress>();
        }

        public List<SyncTableProgress> TablesProgress { get; set; }

        [XmlIgnore]
        public int TotalChanges
        {
            get { return TablesProgress.Sum(t => t.TotalChanges); }
        }

        [XmlIgnore]
        public int TotalChangesApplied
        {
            get { return TablesProgress.Sum(t => t.ChangesApplied); }
        }

        [XmlIgnore]
        public int TotalChangesFailed
        {
            get { return TablesProgress.Sum(t => t.ChangesFailed); }
        }
    }

    public class SyncContext
    {
        public SyncContext()
        {
            GroupProgress = new SyncGroupProgress();
        }

        /// <summary>Changed rows: one DataTable per table, each row Added, Modified or Deleted.</summary>
        public DataSet DataSet { get; set; }

        public SyncAnchor NewAnchor { get; set; }

        public SyncGroupProgress GroupProgress { get; set; }
    }

    public class SyncSchema
    {
        /// <summary>One empty DataTable per table: its columns (type, MaxLength, AllowDBNull) and PrimaryKey.</summary>
        public DataSet SchemaDataSet { get; set; }

        [XmlIgnore]
        public DataTableCollection Tables
        {
            get { return SchemaDataSet.Tables; }
        }
    }

    public class SyncServerInfo
    {
        /// <summary>The tables the server synchronises.</summary>
        public string[] TableNames { get; set; }
    }
}
