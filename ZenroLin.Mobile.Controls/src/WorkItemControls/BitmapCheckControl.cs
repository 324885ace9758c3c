using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    /// <summary>
    /// Pairs a position with a marker colour; only the position is written out as text.
    /// </summary>
    public class PointAndColor
    {
        public PointAndColor(Point point, Color color)
        {
            Point = point;
            Color = color;
        }

        public Point Point { get; set; }
        public Color Color { get; set; }

        /// <summary>
        /// Writes "X,Y" with no colour, so the colour cannot be recovered from this text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Point.X);
            sb.Append(",");
            sb.Append(Point.Y);
            return sb.ToString();
        }
    }
    /// <summary>
    /// A control for capturing points from a bitmap image that has checkable points.
    /// </summary>
    public class BitmapCheckControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BitmapCheckControl"/> class.
        /// </summary>
        public BitmapCheckControl()
        {
            // The graphics object is created once here and kept for the life of the control, so
            // drawing done outside OnPaint lands on the screen straight away.
            InitializeComponent();
            m_Graphics = CreateGraphics();
            m_Graphics.Clear(BackColor);
            CheckablePoints = new List<Point>();
            CheckedPoint = new List<Point>();
            CheckAnyWhenEmpty = true;
        }

        private Bitmap m_Image;
        public Bitmap Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                // Setting the same bitmap again does nothing, so no redraw happens for a repeated
                // assignment.
                if (m_Image != value)
                {
                    m_Image = value;
                    if (m_Image != null)
                    {
                        m_Graphics.DrawImage(m_Image, 0, 0);
                    }
                    else
                    {
                        m_Graphics.Clear(BackColor);
                    }
                }
            }
        }
        private Graphics m_Graphics;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Gets or sets the checkable points.
        /// </summary>
        /// <value>The checkable points.</value>
        public List<Point> CheckablePoints { get; set; }

        /// <summary>
        /// Gets or sets the checked points.
        /// </summary>
        /// <value>The checked points.</value>
        public List<Point> CheckedPoint { get; set; }

        /// <summary>
        /// Check any point when empty.
        /// </summary>
        public bool CheckAnyWhenEmpty { get; set; }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseDown"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The check images are read from the resources on every press; both must exist or the
            // Width read below fails.
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BitmapCheckControl));

            Image checkedImage = (Image)resources.GetObject("checked");
            Image emptyImage = (Image)resources.GetObject("checkboxEmpty");
            int checkedWidth = checkedImage.Width;
            int checkedHeight = checkedImage.Height;

            // With no checkable points and CheckAnyWhenEmpty set, every press adds a new point
            // where it lands, so repeated presses at one spot add duplicates.
            if (CheckAnyWhenEmpty && CheckablePoints.Count == 0)
            {
                m_Graphics.DrawImage(checkedImage, e.X, e.Y);
                CheckedPoint.Add(new Point(e.X, e.Y));
            }
            else
            {
                foreach (Point p in CheckablePoints)
                {
                    Rectangle rCheckbox = new Rectangle(p.X, p.Y, checkedWidth, checkedHeight);
                    // The press is treated as a 1x1 rectangle so it can be hit-tested against each
                    // checkbox's area, which is the size of the checked image.
                    Rectangle rLocation = new Rectangle(e.X, e.Y, 1, 1);
                    if (rCheckbox.Contains(rLocation) || rLocation.IntersectsWith(rCheckbox))
                    {
                        // A hit toggles the point: checked points are cleared and removed, others
                        // are checked and added.
                        if (CheckedPoint.Contains(p))
                        {
                            m_Graphics.DrawImage(emptyImage, p.X, p.Y);
                            CheckedPoint.Remove(p);
                        }
                        else
                        {
                            m_Graphics.DrawImage(checkedImage, p.X, p.Y);
                            CheckedPoint.Add(p);
                        }
                    }
                }
            }

            base.OnMouseDown(e);
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BitmapCheckControl));

            Image checkedImage = (Image)resources.GetObject("checked");
            Image emptyImage = (Image)resources.GetObject("checkboxEmpty");

            if (m_Image != null)
            {
                e.Graphics.DrawImage(m_Image, 0, 0);
            }
            else
            {
                e.Graphics.Clear(BackColor);
            }
            // Checked points outside the checkable list, such as those added through the
            // empty-list rule, are drawn, then the checkable points are redrawn.
            foreach (Point p in CheckedPoint)
            {
                if (!CheckablePoints.Contains(p))
                {
                    e.Graphics.DrawImage(checkedImage, p.X, p.Y);
                }
            }
            foreach (Point p in CheckablePoints)
            {
                if (CheckedPoint.Contains(p))
                {
                    m_Graphics.DrawImage(checkedImage, p.X, p.Y);
                }
                else
                {
                    m_Graphics.DrawImage(emptyImage, p.X, p.Y);
                }
            }
            base.OnPaint(e);
        }


        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public override string Text
        {
            // The getter rebuilds the text from the checked points each time, so reading always
            // gives the current state.
            get
            {
                base.Text = ToString();
                return base.Text;
            }
            set
            {
                // Setting the text adds the parsed points to those already checked; it does not
                // clear them first.
                base.Text = value;
                Load(value);
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Produces pairs split by a comma and a line break, e.g. points (3,4) and (10,20) give
            // "3,4," then a new line, then "10,20".
            StringBuilder sb = new StringBuilder();
            foreach (Point p in CheckedPoint)
            {
                if (sb.Length > 0)
                {
                    sb.AppendLine(",");
                }
                sb.Append(p.X);
                sb.Append(",");
                sb.Append(p.Y);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Loads from delimited string.
        /// </summary>
        /// <param name="points">The points.</param>
        public void Load(string points)
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BitmapCheckControl));
            Image checkedImage = (Image)resources.GetObject("checked");


            // Splitting on commas alone gives the parts "3","4","\r\n10","20"; Convert.ToInt32
            // skips the surrounding whitespace, so ToString output can be read back here.
            string[] p = points.Split(',');
            // The loop reads whole pairs only; a trailing lone number is ignored, and an empty
            // string yields no points.
            for (int i = 0; i + 1 < p.Length; i += 2)
            {
                // Text that is not an integer makes Convert.ToInt32 throw, and the points parsed
                // before it stay added.
                Point pp = new Point(System.Convert.ToInt32(p[i]), System.Convert.ToInt32(p[i + 1]));
                CheckedPoint.Add(pp);
                m_Graphics.DrawImage(checkedImage, pp.X, pp.Y);
            }

        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control" /> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Each dispose is wrapped on its own so a failure in one still lets the rest run.
            try
            {
                m_Graphics.Dispose();
            }
            catch { }
            try
            {
                if (Image != null)
                {
                    Image.Dispose();
                }
            }
            catch { }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BitmapCheckControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "BitmapCheckControl";
            this.Size = new System.Drawing.Size(241, 226);
            this.ResumeLayout(false);
        }
    }
}
