/*
 * Runs the bottom sheet used to place an in-house order. It collects a table number, a guest count
 * and an optional promo code, checks the table against the restaurant's configured list, and
 * submits the order through UserServices. OnCreateView must inflate the layout and fill the view
 * fields in BindUILayout before BindEventHandlers attaches the click handlers that use them. The
 * sheet is not replaced after submit. ShowStatusMessage switches the same view between the entry
 * form and a status panel, and the Ok and running-order buttons finish the current activity and
 * open another one. The order object passed in is changed in place with the entered values.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using WelteRel.Activities;
using WelteRel.Utility;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.TextField;
using IxvoMex.Model;
using IxvoMex.Model.Exceptions;
using IxvoMex.Model.Interfaces;
using IxvoMex.Service;
using System;
using System.Collections.Generic;
using IxvoMex.Utility;

namespace WelteRel.DialogFragment
{
    public class PlacingOrderDetailDialogFragment : AppCompatDialogFragment
    {
        private readonly Activity _context;
        private readonly InHouseOrderingSettings _inHouseOrderingSetting;
        private readonly IAppAnalytics _appAnalytics;
        private readonly PlaceOrder _orderDetail;
        private readonly int _userId;
        private EditText _tableNumber;
        private TextInputLayout _tableNumberLayout;
        private EditText _pax;
        private TextInputLayout _paxLayout;
        private Button _applyPromoCode;
        private TextInputLayout _promoCodeLayout;
        private EditText _promoCode;
        private TextView _statusMessage;
        private Button _btnSubmit;
        private TextView _title;
        private Button _btnOk;
        private Button _goToRunningOrderHistory;
        private Button _btnCancel;
        private RelativeLayout _promoCodeContainer;
        /// <summary>
        /// The session id is passed unchanged to PlaceOrder.
        /// </summary>
        private Guid _sessionId;
        private TextView _additionalInfoMessage;
        private TextView _additionalInfoTitle;
        private ImageView _okSign;
        private readonly IHttpClient _httpClient;

        /// <summary>
        /// Title used whenever the form is shown again after an error or a promo result.
        /// </summary>
        private const string DEFAULT_TITLE = "Enter Table Detail";

        public PlacingOrderDetailDialogFragment(Activity context, IHttpClient httpClient, int userId, PlaceOrder orderDetail, InHouseOrderingSettings inHouseOrderingSetting, IAppAnalytics appAnalytics, Guid sessionId)
        {
            _context = context;
            _httpClient = httpClient;
            _inHouseOrderingSetting = inHouseOrderingSetting;
            _appAnalytics = appAnalytics;
            _orderDetail = orderDetail;
            _userId = userId;
            _sessionId = sessionId;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Fields are set only through the constructor, so the instance is retained across
            // configuration changes. Cancelable false means only the sheet's own buttons close it.
            RetainInstance = true;
            Cancelable = false;
            SetStyle(StyleNoTitle, Resource.Style.BottomSheetDialogFragmentTheme);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The dialog is an empty bottom sheet. Its content comes from the view returned by
            // OnCreateView.
            var dialog = new BottomSheetDialog(Activity);
            dialog.SetCancelable(false);
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = BindUILayout(inflater, container);
            BindEventHandlers();
            return view;
        }

        private void BindEventHandlers()
        {
            // Applying a promo code only checks it with the server and reports the result. The
            // form stays visible either way, and the button text shows the state: Applying...,
            // Applied or back to Apply.
            _applyPromoCode.Click += async (o, e) =>
            {
                var isDataValidated = true;
                if (string.IsNullOrWhiteSpace(_promoCode.Text))
                {
                    _promoCodeLayout.Error = "Promocode can not be empty.";
                    isDataValidated = false;
                }
                else
                    _promoCodeLayout.ErrorEnabled = false;

                if (isDataValidated)
                {
                    _applyPromoCode.Text = "Applying...";
                    try
                    {
                        var userService = new UserServices(_httpClient, _appAnalytics);
                        // The promo check uses the restaurant id that DataHolder currently has
                        // selected for this context. The code is trimmed before it is sent.
                        var result = await userService.CheckOrderPromocodeValidity(_userId, DataHolder.GetInstance.GetSelectedRestauratId(_context), _promoCode.Text.Trim()).ConfigureAwait(true);
                        if (result.IsApplied)
                        {
                            ShowStatusMessage(true, true, DEFAULT_TITLE, result.Message, Color.ParseColor(Constants.StandoutTextColor), false);
                            _applyPromoCode.Text = "Applied";
                        }
                        else
                        {
                            _applyPromoCode.Text = "Apply";
                            ShowStatusMessage(true, true, DEFAULT_TITLE, result.Message, Color.Red, false);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any failure of the check shows the exception's own message in red and
                        // resets the button so it can be tried again.
                        ShowStatusMessage(true, true, DEFAULT_TITLE, exception.Message, Color.Red, false);
                        _applyPromoCode.Text = "Apply";
                    }
                }
            };
            // Closes the sheet, finishes the current activity and opens the orders screen with
            // ClearTop. The OK handler below follows the same steps but opens the in-house
            // restaurant home.
            _goToRunningOrderHistory.Click += (o, e) =>
            {
                Dismiss();
                _context.Finish();
                var intent = new Intent(_context, typeof(OrdersActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                _context.StartActivity(intent);
            };

            _btnCancel.Click += (o, e) =>
            {
                Dismiss();
            };

            _btnOk.Click += (o, e) =>
            {
                Dismiss();
                _context.Finish();
                var intent = new Intent(_context, typeof(InHouseRestaurantHomeActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                _context.StartActivity(intent);
            };

            _btnSubmit.Click += async (object o, EventArgs e) =>
            {
                // Nothing is sent unless both required fields are filled. ValidateData marks the
                // missing ones itself.
                if (ValidateData())
                {
                    var tableNumber = _tableNumber.Text.Trim();
                    try
                    {
                        bool isTableNumberFound = false;
                        // The match trims each configured entry and ignores case, and the entered
                        // value is already trimmed. For example, the entry " t5 " matches an input
                        // of "T5 ". Any single match is enough.
                        for (int i = 0; i < _inHouseOrderingSetting.TableNumbers.Count; i++)
                        {
                            if (string.Compare(_inHouseOrderingSetting.TableNumbers[i].Trim(), tableNumber, StringComparison.OrdinalIgnoreCase) == 0)
                                isTableNumberFound = true;
                        }

                        // An unknown table is logged with the entered value and the full
                        // configured list. The form is then shown again with the error, and no
                        // request is made.
                        if (!isTableNumberFound)
                        {
                            string msg = "Table number " + tableNumber + " is not valid. Kindly enter the table number as printed on the stand or check with the steward and try again.";
                            _appAnalytics.TrackException(new ApplicationException(msg), "PlaceOrderDetailDialog", "Submit", new Dictionary<string, string>()
                            {
                                ["Reason"] = "TableNotValid",
                                ["TableNumber"] = tableNumber,
                                ["TableNumbersListedOnApp"] = string.Join(",", _inHouseOrderingSetting.TableNumbers)
                            });
                            ShowStatusMessage(true, true, DEFAULT_TITLE, msg, Color.Red, false);
                            return;
                        }

                        var userService = new UserServices(_httpClient, _appAnalytics);
                        // These values are written into the order object passed in, so its caller
                        // sees them as well. The promo code is sent as typed, whether or not Apply
                        // was used or succeeded.
                        _orderDetail.TableNumber = tableNumber;
                        // int.Parse throws on a non-numeric guest count. That exception is not
                        // caught by the inner handlers and reaches the outer catch, which shows a
                        // toast and closes the sheet.
                        _orderDetail.TotalGuests = int.Parse(_pax.Text);
                        _orderDetail.PromoCode = _promoCode.Text.Trim();

                        // Hides the form and buttons and shows a waiting message while the request
                        // runs.
                        ShowStatusMessage(false, true, "Please Wait!", "Your Order is flying to kitchen...", Color.Black, false);

                        try
                        {
                            var orderResult = await userService.PlaceOrder(_userId, DataHolder.GetInstance.GetSelectedRestauratId(_context), _orderDetail, _sessionId).ConfigureAwait(true);
                            // Only a positive order id counts as success. Any other id leaves the
                            // waiting view as it is.
                            if (orderResult.Id > 0)
                            {
                                // Elapsed time is the current DateTime ticks minus the start value
                                // stored in DataHolder. The order is then recorded as the running
                                // order, and the cached menu items for the selected restaurant are
                                // deleted.
                                _appAnalytics.TrackOrder(orderResult.Id, false, _orderDetail.OrderItems.Count, DateTime.Now.Ticks - DataHolder.GetInstance.OrderStartTime);
                                DataHolder.GetInstance.SetCurrentRunningOrderId(_context, orderResult.Id);
                                AndroidBasedMethods.DeleteMenuItemsFromFile(_context, DataHolder.GetInstance.GetSelectedRestauratId(_context));
                                // Shows the server's title, message and optional extra texts with
                                // the check mark. OK becomes the only action button.
                                ShowStatusMessage(false, true, orderResult.Message.Title, orderResult.Message.Message, Color.ParseColor(Constants.StandoutTextColor), true, orderResult.Message.AdditionalTitle, orderResult.Message.AdditionalMessage);
                                _btnOk.Visibility = ViewStates.Visible;
                                _btnSubmit.Visibility = ViewStates.Gone;
                            }
                        }
                        catch (ServerException exc)
                        {
                            // A busy table sends the user back to the form with the server's
                            // message, so another table can be entered.
                            if (exc.ErrorCode == (int)ErrorCode.TableNotFree)
                            {
                                _appAnalytics.TrackException(exc, "PlaceOrderDetailDialog", "Submit", new Dictionary<string, string>()
                                {
                                    ["Reason"] = "TableNotFree"
                                });
                                ShowStatusMessage(true, true, DEFAULT_TITLE, exc.Message, Color.Red, false);
                            }

                            // An existing running order is shown as an alert with the check mark.
                            // The cached menu items are cleared, and only OK stays visible, which
                            // leads to the in-house home screen.
                            if (exc.ErrorCode == (int)ErrorCode.OrderAlreadyPlaced)
                            {
                                _appAnalytics.TrackException(exc, "PlaceOrderDetailDialog", "Submit", new Dictionary<string, string>()
                                {
                                    ["Reason"] = "RunningOrder"
                                });
                                ShowStatusMessage(false, true, "Alert!", exc.Message, Color.ParseColor(Constants.StandoutTextColor), true);
                                AndroidBasedMethods.DeleteMenuItemsFromFile(_context, DataHolder.GetInstance.GetSelectedRestauratId(_context));
                                _btnOk.Visibility = ViewStates.Visible;
                                _btnSubmit.Visibility = ViewStates.Gone;
                                _goToRunningOrderHistory.Visibility = ViewStates.Gone;
                            }

                            // An Other error hides both OK and submit and leaves only the button
                            // to the running order list. Server error codes outside these three
                            // checks change nothing on screen.
                            if (exc.ErrorCode == (int)ErrorCode.Other)
                            {
                                _appAnalytics.TrackException(exc, "PlaceOrderDetailDialog", "Submit", new Dictionary<string, string>()
                                {
                                    ["Reason"] = "Other"
                                });
                                ShowStatusMessage(false, true, "Alert!", exc.Message, Color.Red, false);
                                _btnOk.Visibility = ViewStates.Gone;
                                _btnSubmit.Visibility = ViewStates.Gone;
                                _goToRunningOrderHistory.Visibility = ViewStates.Visible;

                            }
                        }
                        catch (RequestTimeoutException exc)
                        {
                            // A timeout or any other failure returns to the form with a fixed
                            // message, so the user can submit again.
                            ShowStatusMessage(true, true, DEFAULT_TITLE, Constants.ApiCallTookLongTimeErrorMessage, Color.Red, false);
                            _appAnalytics.TrackException(exc, "PlaceOrderDetailDialog", "Submit");
                        }
                        catch (Exception exc)
                        {
                            ShowStatusMessage(true, true, DEFAULT_TITLE, Constants.ExceptionGenericMessage, Color.Red, false);
                            _appAnalytics.TrackException(exc, "PlaceOrderDetailDialog", "Submit");
                        }
                    }
                    catch (Exception exception)
                    {
                        // The outer handler catches anything thrown before or outside the order
                        // call, such as the guest count parse. It closes the sheet instead of
                        // showing the error inline.
                        Toast.MakeText(_context, Constants.ExceptionGenericMessage, ToastLength.Long).Show();
                        Dismiss();
                        _appAnalytics.TrackException(exception, "PlaceOrderDetailDialog", "Submit");
                    }
                }
            };
        }

        private bool ValidateData()
        {
            var isValid = true;
            // Clears any earlier promo error as well, so a stale message from Apply does not stay
            // after submit.
            _promoCodeLayout.ErrorEnabled = false;
            // Both fields are always checked, so both errors can appear together. A field that
            // passes has its error turned off.
            if (string.IsNullOrWhiteSpace(_tableNumber.Text))
            {
                _tableNumberLayout.Error = "Table number is required.";
                isValid = false;
            }
            else
                _tableNumberLayout.ErrorEnabled = false;

            if (string.IsNullOrWhiteSpace(_pax.Text))
            {
                isValid = false;
                _paxLayout.Error = "Total guests number is required.";
            }
            else _paxLayout.ErrorEnabled = false;

            return isValid;
        }

        /// <summary>
        /// Inflates the confirmation layout without attaching it to the container, and stores every
        /// view that the handlers and ShowStatusMessage use. The cancel button uses the btnycoNo
        /// id.
        /// </summary>
        private View BindUILayout(LayoutInflater inflater, ViewGroup container)
        {
            var view = inflater.Inflate(Resource.Layout.PlaceOrderConfirmationLayout, container, false);
            _tableNumber = view.FindViewById<EditText>(Resource.Id.placeOrderConfirmation_tableNumber);
            _tableNumberLayout = view.FindViewById<TextInputLayout>(Resource.Id.placeOrderConfirmation_tableNumberLayout);
            _pax = view.FindViewById<EditText>(Resource.Id.placeOrderConfirmation_noOfPax);
            _paxLayout = view.FindViewById<TextInputLayout>(Resource.Id.placeOrderConfirmation_noOfPaxLayout);
            _applyPromoCode = view.FindViewById<Button>(Resource.Id.placeOrderConfirmation_btnApplyPromocod);
            _promoCodeLayout = view.FindViewById<TextInputLayout>(Resource.Id.placeOrderConfirmation_promoCodeTextLayout);
            _promoCode = view.FindViewById<EditText>(Resource.Id.placeOrderConfirmation_promoCodeText);
            _btnSubmit = view.FindViewById<Button>(Resource.Id.btnSubmit);
            _statusMessage = view.FindViewById<TextView>(Resource.Id.restHome_tableRequestConfirmation_status_message);
            _title = view.FindViewById<TextView>(Resource.Id.placeOrderConfirmation_title);
            _btnOk = view.FindViewById<Button>(Resource.Id.placeOrderSuccess_btnOk);
            _goToRunningOrderHistory = view.FindViewById<Button>(Resource.Id.goToRunningOrderHistory);
            _promoCodeContainer = view.FindViewById<RelativeLayout>(Resource.Id.placeOrderConfirmation_promoCodeContainer);
            _btnCancel = view.FindViewById<Button>(Resource.Id.btnycoNo);
            _additionalInfoMessage = view.FindViewById<TextView>(Resource.Id.restHome_tableRequestConfirmation_status_message_additional_desc);
            _additionalInfoTitle = view.FindViewById<TextView>(Resource.Id.restHome_tableRequestConfirmation_status_message_additional);
            _okSign = view.FindViewById<ImageView>(Resource.Id.restHome_tableRequestConfirmation_status_message_confirmed_sign);
            return view;
        }

        /// <summary>
        /// Sets the whole sheet state in one call. The first flag switches between the entry form
        /// with submit and cancel, and the status panel with those hidden. The title is always set,
        /// the status line is shown in the given color or cleared to black, and the extra texts
        /// appear only when not blank.
        /// </summary>
        private void ShowStatusMessage(bool showTableDetailForm, bool showMesssage, string title, string message, Color messageColor, bool okSign, string additionalTitle = null, string additionalMessage = null)
        {
            if (!showTableDetailForm)
            {
                _tableNumberLayout.Visibility = ViewStates.Gone;
                _paxLayout.Visibility = ViewStates.Gone;
                _promoCodeContainer.Visibility = ViewStates.Gone;
                _title.Text = title;
                _btnSubmit.Visibility = ViewStates.Gone;
                _btnCancel.Visibility = ViewStates.Gone;
            }
            else
            {
                _tableNumberLayout.Visibility = ViewStates.Visible;
                _paxLayout.Visibility = ViewStates.Visible;
                _promoCodeContainer.Visibility = ViewStates.Visible;
                _title.Text = title;
                _btnSubmit.Visibility = ViewStates.Visible;
                _btnCancel.Visibility = ViewStates.Visible;
            }

            if (showMesssage)
            {
                _statusMessage.Visibility = ViewStates.Visible;
                _statusMessage.Text = message;
                _statusMessage.SetTextColor(messageColor);
            }
            else
            {
                _statusMessage.Visibility = ViewStates.Gone;
                _statusMessage.Text = string.Empty;
                _statusMessage.SetTextColor(Color.Black);
            }

            if (!string.IsNullOrWhiteSpace(additionalTitle))
            {
                _additionalInfoTitle.Visibility = ViewStates.Visible;
                _additionalInfoTitle.Text = additionalTitle;
            }
            else
            {
                _additionalInfoTitle.Visibility = ViewStates.Gone;
                _additionalInfoTitle.Text = string.Empty;
            }

            if (!string.IsNullOrWhiteSpace(additionalMessage))
            {
                _additionalInfoMessage.Visibility = ViewStates.Visible;
                // The additional message is rendered as HTML through FromHtml, while the
                // additional title is set as plain text.
                _additionalInfoMessage.TextFormatted = AndroidBasedMethods.FromHtml(additionalMessage);
            }
            else
            {
                _additionalInfoMessage.Visibility = ViewStates.Gone;
                _additionalInfoMessage.Text = string.Empty;
            }

            if (okSign)
                _okSign.Visibility = ViewStates.Visible;
            else
                _okSign.Visibility = ViewStates.Gone;
        }
    }
}
