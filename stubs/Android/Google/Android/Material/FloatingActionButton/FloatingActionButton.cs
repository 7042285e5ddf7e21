// Stands in for Google.Android.Material.FloatingActionButton.FloatingActionButton: a round button.
using Android.Content;
using Android.Widget;

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context)
        {
        }
    }
}
