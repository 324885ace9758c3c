/*
 * Stock-take product entry work item variant with its own XML form, whose new rows get Modifier 1
 * instead of the base 0.
 */
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Core;
namespace ZenroLin.Mobile.WorkItems
{
	[WorkItemType(enumWorkItemTypes.CollectProducts)]
	public class CollectProductsWorkItem : StockTakeProductsWorkItem
	{
		public CollectProductsWorkItem()
		{
			XmlForm = "ZenroLin.Mobile.WorkItems.ProductEntries.CollectProducts.xml";
		}

		public override int Modifier
		{
			get
			{
				return 1;
			}
		}
	}
}
