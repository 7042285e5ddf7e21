/*
 * Push notification content: body text, title, image URL and creation time.
 */
using System;

namespace IxvoMex.Model
{
    public class PushNotificationTemplate
    {
        public string Notification { get; set; }
        public string Title { get; set; }
        public string ImageURL { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
