// Stands in for AndroidX.DrawerLayout.Widget.DrawerLayout and AndroidX.Core.View.GravityCompat: a screen with a
// side drawer; whether the drawer is open is kept.
using Android.Content;
using Android.Views;

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context)
        {
        }

        public bool IsOpen { get; private set; }

        public void OpenDrawer(int gravity)
        {
            IsOpen = true;
        }

        public void CloseDrawers()
        {
            IsOpen = false;
        }
    }
}

namespace AndroidX.Core.View
{
    public static class GravityCompat
    {
        public const int Start = 0x800003;
    }
}
