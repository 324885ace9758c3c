/*
 * A list item for a work-item template that keeps the template's Guid and display text and draws
 * itself: the optional styled background stretched over its rectangle, then the bold text
 * vertically centred at a scaled left offset.
 */
using System;
using System.Drawing;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls {

    public class TemplateItemControlItem : ParentDrawnListItem {
        public Guid TemplateGuid { get; set; }
        public string Display { get; set; }

        private Image tBackground;

        public TemplateItemControlItem() {
            if(!string.IsNullOrEmpty(StyleConfig.WorkItemTemplateBackgroundImage)) {
                tBackground = StyleManager.GetImage(StyleConfig.WorkItemTemplateBackgroundImage, true);
            }
            FontName = StyleManager.WorkItemTemplateUnSelectedFont.Name;
        }

        internal override void PaintButton(System.Drawing.Graphics graphics, System.Drawing.Rectangle dRect, float xScale, float yScale, bool selected) {

            if(tBackground != null) {
                graphics.DrawImage(tBackground,
                    dRect,
                    new Rectangle(0, 0, tBackground.Width, tBackground.Height),
                    GraphicsUnit.Pixel);
            }

            // The left offset is 43 units scaled; at xScale 2 the text starts at x 86.
            int x = Convert.ToInt32(43 * xScale);

            int fontSize = StyleManager.GetBarSafeFontSize(Style.ControlType.Menu);

            using(Font font = new Font(FontName, fontSize - 2, FontStyle.Bold)) {
                float h = graphics.MeasureString(Display, font).Height;
                // Centres the text vertically: a 40-high rectangle at Y 100 with text 16 high
                // gives y = 12 + 100 = 112.
                float y = ((dRect.Height - h) / 2) + dRect.Y;
                graphics.DrawString(Display, font, new SolidBrush(ForeColor), x, y);
            }
        }

        /// <summary>
        /// Index 0 must hold a boxed Guid or the cast throws; a null at index 1 becomes an empty
        /// string through Convert.ToString.
        /// </summary>
        public void LoadFromObjectArr(object[] objectArr) {
            TemplateGuid=((Guid)objectArr[0]);
            Display = Convert.ToString(objectArr[1]);
        }
    }
}
