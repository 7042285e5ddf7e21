/*
 * A property bag for one booking row's text views and its Cancel and Call buttons. Deriving from
 * Java.Lang.Object lets it go where Android expects a Java object.
 */
using Android.Widget;

namespace WelteRel.ViewHolder
{
    public class BookingDetailsViewHolder : Java.Lang.Object
    {
        public TextView Id { get; set; }
        public TextView Restaurant { get; set; }
        public TextView Guests { get; set; }
        public TextView Time { get; set; }
        public TextView PromoCode { get; set; }
        public Button Cancel { get; set; }
        public Button Call { get; set; }
    }
}
