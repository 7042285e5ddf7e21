/*
 * Runs a swipeable introduction: a ViewPager shows four introduction fragments supplied through a
 * pager adapter, and a row of dot images built in OnCreate mirrors the current page. The activity
 * registers itself as the page-change listener, so after setup OnPageSelected is the only place
 * the dots change. The dot array and the fragment count are both fixed in OnCreate and must stay
 * the same length, because OnPageSelected indexes the array by page position.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using WelteRel.Adapters;
using WelteRel.Fragments;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace WelteRel.Activities
{
    [Activity(Theme = "@style/Theme.Splash", Label = "Welcome to QuadaTra")]
    public class IntroductionActivity : FragmentActivity, ViewPager.IOnPageChangeListener
    {
        private ViewPager _featureImageGallery;
        private int _totalFragments;
        /// <summary>
        /// One dot per fragment, indexed by page position and sized from _totalFragments.
        /// </summary>
        private ImageView[] _dots;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_introduction);
            var sliderDotsPanel = FindViewById<LinearLayout>(Resource.Id.linearLayoutSliderDotsPanel);
            var swipeMessagePanel = FindViewById<LinearLayout>(Resource.Id.linearLayoutSwipeMessagePanel);
            _featureImageGallery = FindViewById<ViewPager>(Resource.Id.viewpager);
            // The first page passes -1 in place of a drawable id, and only the last page passes
            // true. The dot count below follows this list's length, so adding a page adds a dot.
            var mAdapter = new FeaturesImagePagerAdapter(SupportFragmentManager)
            {
                Fragments = new List<Fragment> {
                    IntroductionPagerFragment.NewInstance("Hey, Foodie!","Welcome to Special Queue, a next gen in-restaurant ordering & table booking app to help you save time & money.", -1, false),
                    IntroductionPagerFragment.NewInstance("Avoid queues", "Book your table beforehand",Resource.Drawable.intro_screen_booking_icon, false),
                    IntroductionPagerFragment.NewInstance("Save time", "Share your order",Resource.Drawable.intro_screen_share_icon, false),
                    IntroductionPagerFragment.NewInstance("Great experience", "Food items with original pics, videos and user ratings",Resource.Drawable.intro_screen_rate_icon,true)
                }
            };
            _totalFragments = mAdapter.Fragments.Count;
            _featureImageGallery.Adapter = mAdapter;
            _featureImageGallery.AddOnPageChangeListener(this);

            _dots = new ImageView[_totalFragments];
            for (var i = 0; i < _totalFragments; i++)
            {
                _dots[i] = new ImageView(this);
                _dots[i].SetImageDrawable(ContextCompat.GetDrawable(this, Resource.Drawable.intro_screen_not_selected_item_image));
                var imageLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                // Margins are in pixels, giving each dot 4 px of space on its left and right.
                imageLayoutParams.SetMargins(4, 0, 4, 0);
                sliderDotsPanel.AddView(_dots[i], imageLayoutParams);
            }
            // The pager opens on page 0 without a selection callback, so the first dot is
            // highlighted here by hand.
            _dots[0].SetImageDrawable(ContextCompat.GetDrawable(this, Resource.Drawable.intro_screen_selected_item_image));

            Toast.MakeText(this, "Swipe right to continue", ToastLength.Long).Show();
        }

        /// <summary>
        /// Required by the listener interface; scroll progress and scroll-state changes do not
        /// affect the dots.
        /// </summary>
        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageSelected(int position)
        {
            // Resets every dot, then highlights the chosen one. Swiping to page 2 of 4 leaves dots
            // 0, 1 and 3 unselected and dot 2 selected.
            for (var i = 0; i < _totalFragments; i++)
            {
                _dots[i].SetImageDrawable(ContextCompat.GetDrawable(this, Resource.Drawable.intro_screen_not_selected_item_image));
            }
            _dots[position].SetImageDrawable(ContextCompat.GetDrawable(this, Resource.Drawable.intro_screen_selected_item_image));
        }
    }
}
