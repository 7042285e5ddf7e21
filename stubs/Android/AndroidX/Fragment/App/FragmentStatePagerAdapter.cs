// Stands in for AndroidX.Fragment.App.FragmentStatePagerAdapter: each page of a ViewPager is the fragment GetItem
// gives, added into the pager through the FragmentManager.
using Android.Views;

namespace AndroidX.Fragment.App
{
    public abstract class FragmentStatePagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        private readonly FragmentManager _manager;

        protected FragmentStatePagerAdapter(FragmentManager fm)
        {
            _manager = fm;
        }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var fragment = GetItem(position);
            _manager.Add(fragment, container, null);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object item)
        {
            _manager.Remove((Fragment)item);
        }
    }
}
