// Stands in for Google.Android.Material.AppBar.AppBarLayout: the bar that holds a toolbar.
using Android.Content;
using Android.Widget;

namespace Google.Android.Material.AppBar
{
    public class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context)
        {
        }

        public bool Expanded { get; private set; } = true;

        public void SetExpanded(bool expanded)
        {
            Expanded = expanded;
        }
    }
}
