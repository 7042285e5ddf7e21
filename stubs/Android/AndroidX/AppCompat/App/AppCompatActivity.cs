// Stands in for AndroidX.AppCompat.App.AppCompatActivity and ActionBar: an activity whose toolbar is its action bar;
// the Up button (id android:id/home, enabled by SetDisplayHomeAsUpEnabled) goes to OnOptionsItemSelected and, when
// that does not handle it, to OnSupportNavigateUp.
using Android.Views;
using AndroidX.Fragment.App;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
            SupportActionBar = new ActionBar();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            return item.ItemId == Android.Resource.Id.Home && OnSupportNavigateUp();
        }

        public virtual bool OnSupportNavigateUp()
        {
            return false;
        }
    }

    public class ActionBar : Java.Lang.Object
    {
        // Whether the Up button shows.
        public bool HomeAsUp { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            HomeAsUp = showHomeAsUp;
        }

        public void SetHomeButtonEnabled(bool enabled)
        {
        }

        public void SetHomeAsUpIndicator(int resId)
        {
        }
    }
}
