/*
 * Draws a menu tile: a background image stretched over the whole control, with its Text as a bold
 * title and, when Status is set, a smaller status line under it, the block centred vertically.
 * Setting MenuItem picks the background from the style configuration, and setting Status repaints
 * only when the value changes. Any exception during painting goes to the shared exception handler
 * instead of escaping OnPaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Enums;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls
{
    public class MenuItemControl : ContainerControl
    {
        #region Private variables

        /// <summary>
        /// Text of the second line; when null or empty, only the title is drawn.
        /// </summary>
        private string status;
        private IContainer components = null;
        private enumMainMenuItem menuItem;

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // WorkItemsControl
            // 
            Name = "WorkItemsControl";
            Size = new System.Drawing.Size(240, 320);
            ResumeLayout(false);

        }
        #endregion

        #region Public properties

        public Image Background { get; set; }

        /// <summary>
        /// Assigning the same string again does nothing, so an unchanged status causes no repaint.
        /// </summary>
        public string Status
        {
            get { return status; }
            set
            {
                if (status != value)
                {
                    status = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// The attribute only informs the designer; it assigns nothing, and Background stays null
        /// until MenuItem is set.
        /// </summary>
        [DefaultValue(enumMainMenuItem.WorkList)]
        public enumMainMenuItem MenuItem
        {
            get
            {
                return menuItem;
            }
            set
            {
                this.menuItem = value;
                // The image is looked up again on every assignment, even for the same value.
                // Background can also be set directly, and it keeps that image until MenuItem is
                // assigned again.
                Background = StyleManager.GetImage(ZenroLin.Mobile.Configuration.StyleConfig.GetMainMenuBackGround(value), true);
            }
        }

        #endregion
                
        public MenuItemControl()
        {
            InitializeComponent();
            ForeColor = Color.WhiteSmoke;
            // Scaling is measured against a 96 DPI design, so sizes laid out at 96 grow with the
            // device DPI.
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F); 
            AutoScaleMode = AutoScaleMode.Dpi;
        }

        /// <summary>
        /// Left empty so the base background fill is skipped; OnPaint stretches Background over the
        /// control instead, and with no Background nothing fills the area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                if (IsDisposed) { return; }

                if (Background != null)
                {
                    // The whole source image is scaled into the client rectangle, whatever its
                    // aspect ratio.
                    e.Graphics.DrawImage(Background, new Rectangle(0, 0, Width, Height), new Rectangle(0, 0, Background.Width, Background.Height), GraphicsUnit.Pixel);
                }

                // Left indent shared by both text lines: the configured padding times the
                // horizontal scale factor, rounded to an int.
                int xOffset = Convert.ToInt32(ZenroLin.Mobile.Configuration.StyleConfig.MainItemPadding.X * ZenroLin.Mobile.Style.ExtensionMethods.GetXScaleFactor(this));

                if (!String.IsNullOrEmpty(Status))
                {
                    Font subTitleFont = new Font(this.Font.Name, ZenroLin.Mobile.Style.ExtensionMethods.GetBarSafeFontSize(this, ControlType.Standard), FontStyle.Bold);
                    // The status font is three points smaller than the title font and not bold.
                    Font statusFont = new Font(this.Font.Name, ZenroLin.Mobile.Style.ExtensionMethods.GetBarSafeFontSize(this, ControlType.Standard) - 3, FontStyle.Regular);

                    float titleStringHeight = e.Graphics.MeasureString(this.Text, subTitleFont).Height;
                    float statusStringHeight = e.Graphics.MeasureString(this.Text, statusFont).Height;
                    float yGap = (2F * ZenroLin.Mobile.Style.ExtensionMethods.GetXScaleFactor(this));
                    float totalStringsHeight = titleStringHeight + statusStringHeight + yGap;

                    // Centres the block and then shifts it down by the scaled padding. With Height
                    // 80, title 20, status 14 and gap 2, the total is 36, so the title starts at
                    // (80 − 36) / 2 = 22 plus the padding.
                    float yOffset = (this.Height - totalStringsHeight) / 2 + Convert.ToInt32(ZenroLin.Mobile.Configuration.StyleConfig.WorkListItemPadding.Y * ZenroLin.Mobile.Style.ExtensionMethods.GetYScaleFactor(this));

                    e.Graphics.DrawString(this.Text, subTitleFont, new SolidBrush(this.ForeColor), xOffset, yOffset);
                    // Moves down past the title and the gap so the status line starts below it.
                    yOffset += titleStringHeight + yGap;
                    e.Graphics.DrawString(Status, statusFont, new SolidBrush(this.ForeColor), xOffset, yOffset);
                }
                else
                {
                    Font subTitleFont = new Font(this.Font.Name, ZenroLin.Mobile.Style.ExtensionMethods.GetBarSafeFontSize(this, ControlType.Standard), FontStyle.Bold);
                    float titleStringHeight = e.Graphics.MeasureString(this.Text, subTitleFont).Height;

                    // Without a status, only the title's height is centred.
                    float yOffset = (this.Height - titleStringHeight) / 2 + Convert.ToInt32(ZenroLin.Mobile.Configuration.StyleConfig.WorkListItemPadding.Y * ZenroLin.Mobile.Style.ExtensionMethods.GetYScaleFactor(this));

                    e.Graphics.DrawString(this.Text, subTitleFont, new SolidBrush(this.ForeColor), xOffset, yOffset);
                }

                // Runs after the control's own drawing, so Paint subscribers draw on top of it.
                base.OnPaint(e);
            }
            catch (Exception ex){ ExceptionHandling.HandleException(ex, true); }
        }
    }
}
