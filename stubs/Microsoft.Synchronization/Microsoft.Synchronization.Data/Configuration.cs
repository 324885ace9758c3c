// Stand-in for Sync Services for ADO.NET (devices): the sync configuration that a SyncAgent works
// through (SyncConfiguration, SyncTable, SyncGroup and their enums).
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Synchronization.Data
{
    /// <summary>Direction of a table. The numbers are the ones the server's table definitions carry.</summary>
    public enum SyncDirection
    {
        DownloadOnly = 0,
        UploadOnly = 1,
        Bidirectional = 2,
        /// <summary>Every session replaces the local table with the server's rows.</summary>
        Snapshot = 3
    }

    /// <summary>What the first session of a table does when the table already exists locally.</summary>
    public enum TableCreationOption
    {
        DropExistingOrCreateNewTable,
        UploadExistingOrCreateNewTable
    }

    public class SyncGroup
    {
        public SyncGroup(string groupName)
        {
            GroupName = groupName;
        }

        public string GroupName { get; private set; }
    }

    public class SyncTable
    {
        public SyncTable(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; private set; }

        public SyncDirection SyncDirection { get; set; }

        public TableCreationOption CreationOption { get; set; }

        public SyncGroup SyncGroup { get; set; }
    }

    public class SyncTableCollection : Collection<SyncTable>
    {
        public SyncTable this[string tableName]
        {
            get { return this.FirstOrDefault(t => t.TableName == tableName); }
        }

        public SyncTable Add(string tableName)
        {
            SyncTable table = new SyncTable(tableName);
            Add(table);
            return table;
        }
    }

    public class SyncConfiguration
    {
        public SyncConfiguration()
        {
            SyncTables = new SyncTableCollection();
        }

        public SyncTableCollection SyncTables { get; private set; }
    }
}
