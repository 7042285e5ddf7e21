/*
 * Shows one row per order status with its label and count, inflating a fresh row on each call
 * without reusing convertView. Items expose no object or id (null and 0).
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using WelteRel.ViewHolder;
using Java.Lang;
using IxvoMex.Model;

namespace WelteRel.Adapters
{
    public class OrderCategoriesAdapter : BaseAdapter
    {
        private readonly List<OrderStatuses> _orderStatuses;
        private readonly Activity _context;
        public OrderCategoriesAdapter(Activity activity, List<OrderStatuses> statusList)
        {
            _context = activity;
            _orderStatuses = statusList;
        }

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
            View row = _context.LayoutInflater.Inflate(Resource.Layout.LastHistroyWalletItemRow, parent, false);
            TextView textViewDate = row.FindViewById<TextView>(Resource.Id.date);
            TextView balance = row.FindViewById<TextView>(Resource.Id.balance);
            // DisplayText takes precedence; a null or empty value falls back to Key, so a status
            // without display text still gets a label.
            if (string.IsNullOrEmpty(_orderStatuses[position].DisplayText))
            {
                textViewDate.Text = _orderStatuses[position].Key;
            }
            else
            {
                textViewDate.Text = _orderStatuses[position].DisplayText;
            }
            balance.Text = _orderStatuses[position].Value.ToString();
            ImageView arrow = row.FindViewById<ImageView>(Resource.Id.arrow);
            // The arrow image is set on every row because each row is newly inflated.
            arrow.SetImageResource(Resource.Drawable.rightarrow_image);
            return row;
        }

        public override int Count => _orderStatuses.Count;
    }
}
