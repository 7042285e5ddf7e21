/*
 * Shows one row per booking status with its key and count, displaying the key "Cancel" as
 * "Cancelled". Every call inflates a fresh row and ignores convertView, and items expose no object
 * or id (null and 0).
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
    public class BookingCategoriesAdapter : BaseAdapter
    {
        private readonly List<BookingStatuses> _bookingStatuses;
        private readonly Activity _context;
        public BookingCategoriesAdapter(Activity activity, List<BookingStatuses> statusesList)
        {
            _bookingStatuses = statusesList;
            _context = activity;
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

            // No recycling happens: a new row is inflated for every position, so nothing from an
            // earlier binding carries over.
            View row = _context.LayoutInflater.Inflate(Resource.Layout.PrevoiusWalletHistoryItemRow, parent, false);
            TextView textViewDate = row.FindViewById<TextView>(Resource.Id.date);
            TextView balance = row.FindViewById<TextView>(Resource.Id.balance);
            ImageView arrow = row.FindViewById<ImageView>(Resource.Id.arrow);
            // Only the exact key "Cancel" is renamed; every other key is shown as it is.
            textViewDate.Text = _bookingStatuses[position].Key == "Cancel" ? "Cancelled" : _bookingStatuses[position].Key;
            balance.Text = _bookingStatuses[position].Value.ToString();
            arrow.SetImageResource(Resource.Drawable.rightarrow_image);
            return row;
        }

        public override int Count => _bookingStatuses.Count;
    }
}
