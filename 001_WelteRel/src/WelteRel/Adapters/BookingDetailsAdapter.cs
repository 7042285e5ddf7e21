/*
 * Lists a user's table bookings, one recycled row per booking, with Cancel and Call buttons shown
 * only for bookings that are still open and not yet past their ETA. Cancel asks for confirmation,
 * then calls the booking service with the stored user id and the booking id. On success it removes
 * the booking from the shared list and refreshes the view. Call opens the dialer with the
 * restaurant's number. Both buttons read their booking's position from a tag set on every bind,
 * because their handlers are attached only once, when a row is first inflated.
 */
using System;
using System.Collections.Generic;
using AndroidX.AppCompat.App;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;
using WelteRel.Utility;
using WelteRel.ViewHolder;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using IxvoMex.Service;
using Object = Java.Lang.Object;

namespace WelteRel.Adapters
{
    public class BookingDetailsAdapter : BaseAdapter
    {
        /// <summary>
        /// Kept by reference; a successful cancel removes the entry from this same list, so the
        /// caller's list shrinks too.
        /// </summary>
        private readonly List<TableBooking> _bookingHistroy;
        private readonly Activity _context;
        private readonly IAppAnalytics _appAnalytics;
        private readonly IHttpClient _httpClient;
        private readonly int _userId;

        public BookingDetailsAdapter(Activity activity, IHttpClient httpClient, int userId, List<TableBooking> bookingHistroy, IAppAnalytics appAnalytics)
        {
            _httpClient = httpClient;
            _context = activity;
            _bookingHistroy = bookingHistroy;
            _appAnalytics = appAnalytics;
            _userId = userId;
        }

        public override Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            BookingDetailsViewHolder viewHolder;
            View row = convertView;
            if (row != null)
            {
                viewHolder = row.Tag as BookingDetailsViewHolder;
            }
            else
            {
                viewHolder = new BookingDetailsViewHolder();
                row = _context.LayoutInflater.Inflate(Resource.Layout.MyBookingItemRow, parent, false);
                viewHolder.Id = row.FindViewById<TextView>(Resource.Id.today);
                viewHolder.Restaurant = row.FindViewById<TextView>(Resource.Id.restaurantName);
                viewHolder.Guests = row.FindViewById<TextView>(Resource.Id.guestsCount);
                viewHolder.Time = row.FindViewById<TextView>(Resource.Id.time);
                viewHolder.Cancel = row.FindViewById<Button>(Resource.Id.btn_cancel);
                viewHolder.PromoCode = row.FindViewById<TextView>(Resource.Id.promocode);
                viewHolder.Call = row.FindViewById<Button>(Resource.Id.btn_call);

                // The handler captures nothing tied to a position; it reads the row's current
                // position from the tag when the button is pressed.
                viewHolder.Cancel.Click += (o, e) =>
                {
                    int currentposition = (int)((Button)o).GetTag(Resource.Id.btn_cancel);
                    AndroidX.AppCompat.App.AlertDialog.Builder cancelMyOderBox = new AndroidX.AppCompat.App.AlertDialog.Builder(_context).SetTitle("Alert!").SetCancelable(false).SetMessage("Are you sure you want to cancel this booking?");
                    // ConfigureAwait(true) resumes on the captured context after the call, so the
                    // alert, RemoveAt and NotifyDataSetChanged run back on the context where the
                    // dialog button was handled.
                    cancelMyOderBox.SetPositiveButton("Yes", async (a, c) =>
                    {
                        try
                        {
                            bool cancelled = await new UserServices(_httpClient, _appAnalytics).CancelMyTableBooking(_userId, _bookingHistroy[currentposition].Id).ConfigureAwait(true);
                            if (cancelled)
                            {
                                GenerateAlert.ShowMessage(_context, "Booking has been cancelled successfully.", "Alert");
                                // Removing before NotifyDataSetChanged lets the list redraw
                                // without the cancelled booking, and shifts every later position
                                // down by one.
                                _bookingHistroy.RemoveAt(currentposition);
                                NotifyDataSetChanged();
                            }
                            else
                            {
                                GenerateAlert.ShowMessage(_context, "Oops! There seems to be a problem with this cancellation. Please try again!", "Alert");
                            }
                        }
                        catch (Exception exp)
                        {
                            // Exceptions from the service call are reported through the generic
                            // alert instead of escaping the async handler.
                            GenerateAlert.ShowGenericAlert(_context, exp, "BookingDetailAdapter", "Cancel", _appAnalytics);
                        }
                    });
                    cancelMyOderBox.SetNegativeButton("No", (a, c) =>
                    {

                    });
                    cancelMyOderBox.Show();
                };

                viewHolder.Call.Click += (o, e) =>
                {
                    // Uses the same tag key as Cancel; during binding both buttons get that key
                    // set to the same position.
                    int currentposition = (int)((Button)o).GetTag(Resource.Id.btn_cancel);
                    Intent intent = new Intent(Intent.ActionDial);
                    intent.SetData(Android.Net.Uri.Parse("tel:" + _bookingHistroy[currentposition].RestaurantContactNumber));
                    // StartActivity throws when no app handles ACTION_DIAL; the exception is
                    // tracked instead of ending the tap with a crash.
                    try
                    {
                        _context.StartActivity(intent);
                    }
                    catch (Exception exp)
                    {
                        _appAnalytics.TrackException(exp, "Table Booking", "Dial", null);
                    }
                };

                row.Tag = viewHolder;
            }

            // Tags are set on every bind, recycled rows included, so the handlers always see the
            // booking now shown.
            viewHolder.Cancel.SetTag(Resource.Id.btn_cancel, position);
            viewHolder.Call.SetTag(Resource.Id.btn_cancel, position);
            TableBooking tableBooking = _bookingHistroy[position];

            viewHolder.Id.Text = $"Booking Id: {tableBooking.Id}";
            // Buttons show only for status CON or W with an ETA now or later, and ETA must parse
            // as a date. Example: an ETA two hours ahead gives about 0.08 days, so the buttons
            // show; an ETA one hour ago gives a negative value and hides them.
            if ((tableBooking.Status == "CON" || tableBooking.Status == "W") && DateTime.Parse(tableBooking.ETA).Subtract(DateTime.Now).TotalDays >= 0)
            {
                viewHolder.Cancel.Visibility = ViewStates.Visible;
                viewHolder.Call.Visibility = ViewStates.Visible;
            }
            else
            {
                viewHolder.Cancel.Visibility = ViewStates.Gone;
                viewHolder.Call.Visibility = ViewStates.Gone;
            }
            // A null restaurant name becomes empty text, so a recycled row doesn't keep the
            // previous name.
            viewHolder.Restaurant.Text = tableBooking.RestaurantName ?? "";
            viewHolder.Guests.Text = $"{tableBooking.TotalGuest} PAX";
            viewHolder.Time.Text = tableBooking.DisplayETA;
            // The else branch clears the text as well as hiding it, so a recycled row can't carry
            // an old promo code.
            if (!string.IsNullOrWhiteSpace(tableBooking.PromoCode))
            {
                viewHolder.PromoCode.Visibility = ViewStates.Visible;
                viewHolder.PromoCode.Text = "Promocode: " + tableBooking.PromoCode;
            }
            else
            {
                viewHolder.PromoCode.Visibility = ViewStates.Gone;
                viewHolder.PromoCode.Text = string.Empty;
            }
            return row;
        }

        public override int Count => _bookingHistroy.Count;
    }
}
