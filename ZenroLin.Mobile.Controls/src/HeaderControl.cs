using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// The title bar of the work list, template list and work item screens: Text on a background
    /// image that tells the state (the header image; the sync image while a sync runs; the
    /// disconnected image without a connection). With ShowFilterForIncompleteOnly it also carries
    /// a "Done" toggle at the right; a tap flips FilterValue (true shows completed items too) and
    /// raises FilterChanged.
    /// </summary>
    public class HeaderControl : ContainerControl
    {
        private IContainer components = null;
        private bool filterValue;
        private bool showFilterForIncompleteOnly;
        private bool notSyncing = true;
        private Image background;
        private string backgroundName;

        public event EventHandler<TEventArgs<bool>> FilterChanged;

        public HeaderControl()
        {
            InitializeComponent();
            ForeColor = Color.WhiteSmoke;
            BackColor = Color.Black;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            PaintWhenWorking = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // HeaderControl
            // 
            Name = "HeaderControl";
            Size = new System.Drawing.Size(240, 40);
            ResumeLayout(false);
        }

        /// <summary>
        /// True when completed items are shown as well; setting it repaints the toggle but raises
        /// no event.
        /// </summary>
        public bool FilterValue
        {
            get { return filterValue; }
            set
            {
                filterValue = value;
                Invalidate();
            }
        }

        public bool ShowFilterForIncompleteOnly
        {
            get { return showFilterForIncompleteOnly; }
            set
            {
                showFilterForIncompleteOnly = value;
                Invalidate();
            }
        }

        /// <summary>
        /// When false, the header is not repainted while the work item controller is working, so a
        /// list behind a running work item does not redraw.
        /// </summary>
        public bool PaintWhenWorking { get; set; }

        /// <summary>
        /// Picks the background: the normal header when notSyncing is true, the sync header when it
        /// is false.
        /// </summary>
        public void SetWiBackground(bool notSyncing)
        {
            this.notSyncing = notSyncing;
            Invalidate();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        private Image Background
        {
            get
            {
                string name = !notSyncing ? StyleConfig.SyncHeaderBackgroundImage
                    : Connection.Connected ? StyleConfig.HeaderBackgroundImage
                    : StyleConfig.DisconnectedHeaderBackgroundImage;

                if (name != backgroundName)
                {
                    backgroundName = name;
                    background = null;
                    try
                    {
                        if (!string.IsNullOrEmpty(name))
                        {
                            background = StyleManager.GetImage(name, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A header image that cannot be had leaves the plain back colour.
                        ExceptionHandling.HandleException(ex);
                    }

                    if (background != null && StyleConfig.CaculateHeaderControlBackColor && background is Bitmap)
                    {
                        // The back colour is taken from the image's top left pixel, so the part of
                        // the header the image does not cover matches it. A see-through pixel
                        // leaves the back colour as it is.
                        Color corner = ((Bitmap)background).GetPixel(0, 0);
                        if (corner.A == 255)
                        {
                            BackColor = corner;
                        }
                    }
                }

                return background;
            }
        }

        private Rectangle FilterRectangle
        {
            get
            {
                int width = Convert.ToInt32(44 * this.GetXScaleFactor());
                return new Rectangle(Width - width, 0, width, Height);
            }
        }

        protected override void OnClick(EventArgs e)
        {
            if (ShowFilterForIncompleteOnly && FilterRectangle.Contains(PointToClient(MousePosition)))
            {
                FilterValue = !FilterValue;
                if (FilterChanged != null)
                {
                    FilterChanged(this, new TEventArgs<bool>(FilterValue));
                }
                return;
            }

            base.OnClick(e);
        }

        /// <summary>
        /// OnPaint covers the whole area, so the background is not erased first.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                if (IsDisposed) { return; }
                if (!PaintWhenWorking && WIController.Current.Working) { return; }

                Graphics g = e.Graphics;
                g.Clear(BackColor);

                Image image = Background;
                if (image != null)
                {
                    g.DrawImage(image, new Rectangle(0, 0, Width, Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
                }

                int x = Convert.ToInt32(StyleConfig.HeaderPadding.X * this.GetXScaleFactor());
                int right = ShowFilterForIncompleteOnly ? FilterRectangle.Left : Width;

                using (Font titleFont = new Font(Font.Name, StyleManager.GetBarSafeFontSize(ControlType.Header), FontStyle.Bold))
                using (SolidBrush brush = new SolidBrush(ForeColor))
                {
                    if (!string.IsNullOrEmpty(Text))
                    {
                        float h = g.MeasureString(Text, titleFont).Height;
                        float y = (Height - h) / 2 + Convert.ToInt32(StyleConfig.HeaderPadding.Y * this.GetYScaleFactor());
                        // A title too long for the space is cut at the filter toggle.
                        g.DrawString(Text, titleFont, brush, new RectangleF(x, y, Math.Max(1, right - x), h));
                    }

                    if (ShowFilterForIncompleteOnly)
                    {
                        Rectangle filter = FilterRectangle;
                        int box = Convert.ToInt32(12 * this.GetYScaleFactor());
                        Rectangle check = new Rectangle(filter.Left + (filter.Width - box) / 2, filter.Top + Convert.ToInt32(6 * this.GetYScaleFactor()), box, box);
                        using (Pen pen = new Pen(ForeColor))
                        {
                            g.DrawRectangle(pen, check);
                            if (FilterValue)
                            {
                                g.DrawLine(pen, check.Left + 2, check.Top + box / 2, check.Left + box / 2, check.Bottom - 2);
                                g.DrawLine(pen, check.Left + box / 2, check.Bottom - 2, check.Right - 2, check.Top + 2);
                            }
                        }

                        using (Font smallFont = new Font(Font.Name, StyleManager.GetBarSafeFontSize(ControlType.Header) - 3, FontStyle.Regular))
                        {
                            SizeF size = g.MeasureString("Done", smallFont);
                            g.DrawString("Done", smallFont, brush, filter.Left + (filter.Width - size.Width) / 2, check.Bottom + 1);
                        }
                    }
                }

                base.OnPaint(e);
            }
            catch (Exception ex) { ExceptionHandling.HandleException(ex, true); }
        }
    }
}
