using System;

namespace ZenroLin.Shared.Core
{
    /// <summary>
    /// One synchronized table as the server describes it (Data.asmx GetSyncTables).
    /// </summary>
    [Serializable]
    public class SyncTableDefinition
    {
        public string TableName { get; set; }

        /// <summary>
        /// The number of Microsoft.Synchronization.Data.SyncDirection: 0 DownloadOnly, 1 UploadOnly,
        /// 2 Bidirectional, 3 Snapshot.
        /// </summary>
        public int SyncDirection { get; set; }

        public SyncEvent SyncEvent { get; set; }
    }
}
