/*
 * Shows already placed order items read-only: name, quantity, unit price and line total. The
 * parameterless constructor starts with an empty list. The full constructor chains to it and then
 * sets OrderList to the caller's list, so later changes to that list are what ItemCount and
 * binding read.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using WelteRel.ViewHolder;
using IxvoMex.Model;

namespace WelteRel.Adapters
{
    public class OrderedSummaryAdapter : RecyclerView.Adapter
    {
        readonly Activity _context;
        public List<OrderItem> OrderList { get; }
        private readonly int _restaurantId;
        private readonly int _orderId;

        public OrderedSummaryAdapter(Activity activity, List<OrderItem> orderList,int restaurantId,int orderId) : this()
        {
            _context = activity;
            OrderList = orderList;
            _restaurantId= restaurantId;
            _orderId = orderId;
        }

        public OrderedSummaryAdapter()
        {
            OrderList = new List<OrderItem>();
        }


        public override int ItemCount => OrderList.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            OrderedItemViewHolder orderedItemViewHolder = holder as OrderedItemViewHolder;

            orderedItemViewHolder.Name.Text = OrderList[position].Name;
            orderedItemViewHolder.Quantity.Text = "Qty: " + OrderList[position].Quantity.ToString();
            // Amounts are printed with their default string form after the rupee symbol constant
            // and a space, without the amount formatting helper.
            orderedItemViewHolder.Price.Text = $"{IxvoMex.Utility.Constants.RupeeSymbol} {OrderList[position].UnitPrice}";
            orderedItemViewHolder.Total.Text = $"{IxvoMex.Utility.Constants.RupeeSymbol} {OrderList[position].Price}";

            // The last row hides its separator, so the list ends without a trailing line.
            if (position + 1 == ItemCount)
            {
                orderedItemViewHolder.Separator.Visibility = ViewStates.Gone;
            }
            else
            {
                orderedItemViewHolder.Separator.Visibility = ViewStates.Visible;
            }

        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.OrderedSummaryItemView, parent, false);
            OrderedItemViewHolder viewHolder = new OrderedItemViewHolder(itemView);

            return viewHolder;
        }
    }
}
