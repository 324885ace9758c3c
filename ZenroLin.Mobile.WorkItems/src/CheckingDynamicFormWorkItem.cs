/*
 * Loads the checking item's ideal result, risk index and colour from the local database, tints the
 * instruction area with that colour, and shows a rendered risk-index badge there. It then lets the
 * chosen result and an action checkbox decide which remark and recommended-action fields are
 * visible and whether the remark is required. BeforeDialog finds the controls by name in the
 * rendered XML form and wires their events. The first paint while the form is visible runs the
 * result handler once to set the initial layout. That handler ends by calling the checkbox
 * handler, so both rules are applied in that order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.CheckingDynamicFormWorkItem)]
    public class CheckingDynamicFormWorkItem : SelfPersistableDynamicFormWorkItem
    {
        /// <summary>
        /// Radio list named "Int1"; its Text is compared with idealResult to decide whether a
        /// remark is required.
        /// </summary>
        private RadioButtonList result;
        private TextBox remark;
        private TagInfo remarkTagInfo;
        private Label remarkLabel;
        private Label remarkRequiredLabel;

        private CheckBox action;
        private TextBox recommendedAction;
        private Label recommendedActionLabel;
        private Label recommendedActionRequiredLabel;
        private string color;
        private string riskIndex;
        private string idealResult;
        /// <summary>
        /// Set once the paint handler has applied the initial layout, so later paints do nothing.
        /// </summary>
        private bool hasDoneInitialLayoutLogic;

        public CheckingDynamicFormWorkItem()
        {
            XmlForm = "ZenroLin.Mobile.WorkItems.CheckingItems.CheckingDynamicFormWorkItem.xml";
            TableName = "WorkItemValues";
            SelfPersist = true;
        }

        public override void BeforeDialog()
        {
            try
            {
                // The query selects IdealResult, RiskIndex and Color in that order, and the
                // indexes below follow it.
                object[] objs = DataAccess.ExecuteObjectArrayParams("SELECT IdealResult,RiskIndex,Color FROM CheckingItems WHERE WorkItemGuid = @WorkItemGuid",
                    new System.Data.SqlServerCe.SqlCeParameter(enumWorkItemFields.WorkItemGuid.ToString(), WorkItemGuid));
                color = objs[2].ToString();
                riskIndex = objs[1].ToString();

                idealResult = objs[0].ToString();

                // An empty ideal result falls back to "1", so the radio item named "1" is bolded
                // and any other answer makes the remark required.
                if (string.IsNullOrEmpty(idealResult))
                {
                    idealResult = "1";
                }

                if (!string.IsNullOrEmpty(color))
                {
                    // The foreground colour is chosen to contrast with the background, and the
                    // badge is drawn with the same pair.
                    UIOwner.InstructionBackColor = color.ColorFromName();
                    UIOwner.InstructionForeColor = UIOwner.InstructionBackColor.GetTextColorContrast_Color();

                    UIOwner.InstructionIcon = DrawText(
                        riskIndex,
                        new Font(FontFamily.GenericSerif, 15, FontStyle.Bold),
                        UIOwner.InstructionForeColor,
                        UIOwner.InstructionBackColor );
                }

                // Names match case-insensitively; a control with one of these names but another
                // type makes its cast throw, and a missing one leaves its field null so the event
                // wiring below throws, both caught by the handler at the end.
                foreach (Control control in xmlRenderControl.Controls)
                {
                    if ("Int1".Equals(control.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        result = (RadioButtonList)control;
                    }

                    if ("Text1".Equals(control.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        remark = (TextBox)control;
                        remarkTagInfo = (TagInfo)control.Tag;
                    }
                    if ("Text1_Label".Equals(control.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        remarkLabel = (Label)control;
                    }
                    if ("Text1_RequiredLabel".Equals(control.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        remarkRequiredLabel = (Label)control;
                    }

                    if ("Bit1".Equals(control.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        action = (CheckBox)control;
                    }
                    if ("Text2".Equals(control.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        recommendedAction = (TextBox)control;
                    }

                    if ("Text2_Label".Equals(control.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        recommendedActionLabel = (Label)control;
                    }

                    if ("Text2_RequiredLabel".Equals(control.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        recommendedActionRequiredLabel = (Label)control;
                    }
                }

                result.TextChanged += new EventHandler(result_TextChanged);
                action.CheckStateChanged += new EventHandler(action_CheckStateChanged);

                // Bolds the radio item whose Name equals idealResult, marking the expected answer.
                foreach (Control control in result.Controls)
                {
                    if (control.Name == idealResult)
                    {
                        control.Font = new Font(control.Font.Name, control.Font.Size, System.Drawing.FontStyle.Bold);
                    }
                }

                xmlRenderControl.Paint += new PaintEventHandler(xmlRenderControl_Paint);
            }
            catch (Exception exception)
            {
                Exceptions.ExceptionHandling.HandleException(exception);
            }

            // Sits outside the try block, so it runs even when the setup above fails.
            base.BeforeDialog();
        }

        void xmlRenderControl_Paint(object sender, PaintEventArgs e)
        {
            if (!hasDoneInitialLayoutLogic)
            {
                // Paints while the form is hidden don't count; layout waits for the first visible
                // paint.
                if (xmlRenderControl.Visible)
                {
                    result_TextChanged(this, null);
                    hasDoneInitialLayoutLogic = true;
                }
            }
        }

        void action_CheckStateChanged(object sender, EventArgs e)
        {
            // Recommended-action fields show only while the checkbox is both checked and visible;
            // with no answer chosen the checkbox is hidden, so they hide too.
            recommendedActionRequiredLabel.Visible = recommendedActionLabel.Visible = recommendedAction.Visible = action.Checked && action.Visible;
            // Remark is required when the answer differs from the ideal or action is ticked, and
            // only while the checkbox is visible; e.g. ideal "1", answer "0", unchecked and
            // visible gives Required true.
            remarkTagInfo.Required = remarkRequiredLabel.Visible = (idealResult != result.Text || action.Checked) && action.Visible;
        }

        void result_TextChanged(object sender, EventArgs e)
        {
            // "-1" and the empty string both count as no answer; any other value shows the
            // dependent fields.
            bool passing = result.Text != "-1" && result.Text != "";
            remarkRequiredLabel.Visible = remarkLabel.Visible = remark.Visible = passing;
            // Shown for any answer here; action_CheckStateChanged below hides them again unless
            // the checkbox is ticked.
            recommendedActionRequiredLabel.Visible = recommendedActionLabel.Visible = recommendedAction.Visible = passing;
            action.Visible = passing;

            action_CheckStateChanged(sender, null);
        }

        /// <summary>
        /// Renders text to a bitmap sized to the measured text plus a 2-pixel margin on each side,
        /// with a 2-pixel border in the text colour; the caller owns the returned image.
        /// </summary>
        public static Image DrawText(string text, Font font, Color textColor, Color backColor)
        {
            //first, create a dummy bitmap just to get a graphics object
            Image img = new Bitmap(1, 1);
            // The 1x1 bitmap exists only to get a Graphics object for MeasureString.
            Graphics drawing = Graphics.FromImage(img);

            //measure the string to see how big the image needs to be
            SizeF textSize = drawing.MeasureString(text, font);

            //free up the dummy image and old graphics object
            img.Dispose();
            drawing.Dispose();

            //create a new image of the right size
            img = new Bitmap((int)textSize.Width + 4, (int)textSize.Height + 4);

            drawing = Graphics.FromImage(img);
            //paint the background
            drawing.Clear(backColor);

            //create a brush for the text
            Brush textBrush = new SolidBrush(textColor);

            drawing.DrawString(text, font, textBrush, 2, 2);

            Pen pen = new Pen(textColor);
            pen.Width = 2;
            // The rectangle is shrunk by the pen width so the border stays inside the bitmap; for
            // a 24x27 image it is drawn at 0,0 with size 22x25.
            drawing.DrawRectangle(pen, new Rectangle(0, 0, img.Width - (int)pen.Width, img.Height - (int)pen.Width));

            textBrush.Dispose();
            drawing.Dispose();
            pen.Dispose();
            

            return img;
        }
   
    }
}
