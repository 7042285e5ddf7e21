/*
 * Shows one page of an introduction pager: a title, a description, an optional image and an
 * optional sign-in button. Callers build it with NewInstance, which stores the four values in the
 * fragment's Arguments bundle. OnCreate copies them into fields, and OnCreateView then binds those
 * fields to the inflated layout, so OnCreate must run before the view is built.
 */
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using WelteRel.Activities;

namespace WelteRel.Fragments
{
    public class IntroductionPagerFragment : Fragment
    {
        private const string TITLE = "title";
        private const string IMGRESOURCEID = "imageResourceId";
        private const string DESC = "desc";
        private const string SIGNIN = "signin";

        private string _title;
        private int _imageResourceId;
        private string _desc;
        private bool _showSignIn;

        /// <summary>
        /// Android recreates fragments through a public parameterless constructor and restores
        /// their Arguments, which is why the values travel in the bundle and not through
        /// constructor parameters.
        /// </summary>
        public IntroductionPagerFragment()
        { }

        public static IntroductionPagerFragment NewInstance(string title, string desc, int imageResourceId, bool signIn)
        {
            IntroductionPagerFragment fragment = new IntroductionPagerFragment();
            Bundle args = new Bundle();
            args.PutString(TITLE, title);
            args.PutString(DESC, desc);
            args.PutBoolean(SIGNIN, signIn);
            args.PutInt(IMGRESOURCEID, imageResourceId);
            fragment.Arguments = args;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var args = this.Arguments;

            // Without arguments the fields keep their defaults: null texts, image id 0 (image
            // hidden) and no sign-in button.
            if (args != null)
            {
                _title = args.GetString(TITLE);
                _desc = args.GetString(DESC);
                _imageResourceId = args.GetInt(IMGRESOURCEID);
                _showSignIn = args.GetBoolean(SIGNIN);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View intro = inflater.Inflate(Resource.Layout.IntroductionPagerFragment, container, false);
            TextView title = intro.FindViewById<TextView>(Resource.Id.introduction_title);
            ImageView image = intro.FindViewById<ImageView>(Resource.Id.introduction_image);
            TextView desc = intro.FindViewById<TextView>(Resource.Id.introduction_details);
            Button signInButton = intro.FindViewById<Button>(Resource.Id.introduction_signin_button);
            title.Text = _title;
            desc.Text = _desc;

            // An id of 0 or less is treated as "no image", and the view is removed from the layout
            // with Gone instead of being left as an empty gap.
            if (_imageResourceId > 0)
            {
                image.Visibility = ViewStates.Visible;
                image.SetImageResource(_imageResourceId);
            }
            else
            {
                image.Visibility = ViewStates.Gone;
            }

            if (_showSignIn)
            {
                signInButton.Visibility = ViewStates.Visible;
            }
            else
            {
                signInButton.Visibility = ViewStates.Gone;
            }

            // The handler is attached even when the button is hidden. It finishes the host
            // activity first and then starts SignUpInOptionActivity from it, so the introduction
            // screen does not stay on the back stack.
            signInButton.Click += delegate
            {
                Activity.Finish();
                Activity.StartActivity(typeof(SignUpInOptionActivity));
            };

            return intro;
        }
    }

}
