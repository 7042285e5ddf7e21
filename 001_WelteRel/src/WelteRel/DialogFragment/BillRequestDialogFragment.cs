/*
 * Shows a bottom sheet that asks whether the bill will be paid by card or by cash, then sends a
 * bill request for one order through UserServices. Everything it needs is passed to the
 * constructor and kept in read-only fields. The Yes handler closes the sheet, logs the click and
 * calls BillRequest with the card choice. On success it sets a shared preference flag, then either
 * opens the restaurant rating dialog or shows a toast. Any exception from the request goes to the
 * generic alert.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Preference;
using WelteRel.Activities;
using WelteRel.CommonUIElements;
using WelteRel.Utility;
using Google.Android.Material.BottomSheet;
using IxvoMex.Model;
using IxvoMex.Model.Exceptions;
using IxvoMex.Model.Interfaces;
using IxvoMex.Service;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelteRel.DialogFragment
{
    /// <summary>
    /// The constructor takes arguments instead of the usual empty constructor, so every field below
    /// exists only on this instance and is not rebuilt from a Bundle.
    /// </summary>
    public class BillRequestDialogFragment : AppCompatDialogFragment
    {
        private readonly IAppAnalytics _appAnalytics;
        private readonly int _orderId;
        private readonly Activity _activity;
        private readonly double _finalBillAmount;
        private readonly bool _hasUserRatedItems;
        private readonly Restaurant _restaurantDetail;
        private readonly Tuple<RestaurantFeedbackAnswerSheet, List<FeedbackQA>> _userFeedbackResponse;
        private readonly bool _goToInHouseScreen;
        private readonly bool _payOnline;
        private readonly IHttpClient _httpClient;
        private readonly int _userId;
        private readonly string _userName;

        public BillRequestDialogFragment(Activity activity, IHttpClient httpClient, int userId, string userName, int orderId, double finalBillAmount, bool hasUserRatedItems, Restaurant restaurantDetail, Tuple<RestaurantFeedbackAnswerSheet, List<FeedbackQA>> userFeedbackResponse, bool goToInHouseScreen, bool payOnline, IAppAnalytics appAnalytics)
        {
            _activity = activity;
            _orderId = orderId;
            _finalBillAmount = finalBillAmount;
            _hasUserRatedItems = hasUserRatedItems;
            _restaurantDetail = restaurantDetail;
            _userFeedbackResponse = userFeedbackResponse;
            _goToInHouseScreen = goToInHouseScreen;
            _payOnline = payOnline;
            _appAnalytics = appAnalytics;
            _userId = userId;
            _httpClient = httpClient;
            _userName = userName;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Retaining the instance keeps the constructor-supplied fields across configuration
            // changes, since nothing here saves them to the Bundle.
            RetainInstance = true;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            View dialogView = _activity.LayoutInflater.Inflate(Resource.Layout.BillRequestLayout, null);
            TextView title = dialogView.FindViewById<TextView>(Resource.Id.consent_title);
            RadioButton byCard = dialogView.FindViewById<RadioButton>(Resource.Id.by_card);
            RadioButton byCash = dialogView.FindViewById<RadioButton>(Resource.Id.by_cash);
            TextView note = dialogView.FindViewById<TextView>(Resource.Id.note);
            Button bYes = dialogView.FindViewById<Button>(Resource.Id.btnycoYes);
            Button bNo = dialogView.FindViewById<Button>(Resource.Id.btnycoNo);
            byCard.Text = "By Card";
            byCash.Text = "By Cash";
            title.Text = "Please select the mode of payment for your bill.";
            // The note is shown only when online payment is on; otherwise it is hidden and its
            // text cleared.
            if (_payOnline)
            {
                note.Visibility = ViewStates.Visible;
                note.Text = "Note: Online payment option is available at this partner";
            }
            else
            {
                note.Visibility = ViewStates.Gone;
                note.Text = string.Empty;
            }
            if (bNo != null)
            {
                bNo.Visibility = ViewStates.Visible;
                bNo.Click += (object o, EventArgs s) =>
                {
                    Dismiss();
                };
            }

            if (bYes != null)
            {
                bYes.Visibility = ViewStates.Visible;
                // The sheet is dismissed before the request starts. Card mode is taken from
                // byCard.Checked alone, so if the card button is not checked the request is sent
                // as cash.
                bYes.Click += async (object o, EventArgs e) =>
                {
                    Dismiss();
                    _appAnalytics.TrackClickEvent("Click_BillRequest_Confirmation_Yes", _activity.Title, null);
                    // The rating option needs both rated items and online payment, and the
                    // item-rating hint shows only when no items were rated. For example, rated
                    // items with online payment off gives false and false, so only the plain
                    // confirmation toast appears.
                    await BillRequest(_orderId, _finalBillAmount, _hasUserRatedItems && _payOnline, !_hasUserRatedItems, _restaurantDetail, _userFeedbackResponse, _goToInHouseScreen, byCard.Checked).ConfigureAwait(false);
                };
            }
            BottomSheetDialog dialog = new BottomSheetDialog(Activity);
            dialog.SetContentView(dialogView);
            // Not cancelable, so only the Yes and No buttons close the sheet.
            dialog.SetCancelable(false);
            return dialog;
        }

        private async Task BillRequest(int orderId, double amount, bool showRestaurantRatingOption, bool showItemRatingText, Restaurant restaurantDetail, Tuple<RestaurantFeedbackAnswerSheet, List<FeedbackQA>> userFeedbackResponse, bool goToInHouseScreen, bool byCard)
        {
            try
            {
                var userService = new UserServices(_httpClient, _appAnalytics);
                _appAnalytics.TrackEvent("BillRequest");
                // ConfigureAwait(true) brings the continuation back to the captured context, which
                // is where the preference edit, the toast and the rating dialog below run. If the
                // service returns false, no message is shown.
                var isBilled = await userService.BillRequest(orderId, _userId, byCard).ConfigureAwait(true);
                if (isBilled)
                {
                    var editor = PreferenceManager.GetDefaultSharedPreferences(_activity).Edit();
                    editor.PutBoolean("ask_user_quadatra_app_feedback", true);
                    editor.Apply();
                    var message = "Your bill request is sent to the manager. ";
                    if (showItemRatingText)
                    {
                        message += "Please take out a few seconds to rate the items on your order.";
                    }

                    // The rating dialog opens only when it was requested, a feedback tuple exists
                    // and that tuple has no answer sheet yet. In every other case the message is
                    // shown as a long toast.
                    if (showRestaurantRatingOption && userFeedbackResponse != null && userFeedbackResponse.Item1 == null)
                    {
                        string customCommentText = "Bill on the way !";
                        RestaurantRatingOption restaurantRatingOption = new RestaurantRatingOption((BaseActivity)_activity, _httpClient, _appAnalytics, _userId, _userName, _activity.Title);
                        restaurantRatingOption.ShowDialog(orderId, showRestaurantRatingOption, restaurantDetail, userFeedbackResponse, message, customCommentText, goToInHouseScreen, $"Thanks for dining with {restaurantDetail.Name}. We look forward to serve you again.");
                    }
                    else
                    {
                        Toast.MakeText(_activity, message, ToastLength.Long).Show();
                    }
                }
            }
            catch (Exception exception)
            {
                // Every exception, including a server error, is reported through the shared alert
                // helper with the activity title as context.
                GenerateAlert.ShowGenericAlert(_activity, exception, _activity.Title, "BillRequest", _appAnalytics, false, true);
            }
        }
    }
}
