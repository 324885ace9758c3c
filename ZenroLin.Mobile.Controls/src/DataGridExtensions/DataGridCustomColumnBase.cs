namespace ZenroLin.Mobile.DataGridExtensions
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A DataGrid column that edits its cells through a control of its own. The control lives on
    /// the Owner grid, hidden, and is laid over a cell while that cell is edited; Commit writes its
    /// value back to the row. Odd rows are painted in AlternatingBackColor when one is set.
    /// </summary>
    public abstract class DataGridCustomColumnBase : DataGridColumnStyle
    {
        private DataGrid owner;
        private Control hostedControl;
        private bool editing;

        protected DataGridCustomColumnBase()
        {
            this.AlternatingBackColor = Color.Empty;
        }

        /// <summary>
        /// The grid the column belongs to. Setting it moves the hosted control onto that grid.
        /// </summary>
        public DataGrid Owner
        {
            get
            {
                return this.owner;
            }

            set
            {
                if (this.owner != null)
                {
                    this.owner.Controls.Remove(this.HostedControl);
                }

                this.owner = value;

                if (this.owner != null)
                {
                    this.owner.Controls.Add(this.HostedControl);
                }
            }
        }

        public Color AlternatingBackColor { get; set; }

        /// <summary>
        /// Created on first use by the subclass, and kept hidden until a cell is edited.
        /// </summary>
        public Control HostedControl
        {
            get
            {
                if (this.hostedControl == null)
                {
                    this.hostedControl = this.CreateHostedControl();
                    this.hostedControl.Visible = false;
                }

                return this.hostedControl;
            }
        }

        protected abstract Control CreateHostedControl();

        protected virtual object GetHostedControlValue()
        {
            return this.HostedControl.Text;
        }

        protected virtual void SetHostedControlValue(object value)
        {
            this.HostedControl.Text = IsNull(value) ? string.Empty : Convert.ToString(value);
        }

        /// <summary>
        /// The text a cell shows for its value; a missing value shows NullText.
        /// </summary>
        protected virtual string GetCellText(object value)
        {
            return IsNull(value) ? this.NullText : Convert.ToString(value);
        }

        protected static bool IsNull(object value)
        {
            return value == null || value is DBNull;
        }

        protected override void Abort(int rowNum)
        {
            this.editing = false;
            this.HostedControl.Visible = false;
            this.Invalidate();
        }

        protected override bool Commit(CurrencyManager dataSource, int rowNum)
        {
            if (!this.editing)
            {
                return true;
            }

            try
            {
                this.SetColumnValueAtRow(dataSource, rowNum, this.GetHostedControlValue());
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                this.editing = false;
                this.HostedControl.Visible = false;
            }

            this.Invalidate();
            return true;
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
        {
            if (readOnly || this.ReadOnly || !this.HostedControl.Enabled || !cellIsVisible)
            {
                return;
            }

            this.SetHostedControlValue(this.GetColumnValueAtRow(source, rowNum));
            this.HostedControl.Bounds = bounds;
            this.HostedControl.Visible = true;
            this.HostedControl.BringToFront();
            this.HostedControl.Focus();
            this.editing = true;
        }

        protected override void ConcedeFocus()
        {
            this.HostedControl.Visible = false;
            base.ConcedeFocus();
        }

        protected override int GetMinimumHeight()
        {
            return this.HostedControl.Height;
        }

        protected override int GetPreferredHeight(Graphics g, object value)
        {
            return this.HostedControl.Height;
        }

        protected override Size GetPreferredSize(Graphics g, object value)
        {
            Size size = g.MeasureString(this.GetCellText(value), this.DataGridTableStyle.DataGrid.Font).ToSize();
            return new Size(size.Width + 4, Math.Max(size.Height + 4, this.GetMinimumHeight()));
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
        {
            this.Paint(g, bounds, source, rowNum, false);
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
        {
            using (SolidBrush back = new SolidBrush(this.DataGridTableStyle.BackColor))
            using (SolidBrush fore = new SolidBrush(this.DataGridTableStyle.ForeColor))
            {
                this.Paint(g, bounds, source, rowNum, back, fore, alignToRight);
            }
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            // The alternating colour replaces only the plain back colour, so a selected row keeps
            // the grid's selection colour.
            DataGrid grid = this.DataGridTableStyle == null ? null : this.DataGridTableStyle.DataGrid;
            bool selected = grid != null && grid.IsSelected(rowNum);
            if (rowNum % 2 == 1 && !this.AlternatingBackColor.IsEmpty && !selected)
            {
                using (SolidBrush alternate = new SolidBrush(this.AlternatingBackColor))
                {
                    g.FillRectangle(alternate, bounds);
                }
            }
            else
            {
                g.FillRectangle(backBrush, bounds);
            }

            this.PaintCell(g, bounds, this.GetColumnValueAtRow(source, rowNum), foreBrush, alignToRight);
        }

        /// <summary>
        /// Draws the cell's content over its already filled background.
        /// </summary>
        protected virtual void PaintCell(Graphics g, Rectangle bounds, object value, Brush foreBrush, bool alignToRight)
        {
            Font font = this.DataGridTableStyle.DataGrid.Font;
            string text = this.GetCellText(value);
            float x = bounds.X + 2;
            if (alignToRight || this.Alignment == HorizontalAlignment.Right)
            {
                x = bounds.Right - g.MeasureString(text, font).Width - 2;
            }

            g.DrawString(text, font, foreBrush, x, bounds.Y + 2);
        }
    }
}
