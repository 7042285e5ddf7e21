/*
 * Waits for the user to enter an SMS verification code for their mobile number, counting down on a
 * one-second System.Timers.Timer. OnCreate reads the mobile number and login origin from the
 * Intent and starts a 45-second countdown. The Elapsed handler updates the countdown text, enables
 * the resend button near the end and rotates through tips, and when the count reaches 1 it offers
 * auto-approval. VerifyCode stops the timer while the code is checked through UserServices and
 * restarts it on every failure path. Both success and auto-approval go through
 * SetupPreferenceandStartHomeActivity, which saves the verified state and closes the screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelteRel.Utility;
using Google.Android.Material.TextField;
using IxvoMex.Model;
using IxvoMex.Service;
using System;
using System.Collections.Generic;
using IxvoMex.Utility;

namespace WelteRel.Activities
{
    #region Attribute

    [Activity(Theme = "@style/CustomActionBarTheme", Label = "Mobile Number Verification",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]

    #endregion

    public class VerificationCodeActivity : BaseActivity
    {
        #region Private members

        private EditText _verificationCode;
        private TextInputLayout _verficationCodeLayout;
        private Button _btnVerifyNow;
        /// <summary>
        /// Set from the "fromLogin" extra; when it is null or empty, finishing this screen also
        /// starts RestaurantActivity.
        /// </summary>
        private string _fromLogin;
        private string _mobileNumber;
        /// <summary>
        /// Index of the next tip to show. GetSomeTimePass wraps it, so it can keep growing.
        /// </summary>
        private int _timePassTextpos;

        private System.Timers.Timer _timer;
        /// <summary>
        /// Seconds left on the countdown, shared by OnCreate, the resend handler and the Elapsed
        /// handler. It is read on the timer thread and decremented on the UI thread.
        /// </summary>
        private int _countStarter;
        /// <summary>
        /// Count of successful resends. Once it is above zero, the resend button is re-enabled at
        /// 10 seconds only if a code has been typed.
        /// </summary>
        private int _numberofTimesResendRequest;

        private TextView _timerView;
        private Button _btnResendCode;
        private TextView _someTimePass;
        private TextView _someTimePassTitle;
        #endregion

        #region Public Methods

        protected override void OnCreate(Bundle bundle)
        {
            // The timer is created before base.OnCreate so that it exists for any code touching
            // _timer, including the Elapsed subscription in BindUIEventHandler. Its 1000 ms
            // interval makes each count one second.
            _timer = new System.Timers.Timer(1000);
            base.OnCreate(bundle);

            _fromLogin = Intent.GetStringExtra("fromLogin");
            _mobileNumber = Intent.GetStringExtra("mobileNumber");
            // Resend stays disabled until the countdown reaches 10.
            _btnResendCode.Enabled = false;

            _timePassTextpos = 0;
            _countStarter = 45;
            _timer.Start();
        }

        #region Event Handler

        protected async System.Threading.Tasks.Task VerifyCode(object sender, EventArgs e)
        {
            // Cast so the button's loading state can be set; this handler must only be attached to
            // a Button.
            var btn = (Button)sender;

            // The countdown is paused during verification so the auto-approve dialog cannot appear
            // mid-check. Each early return and failure below restarts it.
            if (_timer != null)
            {
                _timer.Stop();
            }

            // Whitespace-only input counts as missing and shows an inline error on the layout.
            if (string.IsNullOrWhiteSpace(_verificationCode.Text))
            {
                _verficationCodeLayout.Error = "Verification code is missing.";
                if (_timer != null)
                {
                    _timer.Start();
                }
                return;
            }
            else
            {
                _verficationCodeLayout.ErrorEnabled = false;
            }

            var loggedInUser = new User();

            int id = DataHolder.GetInstance.GetId(this);
            // -1 is treated as no stored user id: the timer is restarted and a generic alert is
            // shown without calling the service.
            if (id == -1)
            {
                if (_timer != null)
                {
                    _timer.Start();
                }
                GenerateAlert.ShowGenericAlert(this, new ApplicationException("user id is null"), Title, nameof(VerifyCode), _appAnalytics);
                return;
            }

            try
            {
                // int.Parse throws on non-numeric or out-of-range text. That lands in the catch
                // below, which restarts the timer and shows a generic alert.
                loggedInUser.MobileVerficationCode = int.Parse(_verificationCode.Text);
                loggedInUser.Id = id;

                var userService = new UserServices(_httpClient, _appAnalytics);

                //Show progressDialog
                ButtonLoadingState(btn, "Verifying...");

                // On success the timer stays stopped, since the screen is about to finish.
                if (await userService.VerifyMobileUpdateCode(loggedInUser).ConfigureAwait(true))
                {
                    SetupPreferenceandStartHomeActivity();
                }
                else
                {
                    _appAnalytics.TrackEvent("WrongVerificationCode");

                    if (_timer != null)
                    {
                        _timer.Start();
                    }
                    // Error while verifying mobile number.
                    GenerateAlert.ShowMessage(this, "The code you entered is not correct. Please try again.", "Alert!", shouldFinish: false);
                }
            }
            catch (Exception ex)
            {
                if (_timer != null)
                {
                    _timer.Start();
                }
                GenerateAlert.ShowGenericAlert(this, ex, Title, nameof(VerifyCode), _appAnalytics);
            }
            finally
            {
                //Hide progressDialog
                ButtonResetState(btn);
            }
        }
        #endregion

        /// <summary>
        /// The toolbar's home button is routed to OnBackPressed, so it shows the same confirmation
        /// dialog.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item?.ItemId == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Instead of leaving at once, asks whether the user wants to change their number, and the
        /// dialog cannot be dismissed by tapping outside it. The positive button is labelled "No"
        /// and only logs and closes the dialog. The negative "Yes" button logs and calls
        /// base.OnBackPressed to leave. The dialog is skipped when the activity is already
        /// finishing.
        /// </summary>
        public override void OnBackPressed()
        {
            _appAnalytics.TrackEvent("VerificationCode_Back");

            AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            alert.SetTitle("Please wait!");

            alert.SetMessage("Do you want to change your mobile number ( +91" + _mobileNumber + " )? If not, please wait, SMS delivery sometime get delayed because of network issues.");

            alert.SetCancelable(false);
            alert.SetPositiveButton("No", (senderalert, args) =>
            {
                _appAnalytics.TrackClickEvent("VerificationCode_Back_Confirmation_No", _internalScreenName);
            });

            alert.SetNegativeButton("Yes", (senderAlert, args) =>
            {
                _appAnalytics.TrackClickEvent("VerificationCode_Back_Confirmation_Yes", _internalScreenName);

                base.OnBackPressed();
            });

            if (!IsFinishing)
            {
                alert.Show();
            }
        }

        #endregion

        #region Protected Methods

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.VerificationCodeLayout);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _verificationCode = FindViewById<EditText>(Resource.Id.verificationCode);
            _timerView = FindViewById<TextView>(Resource.Id.timer);
            _btnResendCode = FindViewById<Button>(Resource.Id.btnResendCode);
            _someTimePass = FindViewById<TextView>(Resource.Id.SomeTimePass);
            _someTimePassTitle = FindViewById<TextView>(Resource.Id.SomeTimePassTitle);
            _verficationCodeLayout = FindViewById<TextInputLayout>(Resource.Id.verificationCodeLayout);
            _btnVerifyNow = FindViewById<Button>(Resource.Id.btnVerifyNow);
        }

        protected override void BindUIEventHandler()
        {
            _btnVerifyNow.Click += async (sender, e) =>
            {
                await VerifyCode(sender, e).ConfigureAwait(false);
            };

            // The button is disabled first, so repeated taps cannot send several requests while
            // one is pending. A successful send restarts the countdown at 30 and counts the
            // resend; a failed send re-enables the button so the user can retry.
            _btnResendCode.Click += async (sender, e) =>
            {
                _btnResendCode.Enabled = false;
                _appAnalytics.TrackClickEvent("ResendSMSCode", Title);

                // if error while sending sms, enable the resend button level.
                if (await SendVerificationCodeAgain().ConfigureAwait(true))
                {
                    _countStarter = 30;
                    _timer.Start();
                    _numberofTimesResendRequest++;
                }
                else
                {
                    _btnResendCode.Enabled = true;
                }
            };

            // Runs on a thread-pool thread each second, so every view change is posted through
            // RunOnUiThread.
            _timer.Elapsed += (object o, System.Timers.ElapsedEventArgs e) =>
            {
                // At 1 the timer stops and a non-cancelable dialog reports the number as
                // auto-approved; its Ok button saves the preferences with isAutoApproved true. The
                // return skips the usual tick update, so the count stays at 1.
                if (_countStarter == 1)
                {
                    _timer.Stop();

                    RunOnUiThread(() =>
                    {
                        _timerView.Text = string.Empty;
                        var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                        alert.SetTitle("Mobile Number Auto Verified");
                        alert.SetMessage("We weren't able to reach your mobile number. We hate that you are waiting, so we auto approved your number.");
                        alert.SetPositiveButton("Ok", (obj, ev) =>
                        {
                            _appAnalytics.TrackEvent("MobileNumberSelfApproved");
                            SetupPreferenceandStartHomeActivity(true);
                        });

                        alert.SetCancelable(false);

                        if (!IsFinishing)
                        {
                            alert.Show();
                        }
                    });

                    return;
                }

                RunOnUiThread(() =>
                {
                    _timerView.Text = string.Format($"{_countStarter} sec..");

                    // At 10 seconds the resend button is enabled and the tips are hidden. On the
                    // first countdown this always happens; after a resend, only when a code has
                    // already been typed.
                    if (_countStarter == 10)
                    {
                        if (_numberofTimesResendRequest == 0 || !string.IsNullOrWhiteSpace(_verificationCode.Text))
                        {
                            _btnResendCode.Enabled = true;
                            _btnResendCode.Text = string.Format("Resend Verification Code");

                            _someTimePass.Visibility = ViewStates.Invisible;
                            _someTimePassTitle.Visibility = ViewStates.Invisible;
                        }
                    }

                    // A tip appears whenever the count minus 4 is a positive multiple of 8. On the
                    // first 45-second run that is at 44, 36, 28, 20 and 12; after a resend
                    // starting at 30, it is at 28, 20 and 12.
                    var x = _countStarter - 4;
                    if (x > 0 && x % 8 == 0)
                    {
                        _someTimePass.TextFormatted = AndroidBasedMethods.FromHtml(GetSomeTimePass(_timePassTextpos));

                        // Tip text that renders empty hides only the title and leaves the tip
                        // view's visibility as it was.
                        if (!string.IsNullOrWhiteSpace(_someTimePass.Text))
                        {
                            _someTimePass.Visibility = ViewStates.Visible;
                            _someTimePassTitle.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            _someTimePassTitle.Visibility = ViewStates.Invisible;
                        }

                        _timePassTextpos++;
                    }

                    // The decrement happens inside the posted UI action, so the next tick sees the
                    // new value only after that action has run.
                    _countStarter--;
                });
            };
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Picks a tip by wrapping pos over the 11 entries and prefixing a letter counted from 'a'
        /// (97). For example, pos 12 wraps to 1 and returns "b) " followed by the second tip. The
        /// strings contain HTML tags, which the caller renders through
        /// AndroidBasedMethods.FromHtml.
        /// </summary>
        private string GetSomeTimePass(int pos)
        {
            List<String> lstTimePass = new List<string>()
            {
                "<b>QuadaTra</b> allows you to <b>book tables</b>, check <b>digital menu</b> of restaurants with suggestions & item pics.",
                "On <b>QuadaTra</b>, you can <b>search</b> & <b>sort</b> menu items easily.",
                "A <b>Kitchen Order Ticket</b> (KOT) is the details of your order that goes to the kitchen.",
                "<b>QuadaTra</b> sends <b>KOT directly to the kitchen</b> once you place an order.",
                "<b>Item wise ratings</b> on <b>QuadaTra</b> helps you know how other users have rated an item.",
                "<b>Paper menus</b> are touched by numerous <b>infected hands</b>.",
                "Onion is Latin for <i>large pearl</i>.",
                "<b>Carrots</b> have <b>zero fat</b> content.",
                "Biting a wooden spoon whilst chopping an onion will stop your eyes from watering.",
                "There are more than <b>600 pasta shapes</b> produced worldwide.",
                "<b>Casu Marzu</b> is a <b>cheese</b> found in Sardinia that is purposely <b>infested with maggots</b>.",
            };

            pos = pos % lstTimePass.Count;
            char c = (char)(97 + pos);
            return string.Format($"{c}) {lstTimePass[pos]}");
        }

        /// <summary>
        /// Asks the service to resend the code to the stored mobile number for _userId. Exceptions
        /// are reported to analytics and turned into false, so the caller only has to check the
        /// result.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> SendVerificationCodeAgain()
        {
            var loggedInUser = new User();

            loggedInUser.MobileNumber = _mobileNumber;
            loggedInUser.Id = _userId;

            var userService = new UserServices(_httpClient, _appAnalytics);

            try
            {
                return await userService.SendMobileVerificationCode(loggedInUser).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _appAnalytics.TrackException(ex, Title, nameof(SendVerificationCodeAgain));
                return false;
            }
        }

        /// <summary>
        /// Marks the number as verified, records whether it was auto-approved and stores the
        /// number, applying the edits before leaving.
        /// </summary>
        private void SetupPreferenceandStartHomeActivity(bool isAutoApproved = false)
        {
            var editor = _preferenceManager.Edit();
            editor.PutBoolean(Constants.IS_MOBILE_VERIFIED_PREF_KEY, true);
            editor.PutBoolean(Constants.IS_MOBILE_NUMBER_AUTO_APPROVED_PREF_KEY, isAutoApproved);
            editor.PutString(Constants.USER_MOBILE_NUMBER_PREF_KEY, _mobileNumber);
            editor.Apply();

            // With _fromLogin empty, RestaurantActivity is started with ClearTop. In either case
            // this activity then finishes, which hands control back to whatever screen is
            // underneath.
            if (string.IsNullOrEmpty(_fromLogin))
            {
                // redirect to home activity only when, no login is involved, simply return in case of login flow.
                var homeActivityIntent = new Intent(this, typeof(RestaurantActivity));
                homeActivityIntent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(homeActivityIntent);
            }

            Finish();
        }
        #endregion
    }
}
