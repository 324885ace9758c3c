/*
 * Writes the given number of empty lines to the printer; a count of 0 writes nothing.
 */
using System.Linq;

namespace ZenroLin.Mobile.Devices.Printers
{
    public static class IPrinterExtensionMethods
    {
        public static void WriteLines(this IPrinter printer, int lines)
        {
            Enumerable.Range(1, lines).ToList().ForEach(p => printer.WriteLine(""));
        }
    }
}
