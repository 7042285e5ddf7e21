// Stands in for Google.Android.Material.Tabs.TabLayout: one tab per page of a ViewPager, titled by its adapter; the
// device's "page ID N" on it selects tab N, which shows page N.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Google.Android.Material.Tabs
{
    public class TabLayout : LinearLayout
    {
        private AndroidX.ViewPager.Widget.ViewPager _pager;

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        // The tab titles, for the device's screen.
        public List<string> Titles { get; } = new List<string>();

        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager)
        {
            _pager = viewPager;
            Titles.Clear();
            for (var i = 0; i < viewPager.Adapter.Count; i++)
            {
                Titles.Add(viewPager.Adapter.GetPageTitleFormatted(i)?.ToString());
            }
        }

        public bool SelectTab(int position)
        {
            if (_pager == null || position < 0 || position >= Titles.Count)
            {
                return false;
            }
            _pager.CurrentItem = position;
            return true;
        }
    }
}
