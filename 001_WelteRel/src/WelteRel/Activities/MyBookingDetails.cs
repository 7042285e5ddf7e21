/*
 * Shows a user's table bookings for one status category taken from the launching intent's
 * "status_category" extra. OnCreate and OnResume both lead into ShowBookingDetails. It picks a
 * title and a service status key from the category, fetches the list through UserServices and
 * binds it to the list view with BookingDetailsAdapter. The _status field records which category
 * is loaded, so a resume only fetches again when the category has changed.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using WelteRel.Adapters;
using WelteRel.Utility;
using Microsoft.AppCenter.Analytics;
using IxvoMex.Model;
using IxvoMex.Service;
using System;
using static WelteRel.Utility.GenerateAlert;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using System.Collections.Generic;

namespace WelteRel.Activities
{
    [Activity(Theme = "@style/CustomActionBarTheme", Label = "Booking Details")]
    public class MyBookingDetails : BaseActivity
    {
        private List<TableBooking> _bookingDetailsList;
        private ListView _bookingsListView;
        /// <summary>
        /// Category currently shown. OnCreate sets it before its first await, so the OnResume that
        /// follows creation sees a match and does not load a second time.
        /// </summary>
        private string _status;
        private ProgressBar _progressBar;

        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _status = Intent.GetStringExtra("status_category");
            await ShowBookingDetails(_status);
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.MyTableBookingDetailsActivity);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _bookingsListView = FindViewById<ListView>(Resource.Id.listViewTableBookingsHistory);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
        }

        protected override void BindUIEventHandler()
        {
        }

        protected async override void OnResume()
        {
            base.OnResume();

            // Reloads only when the intent now carries a different category, compared ignoring
            // case. For example, "Waiting" already shown with an extra of "waiting" skips the
            // reload.
            string tmpStatusCategory = Intent.GetStringExtra("status_category");
            if (string.Compare(tmpStatusCategory, _status, StringComparison.OrdinalIgnoreCase) != 0)
            {
                _status = tmpStatusCategory;
                await ShowBookingDetails(_status);
            }
        }

        private async System.Threading.Tasks.Task ShowBookingDetails(string statusKey)
        {
            try
            {
                // The progress bar shown here is hidden in finally, which also runs on the
                // empty-list early return and on any exception.
                _progressBar.Visibility = ViewStates.Visible;
                var userService = new UserServices(_httpClient, this._appAnalytics);

                // Maps the display category to a title and to the lowercase status key the service
                // expects; for example, "Checked In" becomes "checkedin". Matching is
                // case-sensitive, and an unmatched category fetches nothing.
                switch (statusKey)
                {
                    case "Waiting":
                        Title = "Waiting Table Bookings";
                        _bookingDetailsList = await userService.GetTableBookingHistroy(_userId, "waiting");
                        break;
                    case "Confirmed":
                        Title = "Confirmed Table Bookings";
                        _bookingDetailsList = await userService.GetTableBookingHistroy(_userId, "confirmed");
                        break;
                    case "Rejected":
                        Title = "Rejected Table Bookings";
                        _bookingDetailsList = await userService.GetTableBookingHistroy(_userId, "reject");
                        break;
                    case "Cancel":
                        Title = "Cancelled Table Bookings";
                        _bookingDetailsList = await userService.GetTableBookingHistroy(_userId, "cancel");
                        break;
                    case "Checked In":
                        Title = "Checked In Table Bookings";
                        _bookingDetailsList = await userService.GetTableBookingHistroy(_userId, "checkedin");
                        break;
                    default:
                        break;
                }

                // With no bookings, only the alert is shown and the adapter is not replaced, so a
                // list bound by an earlier load stays on screen.
                if (_bookingDetailsList.Count == 0)
                {
                    GenerateAlert.ShowMessage(this, "No histroy found", "Alert", true);
                    return;
                }
                var adapter = new BookingDetailsAdapter(this, this._httpClient, this._userId, _bookingDetailsList, this._appAnalytics);
                _bookingsListView.Adapter = adapter;
            }
            catch (Exception ex)
            {
                // Any failure in the fetch or in binding is reported through the shared alert
                // helper, with this screen and method name passed for analytics.
                GenerateAlert.ShowGenericAlert(this, ex, "MyTableBooking", "ShowBookingDetails", this._appAnalytics);
            }
            finally
            {
                _progressBar.Visibility = ViewStates.Gone;
            }
        }
    }
}
