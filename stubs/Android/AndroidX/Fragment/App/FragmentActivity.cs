// Stands in for AndroidX.Fragment.App.FragmentActivity: an activity with a FragmentManager.
using Android.App;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        private FragmentManager _fragments;

        public FragmentManager SupportFragmentManager => _fragments ??= new FragmentManager(this);
    }
}
