/*
 * Feeds a ViewPager from a fragment list that the caller assigns through Fragments. Fragments must
 * be set before the pager asks for Count or an item, since both read the list directly.
 */
using System.Collections.Generic;
using AndroidX.Fragment.App;

namespace WelteRel.Adapters
{
    public class FeaturesImagePagerAdapter : FragmentStatePagerAdapter
    {
        private List<Fragment> _fragments;
        public FeaturesImagePagerAdapter(FragmentManager fragmentManager) : base(fragmentManager)
        {
            FragmentManager = fragmentManager;
        }

        public override int Count => _fragments.Count;

        public List<Fragment> Fragments
        {
            get { return _fragments; }
            set { _fragments = value; }
        }

        public FragmentManager FragmentManager { get; }

        public override Fragment GetItem(int position)
        {
            return _fragments[position];
        }
    }
}
