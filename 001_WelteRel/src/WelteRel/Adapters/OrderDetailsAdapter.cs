/*
 * Lists orders as receipt rows showing the bill number, formatted total, date, restaurant name and
 * area. Rows are recycled: the holder is built once per inflated row and kept in its Tag, and
 * binding rewrites every text field so no old order data remains.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using WelteRel.ViewHolder;
using Java.Lang;
using IxvoMex.Model;
using IxvoMex.Utility;
using Object = Java.Lang.Object;

namespace WelteRel.Adapters
{
    class OrderDetailsAdapter : BaseAdapter
    {
        private readonly List<Order> _orders;
        private readonly Activity _context;
        public OrderDetailsAdapter(Activity activity, List<Order> orderDetail)
        {
            _context = activity;
            _orders = orderDetail;
        }

        /// <summary>
        /// Returns null here, and GetItemId returns 0, for every position.
        /// </summary>
        public override Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            OrderDetailsViewHolder viewHolder;
            View row = convertView;
            // A recycled row's Tag must hold the OrderDetailsViewHolder that was set when the row
            // was inflated.
            if (row != null)
            {
                viewHolder = row.Tag as OrderDetailsViewHolder;
            }
            else
            {
                viewHolder = new OrderDetailsViewHolder();
                row = _context.LayoutInflater.Inflate(Resource.Layout.MyReceiptItemRow, parent, false);
                viewHolder.Id = row.FindViewById<TextView>(Resource.Id.restaurantId);
                viewHolder.RestaurantName = row.FindViewById<TextView>(Resource.Id.textviewReceiptRewards);
                viewHolder.RestaurantArea = row.FindViewById<TextView>(Resource.Id.restaurantArea);
                viewHolder.Date = row.FindViewById<TextView>(Resource.Id.textviewReceiptRestaurantCost);
                viewHolder.Amount = row.FindViewById<TextView>(Resource.Id.textviewReceiptCost);
                viewHolder.Arrow = row.FindViewById<ImageView>(Resource.Id.arrow);
                // The arrow does not vary per order, so it is set only at creation and survives
                // recycling.
                viewHolder.Arrow.SetImageResource(Resource.Drawable.rightarrow_image);
                row.Tag = viewHolder;
            }

            viewHolder.Id.Text = "Bill Number: " + _orders[position].Id.ToString();
            // The total goes through GetFormattedAmount, while the date uses the order's own
            // DisplayDate text.
            viewHolder.Amount.Text = UtilityMethods.GetFormattedAmount(_orders[position].TotalAmount);
            viewHolder.Date.Text = _orders[position].DisplayDate;
            viewHolder.RestaurantName.Text = _orders[position].RestaurantName;
            viewHolder.RestaurantArea.Text = _orders[position].RestaurantArea;
            return row;
        }

        public override int Count => _orders.Count;
    }
}
