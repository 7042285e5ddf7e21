using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace WelteRel.Utility
{
    /// <summary>
    /// Pages change only from code, for example by setting CurrentItem. Touches are neither
    /// intercepted nor consumed, so swipes never change the page.
    /// </summary>
    public class NonSwipeableViewPager : ViewPager
    {
        public NonSwipeableViewPager(Context context)
            : base(context)
        {
            //noop
        }

        public NonSwipeableViewPager(Context context, IAttributeSet attributeSet)
            : base(context, attributeSet)
        {
            //noop
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Never allow swiping to switch between pages
            return false;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Never allow swiping to switch between pages
            return false;
        }
    }
}
