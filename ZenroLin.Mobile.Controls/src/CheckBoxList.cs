/*
 * Shows a scrolling vertical list of check boxes built from IListItem objects and exposes the
 * checked names as a comma-separated Text. Assigning Items rebuilds the child controls, sizing
 * each CheckBoxListItem from its measured text and stacking it below the previous one. Each box's
 * CheckStateChanged is wired to a handler that copies the state back to the matching item, marks
 * the list dirty and raises TextChanged. RemoveHandlers unhooks those handlers again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls
{
    public class CheckBoxList : UserControl, IDirty, ZenroLin.Mobile.Core.IRemoveHandlers
    {


        #region Propertyies
        /// <summary>
        /// Hides Control.TextChanged; raised only when a check box changes, not when Text is
        /// assigned.
        /// </summary>
        public new event EventHandler TextChanged;

        /// <summary>
        /// Point values that hide the base Margin and Padding; X of this one is the left indent and
        /// Y the top start of the list.
        /// </summary>
        public Point Margin { get; set; }
        /// <summary>
        /// Only Y is used: the extra gap added after each item.
        /// </summary>
        public Point Padding { get; set; }
        private List<IListItem> items;
        public List<IListItem> Items
        {
            get
            {
                return items;
            }
            set
            {
                // The list is stored before the controls are built; value must not be null, or the
                // foreach below throws after the old controls are already cleared.
                items = value;

                this.SuspendLayout();
                this.Controls.Clear();

                // Leaves (5 + Margin.X) scaled pixels on each side; e.g. client width 240,
                // Margin.X 6 and scale 1 give 240 - 22 = 218.
                var width = this.ClientRectangle.Width - Convert.ToInt32((5f + Margin.X) * 2 * this.GetXScaleFactor());
                int y, x;
                x = Margin.X;
                y = Margin.Y;


                using (Graphics graphics = this.CreateGraphics())
                {
                    foreach (var item in value)
                    {
                        // Only CheckBoxListItem entries get a control; other IListItem kinds stay
                        // in items but are not shown.
                        if (item is CheckBoxListItem)
                        {
                            CheckBoxListItem listItem = (CheckBoxListItem)item;

                            listItem.Font = this.Font;
                            // Measured text height plus 6 scaled pixels.
                            listItem.Height = Convert.ToInt32(graphics.MeasureString(listItem.Text, listItem.Font).Height) + Convert.ToInt32(6f * this.GetXScaleFactor());
                            listItem.Width = width;

                            listItem.CheckStateChanged += new EventHandler(checkbox_CheckStateChanged);

                            // Trace with Margin.Y 6, scale 1, item height 19 and Padding.Y 3: the
                            // first item sits at 8, y becomes 30, and the next item sits at 32.
                            y += Convert.ToInt32(2f * this.GetYScaleFactor());
                            listItem.Top = y;
                            listItem.Left = x;
                            y += listItem.Height + Padding.Y;
                            this.Controls.Add(listItem);



                        }
                    }
                    // The control grows to the bottom of the last item.
                    this.Height = y;
                    this.ResumeLayout(false);
                }
            }
        }

        #endregion

        #region public and private methods (10)
        public void checkbox_CheckStateChanged(object sender, EventArgs e)
        {
            CheckBoxListItem checkbox = (CheckBoxListItem)sender;
            // Matches by Name and updates only the first item with that name; if no item has the
            // check box's name, FirstOrDefault returns null and this line throws.
            this.items.FirstOrDefault(p => p.Name == checkbox.Name).Checked = checkbox.Checked;
            isDirty = true;
            if (this.TextChanged != null)
                this.TextChanged(this, e);
        }

        public override string Text
        {

            get
            {
                // Without items, Text falls back to the stored base text.
                if (this.Items == null)
                    return base.Text;
                else
                    return this.Items.Where(p => p.Checked).Select(p => p.Name).Join(",");
            }
            set
            {
                base.Text = value;
                // Only checks matching items, never unchecks others; names are split on ','
                // without trimming, so "a, b" looks for " b".
                if (this.Items == null || string.IsNullOrEmpty(value))
                    return;
                foreach (string name in value.Split(','))
                    this.Items.Where(p => p.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase)).ForEach(p => p.Checked = true);

            }
        }


        public CheckBoxList()
        {
            InitializeComponent();
            this.Margin = new Point(6, 6);
            this.Padding = new Point(3, 3);
            this.Font = new Font(FontFamily.GenericSerif, 8, FontStyle.Regular);
            AutoScaleDimensions = new SizeF(96, 96);
            AutoScaleMode = AutoScaleMode.Dpi;
        }

        #endregion

        #region private variables
        public bool IsDirty
        {
            get { return isDirty; }
        }
        bool isDirty = false;
        #endregion

        /// <summary>
        /// Any exception while unhooking is swallowed.
        /// </summary>
        public void RemoveHandlers()
        {
            try
            {
                foreach (var c in this.Controls)
                    if (c is CheckBoxListItem)
                        ((CheckBoxListItem)c).CheckStateChanged -= new EventHandler(checkbox_CheckStateChanged);
            }
            catch (Exception)
            {
            }
        }

        private System.ComponentModel.IContainer components = null;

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
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = Color.White;
            this.Name = "CheckBoxList";
            this.Size = new Size(240, 297);
            this.ResumeLayout(false);
        }


    }
}
