using System;
namespace ZenroLin.Mobile.Controls.Xml
{
    /// <summary>
    /// Kinds of list entry a field can hold, tested with HasEnum against a field's FormatType. The
    /// values lie above every enumFormatType value, so they never stand for one of its formats.
    /// </summary>
    [Flags]
    public enum TagFormatType
    {
        None = 0,
        DropDown = 256,
        DecimalList = 512
    }
}
