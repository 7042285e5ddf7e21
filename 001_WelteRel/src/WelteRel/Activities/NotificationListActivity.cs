/*
 * Shows the signed-in user's notifications in a vertical RecyclerView, fetched through
 * UserServices when the screen is created. OnCreate records analytics, with an extra event when
 * the intent marks the launch as coming from a push, and then awaits BindData. BindData needs the
 * list and progress bar that BindUILayout finds. Back and the toolbar home button both go to
 * RestaurantActivity instead of the previous screen.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using WelteRel.Adapters;
using WelteRel.Utility;
using IxvoMex.Service;
using IxvoMex.Utility;

namespace WelteRel.Activities
{
    [Android.App.Activity(Theme = "@style/CustomActionBarTheme", Label = "Notifications")]
    public class NotificationListActivity : BaseActivity
    {
        private RecyclerView _listView;
        private ProgressBar _progressBar;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _appAnalytics.TrackEvent("NotificationScreen");

            var comeFromPush = Intent.GetBooleanExtra(Constants.FROMPUSHNOTIFICATION, false);
            if (comeFromPush)
            {
                _appAnalytics.TrackEvent("NotificationScreenFromPush");
            }

            await BindData().ConfigureAwait(true);
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.activity_notification_list);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _listView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            _progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
        }

        protected override void BindUIEventHandler()
        {
        }

        public override void OnBackPressed()
        {
            // ClearTop reuses a RestaurantActivity already in the back stack and removes the
            // screens above it. Finish then closes this screen, so back never returns to wherever
            // the user came from.
            var intent = new Intent(this, typeof(RestaurantActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
            Finish();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item != null && item.ItemId == Android.Resource.Id.Home)
            {
                // The toolbar home button takes the same route as the system back button.
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private async Task BindData()
        {
            var userService = new UserServices(_httpClient, _appAnalytics);
            try
            {
                _progressBar.Visibility = ViewStates.Visible;
                // ConfigureAwait(true) keeps the continuation on the UI thread, since every step
                // after the await touches views.
                var notificationList = await userService.GetNotifications(_userId).ConfigureAwait(true);
                // A null or empty result hides the list and shows a toast. The finally block still
                // hides the progress bar on this early return.
                if (notificationList == null || notificationList.Count == 0)
                {
                    Toast.MakeText(this, "We have no notification to show you.", ToastLength.Long).Show();
                    _listView.Visibility = ViewStates.Gone;
                    return;
                }

                var linearLayout = new LinearLayoutManager(this);
                _listView.SetLayoutManager(linearLayout);

                var adapter = new NotificationAdapter(this, notificationList);
                _listView.SetAdapter(adapter);
                _listView.Visibility = ViewStates.Visible;
            }
            catch (Exception ex)
            {
                // Any failure from the fetch or the adapter setup is reported through the generic
                // alert under the screen title, so the async void OnCreate does not end with an
                // unhandled exception.
                GenerateAlert.ShowGenericAlert(this, ex, Title, nameof(BindData), _appAnalytics);
            }
            finally
            {
                _progressBar.Visibility = ViewStates.Gone;
            }
        }
    }
}
