/*
 * Paints the panel off-screen: each paint clears a cached bitmap to the back colour, lets the base
 * panel draw into it, then copies the bitmap to the screen in one step, so the visible surface is
 * not wiped first. The bitmap is made on the first paint, remade on resize and released on
 * dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ZenroLin.Mobile.Controls
{
	public class BufferedPanel : System.Windows.Forms.Panel
	{
		private Bitmap buffer;
        /// <summary>
        /// Left empty so nothing erases the screen before OnPaint copies the bitmap; OnPaint clears
        /// the bitmap itself, so the whole area is still redrawn.
        /// </summary>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
            
        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            if (this.buffer == null)
                this.buffer = new Bitmap(this.Width + 1, this.Height);

            using (Graphics g = Graphics.FromImage(buffer))
            {
                g.Clear(this.BackColor);
                PaintEventArgs paintEvent = new PaintEventArgs(g, e.ClipRectangle);
                base.OnPaint(paintEvent);

            }
            e.Graphics.DrawImage(this.buffer, 0, 0);
        }
        protected override void OnResize(System.EventArgs e)
        {
            // Only replaces a bitmap that already exists; before the first paint it stays null and
            // OnPaint creates it.
            if (this.buffer != null)
                this.buffer = new Bitmap(this.Width+1, this.Height);
            base.OnResize(e);
        }
        protected override void Dispose(bool disposing)
        {
            // The buffer is null if the panel was never painted; the empty catch absorbs the
            // resulting exception so base disposal still runs.
            try
            {
                // Must dispose of the Bitmap
                
                this.buffer.Dispose();
            }
            catch { }
            this.buffer = null;
            base.Dispose(disposing);
        }
    }
}
