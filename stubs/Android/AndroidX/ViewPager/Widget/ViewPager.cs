// Stands in for AndroidX.ViewPager.Widget.ViewPager and PagerAdapter: every page is realised when the adapter is
// set; the device sees the current page only. A swipe (the device's "page ID N") goes through OnTouchEvent, which an
// app's non-swipeable pager can refuse; setting CurrentItem tells the page-change listeners.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager : ViewGroup
    {
        private readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        private PagerAdapter _adapter;
        private int _currentItem;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                for (var i = _adapter?.Items.Count - 1 ?? -1; i >= 0; i--)
                {
                    _adapter.DestroyItem(this, i, _adapter.Items[i]);
                }
                _adapter = value;
                _currentItem = 0;
                // A null adapter throws here, while Android's ViewPager accepts null and shows no
                // pages.
                _adapter.Items.Clear();
                for (var i = 0; i < _adapter.Count; i++)
                {
                    _adapter.Items.Add(_adapter.InstantiateItem(this, i));
                }
            }
        }

        public int CurrentItem
        {
            get => _currentItem;
            // In this stub the value is stored unclamped and the listeners hear it even when it is
            // unchanged. Android clamps it to the page range and calls OnPageSelected only when
            // the page changes.
            set
            {
                _currentItem = value;
                foreach (var listener in _listeners.ToArray())
                {
                    listener.OnPageSelected(value);
                }
            }
        }

        /// <summary>
        /// Kept but unused, since this stub realises every page; Android's default is 1, not 0.
        /// </summary>
        public int OffscreenPageLimit { get; set; }

        // The page the device sees.
        public View CurrentPage => _currentItem < ChildCount ? GetChildAt(_currentItem) : null;

        public void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            _listeners.Add(listener);
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return true;
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return true;
        }

        // The device's swipe to a page; false if the pager refuses swipes.
        public bool Swipe(int position)
        {
            if (position < 0 || _adapter == null || position >= _adapter.Count || !OnTouchEvent(null))
            {
                return false;
            }
            CurrentItem = position;
            return true;
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageScrollStateChanged(int state);

            void OnPageSelected(int position);
        }
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal readonly List<Java.Lang.Object> Items = new List<Java.Lang.Object>();

        public abstract int Count { get; }

        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);

        public abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object item);

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return null;
        }
    }
}
