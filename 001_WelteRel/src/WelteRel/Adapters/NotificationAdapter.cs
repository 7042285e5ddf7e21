/*
 * Binds push notifications to RecyclerView rows, showing how long ago each one arrived, an
 * optional image loaded with Picasso, and an optional title and body. Each optional part is hidden
 * when empty and shown otherwise, so recycled holders never keep a previous item's visibility.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using WelteRel.ViewHolder;
using IxvoMex.Model;
using Square.Picasso;

namespace WelteRel.Adapters
{
    public class NotificationAdapter : RecyclerView.Adapter
    {
        private readonly List<PushNotificationTemplate> _notifications;
        private readonly Activity _context;
        public NotificationAdapter(Activity activity, List<PushNotificationTemplate> notifications)
        {
            _context = activity;
            _notifications = notifications;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            NotificationViewHolder viewHolder = (NotificationViewHolder)holder;
            PushNotificationTemplate pushNotification = _notifications[position];
            // Elapsed time is measured against the device's local clock and truncated to whole
            // units: 59 minutes shows "59 min(s) ago", 90 minutes shows "1 hour(s) ago", and 47
            // hours shows "1 day(s) ago".
            System.TimeSpan since = System.DateTime.Now.Subtract(pushNotification.CreatedDate);
            if (since.TotalHours < 1)
            {
                viewHolder.Date.Text = $"{(int)since.TotalMinutes} min(s) ago";
            }
            else if (since.TotalHours < 24)
            {
                viewHolder.Date.Text = $"{(int)since.TotalHours} hour(s) ago";
            }
            else
            {
                viewHolder.Date.Text = $"{(int)since.TotalDays} day(s) ago";
            }
            if (string.IsNullOrEmpty(pushNotification.ImageURL))
            {
                viewHolder.Image.Visibility = ViewStates.Gone;
            }
            else
            {
                // Cancelling any pending load for this ImageView first keeps an image requested
                // for the holder's previous item from landing after the new one. Fit then sizes
                // the loaded image to the view.
                viewHolder.Image.Visibility = ViewStates.Visible;
                //Clear Picasso references to the image if it exists
                Picasso.With(_context).CancelRequest(viewHolder.Image);
                //Load the image via Picasso
                Picasso.With(_context).Load(pushNotification.ImageURL).Fit().Into(viewHolder.Image);
            }

            if (string.IsNullOrEmpty(pushNotification.Title))
            {
                viewHolder.Title.Visibility = ViewStates.Gone;
            }
            else
            {
                viewHolder.Title.Visibility = ViewStates.Visible;
                viewHolder.Title.Text = pushNotification.Title;
            }

            if (string.IsNullOrEmpty(pushNotification.Notification))
            {
                viewHolder.Notification.Visibility = ViewStates.Gone;
            }
            else
            {
                viewHolder.Notification.Visibility = ViewStates.Visible;
                viewHolder.Notification.Text = pushNotification.Notification;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Every row uses one layout; viewType is ignored.
            return new NotificationViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.NotificationsRow, parent, false));
        }

        public override int ItemCount => _notifications.Count;
    }
}
