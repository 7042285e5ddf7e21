/*
 * Runs a table-booking screen: it loads the restaurant's booking settings, menu settings and
 * detail in parallel, builds one checkbox per guest preference, and shows either a deals card or
 * an offer card. The date and time fields open pickers that fill the text fields and the _date,
 * _hour and _minute fields. ReserveTable reads those values back, validates them, and then either
 * asks the user to confirm and posts the booking, or sends them to sign-in or phone verification.
 * A separate handler checks a promo code against the same booking details. After a successful
 * booking, BindUI clears the form and shows a confirmation dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using WelteRel.DialogFragment;
using WelteRel.Utility;
using Google.Android.Material.TextField;
using Java.Util;
using IxvoMex.Model;
using IxvoMex.Model.Exceptions;
using IxvoMex.Service;
using AppCompatActivity = AndroidX.AppCompat.App.AppCompatActivity;
using IxvoMex.Utility;

namespace WelteRel.Activities
{
    /// <summary>
    /// Activity for the booking form; its views are bound in BindUILayout and its handlers in
    /// BindUIEventHandler.
    /// </summary>
    [Activity(Theme = "@style/CustomActionBarTheme",
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class TableBookingActivity : BaseActivity
    {
        /// <summary>
        /// Holds the picked day with no time part; ReserveTable adds _hour and _minute to it to get
        /// the booking moment.
        /// </summary>
        private DateTime _date;
        /// <summary>
        /// Refers to the same booking_date view as _pickDate, so clearing either one clears the
        /// other.
        /// </summary>
        private EditText _selectedDate;
        private EditText _pickDate;
        private EditText _guests;
        private EditText _eta;
        private EditText _promoCode;
        private EditText _comments;

        private TextView _morebookingprefsheader;

        private TableLayout _morebookingprefscontainer;

        private Button _reserveTable;

        private TextInputLayout _pickDateLayout;

        private TextInputLayout _pickTimeLayout;

        private TextInputLayout _numberOfGuestsLayout;

        private TextInputLayout _bookingCommentLayout;

        private TextInputLayout _promoCodeLayout;

        private RelativeLayout _parentLayout;

        /// <summary>
        /// Hour from the time picker in 24-hour form (0–23), used both for the display text and for
        /// the booking DateTime.
        /// </summary>
        private int _hour;

        private int _minute;

        /// <summary>
        /// Filled by int.TryParse in ReserveTable, which also checks that it falls in 1–100.
        /// </summary>
        private int _totalGuests;

        /// <summary>
        /// Set only by BindUI after the server accepts a booking.
        /// </summary>
        private bool _isBooked;


        /// <summary>
        /// Checked preference names, turned back into underscore form; refreshed on each
        /// ReserveTable call before the booking object is built.
        /// </summary>
        private List<string> _morePreferences;

        private TableBookingSetting _tableBookingSetting;

        private MenuSettings _menuSettings;

        private TextView _dealsTitle;

        private TextView _deals;

        private AndroidX.CardView.Widget.CardView _dealsLayout;

        private AndroidX.CardView.Widget.CardView _quadatraOfferLayout;

        private Restaurant _restaurantDetail;

        private AndroidX.CardView.Widget.CardView _bookingDetailLayout;

        private LinearLayout _bottomFixedLayout;

        private Button _applyPromoCode;

        /// <summary>
        /// One id for the whole screen, so a timeout retry resends the same id; only the "Book
        /// Again" choice after a duplicate-request error replaces it.
        /// </summary>
        private Guid _requestId = Guid.NewGuid();

        private ProgressBar _progressBar;

        /// <summary>
        /// The method is async void, so its exceptions are handled in the try/catch below rather
        /// than by any caller.
        /// </summary>
        protected override async void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            _internalScreenName = "Table Booking";
            base.OnCreate(savedInstanceState);
            // _progressBar and the other view fields are read right after base.OnCreate, so the
            // views must already be bound by the time it returns.
            CheckRequiredData();

            Title = $"{DataHolder.GetInstance.SelectedRestaurantName}, {DataHolder.GetInstance.SelectedRestaurantLocation}";
            // Starts out as an empty setting, so later code has a non-null object even if the load
            // below fails.
            _tableBookingSetting = new TableBookingSetting();
            var selectedRestaurantId = DataHolder.GetInstance.GetSelectedRestauratId(this);
            var restaurantService = new RestaurantService(_httpClient, _appAnalytics,
                selectedRestaurantId, _userId);
            try
            {
                // All three requests start before any await, so they run at the same time and
                // WhenAll waits for the slowest one.
                var tableBookingSettingTask = restaurantService.GetTableBookingSetting();
                var menuSettingsTask = restaurantService.GetMenuSetting();
                var restaurantDetailTask = restaurantService.GetDetail(selectedRestaurantId, _userId, false);

                _progressBar.Visibility = ViewStates.Visible;

                // ConfigureAwait(true) resumes on the UI thread, which the view updates that
                // follow need.
                await Task.WhenAll(tableBookingSettingTask, menuSettingsTask, restaurantDetailTask).ConfigureAwait(true);

                _tableBookingSetting = tableBookingSettingTask.Result;
                _menuSettings = menuSettingsTask.Result;
                _restaurantDetail = restaurantDetailTask.Result;

                // With no preferences, the preference header and its container are hidden.
                if (_tableBookingSetting.GuestPreferences.Count == 0)
                {
                    _morebookingprefsheader = FindViewById<TextView>(Resource.Id.morebookingprefs_header);
                    _morebookingprefscontainer.Visibility = ViewStates.Gone;
                    _morebookingprefsheader.Visibility = ViewStates.Gone;
                }

                // Lays out two preferences per row and steps i by 2; with 5 preferences the rows
                // hold (0,1), (2,3) and (4). The bounds check adds the right-hand box only when it
                // exists.
                for (var i = 0; i < _tableBookingSetting.GuestPreferences.Count; i = i + 2)
                {
                    var tableRow = new TableRow(this);
                    var _tableBookingPreferenceLeft = new CheckBox(this)
                    { Text = string.Join(" ", _tableBookingSetting.GuestPreferences[i].Split('_')).Trim() };
                    _tableBookingPreferenceLeft.SetTextColor(Color.ParseColor("#666666"));
                    // The checkbox Id is its index in GuestPreferences; GetMorePreferences and
                    // ResetBookingControls find the boxes again by that index.
                    _tableBookingPreferenceLeft.Id = i;
                    _tableBookingPreferenceLeft.SetTextSize(Android.Util.ComplexUnitType.Dip, 14);
                    tableRow.AddView(_tableBookingPreferenceLeft);
                    if (i + 1 < _tableBookingSetting.GuestPreferences.Count)
                    {
                        var _tableBookingPreferenceRight = new CheckBox(this)
                        { Text = string.Join(" ", _tableBookingSetting.GuestPreferences[i + 1].Split('_')).Trim() };
                        _tableBookingPreferenceRight.Id = i + 1;
                        _tableBookingPreferenceRight.SetTextColor(Color.ParseColor("#666666"));
                        _tableBookingPreferenceRight.SetTextSize(Android.Util.ComplexUnitType.Dip, 14);
                        tableRow.AddView(_tableBookingPreferenceRight);
                    }
                    _morebookingprefscontainer.AddView(tableRow);
                }
                // Shown here, but DealsSection below may hide it again when qualifying deals
                // exist.
                _quadatraOfferLayout.Visibility = ViewStates.Visible;

                _bookingDetailLayout.Visibility = ViewStates.Visible;
                _bottomFixedLayout.Visibility = ViewStates.Visible;
            }
            catch (Exception ex)
            {
                // On failure the alert is shown and the method goes on; DealsSection handles a
                // null _restaurantDetail.
                GenerateAlert.ShowGenericAlert(this, ex, _internalScreenName, nameof(OnCreate), _appAnalytics);
            }
            finally
            {
                // Hides the spinner on both success and failure.
                _progressBar.Visibility = ViewStates.Gone;
            }

            _pickDate.RequestFocus();
            DealsSection();
            // The date and time fields are made non-focusable but clickable, so a tap raises Click
            // and opens a picker instead of the keyboard.
            _pickDate.Focusable = false;
            _pickDate.FocusableInTouchMode = false;
            _pickDate.Clickable = true;

            _eta.Focusable = false;
            _eta.FocusableInTouchMode = false;
            _eta.Clickable = true;

            if (_isBooked)
            {
                ResetBookingControls();
            }
        }

        /// <summary>
        /// Finds every view the screen uses; the handlers and OnCreate depend on these fields being
        /// set.
        /// </summary>
        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.activity_tablebooking);
            var toolbarView = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.tableBookingtoolbar);
            SetSupportActionBar(toolbarView);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _guests = FindViewById<EditText>(Resource.Id.booking_guests);
            _pickDate = FindViewById<EditText>(Resource.Id.booking_date);
            _eta = FindViewById<EditText>(Resource.Id.booking_eta);
            _reserveTable = FindViewById<Button>(Resource.Id.reservetable);
            _selectedDate = FindViewById<EditText>(Resource.Id.booking_date);
            _morebookingprefscontainer = FindViewById<TableLayout>(Resource.Id.morebookingprefscontainer);
            _comments = FindViewById<EditText>(Resource.Id.reservation_comment);
            _promoCode = FindViewById<EditText>(Resource.Id.promocode);
            _pickDateLayout = FindViewById<TextInputLayout>(Resource.Id.input_layout_pick_date);
            _pickTimeLayout = FindViewById<TextInputLayout>(Resource.Id.input_layout_pick_time);
            _numberOfGuestsLayout = FindViewById<TextInputLayout>(Resource.Id.input_layout_number_of_guests);
            _bookingCommentLayout = FindViewById<TextInputLayout>(Resource.Id.input_layout_reservation_comment);
            _promoCodeLayout = FindViewById<TextInputLayout>(Resource.Id.input_layout_promocode);
            _parentLayout = FindViewById<RelativeLayout>(Resource.Id.booking_parentLayout);
            _dealsTitle = FindViewById<TextView>(Resource.Id.dealsTitle);
            _deals = FindViewById<TextView>(Resource.Id.deals);
            _quadatraOfferLayout = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.quadatraOfferLayout);
            _dealsLayout = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.dealsLayout);
            _bookingDetailLayout = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.bookingDetailLayout);
            _bottomFixedLayout = FindViewById<LinearLayout>(Resource.Id.bottomFixedLayout);
            _applyPromoCode = FindViewById<Button>(Resource.Id.applyPromoCode);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
        }

        protected override void BindUIEventHandler()
        {
            // Each tap resets _date to today and opens the picker on today's date.
            _pickDate.Click += delegate
            {
                _date = DateTime.Today;
                // Android's DatePicker counts months from zero, hence Month - 1.
                var dialog = new DatePickerDialog(this, HandleDateSet, _date.Year, _date.Month - 1, _date.Day)
                {
                    DatePicker = { MinDate = new Date().Time - 1000 }
                };
                dialog.Show();
            };

            _eta.Click += delegate
            {
                // Rounds the picker's starting time up to the next quarter hour: at 10:07, 7 % 15
                // = 7, so 8 minutes are added for 10:15. At exactly 10:15 the remainder is 0,
                // which adds a full 15 minutes for 10:30.
                var limitMinute = 15 - DateTime.Now.Minute % 15;
                var baseTime = DateTime.Now.AddMinutes(limitMinute);
                // The false argument opens the picker in 12-hour mode, but the callback still
                // receives a 0–23 hour.
                var timePickerDialog = new TimePickerDialog(this, TimePickerCallback, baseTime.Hour, baseTime.Minute, false);
                timePickerDialog.Show();
            };

            _reserveTable.Click += ReserveTable;

            // Checks a promo code against the booking as it stands now, so date, time and guest
            // count must be filled first.
            _applyPromoCode.Click += async (o, e) =>
            {
                if (string.IsNullOrWhiteSpace(_promoCode.Text))
                {
                    _promoCodeLayout.Error = "Promocode can not be empty.";
                    return;
                }
                _promoCodeLayout.ErrorEnabled = false;
                // ValidateRequiredFields only checks that fields are present; Convert.ToInt16 in
                // GetTableBookingDetail still throws on a non-numeric guest count, and that
                // exception reaches the general catch below.
                var valid = ValidateRequiredFields();
                if (valid)
                {
                    AndroidBasedMethods.HideSoftKeyBoard(this, _applyPromoCode);
                    ButtonLoadingState(_applyPromoCode, "Applying...");
                    try
                    {
                        var tableBooking = GetTableBookingDetail();

                        var service = new UserServices(_httpClient, _appAnalytics);

                        var checkTableBookingPromocode = await service.CheckTableBookingPromocodeValidity(_userId, DataHolder.GetInstance.GetSelectedRestauratId(this), _promoCode.Text.Trim(), tableBooking).ConfigureAwait(true);

                        ButtonResetState(_applyPromoCode);

                        // The button text reports whether the server applied the code, and the
                        // server's message is shown either way.
                        if (checkTableBookingPromocode.IsApplied)
                        {
                            _applyPromoCode.Text = "Applied";
                        }
                        else
                        {
                            _applyPromoCode.Text = "Apply";
                        }
                        ShowSnackbar(checkTableBookingPromocode.Message);
                    }
                    catch (RequestTimeoutException ex)
                    {
                        _appAnalytics.TrackException(ex, _internalScreenName, nameof(_applyPromoCode), null);
                        ShowSnackbar(Constants.ApiCallTookLongTimeErrorMessage);
                        ButtonResetState(_applyPromoCode);
                    }
                    catch (Exception ex)
                    {
                        _appAnalytics.TrackException(ex, _internalScreenName, nameof(_applyPromoCode), null);
                        ShowSnackbar(Constants.ExceptionGenericMessage);
                        ButtonResetState(_applyPromoCode);
                    }
                }
            };
        }

        private void HandleDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            _date = e.Date;
            // Text is formatted as month/day/year; booking.ETA and the confirmation text build on
            // this string.
            _selectedDate.Text = _date.ToString("MM/dd/yyyy");
        }

        private void TimePickerCallback(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            _hour = e.HourOfDay;
            _minute = e.Minute;
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            // Only the minutes are padded: 9:05 shows "9:05" and 14:05 shows "14:05".
            _eta.Text = $"{_hour}:{_minute.ToString().PadLeft(2, '0')}";
        }

        /// <summary>
        /// Also called again from the retry and "Book Again" dialogs with their own sender and
        /// args. Each call runs all validation again from the current field values.
        /// </summary>
        private void ReserveTable(object sender, EventArgs e)
        {
            _appAnalytics.TrackClickEvent("BookTable", null, null);
            _promoCodeLayout.ErrorEnabled = false;

            var valid = ValidateRequiredFields();

            // Stops when a required field is empty; the error labels have already been set by
            // ValidateRequiredFields.
            if (!valid)
            {
                return;
            }
            // Builds the booking moment; if the date is today and the time picked is 9:30, the
            // result is today at 09:30.
            var date = _date.AddHours(_hour);
            date = date.AddMinutes(_minute);
            var totalComments = _comments.Text.Length;

            // Accepts 1 to 100 only; any text that does not parse, including something like "5a",
            // gets the same range message.
            if (!int.TryParse(_guests.Text, out _totalGuests) || _totalGuests > 100 || _totalGuests <= 0)
            {
                _numberOfGuestsLayout.Error = "Number of guests should be in the acceptable range of 1 to 100.";
                return;
            }
            _numberOfGuestsLayout.ErrorEnabled = false;

            if (totalComments > 100)
            {
                _bookingCommentLayout.Error = "Comments need to be precise. You have crossed the limit of 100 characters.";
                return;
            }
            _bookingCommentLayout.ErrorEnabled = false;

            // Allows one minute of slack, so a time picked a few seconds ago is still accepted.
            if (date <= DateTime.Now.AddMinutes(-1))
            {
                ShowSnackbar("Booking timing should not be in the past.");
                return;
            }
            // Must run before GetTableBookingDetail, which copies _morePreferences into the
            // booking's MetaData.
            _morePreferences = GetMorePreferences();

            var isUserAuthenticated = DataHolder.GetInstance.Auhthenticated(this);
            var isMobileVerified = DataHolder.GetInstance.IsMobileVerified(this);
            var isMobileAutoVerified = DataHolder.GetInstance.IsMobileAutoVerified(this);

            const string userAction = "User_Action";

            // The booking goes ahead only for a signed-in user whose mobile is verified and not
            // auto-verified; every other mix falls to one of the two dialogs in the else branch.
            if (isUserAuthenticated && isMobileVerified && !isMobileAutoVerified)
            {
                var booking = GetTableBookingDetail();

                // Builds the time shown in the confirmation. Up to hour 12, booking.ETA (date plus
                // the picker text) is reused, because the 24-hour text already matches 12-hour
                // form there. Later hours are rebuilt, so 14:05 becomes "2:05 PM" with the date in
                // front.
                var time = string.Empty;

                if (date.Hour <= 11)
                {
                    time = booking.ETA + " AM";
                }
                else if (date.Hour == 12)
                {
                    time = booking.ETA + " PM";
                }
                else
                {
                    time = $"{date.Hour - 12}:{date.Minute.ToString().PadLeft(2, '0')} PM";
                    time = _selectedDate.Text + " " + time;
                }

                var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                builder.SetTitle("Confirmation!");
                // Adds the promo code, in upper case, only when one was entered.
                builder.SetMessage($"Your are booking table at \"{DataHolder.GetInstance.SelectedRestaurantName}\" for \"{booking.TotalGuest} people\" on \"{time}\" {(string.IsNullOrWhiteSpace(booking.PromoCode) ? string.Empty : " with promo code \"" + booking.PromoCode.ToUpper() + "\"")}.");
                builder.SetCancelable(false);
                // The booking request is sent only when the user confirms.
                builder.SetPositiveButton("Yes", async (sender, e) =>
                {
                    ButtonLoadingState(_reserveTable, "Processing...");
                    try
                    {
                        var service = new UserServices(_httpClient, _appAnalytics);
                        // Sends _requestId with the booking; the same id is sent again when the
                        // timeout dialog retries.
                        var response = await service.BookATable(_userId, DataHolder.GetInstance.GetSelectedRestauratId(this), booking, _requestId).ConfigureAwait(true);
                        // On success the form is cleared and the confirmation dialog is shown.
                        BindUI(response);
                    }
                    catch (ServerException ex)
                    {
                        // A duplicate-request error opens a choice to leave or book again; other
                        // server errors get the generic alert.
                        if(ex.ErrorCode == (int)ErrorCode.DuplicateRequest)
                        {
                            DuplicateRequestErrorMessage(ex);
                        }
                        else
                        {
                            GenerateAlert.ShowGenericAlert(this, ex, Title, nameof(ReserveTable), _appAnalytics, false);
                        }
                    }
                    catch (RequestTimeoutException ex)
                    {
                        RetryMessage(ex);
                    }
                    catch (Exception ex)
                    {
                        GenerateAlert.ShowGenericAlert(this, ex, Title, nameof(ReserveTable), _appAnalytics, false);
                    }
                    finally
                    {
                        // The finally block restores the button whatever the outcome.
                        ButtonResetState(_reserveTable);
                    }
                });

                builder.SetNegativeButton("No", (sender, e) =>
                {
                    _appAnalytics.TrackClickEvent("Confirmation_NO", _internalScreenName, null);
                });

                builder.Show();
            }
            else
            {
                _appAnalytics.TrackClickEvent("BookTable_WithOut_Login", null, null);
                var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                // Not signed in, or mobile not verified, leads to sign-in; otherwise the number
                // was auto-verified and leads to phone verification.
                if (!isUserAuthenticated || !isMobileVerified)
                {
                    builder.SetTitle("Sign In!");
                    builder.SetMessage("QuadaTra will need your identity in order to book your table. Kindly sign in.");
                    builder.SetCancelable(false);
                    builder.SetPositiveButton("Continue", (sender, e) =>
                    {
                        // Restores the button before leaving the screen.
                        _reserveTable.Enabled = true;
                        _reserveTable.Text = "Book a table";
                        var intent = new Intent(this, typeof(SignUpInOptionActivity));
                        intent.PutExtra("fromUserAction", userAction);
                        StartActivity(intent);
                    });
                }
                else if (isMobileAutoVerified)
                {
                    _appAnalytics.TrackClickEvent("BookTable_With_Mobile_AutoApproved", null, null);
                    builder.SetTitle(Resource.String.verifyphone_heading);
                    builder.SetMessage(Resource.String.verifyphone_description);
                    builder.SetCancelable(false);
                    builder.SetPositiveButton("Continue", (sender, e) =>
                    {
                        _reserveTable.Enabled = true;
                        _reserveTable.Text = "Book a table";
                        var intent = new Intent(this, typeof(VerifyPhoneActivity));
                        // Passes the stored mobile number so the verification screen knows which
                        // number to check.
                        intent.PutExtra("mobileNumber", DataHolder.GetInstance.GetMobileNumber(this));
                        intent.PutExtra("fromLogin", userAction);
                        StartActivity(intent);
                    });
                }
                builder.Show();
            }
        }

        private void ShowSnackbar(string message)
        {
            // The empty Dismiss action still gives the user a button that closes the snackbar.
            var snackBar = Google.Android.Material.Snackbar.Snackbar.Make(_parentLayout, message, Google.Android.Material.Snackbar.Snackbar.LengthLong)
                .SetAction("Dismiss", (v) => { });
            // Overrides LengthLong so the message stays for 10 seconds.
            snackBar.SetDuration(10000);
            snackBar.Show();
        }

        /// <summary>
        /// "No, Thanks!" closes the screen. "Yes, Book Again!" makes a fresh _requestId before
        /// running ReserveTable again, so the new attempt does not carry the old id.
        /// </summary>
        private void DuplicateRequestErrorMessage(ServerException ex)
        {
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            builder.SetTitle("Alert!");
            builder.SetMessage(ex.Message);
            builder.SetPositiveButton("No, Thanks!", (sender, e) =>
            {
                Finish();
            });
            builder.SetNeutralButton("Yes, Book Again!", (o, s) =>
            {
                _requestId = Guid.NewGuid();
                ReserveTable(o, s);
            });
            var dialog = builder.Create();
            dialog.SetCanceledOnTouchOutside(false);
            // Skips showing when the activity is closing, since a dialog cannot be attached then.
            if (!IsFinishing)
            {
                dialog.Show();
            }
        }

        /// <summary>
        /// "Try Again!" runs ReserveTable again with the same _requestId. "No, Thanks" only closes
        /// the dialog.
        /// </summary>
        private void RetryMessage(RequestTimeoutException ex)
        {
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            builder.SetTitle("Alert!");
            builder.SetMessage(ex.Message);
            builder.SetPositiveButton("Try Again!", (o, s) =>
            {
                ReserveTable(o, s);
            });
            builder.SetNegativeButton("No, Thanks", (o, s) =>
            {

            });
            var dialog = builder.Create();
            dialog.SetCanceledOnTouchOutside(false);
            if (!IsFinishing)
            {
                dialog.Show();
            }
        }

        /// <summary>
        /// Builds the booking from the live field values. ETA joins the date and time text, for
        /// example "MM/dd/yyyy 14:05"; MetaData is whatever _morePreferences held last.
        /// </summary>
        private TableBooking GetTableBookingDetail()
        {

            return new TableBooking()
            {
                ETA = _selectedDate.Text + " " + _eta.Text,
                TotalGuest = Convert.ToInt16(_guests.Text),
                UserName = _userFirstName,
                RestaurantName = DataHolder.GetInstance.SelectedRestaurantName,
                RestaurantContactNumber = DataHolder.GetInstance.SelectedRestaurantPhone,
                MobileNumber = DataHolder.GetInstance.GetMobileNumber(this),
                MetaData = _morePreferences,
                Comment = _comments.Text.Trim(),
                PromoCode = _promoCode.Text,
            };

        }

        /// <summary>
        /// Checks all three fields without stopping early, so every missing field shows its error
        /// at once; fields that are present have old errors cleared.
        /// </summary>
        private bool ValidateRequiredFields()
        {
            var valid = true;
            if (string.IsNullOrWhiteSpace(_selectedDate.Text))
            {
                _pickDateLayout.Error = "Date is missing.";
                valid = false;
            }
            else
            {
                _pickDateLayout.ErrorEnabled = false;
            }

            if (string.IsNullOrWhiteSpace(_eta.Text))
            {
                _pickTimeLayout.Error = "Time is missing.";
                valid = false;
            }
            else
            {
                _pickTimeLayout.ErrorEnabled = false;
            }

            if (string.IsNullOrWhiteSpace(_guests.Text))
            {
                _numberOfGuestsLayout.Error = "Guest count is missing.";
                valid = false;
            }
            else
            {
                _numberOfGuestsLayout.ErrorEnabled = false;
            }
            return valid;
        }

        /// <summary>
        /// Reads back the checkbox with Id i for each preference index and turns spaces back into
        /// underscores. With no loaded setting, the list is empty.
        /// </summary>
        private List<string> GetMorePreferences()
        {
            var morePreferences = new List<string>();
            if (_tableBookingSetting != null)
            {
                var _preferences = _tableBookingSetting.GuestPreferences;

                for (var i = 0; i < _preferences.Count; i++)
                {
                    var _preference = FindViewById<CheckBox>(i);
                    if (_preference.Checked)
                    {
                        morePreferences.Add(string.Join("_", _preference.Text.Split(' ')));
                    }
                }
            }

            return morePreferences;
        }

        /// <summary>
        /// Marks the screen as booked and clears the form before showing the result.
        /// </summary>
        private void BindUI(BookingResult result)
        {
            _isBooked = true;
            ResetBookingControls();
            Intent intent = null;
            // A menu shortcut is passed to the dialog only when menu settings loaded and their
            // status is enabled; otherwise the intent stays null.
            if (_menuSettings != null && _menuSettings.Status == (int)PartnerSettings.Status.Enable)
            {
                intent = new Intent(this, typeof(MenuQuickScanViewActivity));
                intent.PutExtra(Constants.selectedRestaurantIdIntentKey, DataHolder.GetInstance.GetSelectedRestauratId(this));
            }

            var transaction = SupportFragmentManager.BeginTransaction();
            // The dialog cannot be cancelled, so the user must use its own buttons.
            var tableBookingRequestConfirmationDialog = new TableBookingRequestConfirmationDialog(this, result.Message.Title, result.Message.Message, result.Message.Note, intent) { Cancelable = false };
            if (!IsFinishing)
                tableBookingRequestConfirmationDialog.Show(transaction, "Table Booking Confirmation");
        }

        /// <summary>
        /// Shows either the deals card or the offer card, never both. With no detail, no deals, or
        /// no deal whose Attribute is 1 or 3, the offer card is shown.
        /// </summary>
        private void DealsSection()
        {
            bool showLayout = false;
            if (_restaurantDetail != null && _restaurantDetail.Deals != null)
            {
                if (_restaurantDetail.Deals.Any(x => x.Attribute == 1 || x.Attribute == 3))
                {
                    showLayout = true;
                    // Matching deals are joined with two line breaks between them and rendered as
                    // HTML.
                    _deals.TextFormatted = AndroidBasedMethods.FromHtml(string.Join("<br/><br/>", _restaurantDetail.Deals.Where(x => x.Attribute == 1 || x.Attribute == 3).Select(x => x.HtmlFormattedText)));
                }
            }
            _dealsLayout.Visibility = showLayout ? ViewStates.Visible : ViewStates.Gone;
            _dealsTitle.Visibility = showLayout ? ViewStates.Visible : ViewStates.Gone;
            _deals.Visibility = showLayout ? ViewStates.Visible : ViewStates.Gone;
            _quadatraOfferLayout.Visibility = showLayout ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Clears every input and unchecks each preference box, found by its index Id. The reserve
        /// button is re-enabled with its default text.
        /// </summary>
        private void ResetBookingControls()
        {
            _pickDate.Text = "";
            _eta.Text = "";
            _reserveTable.Enabled = true;
            _reserveTable.Text = "Book a table";
            _selectedDate.Text = "";
            _guests.Text = "";
            _comments.Text = string.Empty;
            var _preferences = _tableBookingSetting.GuestPreferences;

            if (_preferences.Count != 0)
                for (var i = 0; i < _preferences.Count; i++)
                {
                    var _preference = FindViewById<CheckBox>(i);
                    _preference.Checked = false;
                }
            _comments.Hint = "Comments";
        }
    }
}
