using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// A button drawn as its image with the Text centred below it. While pressed the image is
    /// drawn one pixel down and right, so the tap can be seen. A dynamic form creates it from the
    /// Image and Title of its XML element.
    /// </summary>
    public class ImageButton : Control
    {
        private Image image;
        private bool pressed;

        public ImageButton()
        {
            this.BackColor = Color.White;
            this.ForeColor = Color.Black;
        }

        public Image Image
        {
            get { return this.image; }
            set
            {
                this.image = value;
                this.Invalidate();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.Invalidate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            this.Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.pressed = true;
            this.Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            this.pressed = false;
            this.Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(this.BackColor);

            int offset = this.pressed ? 1 : 0;
            float textHeight = string.IsNullOrEmpty(this.Text) ? 0 : g.MeasureString(this.Text, this.Font).Height;

            if (this.image != null)
            {
                // The image keeps its own size when it fits and is scaled down to the space above
                // the text when it does not, keeping its proportions.
                float room = this.Height - textHeight;
                float scale = Math.Min(1f, Math.Min(this.Width / (float)this.image.Width, room / this.image.Height));
                int w = (int)(this.image.Width * scale);
                int h = (int)(this.image.Height * scale);
                Rectangle dest = new Rectangle((this.Width - w) / 2 + offset, (int)((room - h) / 2) + offset, w, h);
                g.DrawImage(this.image, dest, new Rectangle(0, 0, this.image.Width, this.image.Height), GraphicsUnit.Pixel);
            }

            if (textHeight > 0)
            {
                float textWidth = g.MeasureString(this.Text, this.Font).Width;
                using (SolidBrush brush = new SolidBrush(this.Enabled ? this.ForeColor : SystemColors.GrayText))
                {
                    g.DrawString(this.Text, this.Font, brush, (this.Width - textWidth) / 2 + offset, this.Height - textHeight + offset);
                }
            }

            base.OnPaint(e);
        }
    }
}
