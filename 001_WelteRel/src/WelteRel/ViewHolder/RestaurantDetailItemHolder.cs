/*
 * Adds the select button, map text, deals, bill size for two, separator, average rating bar and
 * rating detail of a fuller restaurant row on top of the basic restaurant row holder.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;
using Square.Picasso;
using Android.Content;
namespace WelteRel.ViewHolder
{
    public class RestaurantDetailItemHolder : RestaurantBasicDetailItemHolder
    {
        public Button ClickToSelect { get; private set; }        
        public TextView MapText { get; private set; }        
        public TextView Deals { get; private set; }        
        public TextView BillSizeForTwo { get; private set; }
        public View Separator { get; private set; }
        public RatingBar AvgRating { get; private set; }
        public TextView RatingDetail { get; private set; }

        /// <summary>
        /// The base constructor runs first and fills Photo, Name, Location and Cuisines from this
        /// same view, so the detail layout needs those four ids too, or they stay null.
        /// </summary>
        public RestaurantDetailItemHolder(View view) : base(view)
        {
            Separator = view.FindViewById<View>(Resource.Id.v);            
            ClickToSelect = view.FindViewById<Button>(Resource.Id.btn_selectres);
            MapText = view.FindViewById<TextView>(Resource.Id.tvResMap);
            Deals = view.FindViewById<TextView>(Resource.Id.tvResDeals);
            BillSizeForTwo = view.FindViewById<TextView>(Resource.Id.tvResBillSizeForTwo);
            AvgRating = view.FindViewById<Android.Widget.RatingBar>(Resource.Id.ratingbar);
            RatingDetail = view.FindViewById<TextView>(Resource.Id.tvratingdetail);
        }
    }
}
