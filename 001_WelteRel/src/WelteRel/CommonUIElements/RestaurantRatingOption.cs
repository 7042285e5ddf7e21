/*
 * Collects restaurant feedback for an order. FetchDataAndShow asks RestaurantService for the
 * user's existing answer sheet and question list. It opens ShowDialog only when no answer sheet
 * comes back; otherwise it shows a toast saying feedback was already shared. ShowDialog fills a
 * FeedbackQADialogFragment with the questions and with either the existing sheet or a new one
 * built from the restaurant and the user held by this instance.
 */
using IxvoMex.Service;
using IxvoMex.Utility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxvoMex.Model;
using WelteRel.Activities;
using WelteRel.Utility;
using IxvoMex.Model.Interfaces;
using static Android.App.ActionBar;
using WelteRel.DialogFragment;
using AndroidX.Fragment.App;
using Tuple = System.Tuple;

namespace WelteRel.CommonUIElements
{
    public class RestaurantRatingOption
    {
        /// <summary>
        /// The activity hosts the dialog and the toasts and supplies the fragment manager.
        /// </summary>
        readonly BaseActivity _activity;
        readonly IAppAnalytics _appAnalytics;
        readonly string _screenName;
        readonly IHttpClient _httpClient;
        readonly int _userId;
        readonly string _userName;

        public RestaurantRatingOption(BaseActivity activity, IHttpClient httpClient, IAppAnalytics appAnalytics, int userId, string userName, string screenName)
        {
            _activity = activity;
            _appAnalytics = appAnalytics;
            _screenName = screenName;
            _httpClient = httpClient;
            _userId = userId;
            _userName = userName;
        }

        /// <summary>
        /// A null response and a response that already carries an answer sheet both lead to the
        /// "already shared" toast; any exception from the service is shown through GenerateAlert
        /// instead.
        /// </summary>
        public async Task FetchDataAndShow(Restaurant restaurantDetail, int orderId, bool goToInHouseScreen = false)
        {
            _appAnalytics.TrackClickEvent("RateRestaurant", _screenName);

            var restaurantService = new RestaurantService(_httpClient, _appAnalytics, restaurantDetail.Id, _userId);
            try
            {
                var userFeedbackResponse = await restaurantService.GetFeedbackForm(restaurantDetail.Id, _userId, orderId);
                if (userFeedbackResponse != null && userFeedbackResponse.Item1 == null)
                {
                    var toastMessageAfterFeedback = "Thanks for sharing your feedback.";
                    ShowDialog(orderId, true, restaurantDetail, userFeedbackResponse, String.Empty,
                        $"Leave Feedback : {restaurantDetail.Name}", goToInHouseScreen, toastMessageAfterFeedback);
                }
                else
                {
                    Toast.MakeText(_activity, $"Thanks, you have already shared the feedback.", ToastLength.Short).Show();
                }
            }
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(_activity, ex, _activity.Title, "FetchDataAndShow", _appAnalytics);
            }
        }

        /// <summary>
        /// userFeedbackResponse must be non-null, since Item2 is read directly; a non-null Item1 is
        /// passed on in place of the new sheet.
        /// </summary>
        public void ShowDialog(int orderId, bool showRestaurantRatingOption, Restaurant restaurantDetail, Tuple<RestaurantFeedbackAnswerSheet, List<FeedbackQA>> userFeedbackResponse, string message, string dialogTitle, bool goToInHouseScreen, string toastMessage)
        {
            // The default sheet carries only order, restaurant and user identity, and it is used
            // only when Item1 is null.
            RestaurantFeedbackAnswerSheet answerSheet = new RestaurantFeedbackAnswerSheet
            {
                OrderId = orderId,
                RestaurantId = restaurantDetail.Id,
                UserName = _userName,
                UserId = _userId,
                RestaurantArea = restaurantDetail.Area,
                RestaurantName = restaurantDetail.Name
            };
            // The restaurant's name and area are joined into the question shown under the dialog
            // title.
            var subTitle = $"Did {restaurantDetail.Name},{restaurantDetail.Area} {Constants.MEET_VERB} your expectations? Rate them on:";
            var feedbackQADialogFragment = new FeedbackQADialogFragment(userFeedbackResponse.Item2,
                _appAnalytics, _httpClient, _userId, dialogTitle, subTitle, message, _activity,
                userFeedbackResponse.Item1 ?? answerSheet, showRestaurantRatingOption, toastMessage);

            FragmentTransaction transaction = _activity.SupportFragmentManager.BeginTransaction();
            // The dialog is shown only while the hosting activity is not finishing.
            if (!_activity.IsFinishing)
            {
                feedbackQADialogFragment.Show(transaction, "Rate  me....");
            }
        }
    }
}
