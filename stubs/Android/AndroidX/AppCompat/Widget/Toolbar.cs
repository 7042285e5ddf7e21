// Stands in for AndroidX.AppCompat.Widget.Toolbar: the bar at the top of a screen; its title is kept.
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public string Title { get; set; }
    }
}
