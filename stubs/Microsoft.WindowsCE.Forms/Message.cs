// Stand-in for the .NET Compact Framework's Microsoft.WindowsCE.Forms.Message: the window message
// that MessageWindow.WndProc receives (the project reads Msg).
using System;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public IntPtr HWnd { get; set; }
        public int Msg { get; set; }
        public IntPtr WParam { get; set; }
        public IntPtr LParam { get; set; }
        public IntPtr Result { get; set; }
    }
}
