/*
 * A vehicle inspection drawing whose background image is picked from a combo box laid over the
 * drawing. BeforeDialog positions the combo, chooses a default image and draws it. Later selection
 * changes redraw the background through SetImage.
 */
using System;
using System.Windows.Forms;

using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.Controls.WorkItemControls;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.VehicleSelectInspection)]
    public class VehicleSelectInspectionWorkItem : VehicleInspectionWorkItem
    {
        private ComboBox cboBackgroundImage;
        private DrawControl drawingData;

        /// <summary>
        /// While the table is Drawings, rows are keyed by this work item's own guid; for any other
        /// table the persistence work item guid is used.
        /// </summary>
        public override Guid PersistanceGuid
        {
            get
            {
                if ("Drawings".Equals(TableName))
                {
                    return base.WorkItemGuid;
                }
                else
                {
                    return PersistanceWorkItemGuid;
                }
            }
            set
            {
                base.PersistanceGuid = value;
            }
        }

        public VehicleSelectInspectionWorkItem()
        {
            TableName = "Drawings";
            XmlForm = "ZenroLin.Mobile.WorkItems.VehicleInspection.VehicleSelectInspectionWorkItem.xml";
        }

        public override void BeforeDialog()
        {
            base.BeforeDialog();

            // Looks for the "DrawingData" control first and falls back to "VehicleDraw".
            drawingData = xmlRenderControl.Controls.Find<DrawControl>("DrawingData") ?? xmlRenderControl.Controls.Find<DrawControl>("VehicleDraw");
            cboBackgroundImage = xmlRenderControl.Controls.Find<ComboBox>("BackgroundImage");
            cboBackgroundImage.Top = drawingData.Top;
            cboBackgroundImage.Width = Convert.ToInt32(70 *xmlRenderControl.GetXScaleFactor());
            // At scale 1 and a drawing width of 240, the combo is 70 wide and left is 240 − (70 −
            // 20) = 190. Its right edge therefore lies 20 pixels past the drawing's width.
            cboBackgroundImage.Left = (drawingData.Width - (cboBackgroundImage.Width - 20));
            cboBackgroundImage.BringToFront();
            cboBackgroundImage.SelectedIndexChanged += new EventHandler(cboBackgroundImage_SelectedIndexChanged);
            // The handler is attached before the default selection is made, so choosing a default
            // redraws at once. The first choice is the item matching the user's vehicle type name,
            // and the first item is used when none matches.
            if (cboBackgroundImage.Items.Count > 0 && cboBackgroundImage.SelectedIndex == -1)
            {
                cboBackgroundImage.SelectByText(Core.GlobalData.CurrentUser.VehicleTypeName);
                if (cboBackgroundImage.SelectedIndex == -1)
                {
                    cboBackgroundImage.SelectedIndex = 0;
                }
            }
            // Called directly as well, because a selection that was already set fires no change
            // event.
            SetImage();
        }

        private void cboBackgroundImage_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetImage();
        }

        /// <summary>
        /// Loads the image named by the selected value. An empty selection passes an empty name to
        /// the style manager.
        /// </summary>
        protected virtual void SetImage()
        {
            string image = cboBackgroundImage.SelectedValueOrEmpty();
            drawingData.BackgroundImage = StyleManager.GetImage(image, false);
        }
    }
}
