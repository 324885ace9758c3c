/*
 * Reuses the stock-take product entry with a delivery XML form and fixes Modifier at -1 for
 * deliveries.
 */
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.DeliverProducts)]
    public class DeliverProductsWorkItem : StockTakeProductsWorkItem
    {
        public DeliverProductsWorkItem()
        {
            XmlForm = "ZenroLin.Mobile.WorkItems.ProductEntries.DeliverProducts.xml";
        }

        public override int Modifier
        {
            get
            {
                return -1;
            }
        }
    }
}
