// Stands in for AndroidX.AppCompat.Widget.SwitchCompat: an on/off switch, a compound button.
namespace AndroidX.AppCompat.Widget
{
    public class SwitchCompat : Android.Widget.CompoundButton
    {
        public SwitchCompat(Android.Content.Context context) : base(context)
        {
        }
    }
}
