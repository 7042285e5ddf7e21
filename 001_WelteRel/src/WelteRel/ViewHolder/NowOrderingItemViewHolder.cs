/*
 * Caches the views of one line in the current order: item name, category, quantity, unit price and
 * line total, the reduce, increase and delete icons, the edited quantity, a separator and two
 * add-on labels. Each is found by resource id once per row view and bound by an adapter on reuse.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace WelteRel.ViewHolder
{
    public class NowOrderingItemViewHolder : RecyclerView.ViewHolder
    {
        public TextView Name { get; private set; }
        public TextView Quantity { get; private set; }
        public TextView Price { get; private set; }
        public TextView TotalPerItem { get; private set; }
        public ImageView ReduceQty { get; private set; }
        public TextView UpdatedQty { get; private set; }
        public ImageView IncreaseQty { get; private set; }
        public ImageView DeleteItem { get; private set; }
        public TextView AddOnsList { get; private set; }
        public TextView AddOnsListEdit { get; private set; }
        public View Separator { get; private set; }
        public TextView CategoryName { get; private set; }
        public NowOrderingItemViewHolder(View view) : base(view)
        {           
            Separator = view.FindViewById<View>(Resource.Id.v);
            Name = view.FindViewById<TextView>(Resource.Id.tvOrderConfirmationItemName);
            Quantity = view.FindViewById<TextView>(Resource.Id.tvOrderConfirmationItemQty);
            Price = view.FindViewById<TextView>(Resource.Id.tvOrderConfirmationItemPrice);
            // The name, quantity, price and total lookups use the same four ids as
            // OrderedItemViewHolder, so a layout change to those ids affects both holders.
            TotalPerItem = view.FindViewById<TextView>(Resource.Id.tvOrderConfirmationIt);
            ReduceQty = view.FindViewById<ImageView>(Resource.Id.ivReduceQuantity);
            UpdatedQty = view.FindViewById<TextView>(Resource.Id.tvItemQty);
            IncreaseQty = view.FindViewById<ImageView>(Resource.Id.ivIncreaseQuantity);
            DeleteItem = view.FindViewById<ImageView>(Resource.Id.ivDeleteItem);
            AddOnsList = view.FindViewById<TextView>(Resource.Id.tvAddons);
            // AddOnsList and AddOnsListEdit are separate views, looked up from the two ids
            // tvAddons and tvAddons1.
            AddOnsListEdit = view.FindViewById<TextView>(Resource.Id.tvAddons1);
            CategoryName = view.FindViewById<TextView>(Resource.Id.tvItemCategory);
        }
    }
}
