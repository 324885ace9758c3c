// Stand-in for the Windows Mobile SDK's Microsoft.WindowsMobile.Status.ChangeEventArgs and
// ChangeEventHandler: what SystemState.Changed passes to its handlers (no member of the args is
// read by the project).
using System;

namespace Microsoft.WindowsMobile.Status
{
    public class ChangeEventArgs : EventArgs
    {
    }

    public delegate void ChangeEventHandler(object sender, ChangeEventArgs args);
}
