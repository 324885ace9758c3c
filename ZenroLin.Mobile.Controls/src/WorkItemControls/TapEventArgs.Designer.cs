using System;
using System.Runtime.CompilerServices;

using WINFORM = System.Windows.Forms;
namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    public class TapEventArgs : System.EventArgs
    {
        public TapEventArgs(MapShapeImageControl.Point point)
        {
            Point = point;
        }

        public MapShapeImageControl.Point Point { get; set; }

        public bool InselectedObject { get; set; }


    }
}
