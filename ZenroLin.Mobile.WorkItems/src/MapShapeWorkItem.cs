/*
 * Shows a shape file on a map inside a modal work item form. Save keeps the last location picked
 * on the map, and Delete removes this item's MapPoints rows. DoWork must run before Save, because
 * Save reads the control that DoWork creates.
 */
using System.Windows.Forms;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls.WorkItemControls;

namespace ZenroLin.Mobile.WorkItems
{
	[WorkItemType(enumWorkItemTypes.MapShapeWorkItem)]
	public class MapShapeWorkItem : WorkItemBase
	{
		private WorkItemForm wif;
      private MapShapeControl map;

		public string OutlineColor { get; set; }
		public string BackgroundColor { get; set; }
		public string ShapeFilePath { get; set; }
		public int? SRID { get; set; }
		private MapShapeImageControl.Point Location { get; set; }

		protected override void DoWork()
		{
			map = new MapShapeControl
			      	{
			      		Dock = DockStyle.Fill,
			      		OutlineColor = OutlineColor,
			      		BackgroundColor = BackgroundColor
			      	};

			map.Load(ShapeFilePath, SRID);

         wif = WorkItemForm.GetWIForm(this, map);

			// Any result other than OK, such as a closed or cancelled dialog, marks the work item
			// as cancelled.
			if (wif.ShowDialog() != DialogResult.OK)
			{
				Cancel = true;
			}
			wif.Dispose();
			wif = null;
		}

		public override void Save()
		{
			// Uses the map built in DoWork, so a Save before DoWork would find map null.
			Location = map.LastLocation;
		}

		public override void Delete()
		{
			QueryHelper.DeleteWorkItemData("MapPoints", "MapPointGuid", WorkItemGuid);
		}
	}
}
