namespace ZenroLin.Mobile.Devices.Printers
{
    /// <summary>
    /// Identifies a printer: ID is what the printer provider opens, Name what the printer dialog
    /// shows.
    /// </summary>
    public class PrinterDetail
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }
}
