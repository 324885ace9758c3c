namespace ZenroLin.Shared.Core
{
    /// <summary>
    /// When a table takes part in synchronization. OnAppStartup tables hold reference data that
    /// stays on the device over a logout.
    /// </summary>
    public enum SyncEvent
    {
        OnAppStartup,
        AfterLogin,
        Messages,
        OnLoginAndSync,
        OnSyncOnly
    }
}
