namespace ZenroLin.Mobile.Devices.Printers
{
    /// <summary>
    /// A page definition of a printer, keyed by its page type in a PageSetupCollection.
    /// </summary>
    public class PageSetup
    {
        public string PageType { get; set; }
    }
}
