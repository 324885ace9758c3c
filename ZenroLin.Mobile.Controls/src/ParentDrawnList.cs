using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ZenroLin.Mobile.Style;

using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controller;
namespace ZenroLin.Mobile.Controls
{
    public class ParentDrawnList : ContainerControl
    {
        

        private int scrollWidth;
        private Bitmap offScreen;
        private VScrollBar vs;
        private int itemHeight = -1;
        private int selectedIndex = -1;
        bool depthChanged = false;

        public Color ItemSelectedColor { get; set; }
        public Color ItemColor { get; set; }
        private List<ParentDrawnListItem> items;
        /// <summary>
        /// Creates a new ParentDrawnList
        /// </summary>
        public ParentDrawnList()
        {
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Font;
            vs = new VScrollBar();
            // The default bar width is widened by the X scale factor so it stays usable on high
            // resolution screens; scrollWidth keeps that width for layout.
            vs.Width = Convert.ToInt32(Convert.ToDouble(vs.Width) * this.GetXScaleFactor());
            scrollWidth = vs.Width;
            vs.Parent = this;
            vs.SmallChange = 1;
            vs.ValueChanged +=new EventHandler(ScrollValueChanged);

            items = new List<ParentDrawnListItem>();
            // The flag set by this handler is only read and cleared in DoClick, after an item's
            // click handler has run.
            WIController.Current.DepthChanged += new EventHandler(Current_DepthChanged);

            
        }

        void Current_DepthChanged(object sender, EventArgs e)
        {
            depthChanged = true;
        }

        ///<summary>Gets the items this control draws</summary>
        public List<ParentDrawnListItem> Items
        {
            get
            {
                return items;
            }
        }
        
        /// <summary>
        /// The bitmap used for double-buffering.
        /// </summary>
        protected Bitmap OffScreen
        {
            get
            {
                return offScreen;
            }
        }
        /// <summary>
        /// The scroll bar attached to this control.
        /// </summary>
        protected VScrollBar VScrollBar
        {
            get
            {
                return vs;
            }
        }


        /// <summary>
        /// This event is fired after the selected index has been changed.
        /// </summary>
        public event EventHandler SelectedIndexChanged;
        
        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            if(SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, e);
            }
        }

        /// <summary>
        /// Get or set the index of the currently selected item.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                selectedIndex = value;
                EnsureVisible(selectedIndex);
                if(SelectedIndexChanged != null)
                {
                    SelectedIndexChanged(this, EventArgs.Empty);
                }
            }
        }

       

        /// <summary>
        /// Invalidate this control whenever the scroll bar value changes
        /// </summary>
        protected void ScrollValueChanged(object o, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Gets or sets the height of the items in this control.
        /// </summary>
        protected virtual int ItemHeight
        {
            get
            {
                return itemHeight;
            }
            set
            {
                itemHeight = value;
            }
        }

        /// <summary>
        /// Make sure that the required item is visible;
        /// </summary>
        /// <param name="index">Index of item to be shown</param>
        public void EnsureVisible(int index)
        {
            // Scrolling up puts the item on the top row; scrolling down puts it on the bottom row
            // of the visible page, or stops at the last page when a tap's handler left fewer rows.
            if(index >= 0 && index < vs.Value)
            {
                vs.Value = index;
                Refresh();
            }
            else if(index >= vs.Value + DrawCount)
            {
                vs.Value = Math.Min(index - DrawCount + 1, items.Count - vs.LargeChange);
                Refresh();
            }
        }

        /// <summary>
        /// Handles key press events
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch(e.KeyCode)
            {
                case Keys.Down:
                    // The scroll bar Maximum is the last item index, so this stops the selection
                    // at the last item and the Up case stops it at index 0.
                    if(SelectedIndex < vs.Maximum)
                    {
                        // The SelectedIndex setter scrolls the item into view and raises
                        // SelectedIndexChanged.
                        SelectedIndex++;
                        Refresh();
                    }
                    break;
                case Keys.Up:
                    if(SelectedIndex > vs.Minimum)
                    {
                        SelectedIndex--;
                        Refresh();
                    }
                    break;
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Handle the click whenever this control is clicked.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            DoClick(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            DoClick(e);
            
        }

        private void DoClick(EventArgs e)
        {
            // Find the point, in client coordinates, where the user clicked.
            Point click = PointToClient(MousePosition);
            bool itemFound = false;

            int yPosition = 0;
            // The bound allows DrawCount + 1 rows so a partly visible row below the last full one
            // can still be hit; the Count check keeps i inside the list.
            for(int i = VScrollBar.Value; i <= VScrollBar.Value + DrawCount && i < this.Items.Count; i++)
            {
                
                Rectangle item = new Rectangle(0,
                                                yPosition,
                                                this.ClientSize.Width - (VScrollBar.Visible ? VScrollBar.Width : 0),
                                                this.ItemHeight);
                if(item.Contains(click))
                {
                    // extract click location from mouse event
                    this.Items[i].InvokeClick(this.Items[i], new MouseEventArgs(MouseButtons, 1, click.X - item.X, click.Y - yPosition, 0));
                    // If the item's click handler changed the controller depth, the selection is
                    // left alone and the flag is reset so the next click behaves normally.
                    if (depthChanged)
                    {
                        depthChanged = false;
                        break;
                    }
                    itemFound = true;
                    // Setting the index after the item's click handler means listeners see the
                    // selection change after the item has reacted.
                    SelectedIndex = i;
                    break;
                }
                yPosition += this.ItemHeight;
            }

            // Taps outside every item fall through to the normal Click event.
            if(!itemFound)
            {
                base.OnClick(e);
            }
        }
        
        /// <summary>
        /// Gets the number of items that will be drawn on the control.
        /// </summary>
        protected int DrawCount
        {
            get
            {
                
                // When the last page is shorter than LargeChange, only the items from Value to
                // Maximum remain, e.g. Maximum 9, Value 7, LargeChange 5 gives 3.
                if(vs.Value + vs.LargeChange > vs.Maximum)
                {
                    return vs.Maximum - vs.Value + 1;
                }
                else
                {
                    return vs.LargeChange;
                }
            }
        }
        /// <summary>
        /// Changes the position of the scroll bar, and changes the size of the offscreen buffer.
        /// </summary>
        /// <remarks><para>Assumes that all items are of the same height</para></remarks>
        protected override void OnResize(EventArgs e)
        {
            // ensure that the control is valid and the initial values have been set
            // the check for ItemHeight is a bit cheeky - this sets the height of the
            // control during construction, which means specifying the items at design
            // time will not work. This is OK, as this code is intended not to be used
            // at design time.
            if(IsDisposed || ItemHeight <= 0)
            {
                return;
            }
            
            try
            {
                // Integer division counts only whole rows, e.g. a 100 pixel client with 30 pixel
                // items shows 3 rows and the scroll bar pages by 3.
                int maxShown = ClientSize.Height / ItemHeight;
                
                vs.Bounds = new Rectangle(ClientSize.Width - scrollWidth, 0, scrollWidth, ClientSize.Height);

                // The old buffer is released before a new one of the new size is created, so only
                // one bitmap is held at a time.
                if(offScreen != null)
                {
                    offScreen.Dispose();
                    offScreen = null;
                }

                // With more items than whole rows the scroll bar is enabled and the buffer leaves
                // room for it; otherwise the buffer spans the full width.
                if(items.Count > maxShown)
                {
                    vs.Enabled = true;
                    vs.LargeChange = maxShown;
                    offScreen = new Bitmap(ClientSize.Width - scrollWidth, ClientSize.Height);
                }
                else
                {
                    vs.Enabled = false;
                    vs.LargeChange = items.Count;
                    offScreen = new Bitmap(ClientSize.Width, ClientSize.Height);
                }

                // Maximum is the last item index, so the scroll value maps directly to the first
                // drawn item. Mono's WinForms lowers Minimum and Value to a Maximum of -1 and paints
                // at Value -1 (Items[-1]); CF kept 0, so an empty list gives 0.
                vs.Maximum = Math.Max(items.Count - 1, 0);

            }
            catch(Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
            
        }

        /// <summary>
        /// Left empty because OnPaint clears and fills the whole buffer itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // OffScreen is only created in OnResize once ItemHeight is positive, so painting
            // relies on a resize having happened after ItemHeight was set.
            Graphics g = Graphics.FromImage(OffScreen);
            try
            {
                g.Clear(BackColor);
                int yPosition = 0;

                // Drawing starts at the item at the scroll position and uses the same row bounds
                // as DoClick, so hit testing matches what is on screen.
                for (int i = VScrollBar.Value; i <= VScrollBar.Value + DrawCount && i < Items.Count; i++)
                {
                    if (i == SelectedIndex)
                    {
                        Items[i].ForeColor = ItemSelectedColor;
                    }
                    else
                    {
                        Items[i].ForeColor = ItemColor;
                    }
                    Rectangle item = new Rectangle(0,
                                                    yPosition,
                                                    ClientSize.Width - VScrollBar.Width,
                                                    ItemHeight);

                    g.SetClip(item); // an item's Graphics.Clear clears only its own row
                    Items[i].PaintButton(g, item, this.GetXScaleFactor(), this.GetYScaleFactor(), i == this.SelectedIndex);
                    yPosition += ItemHeight;

                }

                // The finished frame is copied in one step; together with the empty
                // OnPaintBackground this keeps the control from flickering.
                e.Graphics.DrawImage(OffScreen, 0, 0);
            }
            finally
            {
                if (g != null)
                    g.Dispose();
            }

        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The items are only cleared from the list, not disposed by this control.
                if (items != null)
                {
                    items.Clear();
                    items = null;
                }
            }
            catch { }
            try
            {
                if (offScreen != null)
                {
                    offScreen.Dispose();
                    offScreen = null;
                }
            }
            catch { }

            try
            {
                if (vs != null)
                {
                    vs.Dispose();
                    vs = null;
                }
            }
            catch { }
            
            base.Dispose(disposing);
        }
    }
}
