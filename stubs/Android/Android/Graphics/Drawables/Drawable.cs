// Stands in for Android.Graphics.Drawables.Drawable: an image, known by where it came from.
namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal Drawable(string source)
        {
            Source = source;
        }

        internal string Source { get; }
    }
}
