/*
 * Lists the signed-in user's table-booking status categories and opens MyBookingDetails for the
 * category tapped. BaseActivity.OnCreate finds the views and sets _userId, the HTTP client and
 * analytics; BindData then fetches the categories and attaches the adapter and click handler.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using WelteRel.Adapters;
using WelteRel.Utility;
using Newtonsoft.Json;
using IxvoMex.Model;
using IxvoMex.Service;
using System;
using System.Collections.Generic;
using Android.Views;

namespace WelteRel.Activities
{
    [Activity(Theme = "@style/CustomActionBarTheme", Label = "My Table Bookings")]
    public class BookingsActivity : BaseActivity
    {
        ListView _bookingStatusListView;
        List<BookingStatuses> _bookingStatuses;
        ProgressBar _progressBar;
        /// <summary>
        /// base.OnCreate must run first because it supplies the views, services and user id that
        /// BindData uses.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            await BindData();
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.BookingCategoryActivity);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            SetSupportActionBar(toolbar);

            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _bookingStatusListView = FindViewById<ListView>(Resource.Id.lvBookingStatuses);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.pbBars);
        }

        protected override void BindUIEventHandler()
        {
        }

        async System.Threading.Tasks.Task BindData()
        {
            UserServices service = new UserServices(_httpClient, _appAnalytics);
            try
            {
                _progressBar.Visibility = ViewStates.Visible;
                _bookingStatuses = await service.GetTableBookingStatuses(_userId);
                // The click handler is attached only when categories exist, so an empty result
                // shows an alert and leaves the list without taps.
                if (_bookingStatuses.Count > 0)
                {
                    BookingCategoriesAdapter adapter = new BookingCategoriesAdapter(this, _bookingStatuses);
                    _bookingStatusListView.Adapter = adapter;
                    _bookingStatusListView.ItemClick += OnListItemClicked;
                }
                else
                {
                    GenerateAlert.ShowMessage(this, "You do not have any table bookings.", "Alert!", true);
                }
            }
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(this, ex, "MyBookings", "BindData", _appAnalytics, false, false);
            }
            finally
            {
                // The spinner is hidden whether the fetch succeeds, returns nothing or throws.
                _progressBar.Visibility = ViewStates.Gone;
            }
        }

        void OnListItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes _bookingStatuses because that same list fed the adapter. Its Key
            // goes to the details screen as "status_category" and is also tagged on the analytics
            // click event.
            BookingStatuses bookingCategory = _bookingStatuses[e.Position];
            var intent = new Intent(this, typeof(MyBookingDetails));
            intent.PutExtra("status_category", bookingCategory.Key);

            var eventTags = new Dictionary<string, string>();
            eventTags.Add("quadatra_status", bookingCategory.Key);

            _appAnalytics.TrackClickEvent("MyBookingStatusItem", Title, eventTags);
            StartActivity(intent);
        }
    }
}
