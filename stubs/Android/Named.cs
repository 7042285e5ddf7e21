// Stands in for platform types and namespaces the app names only in a `using` directive, and never calls.
namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
    }
}

namespace Android.Gms.Common.Images
{
    public class ImageManager : Java.Lang.Object
    {
    }
}

namespace Android.App
{
    public class ActionBar : Java.Lang.Object
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class SearchView : Android.Widget.LinearLayout
    {
        public SearchView(Android.Content.Context context) : base(context)
        {
        }
    }
}
