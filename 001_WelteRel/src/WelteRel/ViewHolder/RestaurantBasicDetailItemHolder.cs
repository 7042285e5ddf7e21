/*
 * Caches the photo, name, location and cuisines views of one restaurant row. These four lookups
 * form the base that RestaurantDetailItemHolder extends.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;
namespace WelteRel.ViewHolder
{
    public class RestaurantBasicDetailItemHolder : RecyclerView.ViewHolder
    {
        public ImageView Photo { get; private set; }
        public TextView Name { get; private set; }        
        public TextView Location { get; private set; }        
        public TextView Cuisines { get; private set; }

        public RestaurantBasicDetailItemHolder(View view) : base(view)
        {
            Photo = view.FindViewById<ImageView>(Resource.Id.iv_rs);
            Name = view.FindViewById<TextView>(Resource.Id.tvResName);
            Location = view.FindViewById<TextView>(Resource.Id.tvResLocation);
            Cuisines = view.FindViewById<TextView>(Resource.Id.tvResCusines);
        }
    }
}
