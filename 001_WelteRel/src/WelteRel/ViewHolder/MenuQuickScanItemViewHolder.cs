/*
 * Caches the views of one quick-scan menu row: picture, name, price and offer price, rating with
 * its icon, the quantity counter with its increase and reduce icons, and the add button. All are
 * looked up by resource id once, when the row view is created.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
namespace WelteRel.ViewHolder
{
    public class MenuQuickScanItemViewHolder : RecyclerView.ViewHolder
    {
        public ImageView Increase { get; private set; }
        public ImageView Reduce { get; private set; }
        public ImageView Pic { get; private set; }
        public TextView Rating { get; private set; }
        public TextView OfferPrice { get; private set; }
        public TextView Name { get; private set; }
        public TextView Price { get; private set; }
        public TextView Quantity { get; private set; }
        public ImageView RatingIcon { get; private set; }
        /// <summary>
        /// This is the parent layout of the quantity controls, looked up separately so their
        /// visibility can be set as one unit.
        /// </summary>
        public LinearLayout PlusMinusContainer { get; private set; }
        public Button Add { get; private set; }

        public MenuQuickScanItemViewHolder(View view) : base(view)
        {
            Increase = view.FindViewById<ImageView>(Resource.Id.ivCIncreaseQuantity);
            Reduce = view.FindViewById<ImageView>(Resource.Id.ivCReduceQuantity);
            Pic = view.FindViewById<ImageView>(Resource.Id.ivCItemImage);
            // Rating and RatingIcon come from the ids restaurant_pop and imageView1, not the
            // tvC/ivC ids of the other views. The row layout still has to contain both.
            Rating = view.FindViewById<TextView>(Resource.Id.restaurant_pop);

            OfferPrice = view.FindViewById<TextView>(Resource.Id.tvCOfferPrice);
            Name = view.FindViewById<TextView>(Resource.Id.tvCItemName);
            Price = view.FindViewById<TextView>(Resource.Id.tvCItemPrice);
            Quantity = view.FindViewById<TextView>(Resource.Id.tvCItemQty);
            RatingIcon = view.FindViewById<ImageView>(Resource.Id.imageView1);
            PlusMinusContainer = view.FindViewById<LinearLayout>(Resource.Id.cLnRQuantity);
            Add=view.FindViewById<Button>(Resource.Id.btnCAdd);
        }
    }
}
