namespace ZenroLin.Mobile.Core.Defaults
{
    /// <summary>
    /// The kind of header a message box shows; each one shows with its matching icon.
    /// </summary>
    public enum MessageBoxHeader
    {
        Warning
    }
}
