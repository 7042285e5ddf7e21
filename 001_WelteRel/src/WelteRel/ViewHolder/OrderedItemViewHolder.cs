/*
 * Caches the name, quantity, unit price, total and separator views of one read-only ordered item
 * row. It reads the same ids as NowOrderingItemViewHolder but has none of its quantity, delete or
 * add-on views.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace WelteRel.ViewHolder
{
    public class OrderedItemViewHolder : RecyclerView.ViewHolder
    {
        public TextView Name { get; private set; }
        public TextView Quantity { get; private set; }
        public TextView Price { get; private set; }
        public TextView Total { get; private set; }
        public View Separator { get; private set; }

        public OrderedItemViewHolder(View view) : base(view)
        {
            Separator = view.FindViewById<View>(Resource.Id.v);
            Name = view.FindViewById<TextView>(Resource.Id.tvOrderConfirmationItemName);
            Quantity = view.FindViewById<TextView>(Resource.Id.tvOrderConfirmationItemQty);
            Price = view.FindViewById<TextView>(Resource.Id.tvOrderConfirmationItemPrice);
            Total = view.FindViewById<TextView>(Resource.Id.tvOrderConfirmationIt);
        }
    }

}
