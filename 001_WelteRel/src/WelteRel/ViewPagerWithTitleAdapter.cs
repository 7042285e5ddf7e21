/*
 * Pages a list of fragments, each with a title at the same position, through the state-saving
 * fragment pager base class.
 */
using AndroidX.Fragment.App;
using Java.Lang;
using System.Collections.Generic;

namespace WelteRel
{
    public class ViewPagerWithTitleAdapter : FragmentStatePagerAdapter
    {
        private readonly FragmentManager _fragmentManager;
        private List<string> _titles = null;
        private List<Fragment> _fragments;
        public ViewPagerWithTitleAdapter(FragmentManager fragmentManager) : base(fragmentManager)
        {
            _fragmentManager = fragmentManager;
        }

        /// <summary>
        /// Count reads _fragments, which stays null until Fragments is assigned.
        /// </summary>
        public override int Count => _fragments.Count;

        public List<Fragment> Fragments
        {
            set
            {
                _fragments = value;
            }
        }

        public List<string> Titles
        {
            set
            {
                _titles = value;
            }
        }

        public override Fragment GetItem(int position)
        {
            return _fragments[position];
        }

        /// <summary>
        /// Titles are looked up by the same position as fragments, so Titles needs an entry for
        /// every page.
        /// </summary>
        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(_titles[position]);
        }
    }
}
