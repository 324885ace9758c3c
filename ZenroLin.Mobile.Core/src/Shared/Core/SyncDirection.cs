namespace ZenroLin.Shared.Core
{
    /// <summary>
    /// The server's sync direction codes as SyncTableDefinition.SyncDirection carries them (the
    /// numbers of Microsoft.Synchronization.Data.SyncDirection).
    /// </summary>
    public static class SyncDirection
    {
        /// <summary>
        /// The table is replaced by the server's rows on every session (Snapshot).
        /// </summary>
        public const int DownloadSnapshot = 3;
    }
}
