/*
 * Builds the action menu for the currently selected restaurant. It asks UserServices for the
 * user's latest order there, decides from that order's status whether an order is still running,
 * and lists only the actions that fit that state and the restaurant's enabled features. BindData
 * writes the running order and restaurant ids to the shared DataHolder singleton before building
 * the list, and OptionsList turns the flags into options. OptionList_ItemClick then maps the
 * tapped option's text back to an action, tracks the click and opens the matching screen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelteRel.Utility;
using IxvoMex.Model;
using IxvoMex.Service;
using IxvoMex.Utility;

namespace WelteRel.Activities
{
    [Activity(Theme = "@style/CustomActionBarTheme", Label = "Select Your Option")]
    public class RestaurantActionOptionListActivity : BaseActivity
    {
        private ListView _optionList;
        private ProgressBar _progressBar;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _internalScreenName = "RestaurantActionOptionList";
            CheckRequiredData(true, false, false);
            // The title joins the selected restaurant's name and location from DataHolder with a
            // comma and a space.
            Title = DataHolder.GetInstance.SelectedRestaurantName + ", " + DataHolder.GetInstance.SelectedRestaurantLocation;
            await BindData().ConfigureAwait(true);
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.activity_options_list);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _optionList = FindViewById<ListView>(Resource.Id.usersList);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
        }

        protected override void BindUIEventHandler()
        {
        }

        private async Task BindData()
        {
            var userService = new UserServices(_httpClient, _appAnalytics);
            try
            {
                var isOrderRunning = false;
                var ordersToRate = false;
                var restaurantId = DataHolder.GetInstance.GetSelectedRestauratId(this);
                _progressBar.Visibility = ViewStates.Visible;
                var myLatestOrderInRestaurant = await userService.MyLatestOrder(_userId, restaurantId).ConfigureAwait(true);
                // With no previous order, both flags stay false and the stored running-order id is
                // left as it was.
                if (myLatestOrderInRestaurant != null)
                {
                    // If a user has an order which has a status complete then he can rate that order. 
                    // Otherwise a user cannot rate that order before his order is complete.
                    // Hence: isOrderRunning = false, and allowOrderToRate = true. 
                    isOrderRunning = string.Compare(myLatestOrderInRestaurant.Status, Constants.OrderCompletedStatus, StringComparison.OrdinalIgnoreCase) != 0;
                    // if user has placed an order which is not compeleted then,
                    // we need to set that order id to current order. 
                    if (isOrderRunning)
                    {
                        // The restaurant id is taken from the order itself, so DataHolder points
                        // at the restaurant that owns the running order.
                        DataHolder.GetInstance.SetCurrentRunningOrderId(this, myLatestOrderInRestaurant.Id);
                        DataHolder.GetInstance.SetSelectedRestauratId(this, myLatestOrderInRestaurant.RestaurantId);
                    }
                    else
                    {
                        // A completed latest order clears any stored running order by setting its
                        // id to 0.
                        DataHolder.GetInstance.SetCurrentRunningOrderId(this, 0);
                    }

                    // Set for any existing order, running or not. OptionsList reads it only when
                    // no order is running, so a running order never produces the rate option.
                    ordersToRate = true;
                }

                // The restaurant feature flags come from DataHolder, and the order flags come from
                // the lookup above.
                _optionList.Adapter = new RestaurantOptionsAdapter(this, OptionsList(DataHolder.GetInstance.SelectedRestaurantInHouseOrderingEnable, DataHolder.GetInstance.SelectedRestaurantTableBookingEnable, DataHolder.GetInstance.SelectedRestaurantMenuEnable, isOrderRunning, ordersToRate));
                // The click handler is attached only after the adapter is set. If the lookup
                // throws, neither is set and the list stays empty.
                _optionList.ItemClick += OptionList_ItemClick;
            }
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(this, ex, _internalScreenName, nameof(BindData), _appAnalytics);
            }
            finally
            {
                _progressBar.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Chooses options in a fixed order. A running order gives "Go to Running Order", plus
        /// "Book a Table" if booking is enabled, and ignores the ordering, menu and rate flags.
        /// Otherwise each enabled feature adds its option, always followed by "Restaurant Details".
        /// Example: not running, with ordering, menu, booking and rating all true, gives five
        /// options ending in Restaurant Details; with all four false it gives Restaurant Details
        /// alone.
        /// </summary>
        private static List<RestaurantActionOption> OptionsList(bool inHouseOrderingEnable,
                                                                bool tableBookingEnable,
                                                                bool menuEnable,
                                                                bool orderRunning,
                                                                bool ratePastOrder)
        {
            var optionList = new List<RestaurantActionOption>();
            if (orderRunning)
            {
                optionList.Add(new RestaurantActionOption("Go to Running Order", "Go to running order to add more items or view bill summary."));
                if (tableBookingEnable)
                {
                    optionList.Add(new RestaurantActionOption("Book a Table", "Reserve/Book your table before reaching the restaurant"));
                }
            }
            else
            {
                if (inHouseOrderingEnable)
                {
                    optionList.Add(new RestaurantActionOption(
                        "Prepare your Order",
                        "Prepare your order and share when you are outside the restaurant, place your order when you are inside.",
                        "Note: Keep GPS on when placing an order"));
                }
                if (menuEnable)
                {
                    optionList.Add(new RestaurantActionOption("Check Menu", "Check the digital menu of the restaurant"));
                }
                if (tableBookingEnable)
                {
                    optionList.Add(new RestaurantActionOption("Book a Table", "Reserve/Book your table before reaching the restaurant"));
                }
                if (ratePastOrder)
                {
                    optionList.Add(new RestaurantActionOption("Rate Previous Orders", "Rate items on your previous orders. Let restaurant know how much you liked/disliked the food."));
                }
                optionList.Add(new RestaurantActionOption("Restaurant Details", "Check restaurant details"));
            }
            return optionList;
        }

        private void OptionList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The item's string form is upper-cased and compared with the case labels, which are
            // the option titles from OptionsList in capitals. Those titles and these cases must
            // stay in step. A string that matches no case falls through and nothing happens.
            var selectedOption = ((ListView)sender).GetItemAtPosition(e.Position).ToString().ToUpper();
            switch (selectedOption)
            {
                case "RESTAURANT DETAILS":
                    _appAnalytics.TrackClickEvent("RESTAURANT DETAILS", _internalScreenName);
                    var restaurantDetailsIntent = new Intent(this, typeof(RestaurantDetailsActivity));
                    // ClearTop reuses an instance of the target already in the back stack and
                    // removes the screens above it; every case below does the same.
                    restaurantDetailsIntent.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(restaurantDetailsIntent);
                    break;

                case "BOOK A TABLE":
                    _appAnalytics.TrackClickEvent("BOOK A TABLE", _internalScreenName);
                    var bookTableIntent = new Intent(this, typeof(TableBookingActivity));
                    bookTableIntent.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(bookTableIntent);
                    break;

                case "CHECK MENU":
                    _appAnalytics.TrackClickEvent("CHECK MENU", _internalScreenName);
                    var menuIntent = new Intent(this, typeof(MenuQuickScanViewActivity));
                    // The menu screen receives the selected restaurant id as an intent extra.
                    menuIntent.PutExtra(Constants.selectedRestaurantIdIntentKey, DataHolder.GetInstance.GetSelectedRestauratId(this));
                    
                    menuIntent.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(menuIntent);
                    break;

                case "PREPARE YOUR ORDER":
                    // Unlike Check Menu, this path stamps the order start time in ticks and resets
                    // the running order id to 0 before opening the same menu screen, so a fresh
                    // order starts. Its analytics event is named PLACE AN ORDER.
                    DataHolder.GetInstance.OrderStartTime = DateTime.Now.Ticks;
                    _appAnalytics.TrackClickEvent("PLACE AN ORDER", _internalScreenName);
                    DataHolder.GetInstance.SetCurrentRunningOrderId(this, 0);
                    var orderIntent = new Intent(this, typeof(MenuQuickScanViewActivity));
                    orderIntent.PutExtra(Constants.selectedRestaurantIdIntentKey, DataHolder.GetInstance.GetSelectedRestauratId(this));

                    orderIntent.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(orderIntent);
                    break;

                case "GO TO RUNNING ORDER":
                    _appAnalytics.TrackClickEvent("GO TO RUNNING ORDER", _internalScreenName);
                    var invokeRunningOrderIntent = new Intent(this, typeof(InHouseRestaurantHomeActivity));
                    invokeRunningOrderIntent.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(invokeRunningOrderIntent);
                    break;

                case "RATE PREVIOUS ORDERS":
                    _appAnalytics.TrackClickEvent("RATE PREVIOUS ORDERS", _internalScreenName);
                    var rateIntent = new Intent(this, typeof(OrdersActivity));
                    rateIntent.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(rateIntent);
                    break;
            }
        }
    }
}
