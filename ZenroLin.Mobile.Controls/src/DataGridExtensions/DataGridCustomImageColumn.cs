namespace ZenroLin.Mobile.DataGridExtensions
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A column that shows the image of its PictureBox in each cell that holds a value, in place
    /// of the value's text. Its cells are not edited in the grid.
    /// </summary>
    public class DataGridCustomImageColumn : DataGridCustomColumnBase
    {
        protected override Control CreateHostedControl()
        {
            return new PictureBox();
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
        {
        }

        protected override void PaintCell(Graphics g, Rectangle bounds, object value, Brush foreBrush, bool alignToRight)
        {
            Image image = ((PictureBox)this.HostedControl).Image;
            if (IsNull(value) || image == null)
            {
                base.PaintCell(g, bounds, value, foreBrush, alignToRight);
                return;
            }

            // The image is fitted into the cell, keeping its proportions.
            float scale = Math.Min(1f, Math.Min(bounds.Width / (float)image.Width, bounds.Height / (float)image.Height));
            int w = (int)(image.Width * scale);
            int h = (int)(image.Height * scale);
            g.DrawImage(image, new Rectangle(bounds.X + (bounds.Width - w) / 2, bounds.Y + (bounds.Height - h) / 2, w, h),
                new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
        }

        protected override string GetCellText(object value)
        {
            return IsNull(value) ? this.NullText : string.Empty;
        }
    }
}
