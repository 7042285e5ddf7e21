// Stands in for AndroidX.Core.Content.ContextCompat: drawables and colours by resource id.
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Drawable GetDrawable(Context context, int id)
        {
            return new Drawable("@drawable/" + ResourceTable.Name(id));
        }

        public static ColorStateList GetColorStateList(Context context, int id)
        {
            return new ColorStateList(Android.Graphics.Color.ParseColor(ResourceTable.Value("color", id).Value));
        }
    }
}
