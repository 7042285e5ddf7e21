// Stands in for AndroidX.Core.App.ActivityCompat and ActivityOptionsCompat: permission requests go to AppHost, which
// answers them when the device grants them; scene transitions are not animated.
using Android.App;

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission)
        {
            return false;
        }

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            AppHost.RequestPermissions(activity, permissions, requestCode);
        }
    }

    public class ActivityOptionsCompat : Java.Lang.Object
    {
        public static ActivityOptionsCompat MakeSceneTransitionAnimation(Activity activity, params AndroidX.Core.Util.Pair[] sharedElements)
        {
            return new ActivityOptionsCompat();
        }

        public Android.OS.Bundle ToBundle()
        {
            return new Android.OS.Bundle();
        }
    }
}

namespace AndroidX.Core.Util
{
    public class Pair : Java.Lang.Object
    {
        public Pair(Java.Lang.Object first, Java.Lang.Object second)
        {
        }
    }
}
