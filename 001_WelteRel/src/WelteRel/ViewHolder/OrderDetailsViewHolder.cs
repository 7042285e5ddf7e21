/*
 * A property bag for the views of one order row, including an arrow image; it derives from
 * Java.Lang.Object.
 */
using Android.Widget;

namespace WelteRel.ViewHolder
{
    public class OrderDetailsViewHolder : Java.Lang.Object
    {
        public TextView Id { get; set; }
        public TextView RestaurantName { get; set; }
        public TextView RestaurantArea { get; set; }
        public TextView Date { get; set; }
        public TextView Amount { get; set; }
        public ImageView Arrow { get; set; }
    }
}
