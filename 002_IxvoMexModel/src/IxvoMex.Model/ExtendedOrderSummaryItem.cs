/*
 * Order line extended with a Type, a Title and a parent item that has variants.
 */
namespace IxvoMex.Model
{
    public class ExtendedOrderSummaryItem : OrderItem
    {
        public int Type { get; set; }

        public string Title { get; set; }


        public MenuItemWithVariant Parent { get; set; }


    }
}
