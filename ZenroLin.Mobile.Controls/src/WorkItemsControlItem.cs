/*
 * Draws one work-item row inside a parent-drawn list and handles taps on its reject button.
 * LoadFromObjectArr fills the display properties from a positional query row. PaintButton then
 * draws a status-dependent background, the title, an optional summarized description,
 * right-aligned info text and the reject image, and records the rectangle and horizontal scale it
 * used. OnClick rebuilds the button rectangle from those recorded values, so it ignores every
 * click until the first paint. The background and reject images are loaded on first use and cached
 * per item.
 */
using System;
using System.Linq;
using ZenroLin.Mobile.Style;
using System.Drawing;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;
using System.Windows.Forms;
using ZenroLin.Mobile.WinApi;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.Controls
{
    public class WorkItemsControlItem : ParentDrawnListItem
    {
        #region Events

        /// <summary>
        /// Raised by OnClick only when CanReject is true and the tap falls inside the reject
        /// button; that tap is then not passed on to the base click handling.
        /// </summary>
        public event EventHandler RejectClick;

        #endregion

        #region Private Fields

        /// <summary>
        /// Set at the end of PaintButton; OnClick does nothing while it is false, because DRect and
        /// XScale are not known yet.
        /// </summary>
        private bool painted;

        /// <summary>
        /// Filled from the reject image when wiRejectImage first loads it; its width and height
        /// size the button both when it is drawn and when it is hit-tested.
        /// </summary>
        private ImageInfo rejectButtonInf;

        #endregion

        #region Private Properties

        private ZenroLin.Mobile.WinApi.IImage _wiRejectImage;

        System.Drawing.Image _wiBackground;

        /// <summary>
        /// Chooses the style image by WorkItemStatus, and any unlisted status uses the default
        /// image. The image is cached after the first successful load, so a later status change
        /// keeps the old background; an empty name leaves it null, and the lookup runs again on the
        /// next access.
        /// </summary>
        System.Drawing.Image wiBackground
        {
            get
            {
                if (_wiBackground == null)
                {
                    string imageStr = string.Empty;
                    switch (this.WorkItemStatus)
                    {
                        case enumWorkItemStatusses.Issued:
                            imageStr = StyleConfig.WorkItemIssuedBackgroundImage;
                            break;
                        case enumWorkItemStatusses.Accepted:
                            imageStr = StyleConfig.WorkItemAcceptedBackgroundImage;
                            break;
                        case enumWorkItemStatusses.Completed:
                            imageStr = StyleConfig.WorkItemCompletedBackgroundImage;
                            break;
                        case enumWorkItemStatusses.Rejected:
                            imageStr = StyleConfig.WorkItemRejectedBackgroundImage;
                            break;
                        case enumWorkItemStatusses.Closed:
                            imageStr = StyleConfig.WorkItemClosedBackgroundImage;
                            break;
                        default:
                            imageStr = StyleConfig.WorkItemBackgroundImage;
                            break;
                    }

                    if (!string.IsNullOrEmpty(imageStr))
                        _wiBackground = ZenroLin.Mobile.Style.StyleManager.GetImage(imageStr, true);
                }
                return _wiBackground;
            }
        }

        /// <summary>
        /// Loaded once; the button size in rejectButtonInf is read only when the image loaded.
        /// </summary>
        private ZenroLin.Mobile.WinApi.IImage wiRejectImage
        {
            get
            {
                if (_wiRejectImage == null)
                {
                    _wiRejectImage = ZenroLin.Mobile.Style.StyleManager.GetIImage(StyleConfig.WorkItemRejectButtonImage, true);

                    if (_wiRejectImage != null)
                        _wiRejectImage.GetImageInfo(out this.rejectButtonInf);
                }

                return _wiRejectImage;
            }
        }

        #endregion

        #region Public Properties

        public Guid WorkItemGuid { get; set; }

        public enumWorkItemStatusses WorkItemStatus { get; set; }

        public string Display { get; set; }

        public string Description { get; set; }

        public string DisplayInfo { get; set; }

        public bool HasChildren { get; set; }

        public bool CanReject { get; set; }

        /// <summary>
        /// Rectangle from the last paint, which OnClick reuses to place the reject button.
        /// </summary>
        private Rectangle DRect { get; set; }
        
        private float XScale { get; set; }

        #endregion

        #region Public Methods

        public WorkItemsControlItem()
        {
            ForeColor = Color.WhiteSmoke;

            FontName = StyleManager.WorkItemUnSelectedFont.Name;
        }

        /// <summary>
        /// Uses a two-line layout (title plus description) when the item has children or a
        /// description, and otherwise a single centered title.
        /// </summary>
        internal override void PaintButton(Graphics graphics, Rectangle dRect, float xScale, float yScale, bool selected)
        {
            graphics.Clear(this.BackColor);

            if (wiBackground != null)
                graphics.DrawImage(wiBackground, dRect, new Rectangle(0, 0, wiBackground.Width, wiBackground.Height), GraphicsUnit.Pixel);

            using (SolidBrush dataBrush = new SolidBrush(this.ForeColor))
            {
                Point padding = StyleConfig.WorkListItemPadding;

                // Left padding scaled horizontally; for example, a padding.X of 5 at an xScale of
                // 2 gives 10.
                int x = System.Convert.ToInt32((padding.X * xScale));

                int fontSize = StyleManager.GetBarSafeFontSize(ControlType.Grid);

                if (HasChildren || !string.IsNullOrEmpty(this.Description))
                {
                    using (Font titleFont = new Font(FontName, fontSize - 2, System.Drawing.FontStyle.Bold))
                    using (Font smallFont = new Font(FontName, fontSize - 3, System.Drawing.FontStyle.Regular))
                    using (Font dataFont = new Font(FontName, fontSize - 3, System.Drawing.FontStyle.Regular))
                    {
                        float titleHeight = graphics.MeasureString(this.Display, titleFont).Height;
                        // Both heights are measured on the Display string, so the height of the
                        // two-line block depends only on the two fonts.
                        float smallHeight = graphics.MeasureString(this.Display, smallFont).Height;

                        float spacer = 2 * xScale;

                        // Centers title, spacer and description vertically. For example, a height
                        // of 60 with line heights of 16 and 14 and a spacer of 2 gives (60-32)/2 =
                        // 14, plus dRect.Y and the scaled padding.Y.
                        float y = (dRect.Height - (titleHeight + smallHeight + spacer)) / 2 + dRect.Y +
                            System.Convert.ToInt32((padding.Y * yScale));

                        graphics.DrawString(this.Display, titleFont, new SolidBrush(this.ForeColor), x, y);

                        y += titleHeight + spacer;

                        // The description goes through StringHelper.ToSummary with a limit of 45
                        // before it is drawn.
                        graphics.DrawString(StringHelper.ToSummary(this.Description, 45), smallFont, new SolidBrush(this.ForeColor), x, y);

                        SizeF displaySize = graphics.MeasureString(this.DisplayInfo, dataFont);

                        float displayWidth = displaySize.Width;
                        float infoY = dRect.Y + (yScale * 4);

                        // Right-aligned near the top: with a width of 240, text 50 wide and an
                        // xScale of 2, the text starts at 240-50-20 = 170.
                        graphics.DrawString(this.DisplayInfo, dataFont, dataBrush, dRect.Width - displayWidth - (xScale * 10), infoY);

                        // The reject image shares the right margin of the info text and is
                        // centered vertically in RenderReject.
                        if (this.CanReject && this.wiRejectImage != null)
                        {
                            this.RenderReject(graphics, dRect, xScale, yScale, x, y);
                        }
                    }
                }
                else
                {
                    using (Font titleFont = new Font(FontName, fontSize - 2, System.Drawing.FontStyle.Bold))
                    {
                        var titleHeight = graphics.MeasureString(this.Display, titleFont).Height;

                        float y = (dRect.Height - titleHeight) / 2 + dRect.Y +
                            System.Convert.ToInt32((padding.Y * yScale));

                        graphics.DrawString(this.Display, titleFont, new SolidBrush(this.ForeColor), x, y);

                        if (this.CanReject && this.wiRejectImage != null)
                        {
                            this.RenderReject(graphics, dRect, xScale, yScale, x, y - (dRect.Height - titleHeight) / 2);
                        }
                    }
                }
            }

            // Saved only after drawing, for OnClick's hit-test.
            this.DRect = dRect;
            this.XScale = xScale;

            painted = true;
        }

        /// <summary>
        /// Draws through a GDI device context taken from the Graphics, at the image's own size,
        /// 10*xScale in from dRect.Width and centered vertically. For example, Y 100, a height of
        /// 60 and a button 32 high give a top of 114. The handle is released before the Graphics is
        /// used again.
        /// </summary>
        private void RenderReject(Graphics graphics, Rectangle dRect, float xScale, float yScale, float x, float ty)
        {            
            IntPtr hdc = graphics.GetHdc();

            Size btnSize = new Size(System.Convert.ToInt32(this.rejectButtonInf.Width), System.Convert.ToInt32(this.rejectButtonInf.Height));
            Rect btnRect = new Rect(new Rectangle(System.Convert.ToInt32(dRect.Width - btnSize.Width - (10 * xScale)),
                System.Convert.ToInt32(dRect.Y + ((float)dRect.Height - (float)btnSize.Height) / 2), btnSize.Width, btnSize.Height));

            this.wiRejectImage.Draw(hdc, ref btnRect, IntPtr.Zero);

            graphics.ReleaseHdc(hdc);
        }

        /// <summary>
        /// Reads fixed positions: 0 Guid, 2 title, 3 description, 7 status, 8 reject flag, 10
        /// system type, 11 child count, 5 time. The array therefore needs at least 12 elements, and
        /// element 0 must hold a boxed Guid for the direct cast. DisplayInfo is set only when the
        /// config flag is on.
        /// </summary>
        public void LoadFromObjectArr(object[] wiObjectArr)
        {
            this.WorkItemGuid = (Guid)wiObjectArr[0];
            this.Display = System.Convert.ToString(wiObjectArr[2]);
            this.Description = System.Convert.ToString(wiObjectArr[3]);
            this.WorkItemStatus = CoreConvert.ChangeType<enumWorkItemStatusses>(wiObjectArr[7]);

            // Any child count above zero switches the paint to the two-line layout.
            this.HasChildren = (CoreConvert.ChangeType<int>(wiObjectArr[11]) > 0);

            this.CanReject = CoreConvert.ChangeType<bool>(wiObjectArr[8]);

            if (AppConfig.ShowDateInWorkItemDisplayInfo)
            {
                object[] values = null;

                // An unboxing cast, so element 10 must hold the enum or its underlying integer
                // type.
                var workitemSystemType = (enumWorkItemSystemTypes)wiObjectArr[10];

                //Pickup
                //Update-Timeslot
                if (workitemSystemType == enumWorkItemSystemTypes.UpdateTimeSlot)
                {
                    // Queries the timeslot for this work item's Guid; its first two values become
                    // the start and end times.
                    values = DataAccess.ExecuteObjectArray(QueryHelper.CustomerVisits_Update_PickupTimeDates, new object[] { wiObjectArr[0] });
                }
                //No Timeslot
                else
                {
                    // The time from element 5 is converted to local time and shown as a short
                    // time.
                    this.DisplayInfo = CoreConvert.ChangeType<DateTime>(wiObjectArr[5]).ToLocalTime().ToShortTimeString();
                }
                

                // Produces text such as "09:00 - 11:30". When no values come back, DisplayInfo
                // keeps its earlier value.
                if (values != null && values.Count() >= 1)
                {
                    //Update-Timeslot
                    this.DisplayInfo = string.Format("{0} - {1}",
                        CoreConvert.ChangeType<DateTime>(values[0]).ToLocalTime().ToString("HH:mm"),
                        CoreConvert.ChangeType<DateTime>(values[1]).ToLocalTime().ToString("HH:mm"));
                }
            }
        }

        protected override void OnClick(object sender, MouseEventArgs e)
        {
            if (this.painted)
            {
                bool consumed = false;

                if (this.RejectClick != null && this.CanReject)
                {
                    Size btnSize = new Size(System.Convert.ToInt32(this.rejectButtonInf.Width), System.Convert.ToInt32(this.rejectButtonInf.Height));
                    // Recomputes the same rectangle as RenderReject from the DRect and XScale
                    // saved by the last paint.
                    Rectangle btnRect = new Rectangle(System.Convert.ToInt32(this.DRect.Width - this.rejectButtonInf.Width - (10 * XScale)),
                        System.Convert.ToInt32(DRect.Y + ((float)DRect.Height - (float)btnSize.Height) / 2), btnSize.Width, btnSize.Height);

                    // btnRect's Y includes DRect.Y, so DRect.Y is added to e.Y. Its X is measured
                    // from DRect.Width alone, so e.X is used as it is.
                    if (btnRect.Contains(new Point(e.X, DRect.Y + e.Y)))
                    {
                        consumed = true;
                        this.RejectClick(this, EventArgs.Empty);
                    }
                }

                // Taps outside the button, or taps with no subscriber, go to the normal item click
                // handling.
                if (!consumed)
                    base.OnClick(sender, e);
            }
        }

        #endregion
    }
}
