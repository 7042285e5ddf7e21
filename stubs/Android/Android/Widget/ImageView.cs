// Stands in for Android.Widget.ImageView and ImageButton: keeps the image it was given (a resource id, a drawable,
// or the URL Picasso loads into it).
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Widget
{
    public class ImageView : Android.Views.View
    {
        public ImageView(Context context) : base(context)
        {
        }

        // What the view shows: "@drawable/name", or an image URL.
        public string Image { get; set; }

        public int ImageAlpha { get; set; } = 255;

        public void SetImageResource(int resId)
        {
            Image = "@drawable/" + Android.Content.Res.ResourceTable.Name(resId);
        }

        public void SetImageDrawable(Drawable drawable)
        {
            Image = drawable?.Source;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }
}
