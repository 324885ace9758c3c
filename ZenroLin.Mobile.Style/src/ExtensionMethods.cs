using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.Style
{
    public static class ExtensionMethods
    {

        /// <summary>
        /// Scale factors divide the container's auto-scale dimensions by this value. Example: 192
        /// gives 2.0.
        /// </summary>
        public const float DefaultDPI = 96;

        public static System.Drawing.Rectangle TranslateRectangle(this ContainerControl control, System.Drawing.Rectangle r)
        {
            // Only width and height are scaled; the position is kept. Example: 50x20 at factor 2
            // gives 100x40. Convert.ToInt32 rounds halves to even.
            return new Rectangle(r.X, r.Y, Convert.ToInt32(r.Width * GetXScaleFactor(control)), Convert.ToInt32(r.Height * GetYScaleFactor(control)));
        }

        public static System.Drawing.RectangleF TranslateRectangleF(this ContainerControl control, System.Drawing.RectangleF r)
        {
            return new RectangleF(r.X, r.Y, r.Width * GetXScaleFactor(control), r.Height * GetYScaleFactor(control));
        }

        public static System.Drawing.Point TranslatePoint(this ContainerControl control, System.Drawing.Point p)
        {
            return new Point(Convert.ToInt32(p.X * GetXScaleFactor(control)), Convert.ToInt32(p.Y * GetYScaleFactor(control)));
        }

        
        /// <summary>
        /// Gets a bar respective to the given control
        /// </summary>
        /// <param name="control"></param>
        /// <param name="p">Start point</param>
        /// <param name="height">Height of the bar</param>
        /// <param name="padding">Padding (width) on the right side of the control</param>
        public static System.Drawing.Rectangle GetBar(this ContainerControl control, System.Drawing.Point p, float height, float padding)
        {
            return GetBar(control, p, height, padding, true);
        }
        /// <summary>
        /// Gets a bar respective to the given control
        /// </summary>
        /// <param name="control"></param>
        /// <param name="p">Start point</param>
        /// <param name="height">Height of the bar</param>
        /// <param name="padding">Padding (width) on the right side of the control</param>
        public static System.Drawing.Rectangle GetBar(this ContainerControl control, System.Drawing.Point p, float height, float padding, bool scrollWidth)
        {
            // Without a parent, the screen working width less 4 is used.
            int parentWidth = control.Parent != null ? control.Parent.Width : Screen.PrimaryScreen.WorkingArea.Width - 4;

            if (control.Parent is ScrollableControl)
            {
                ScrollableControl c = control.Parent as ScrollableControl;
                if (scrollWidth && c.AutoScroll)
                {
                    // Child heights are summed as if stacked vertically, hidden children included.
                    // A total taller than the parent is taken to mean a vertical scrollbar is
                    // showing.
                    int childHeight = c.Controls.Cast<Control>().Sum((cc) => cc.Height);
                    if (childHeight > c.Height)
                    {
                        // Room for the scrollbar: 17px at 96 DPI, 34px at factor 2.
                        parentWidth -= Convert.ToInt32(17f * GetXScaleFactor(control));
                    }
                }
            }

            // The height is used as given, without DPI scaling.
            return new Rectangle(p.X, p.Y, Convert.ToInt32(parentWidth - padding), Convert.ToInt32(height));
        }

        /// <summary>
        /// Gets a bar with width of the whole respective control client area
        /// </summary>
        /// <param name="control"></param>
        /// <param name="p">Start point</param>
        /// <param name="height">Height of the bar</param>
        public static System.Drawing.Rectangle GetBar(this ContainerControl control, System.Drawing.Point p, int height)
        {
            return GetBar(control, p, height, 0f);
        }

        /// <summary>
        /// Gets the most optimal font height for a bar created with the specified type of control
        /// </summary>
        /// <param name="control"></param>
        /// <param name="type"></param>
        public static int GetBarSafeFontSize(this ContainerControl control, ControlType type)
        {
            return StyleManager.GetBarSafeFontSize(type);
        }

        /// <summary>
        /// The control is not used; the result depends only on the primary screen.
        /// </summary>
        public static bool GetIsLandscape(this Control control)
        {
            return Screen.PrimaryScreen.Bounds.Width > Screen.PrimaryScreen.Bounds.Height;
        }

        public static float GetXDPI(this ContainerControl control)
        {
            return control.CurrentAutoScaleDimensions.Width;
        }

        public static float GetYDPI(this ContainerControl control)
        {
            return control.CurrentAutoScaleDimensions.Height;
        }

        /// <summary>
        /// Walks up parents to the nearest ContainerControl. A control with no such ancestor
        /// reaches a null parent and throws NullReferenceException.
        /// </summary>
        public static float GetXScaleFactor(this Control control)
        {
            if (control is ContainerControl)
                return (control as ContainerControl).CurrentAutoScaleDimensions.Width / DefaultDPI;
            else
                return GetXScaleFactor(control.Parent);
        }

        public static float GetYScaleFactor(this Control control)
        {
            if (control is ContainerControl)
                return (control as ContainerControl).CurrentAutoScaleDimensions.Height / DefaultDPI;
            else
                return GetYScaleFactor(control.Parent);
        }


    }
}
