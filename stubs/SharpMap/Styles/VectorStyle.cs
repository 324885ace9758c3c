// Stand-in for SharpMap 0.9's SharpMap.Styles.VectorStyle: how a VectorLayer is drawn. Polygons
// are filled with Fill and, when EnableOutline is set, edged with Outline; lines are drawn with
// Outline; points are dots of Fill. A null pen or brush draws nothing.
using System.Drawing;

namespace SharpMap.Styles
{
    public class VectorStyle
    {
        public Pen Outline { get; set; }
        public Brush Fill { get; set; }
        public bool EnableOutline { get; set; }
    }
}
