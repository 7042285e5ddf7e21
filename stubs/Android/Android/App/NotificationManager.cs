// Stands in for Android.App.NotificationManager: the device shows no notifications, so there is none to cancel.
namespace Android.App
{
    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing, unlike Android, which removes the notification.
        /// </summary>
        public void Cancel(int id)
        {
        }
    }
}
