using System.Collections.Generic;

namespace ZenroLin.Mobile.Devices.Printers
{
    /// <summary>
    /// The printers a provider lists.
    /// </summary>
    public class PrinterDetailCollection : List<PrinterDetail>
    {
        /// <summary>
        /// From a printer enumeration: one row per printer, the printer ID in column 0 and its
        /// name in column 1 (the ID again when there is no second column).
        /// </summary>
        public PrinterDetailCollection(string[,] rawList)
        {
            if (rawList == null)
                return;

            for (int row = 0; row < rawList.GetLength(0); row++)
            {
                this.Add(new PrinterDetail
                {
                    ID = rawList[row, 0],
                    Name = rawList.GetLength(1) > 1 ? rawList[row, 1] : rawList[row, 0]
                });
            }
        }
    }
}
