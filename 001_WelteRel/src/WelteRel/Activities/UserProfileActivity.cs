/*
 * Shows and edits the signed-in user's profile. BindUILayout stores the views; OnCreate then fills
 * the day and month spinners, loads the profile from UserServices.MyProfile into the form, shows
 * the change-password controls only for users without either social sign-in flag, and wires the
 * save button. Save reads the form back, requires a first name, sends it through UpdateMyProfile
 * and, on success, copies the names and email into DataHolder. Spinner positions serve as the
 * stored date numbers in both directions, so the list layout built in OnCreate ties the two sides
 * together.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using WelteRel.Utility;
using IxvoMex.Model;
using IxvoMex.Service;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelteRel.Activities
{
    [Activity(Theme = "@style/CustomActionBarTheme", Label = "My Profile", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class UserProfileActivity : BaseActivity
    {
        /// <summary>
        /// Placeholder entries sit at position 0 of the day and month lists, so each real day or
        /// month sits at the position equal to its number.
        /// </summary>
        private const string daySpinnerDefault = "--Day--";
        private const string monthSpinnerDefault = "--Month--";
        /// <summary>
        /// Twelve month labels; with the placeholder ahead of them, Jan is at position 1 and Dec at
        /// 12.
        /// </summary>
        private readonly string[] monthList = new[]
        {
            "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec",
        };

        private EditText _email;
        private Button _changePassword;
        private CheckBox _smsSetting;
        private EditText _fName;
        private EditText _lName;
        private TextView _mobileNumber;
        private Button _btnSave;
        private TextView _passwordTitle;
        private TextView _passwordText;
        private Spinner _dobDay;
        private Spinner _dobMonth;
        private Spinner _annivDay;
        private Spinner _annivMonth;
        private LinearLayout _container;
        private ProgressBar _progressBar;

        /// <summary>
        /// Declared async void because it overrides OnCreate. Exceptions from the profile load are
        /// caught inside, and the save handler is attached after the try, so it is wired even when
        /// loading fails. The view fields are used right after base.OnCreate, so they must already
        /// be bound when it returns.
        /// </summary>
        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // populate the dropdown
            var dayOfMonth = new List<string>() { daySpinnerDefault };
            // Builds "--Day--" followed by "1" to "31", 32 entries in all, so position n shows day
            // n.
            for (var i = 1; i <= 31; i++) dayOfMonth.Add(i.ToString());
            var monthOfYear = new List<string>() { monthSpinnerDefault };
            monthOfYear.AddRange(monthList);

            // set to spinner
            _dobDay.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, dayOfMonth);
            // The same list instance backs both day spinners, and the same month list backs both
            // month spinners.
            _annivDay.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, dayOfMonth);
            _dobMonth.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, monthOfYear);
            _annivMonth.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, monthOfYear);

            var userService = new UserServices(_httpClient, _appAnalytics);

            try
            {
                _progressBar.Visibility = ViewStates.Visible;
                // ConfigureAwait(true) keeps the continuation on the UI thread, which the view
                // updates below require.
                var user = await userService.MyProfile(_userId).ConfigureAwait(true);
                _smsSetting.Checked = user.SendSMS;
                // Dates arrive as a two-element array of day then month and are used directly as
                // spinner positions; for example, {15, 3} selects "15" and "Mar". An array that is
                // null or not exactly two long leaves the spinners on their placeholders.
                if (user.BirthDay != null && user.BirthDay.Length == 2)
                {
                    _dobDay.SetSelection(user.BirthDay[0]);
                    _dobMonth.SetSelection(user.BirthDay[1]);
                }
                if (user.Anniversary != null && user.Anniversary.Length == 2)
                {
                    _annivDay.SetSelection(user.Anniversary[0]);
                    _annivMonth.SetSelection(user.Anniversary[1]);
                }
                _email.Text = user.EmailId;
                // A null or empty number shows a fallback text instead of the prefix on its own.
                if (!string.IsNullOrEmpty(user.MobileNumber))
                {
                    _mobileNumber.Text = "+91" + user.MobileNumber;
                }
                else
                {
                    _mobileNumber.Text = "Not available";
                }

                _fName.Text = user.FName;
                _lName.Text = user.LName;
                // Either flag hides all three password controls. Otherwise they are shown and the
                // click handler is attached, so ChangePassword is reachable only for other
                // accounts, and the handler is added once per OnCreate.
                if (user.IsFacebookAuth || user.IsGooglePlusAuth)
                {
                    //in case of facebook connect, hide change password
                    _passwordTitle.Visibility = ViewStates.Gone;
                    _passwordText.Visibility = ViewStates.Gone;
                    _changePassword.Visibility = ViewStates.Gone;
                }
                else
                {
                    _passwordTitle.Visibility = ViewStates.Visible;
                    _passwordText.Visibility = ViewStates.Visible;
                    _changePassword.Visibility = ViewStates.Visible;
                    _changePassword.Click += ChangePassword;
                }

                // The form container is made visible only after every field is filled; if the load
                // throws, this line is skipped.
                _container.Visibility = ViewStates.Visible;
            }
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(this, ex, Title, nameof(OnCreate), _appAnalytics);
            }
            finally
            {
                // The progress spinner is hidden whether the load succeeded or failed.
                _progressBar.Visibility = ViewStates.Gone;
            }

            _btnSave.Click += async (sender, e) =>
            {
                _appAnalytics.TrackClickEvent("Save", Title);
                await Save(sender, e).ConfigureAwait(false);
            };
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.UserProfileLayout);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _email = FindViewById<EditText>(Resource.Id.email);
            _changePassword = FindViewById<Button>(Resource.Id.changePassword);
            _smsSetting = FindViewById<CheckBox>(Resource.Id.smsSetting);
            _mobileNumber = FindViewById<TextView>(Resource.Id.mobileNumber);
            _btnSave = FindViewById<Button>(Resource.Id.btnSave);
            _fName = FindViewById<EditText>(Resource.Id.fName);
            _lName = FindViewById<EditText>(Resource.Id.lName);
            _passwordTitle = FindViewById<TextView>(Resource.Id.passwordTitle);
            _passwordText = FindViewById<TextView>(Resource.Id.passwordText);
            _dobDay = FindViewById<Spinner>(Resource.Id.dobDay);
            _dobMonth = FindViewById<Spinner>(Resource.Id.dobMonth);
            _annivDay = FindViewById<Spinner>(Resource.Id.annivDay);
            _annivMonth = FindViewById<Spinner>(Resource.Id.annivMonth);
            _container = FindViewById<LinearLayout>(Resource.Id.container);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.progress_circular);
        }

        /// <summary>
        /// Empty because the save and change-password handlers are attached in OnCreate instead.
        /// </summary>
        protected override void BindUIEventHandler()
        {
        }

        private void ChangePassword(object sender, EventArgs e)
        {
            _appAnalytics.TrackClickEvent("ChangePassword", Title);

            StartActivity(typeof(ChangePasswordActivity));
        }

        /// <summary>
        /// Builds a User from the form, validates it and calls UpdateMyProfile while the button
        /// shows its loading state. The sender is cast to Button, so the call must come from the
        /// save button.
        /// </summary>
        private async Task Save(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            try
            {
                var dobDay = _dobDay.SelectedItemPosition;
                var dobMonth = _dobMonth.SelectedItemPosition;
                var annivDay = _annivDay.SelectedItemPosition;
                var annivMonth = _annivMonth.SelectedItemPosition;
                int[] birthDayAnaniversary = null;
                int[] anavirsaryDate = null;
                // A date is sent only when both day and month are off their placeholder (position
                // above 0); otherwise it stays null. For example, day 15 with month 0 sends no
                // birthday, while 15 with 3 sends {15, 3}, the same shape OnCreate reads back.
                if (dobDay > 0 && dobMonth > 0) birthDayAnaniversary = new[] { dobDay, dobMonth };
                if (annivDay > 0 && annivMonth > 0) anavirsaryDate = new[] { annivDay, annivMonth };

                // In-app and email notifications are always sent as true, and only the SMS flag
                // comes from the form. The email is trimmed and lower-cased before sending.
                var loggedInUser = new User
                {
                    FName = _fName.Text.Trim(),
                    LName = _lName.Text.Trim(),
                    SendSMS = _smsSetting.Checked,
                    SendInAppNotification = true,
                    SendEmail = true,
                    EmailId = _email.Text.Trim().ToLower(),
                    BirthDay = birthDayAnaniversary,
                    Anniversary = anavirsaryDate
                };

                int id = DataHolder.GetInstance.GetId(this);

                // The check runs after trimming, so a first name of only spaces is rejected. It
                // returns before the loading state starts, and the finally still calls
                // ButtonResetState.
                if (string.IsNullOrEmpty(loggedInUser.FName))
                {
                    GenerateAlert.ShowMessage(this, "First Name is required!", "Alert!", shouldFinish: false);
                    return;
                }

                //Show progressbar
                ButtonLoadingState(btn, "Processing...");

                var userService = new UserServices(_httpClient, _appAnalytics);
                if (await userService.UpdateMyProfile(loggedInUser, id).ConfigureAwait(true))
                {
                    GenerateAlert.ShowMessage(this, "Your profile updated successfully", "Alert!", false);
                    // The stored name and email are updated only on success, keeping the local
                    // copy in step with the server.
                    UpdateSharedPreference(loggedInUser);
                }
                else
                {
                    // nothing updated or there is an error
                    GenerateAlert.ShowMessage(this, "We encountered error while updating your profile. Please try again.", "Alert!", false);
                }
            }
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(this, ex, Title, nameof(Save), _appAnalytics);
            }
            finally
            {
                //Hide progressbar
                ButtonResetState(btn);
            }
        }

        /// <summary>
        /// Copies the first name, last name and email into DataHolder; birthday, anniversary and
        /// the SMS setting are not stored here.
        /// </summary>
        private void UpdateSharedPreference(User user)
        {
            DataHolder.GetInstance.UpdateProfile(this, user.FName, user.LName, user.EmailId);
        }
    }
}
