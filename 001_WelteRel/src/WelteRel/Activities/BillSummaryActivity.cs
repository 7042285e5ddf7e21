/*
 * Shows the bill for one order and lets the user rate its items, request the bill or pay online.
 * OnCreate first fetches the order detail, because the restaurant calls need its RestaurantId. It
 * then fetches the final bill, restaurant detail, existing feedback and in-house ordering settings
 * in parallel and builds the screen from them, using the view fields that BindUILayout assigns.
 * SetupActionButtons picks the visible buttons from the order and payment state and wires their
 * handlers. The order summary, ordering settings and the flag for rated items are shared with
 * those handlers. PayOnline checks the payable amount with the server before it opens the payment
 * activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using WelteRel.DialogFragment;
using WelteRel.Utility;
using AndroidX.Core.Content;
using Google.Android.Material.Snackbar;
using AlertDialog = Android.App.AlertDialog;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

using IxvoMex.Model;
using IxvoMex.Service;
using IxvoMex.Utility;
using Android.Content;

namespace WelteRel.Activities
{
    [Activity(Label = "Bill Summary", Theme = "@style/CustomActionBarTheme")]
    public class BillSummaryActivity : BaseActivity
    {
        /// <summary>
        /// Becomes true when a loaded item already has a positive score or when a rating save
        /// succeeds. It is read when the bill request button is tapped, so the dialog sees any
        /// ratings given up to that tap.
        /// </summary>
        private bool _hasUserRatedItems;
        /// <summary>
        /// Labels for 1 to 5 whole stars, looked up by SetRatingText at index (whole stars minus
        /// one).
        /// </summary>
        private readonly List<string> ratingToTextMapping;
        /// <summary>
        /// Set in OnCreate and read later by SetupActionButtons and by the pay-online click
        /// handler.
        /// </summary>
        private OrderDetail _orderSummary;
        /// <summary>
        /// Read by SetupActionButtons to choose the payment button, and by PayOnline for the
        /// gateway extra.
        /// </summary>
        private InHouseOrderingSettings _inHouseOrderingSetup;

        LinearLayout _container;
        TextView _orderIdTextView;
        TextView _restaurantName;
        TextView _restaurantLocation;
        TextView _dateTimeOrder;
        LinearLayout _orderListView;
        TextView _totalAmount;
        TextView _discount;
        TextView _finalbillamount;
        TextView _totalAmounttext;
        TextView _orderIdtext;
        TextView _discounttext;
        TextView _finalbillamounttext;
        TextView _quadatraOfferSaving;
        TextView _totalQuadaTraSaving;
        /// <summary>
        /// Receives one generated row for each non-zero bill component after the first.
        /// </summary>
        LinearLayout _finalBillContanierLayout;
        Button _btnpayOnline;
        Button _btnBillRequest;
        Button _btnRateRestaurant;
        ProgressBar _progressBar;

        public BillSummaryActivity()
        {
            ratingToTextMapping = new List<string>
            {
                "Very Bad",
                "Needs Improvement",
                "Okay",
                "Good",
                "Awesome"
            };
        }

        /// <summary>
        /// Any failure in fetching or binding lands in the catch below, which hides the progress
        /// bar and shows an alert.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            //Check for required shared preference  data
            CheckRequiredData(false,false,true);
                      
            // Falls back to -1 when no order id extra is present, and that value is passed on to
            // the services as is.
            int orderId = Intent.GetIntExtra("orderid", -1);
            int notificationId = Intent.GetIntExtra(Constants.NOTIFICATIONIDKEYNAME, -1);
            // A notification id is present only when the screen is opened from a notification, and
            // that notification is then dismissed.
            if ( notificationId >= 0)
            {
                _appAnalytics.TrackEvent("BillSummaryFromNotification");

                var notificationManager = GetSystemService(Context.NotificationService) as Android.App.NotificationManager;
                notificationManager.Cancel(notificationId);
            }

            //Get data from backend
            UserServices userService = new UserServices(_httpClient, _appAnalytics);
            // The bar stays visible until the data is bound or an error is caught, and both paths
            // hide it.
            _progressBar.Visibility = ViewStates.Visible;

            try
            {                
                _orderSummary = await userService.GetOrderDetail(_userId, orderId);
                // A missing order detail becomes an ApplicationException, so the catch shows this
                // message through the standard-alert path.
                if (_orderSummary == null)
                {
                    throw new ApplicationException("We are facing issues in fetching the bill summary. Please try after sometime");
                }

                // These four calls start only after the summary arrives, because the restaurant
                // service needs its RestaurantId.
                var finalBillTask = userService.GetFinalBill(_userId, orderId);                
                RestaurantService restaurantService = new RestaurantService(_httpClient, _appAnalytics, _orderSummary.RestaurantId, _userId);
                var restaurantDetailTask = restaurantService.GetDetail(_orderSummary.RestaurantId, _userId);
                var userFeedbackResponseTask = restaurantService.GetFeedbackForm(_orderSummary.RestaurantId, _userId, orderId);
                var inHouseOrderingSetupTask = restaurantService.GetInHouseOrderingSetting();
                
                // Resuming on the captured context keeps the view updates below on the UI thread.
                // If any task faults, the exception goes to the catch. After WhenAll, reading
                // .Result does not block.
                await Task.WhenAll(finalBillTask, restaurantDetailTask, userFeedbackResponseTask, inHouseOrderingSetupTask).ConfigureAwait(true);

                Restaurant restaurantDetail = restaurantDetailTask.Result;
                var userFeedbackResponse = userFeedbackResponseTask.Result;
                _inHouseOrderingSetup = inHouseOrderingSetupTask.Result;
                var finalBill = finalBillTask.Result;
                
                //Setup action button
                SetupActionButtons(orderId, _orderSummary.IsOrderCompleted, finalBill, restaurantDetail, userFeedbackResponse);

                //Bind data with UI
                _orderIdTextView.Text = orderId.ToString();
                // Component[0] is shown as the total amount, and the loop below renders only
                // components from index 1 onward.
                _totalAmount.Text = UtilityMethods.GetFormattedAmount(finalBill.Component[0].Value);
                _restaurantName.Text = _orderSummary.RestaurantName;
                _restaurantLocation.Text = restaurantDetail.Area;
                _dateTimeOrder.Text = _orderSummary.DisplayDate;

                _discount.Visibility = ViewStates.Gone;
                _discounttext.Visibility = ViewStates.Gone;
                // Gives each generated view its own id. Each row uses three, so the first row gets
                // layout 1, heading 2 and value 3, and the next row gets 4, 5 and 6.
                var id = 1;
                for (int i = 1; i < finalBill.Component.Count; i++)
                {
                    var component = finalBill.Component[i];
                    // Zero-valued components get no row at all.
                    if (component.Value != 0)
                    {
                        LinearLayout linearLayout = new LinearLayout(this)
                        {
                            Id = id,
                        };
                        id = id + 1;
                        LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                        linearLayout.Orientation = Orientation.Horizontal;
                        linearLayout.LayoutParameters = param;

                        TextView tableRowHeading = new TextView(this)
                        {
                            Text = finalBill.ComponentDisplayName[component.Key]
                        };

                        tableRowHeading.Id = id;
                        // Width 0 with weight 1 on both text views splits the row into equal
                        // halves, and the value half is right-aligned.
                        var params1 = new LinearLayout.LayoutParams(0, TableLayout.LayoutParams.WrapContent)
                        {
                            LeftMargin = 5,
                            Weight = 1,
                            TopMargin = 5,
                        };
                        tableRowHeading.LayoutParameters = params1;
                        id = id + 1;

                        TextView tableRowvalue = new TextView(this)
                        {
                            Text = UtilityMethods.GetFormattedAmount(component.Value)
                        };
                        tableRowvalue.Id = id;

                        var params2 = new LinearLayout.LayoutParams(0, TableLayout.LayoutParams.WrapContent)
                        {
                            LeftMargin = 5,
                            Weight = 1,
                            TopMargin = 5,
                        };
                        tableRowvalue.LayoutParameters = params2;
                        tableRowvalue.Gravity = GravityFlags.Right;                        
                        id = id + 1;
                        linearLayout.AddView(tableRowHeading);
                        linearLayout.AddView(tableRowvalue);
                        _finalBillContanierLayout.AddView(linearLayout);
                    }
                }

                // The final amount comes from finalBill.Amount and is not summed from the rows
                // above.
                _finalbillamount.Text = UtilityMethods.GetFormattedAmount(finalBill.Amount);

                //Populate items ordered UI
                var clientId = 0;
                // Sums Price minus Offer.Price over the items whose offer is cheaper.
                var totalSavings = 0.0;
                var itemCount = 0;
                foreach (OrderItem item in _orderSummary.OrderItems)
                {
                    // Inflated without a parent. It is added to the order list at the end of this
                    // iteration.
                    View orderItem = LayoutInflater.From(this).Inflate(Resource.Layout.sub_my_orders_window, null, false);
                    TextView itemNameTextBox = orderItem.FindViewById<TextView>(Resource.Id.my_order_item_name);
                    TextView itemAddOns = orderItem.FindViewById<TextView>(Resource.Id.my_orders_item_add_ons);
                    RatingBar ratingBar = orderItem.FindViewById<RatingBar>(Resource.Id.itemUserRating);
                    TextView itemUnitPriceTextBox = orderItem.FindViewById<TextView>(Resource.Id.my_order_UnitPrice);
                    TextView itemQuantityTextBox = orderItem.FindViewById<TextView>(Resource.Id.my_order_QTPrice);
                    TextView offerPriceTextBox = orderItem.FindViewById<TextView>(Resource.Id.my_order_item_price);
                    TextView itemTotalRating = orderItem.FindViewById<TextView>(Resource.Id.itemTotalRating);
                    TextView itemSavingsTextView = orderItem.FindViewById<TextView>(Resource.Id.Discount);
                    View horizontalDividerView = orderItem.FindViewById<View>(Resource.Id.itemsDivider);

                    // Hides the divider only under the last item. With three items, itemCount 0
                    // and 1 show it and 2 hides it.
                    if(itemCount+1 == _orderSummary.OrderItems.Count)
                    {
                        horizontalDividerView.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        horizontalDividerView.Visibility = ViewStates.Visible;
                    }

                    // Zero-based position of the item in the order list.
                    item.ClientId = clientId;

                    itemNameTextBox.Text = item.Name;
                    if (item.AddOns != null && item.AddOns.Count > 0)
                    {
                        // Only selected add-ons are listed, one per line as "name : amount".
                        itemAddOns.Text = string.Join("\n", item.AddOns.Where(x => x.Selected).Select(x => x.AddOnItem.Name + " : " + UtilityMethods.GetFormattedAmount(x.AddOnItem.Price)));
                        itemAddOns.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        itemAddOns.Visibility = ViewStates.Gone;
                    }

                    itemUnitPriceTextBox.Text = UtilityMethods.GetFormattedAmount(item.UnitPrice);

                    itemQuantityTextBox.Text = string.Format("Qty: {0}", item.Quantity);
                    // An offer counts only when it is cheaper. For a price of 250 and an offer of
                    // 200, the row shows 200 and "Saved: 50", and 50 is added to totalSavings.
                    if (item.Offer != null && item.Offer.Price < item.Price)
                    {
                        itemSavingsTextView.Visibility = ViewStates.Visible;
                        offerPriceTextBox.Text = UtilityMethods.GetFormattedAmount(item.Offer.Price);
                        itemSavingsTextView.Text = $"Saved: {UtilityMethods.GetFormattedAmount(item.Price - item.Offer.Price)}";
                        totalSavings += (item.Price - item.Offer.Price);
                    }
                    else
                    {
                        itemSavingsTextView.Visibility = ViewStates.Gone;
                        offerPriceTextBox.Text = UtilityMethods.GetFormattedAmount(item.Price);
                    }

                    itemTotalRating.Visibility = ViewStates.Visible;
                    // An item without a stored rating keeps the bar and label as the layout
                    // defines them.
                    if (item.Rating != null)
                    {
                        ratingBar.Rating = (float)item.Rating.Score;
                        if (ratingBar.Rating > 0)
                        {
                            _hasUserRatedItems = true;
                            SetRatingText(ratingBar, itemTotalRating);
                        }
                        else
                        {
                            itemTotalRating.Text = "Rate this item";
                        }
                    }

                    // Attached only after the stored score has been applied, so loading that score
                    // does not post a rating. It fires for each later change of the bar.
                    ratingBar.RatingBarChange += async (o, e) =>
                    {
                        // Built from the bar's current value, with ClientId taken from
                        // item.PositionId.
                        Rating rating = new Rating()
                        {
                            ClientId = item.PositionId,
                            Comment = string.Empty,
                            Id = item.Id,
                            OrderId = orderId,
                            RestaurantId = restaurantDetail.Id,
                            Score = ratingBar.Rating,
                            UserId = _userId,
                            UserName = _userFirstName
                        };
                        bool isRatingSaved = false;
                        SetRatingText(ratingBar, itemTotalRating);
                        // Creates a rating when the item has none or a zero score, and otherwise
                        // updates it. A successful save replaces item.Rating, so later changes to
                        // the same item take the update path.
                        if (item.Rating == null || (int)item.Rating.Score == 0)
                        {
                            _appAnalytics.TrackClickEvent("ItemRating",this.Title);
                            // Resumes on the UI thread so the toast below can be shown.
                            isRatingSaved = await userService.RateMenuItem(rating).ConfigureAwait(true);
                        }
                        else
                        {
                            _appAnalytics.TrackClickEvent("ItemRating_Updated",this.Title);
                            isRatingSaved = await userService.UpdateMenuItemRating(rating).ConfigureAwait(true);
                        }

                        if (isRatingSaved)
                        {
                            _hasUserRatedItems = true;
                            item.Rating = rating;
                            Toast.MakeText(this, string.Format("Thanks! you have given {0} rating {1}.", item.Name, ratingBar.Rating), ToastLength.Short).Show();
                        }
                        else
                        {
                            Toast.MakeText(this, Resource.String.label_generic_error, ToastLength.Short).Show();
                        }
                    };
                    _orderListView.AddView(orderItem);
                    clientId++;
                    itemCount++;
                }

                // The savings views are shown only when at least one item had a cheaper offer.
                if (totalSavings > 0)
                {
                    _quadatraOfferSaving.Visibility = ViewStates.Visible;
                    _totalQuadaTraSaving.Visibility = ViewStates.Visible;
                    _totalQuadaTraSaving.Text = UtilityMethods.GetFormattedAmount(totalSavings);
                }

                _progressBar.Visibility = ViewStates.Gone;
                _container.Visibility = ViewStates.Visible;

                // The tip is shown only while DataHolder reports it unseen, and it is marked seen
                // right after being shown.
                if(!DataHolder.GetInstance.HasSeenBillSummaryTip(this))
                {
                    var tipSnackBar = Snackbar.Make(_container, "You can rate items on your order anytime.", Snackbar.LengthLong);
                    tipSnackBar.SetAction("Ok", (v) => {
                        _appAnalytics.TrackClickEvent("RateOrderTipOk",this.Title);
                    });
                    // Replaces LengthLong with a 5000 ms duration.
                    tipSnackBar.SetDuration(5000);
                    tipSnackBar.Show();
                    DataHolder.GetInstance.SeenBillSummaryTip(this);
                }
            }            
            catch (Exception ex)
            {
                _progressBar.Visibility = ViewStates.Gone;
                // Only the ApplicationException raised for a missing order detail uses the
                // standard-alert option.
                if (ex is ApplicationException)
                {
                    GenerateAlert.ShowGenericAlert(this, ex, this.Title, nameof(OnCreate), _appAnalytics, showStandardAlert: true);
                }
                else
                {
                    GenerateAlert.ShowGenericAlert(this, ex, this.Title, nameof(OnCreate), _appAnalytics);
                }
            }
        }

        /// <summary>
        /// Sets the layout and the toolbar with an up button, and stores the views that OnCreate
        /// and SetupActionButtons use.
        /// </summary>
        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.activity_bill_summary);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            this.SupportActionBar.SetHomeButtonEnabled(true);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _btnpayOnline = FindViewById<Button>(Resource.Id.buy_now_orderdetail);
            _btnBillRequest = FindViewById<Button>(Resource.Id.bill_request_button);
            _btnRateRestaurant = FindViewById<Button>(Resource.Id.action_rate_btn);
            _container = FindViewById<LinearLayout>(Resource.Id.container);
            _orderIdTextView = FindViewById<TextView>(Resource.Id.orderid);
            _restaurantName = FindViewById<TextView>(Resource.Id.restaurant_name);
            _restaurantLocation = FindViewById<TextView>(Resource.Id.restaurant_location);
            _dateTimeOrder = FindViewById<TextView>(Resource.Id.date_time_order);
            _orderListView = FindViewById<LinearLayout>(Resource.Id.menu_container);
            _totalAmount = FindViewById<TextView>(Resource.Id.totalamount);
            _discount = FindViewById<TextView>(Resource.Id.Discount);
            _finalbillamount = FindViewById<TextView>(Resource.Id.final_bill_amount);
            _totalAmounttext = FindViewById<TextView>(Resource.Id.totalamounttext);
            _orderIdtext = FindViewById<TextView>(Resource.Id.orderid);
            _discounttext = FindViewById<TextView>(Resource.Id.Discounttext);
            _finalbillamounttext = FindViewById<TextView>(Resource.Id.final_bill_amount_text);
            _quadatraOfferSaving = FindViewById<TextView>(Resource.Id.quadatra_offer_saving);
            _totalQuadaTraSaving = FindViewById<TextView>(Resource.Id.total_quadatra_saving);
            _finalBillContanierLayout = FindViewById<LinearLayout>(Resource.Id.table_final_bill);            
            _progressBar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
        }

        /// <summary>
        /// Left empty because the button handlers need the loaded order and bill, so
        /// SetupActionButtons attaches them.
        /// </summary>
        protected override void BindUIEventHandler()
        {            
        }

        /// <summary>
        /// Truncates the rating to whole stars to choose a label and colour. For example, 3.5 gives
        /// index 3, the label "Okay" and green; 2 gives "Needs Improvement" in red. Below 1, such
        /// as 0.5, the text is "0.5 Star" in the okay colour.
        /// </summary>
        private void SetRatingText(RatingBar ratingBar, TextView itemTotalRating)
        {
            int arrayIndex = (int)ratingBar.Rating;
            string ratingSummary = string.Format("{0:0.0##} Star", ratingBar.Rating);
            itemTotalRating.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.item_rating_okay));
            if (arrayIndex >= 1 && arrayIndex <= 5)
            {
                ratingSummary = ratingToTextMapping[arrayIndex - 1];
                if (arrayIndex <= 2)
                {
                    itemTotalRating.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.holo_red_dark));
                }
                else
                {
                    itemTotalRating.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.green));
                }

            }
            itemTotalRating.Text = ratingSummary;
        }

        /// <summary>
        /// While the order is neither completed nor bill-cleared, it shows the bill request button
        /// plus either pay online (when PayOnline is set or PaymentGateway is 1) or rate
        /// restaurant. Otherwise only rate restaurant is shown. The goToInHouseScreen flag stays
        /// false and is passed through to the dialogs.
        /// </summary>
        private void SetupActionButtons(int orderId, bool isOrderCompleted, FinalBill finalBill, Restaurant restaurantDetail, Tuple<RestaurantFeedbackAnswerSheet, List<FeedbackQA>> userFeedbackResponse)
        {            
            bool goToInHouseScreen = false;
            if (!isOrderCompleted && !_orderSummary.IsBillCleared)
            { 
                if (_inHouseOrderingSetup.PayOnline || _inHouseOrderingSetup.PaymentGateway == 1)
                {
                    _btnRateRestaurant.Visibility = ViewStates.Gone;
                    _btnpayOnline.Visibility = ViewStates.Visible;
                    // Captures finalBill.Amount, and PayOnline compares that amount with the one
                    // the server returns.
                    _btnpayOnline.Click += async (sender, e) => 
                    {   
                        DataHolder.GetInstance.AskIxvoMexFeedback(this);
                        _appAnalytics.TrackClickEvent("PayOnline", this.Title);
                        await PayOnline((Button)sender, orderId,_orderSummary.RestaurantId,_orderSummary.RestaurantName, finalBill.Amount);
                    };
                }else
                {
                    _btnRateRestaurant.Visibility = ViewStates.Visible;
                    _btnpayOnline.Visibility = ViewStates.Gone;
                }
                
                _btnBillRequest.Visibility = ViewStates.Visible;
                // Passes sender and the stored settings on, and the dialog reads
                // _hasUserRatedItems at tap time.
                _btnBillRequest.Click += (sender, e) =>
                {
                    ConfirmAndSendBillRequest(orderId, finalBill, restaurantDetail, userFeedbackResponse, _inHouseOrderingSetup, sender, goToInHouseScreen);
                };
            }
            else
            {
                _btnBillRequest.Visibility = ViewStates.Gone;
                _btnpayOnline.Visibility = ViewStates.Gone;
                _btnRateRestaurant.Visibility = ViewStates.Visible;
            }

            // The handler is attached in every branch above, even when the button ends up hidden.
            _btnRateRestaurant.Text = "Rate " + restaurantDetail.Name;
            _btnRateRestaurant.Click += async (sender, e) =>
            {
                CommonUIElements.RestaurantRatingOption ratingOption = new CommonUIElements.RestaurantRatingOption(this, _httpClient, _appAnalytics, _userId, _userFirstName, this.Title);
                await ratingOption.FetchDataAndShow(restaurantDetail, orderId, goToInHouseScreen).ConfigureAwait(true);
            };

            // Checked last so that existing restaurant feedback hides the rate button whatever the
            // branches above set.
            if (userFeedbackResponse != null && userFeedbackResponse.Item1 != null)//If user has already rated restaurant
            {
                _btnRateRestaurant.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Creates the bill request dialog with the current rating flag and payment setting. It is
        /// not shown while the activity is finishing.
        /// </summary>
        private void ConfirmAndSendBillRequest(int orderId, FinalBill finalBill, Restaurant restaurantDetail, Tuple<RestaurantFeedbackAnswerSheet, List<FeedbackQA>> userFeedbackResponse, InHouseOrderingSettings inHouseOrderingSetup, object sender, bool goToInHouseScreen)
        {
            var transaction = this.SupportFragmentManager.BeginTransaction();
            var dialogFragment = new BillRequestDialogFragment(this, _httpClient, _userId, _userFirstName, orderId, finalBill.Amount, _hasUserRatedItems, restaurantDetail, userFeedbackResponse, goToInHouseScreen, inHouseOrderingSetup.PayOnline,_appAnalytics);
            if (!this.IsFinishing)
            {
                dialogFragment.Show(transaction, "BillRequestConfirmation");
            }
        }

        /// <summary>
        /// A new transaction id is made for each tap. If the server confirms the on-screen amount,
        /// the payment activity opens with it. A different non-negative amount triggers an alert
        /// and then a reload. A negative amount or an exception shows an error. The finally block
        /// resets the button on every path.
        /// </summary>
        private async Task PayOnline(Button btn, int orderId, int restaurantId, string restaurantName, double onScreenAmount)
        {
            var txnid = UtilityMethods.Generatetxnid();
            _appAnalytics.TrackEvent("PayOnlineOption");
            UserServices userService = new UserServices(_httpClient, _appAnalytics);
            try
            {
               ButtonLoadingState(btn, "Starting...");


               
                // Resumes on the UI thread so the intent, dialog and button reset run there.
                var newAmount = await userService.StartPaymentProcessV2(orderId, txnid, onScreenAmount).ConfigureAwait(true);
                if (onScreenAmount == newAmount)
                {
                    Intent intent = new Intent(this, typeof(PaymentGatewayActivity));
                    intent.PutExtra("amount", onScreenAmount);
                    intent.PutExtra("orderid", orderId);
                    intent.PutExtra("txnid", txnid);
                    intent.PutExtra("restaurantId", restaurantId);
                    intent.PutExtra("restaurantName", restaurantName);
                    intent.PutExtra("paymentgateway", _inHouseOrderingSetup.PaymentGateway);
                    StartActivity(intent);
                }
                else if(newAmount>=0 && onScreenAmount!=newAmount)
                {
                    _appAnalytics.TrackEvent("OnlinePayableAmountDiff");
                    AlertDialog.Builder alertProceed = new AlertDialog.Builder(this);
                    alertProceed.SetTitle("Alert!");
                    alertProceed.SetMessage($"Final bill amount has been updated to Rs {newAmount}. Bill summary will now get synced. Pay your bill online.");
                    alertProceed.SetPositiveButton("Ok", (senderAlert, args) =>
                    {
                        // Recreate reruns OnCreate, which fetches the updated bill and rebuilds
                        // the screen.
                        this.Recreate();
                    });
                    Dialog alertDialog = alertProceed.Create();
                    // Touching outside the dialog does not dismiss it, so the user has to press Ok
                    // to reach the reload.
                    alertDialog.SetCanceledOnTouchOutside(false);
                    if (!this.IsFinishing)
                    {
                        alertDialog.Show();
                    }
                }
                else
                {
                    GenerateAlert.ShowMessage(this, "Error encountered in starting the payment process. Please try again or pay by cash/card.", "Alert!", false);
                }
            }
            catch (Exception ex)
            {
                _appAnalytics.TrackException(ex, "Bill Summary", "Payonline");
                GenerateAlert.ShowMessage(this, "Error encountered in starting the payment process. Please try again or pay by cash/card.", "Alert!", false);
            }
            finally
            {
               ButtonResetState(btn);
            }
        }
    }
}
