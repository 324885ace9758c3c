/*
 * Flag values are distinct bits, so formats combine; for example, Date|Numeric equals 5.
 */
using System;
namespace ZenroLin.Mobile.Controls.Xml
{
    [Flags]
    public enum enumFormatType
    {
        None = 0,
        Date = 1,
        DateTime = 2,
        Numeric = 4,
        Decimal = 8,
        BarCode = 16,
        Email = 32,
        IntComma = 64,
        NumberText = 128
    }
}
