/*
 * Caches the logo image, title, message and date views of one notification row, found by resource
 * id when the row view is created. Nothing is filled in here, so an adapter sets them every time
 * it rebinds the holder.
 */
using Android.Content;
using Square.Picasso;
using Android.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace WelteRel.ViewHolder
{
    public class NotificationViewHolder : RecyclerView.ViewHolder
    {
        public ImageView Image { get; private set; }
        public TextView Title { get; private set; }
        public TextView Notification { get; private set; }
        public TextView Date { get; private set; }

        public NotificationViewHolder(View view) : base(view)
        {
            Image = view.FindViewById<ImageView>(Resource.Id.imgLogo);
            Title = view.FindViewById<TextView>(Resource.Id.tv_title);
            Notification = view.FindViewById<TextView>(Resource.Id.tv_message);
            Date=view.FindViewById<TextView>(Resource.Id.tv_date);
        }
    }
}
