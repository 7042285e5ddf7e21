/*
 * Drives the sign-in screen: it binds the views, turns three text views into tappable links, and
 * checks the email and password fields before calling the user service. On success the returned
 * user's details are written to shared preferences, and the next screen depends on whether the
 * mobile number is verified and on the "fromUserAction" extra. Sign-up and anonymous browsing are
 * offered as other paths. The anonymous path asks for confirmation, fetches an unauthenticated
 * token and stores it under the same "authToken" and "user_id" keys that a real login uses.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Text.Method;
using Android.Text;
using AndroidX.AppCompat.App;
using AndroidX.Preference;
using IxvoMex.Model;
using IxvoMex.Service;
using IxvoMex.Utility;
using WelteRel.Utility;
using Google.Android.Material.TextField;
using AndroidX.AppCompat.Widget;

namespace WelteRel.Activities
{
    [Activity(Label = "QuadaTra Sign In", Theme = "@style/CustomActionBarTheme")]
    public class LoginAppActivity : BaseActivity
    {
        /// <summary>
        /// Holds the "fromUserAction" intent extra, or null when the caller set none. It decides
        /// whether a successful login opens the restaurant list and whether sign-up closes this
        /// screen, and it is passed on to the phone verification and registration screens.
        /// </summary>
        private string _userAction;
        TextView _termsConditions;
        TextView _privacyPolicy;
        ImageView _showPassword;
        Button _continueAnonymous;
        EditText _userName;
        EditText _password;
        TextView _forgotPassword;
        RelativeLayout _parantLayout;
        TextInputLayout _userNameLayout;
        TextInputLayout _passwordLayout;
        Button _customLogin;
        Button _signUp;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The span setup below dereferences view fields that are assigned in BindUILayout, so
            // those fields must be set by the time base.OnCreate returns.
            base.OnCreate(savedInstanceState);

            var forgotText = new SpannableString("Forgot Password?");

            var forgotPassword = new GenericClickableSpan();
            forgotPassword.Click += v =>
            {
                StartActivity(new Intent(this, typeof(ForgotPasswordActivity)));
            };

            // The span covers the whole string, and ExclusiveExclusive keeps it from growing over
            // text inserted at either end.
            forgotText.SetSpan(forgotPassword, 0, forgotText.Length(), SpanTypes.ExclusiveExclusive);
            _forgotPassword.TextFormatted = forgotText;
            // Without LinkMovementMethod the TextView does not pass taps to the clickable span, so
            // the link would do nothing.
            _forgotPassword.MovementMethod = new LinkMovementMethod();


            var termsConditions = new SpannableString("By logging in, you agree to our Terms and Conditions");

            var tc = new GenericClickableSpan();
            tc.Click += a =>
            {
                Android.Net.Uri uri = Android.Net.Uri.Parse("https://www.dineapp.example/home/termofservices");
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };

            // Offset 32 is where "Terms" begins in the string above, so only "Terms and
            // Conditions" is clickable and the preceding sentence stays plain.
            termsConditions.SetSpan(tc, 32, termsConditions.Length(), SpanTypes.ExclusiveExclusive);
            _termsConditions.TextFormatted = termsConditions;
            _termsConditions.MovementMethod = new LinkMovementMethod();

            var privacyPolicy = new SpannableString("& Privacy Policy");

            var pc = new GenericClickableSpan();
            pc.Click += a =>
            {
                Android.Net.Uri uri = Android.Net.Uri.Parse("https://www.dineapp.example/home/privacypolicy");
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };

            // Offset 2 skips "& ", so only "Privacy Policy" acts as a link.
            privacyPolicy.SetSpan(pc, 2, privacyPolicy.Length(), SpanTypes.ExclusiveExclusive);
            _privacyPolicy.TextFormatted = privacyPolicy;
            _privacyPolicy.MovementMethod = new LinkMovementMethod();

            _userAction = Intent.GetStringExtra("fromUserAction");

            // Sets an email keyboard and turns off suggestions for the username field.
            _userName.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationEmailAddress | Android.Text.InputTypes.TextFlagNoSuggestions;
            
        }

        protected override void BindUILayout()
        {
            SetContentView (Resource.Layout.LoginApp);

            AndroidX.AppCompat.Widget.Toolbar toolbar =  FindViewById<AndroidX.AppCompat.Widget.Toolbar> (Resource.Id.toolbar);
            
            SetSupportActionBar (toolbar);
            SupportActionBar.SetHomeButtonEnabled (true);
            SupportActionBar.SetDisplayHomeAsUpEnabled (true);
            
            _customLogin = FindViewById<Button>(Resource.Id.customLogin);
            _signUp = FindViewById<Button>(Resource.Id.buttonSignUp);
            _continueAnonymous = FindViewById<Button>(Resource.Id.cont_anonymus);
            _userName = FindViewById<EditText>(Resource.Id.loginusername);
            _password = FindViewById<EditText>(Resource.Id.loginpassword);
            _showPassword = FindViewById<ImageView>(Resource.Id.imagepasswordswitch);
            _forgotPassword  = FindViewById<TextView>(Resource.Id.forgotPassword);
            _termsConditions = FindViewById<TextView>(Resource.Id.termsConditions);
            _privacyPolicy = FindViewById<TextView>(Resource.Id.privacyPolicy);
            _userNameLayout = FindViewById<TextInputLayout>(Resource.Id.loginusernameLayout);
            _passwordLayout = FindViewById<TextInputLayout>(Resource.Id.loginpasswordLayout);
            _parantLayout = FindViewById<RelativeLayout>(Resource.Id.loginlayoutoption);
        }

        protected override void BindUIEventHandler()
        { 
            // Each handler is added with +=, so calling this method again would add duplicate
            // handlers.
            _customLogin.Click += CustomLogin;
            _continueAnonymous.Click += (sender, e) => ContinueWithoutLogin(sender, e);
            _signUp.Click += SignupRegister;
            _showPassword.Click += ShowPassword_Click;
        }

        void ShowPassword_Click(object sender, EventArgs e)
        {
            AndroidBasedMethods.TogglePasswordVisibility(_password);

            // Moves the cursor back to the end of the password after the visibility change, so the
            // user keeps typing where they left off.
            _password.SetSelection(_password.Text.Length);
        }

        /// <summary>
        /// Validates the fields one at a time and stops at the first empty one, so the password
        /// error appears only once an email is present. A field that passes has its old error
        /// cleared.
        /// </summary>
        private async void CustomLogin(object sender, EventArgs e)
        {
            // The sender is cast so the same button can show a loading state and be reset in the
            // finally block, even when authentication throws.
            var btn = (Button)sender; 

            if (string.IsNullOrWhiteSpace(_userName.Text))
            {
                _userNameLayout.ErrorEnabled = true;
                _userNameLayout.Error = "Email Id is missing";
                return;
            }
            else
            {
                _userNameLayout.ErrorEnabled = false;
                _userNameLayout.Error = null;
            }

            if (string.IsNullOrWhiteSpace(_password.Text))
            {
                _passwordLayout.ErrorEnabled = true;
                _passwordLayout.Error = "Password is missing";
                return;
            }
            else
            {
                _passwordLayout.ErrorEnabled = false;
                _passwordLayout.Error = null;
            }

            _appAnalytics.TrackClickEvent(nameof(AnalyticsEvents.QuadaTra_SignIn), this.Title, null);
            ButtonLoadingState(btn, "Processing...");
            try
            {
                // Resumes on the captured UI context, because ShowResultUser finishes the
                // activity, starts activities and shows dialogs.
                bool result = await AuthenticateUser().ConfigureAwait(continueOnCapturedContext: true);
                // The DataHolder lookups run only after AuthenticateUser has returned, which on
                // success is after SaveSharedPreferences has run. On failure their values are
                // passed but ignored.
                ShowResultUser(result, DataHolder.GetInstance.IsMobileVerified(this), DataHolder.GetInstance.GetMobileNumber(this));
            }
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(this, ex, this.Title, nameof(CustomLogin), _appAnalytics);
            }
            finally
            {
                ButtonResetState(btn);
            }
        }

        /// <summary>
        /// On success the activity finishes before the next screen starts. A verified user goes to
        /// RestaurantActivity unless _userAction contains "User_Action" (any case). For example,
        /// "user_action_order" makes this screen only finish. An unverified user is sent to phone
        /// verification with the number and _userAction. On failure an alert is shown and the
        /// screen stays open.
        /// </summary>
        private void ShowResultUser(bool status, bool mobileNumberVerified, string mobileNumber)
        {
            if (status)
            {
                Finish();
                if (mobileNumberVerified)
                {
                    if (_userAction == null || !_userAction.Contains("User_Action", StringComparison.OrdinalIgnoreCase))
                    {
                        Intent activity = new Intent(this, typeof(RestaurantActivity));
                        StartActivity(activity);
                    }
                }
                else
                {
                    Intent verifyPhoneActivity = new Intent(this, typeof(VerifyPhoneActivity));
                    verifyPhoneActivity.PutExtra("mobileNumber", mobileNumber);
                    verifyPhoneActivity.PutExtra("fromLogin", _userAction);
                    StartActivity(verifyPhoneActivity);
                }                
            }
            else
            {
                AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                alert.SetTitle("Alert!");
                alert.SetMessage("Incorrect email id or password. Please try again.");
                alert.SetCancelable(false);
                // The OK handler is empty, so the button only dismisses the alert and the user can
                // retry.
                alert.SetPositiveButton("OK", (senderAlert, args) => { });
                alert.Show();
            }
        }

        /// <summary>
        /// Only the email is trimmed; the password is sent exactly as typed. The saved preferences
        /// come from the user object after the service call, so they hold whatever that call put
        /// into it.
        /// </summary>
        private async Task<bool> AuthenticateUser()
        {
            var client = new IxvoMex.Service.UserServices(_httpClient, _appAnalytics);
            User user = new User()
            {
                EmailId = _userName.Text.Trim(),
                Password = _password.Text
            };

            bool result = await client.AuthenticateUser(user);

            if (result)
            {
                SaveSharedPreferences(user);
            }

            return result;
        }

        /// <summary>
        /// Apply commits the edits to disk asynchronously and does not block the UI thread. The
        /// "authToken" and "user_id" keys are also written by the anonymous path, so whichever path
        /// runs last decides their values.
        /// </summary>
        private void SaveSharedPreferences(User user)
        {
            var preferenceManager = PreferenceManager.GetDefaultSharedPreferences(this);
            var preferenceEdit = preferenceManager.Edit();

            preferenceEdit.PutInt("user_id", user.Id);
            preferenceEdit.PutBoolean("authenticated_user", true);
            preferenceEdit.PutBoolean("logged_in", true);
            preferenceEdit.PutString("first_name", user.FName);
            preferenceEdit.PutString("last_name", user.LName);
            preferenceEdit.PutString(Constants.USER_MOBILE_NUMBER_PREF_KEY, user.MobileNumber);
            preferenceEdit.PutBoolean(Constants.IS_MOBILE_VERIFIED_PREF_KEY, user.MobileVerified);
            preferenceEdit.PutString("email_id", user.EmailId);
            preferenceEdit.PutString("authToken", user.Token);
            preferenceEdit.PutString("profile_pic_path", user.ProfilePicPath);
            preferenceEdit.Apply();
        }

        void SignupRegister(object sender, EventArgs e)
        {
            _appAnalytics.TrackClickEvent(nameof(AnalyticsEvents.QuadaTra_SignUp), this.Title, null);
            
            // Records the sign-up start as a tick count for later use through DataHolder.
            DataHolder.GetInstance.RegistrationStartTime = System.DateTime.Now.Ticks;

            Intent registerActivity = new Intent(this, typeof(RegisterUserActivity));
            // The login screen closes only when it was opened for a user action. Otherwise it
            // stays on the back stack beneath the registration screen.
            if (_userAction != null)
            {
                Finish();
            }
            // The extra is set even when _userAction is null.
            registerActivity.PutExtra("fromLogin", _userAction);
            StartActivity(registerActivity);
        }

        /// <summary>
        /// The button's current label is saved so it can be restored after the temporary
        /// "Loading..." label.
        /// </summary>
        void ContinueWithoutLogin(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            String btnText = btn.Text;

            _appAnalytics.TrackClickEvent("ContinueWithLogin", this.Title, null);
                      
            AndroidX.AppCompat.App.AlertDialog.Builder confirmationPrompt = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            confirmationPrompt.SetTitle("Limited Features!");
            confirmationPrompt.SetMessage("You are free to check out digital menu and general information of our restaurant partners. To place an order or to book a table, you will have to register yourself. Do you want to continue?");
            confirmationPrompt.SetCancelable(false);
            confirmationPrompt.SetPositiveButton("Yes", async (senderAlert, args) =>
            {

                btn.Text = "Loading...";
                // Turning off Clickable keeps a second tap from starting another token request
                // while this one is still running.
                btn.Clickable = false;

                try
                {
                    _appAnalytics.TrackClickEvent("ContinueWithLogin_Confirmation_Yes", this.Title, null);
                    var client = new UserServices(_httpClient, _appAnalytics);
                    string authToken = await client.GetUnAuthToken();

                    var preferenceManager = PreferenceManager.GetDefaultSharedPreferences(this);
                    var preferenceEdit = preferenceManager.Edit();

                    preferenceEdit.PutBoolean("anonymous_login", true);
                    // A user_id of -1, together with "anonymous_login", records that this session
                    // has no account.
                    preferenceEdit.PutInt("user_id", -1);
                    preferenceEdit.PutString("authToken", authToken);
                    preferenceEdit.Apply();

                    var activity = new Android.Content.Intent(this, typeof(RestaurantActivity));
                    StartActivity(activity);
                }
                catch (Exception ex)
                {
                    GenerateAlert.ShowGenericAlert(this, ex, this.Title, nameof(ContinueWithoutLogin), _appAnalytics);
  
                }
                finally
                {
                    // Runs on both success and failure, so the button is always usable again once
                    // the request ends.
                    btn.Text = btnText;
                    btn.Clickable = true;
                }
            });
            // Choosing No only logs the choice; the dialog closes and the user stays on this
            // screen.
            confirmationPrompt.SetNegativeButton("No", (senderAlert, args) =>
            {
                _appAnalytics.TrackClickEvent("ContinueWithLogin_Confirmation_No", this.Title, null);
            });

            // Showing a dialog on a finishing activity can throw a window token error, so it is
            // shown only while the activity is still alive.
            if (!IsFinishing)
            {
                confirmationPrompt.Show();
            }
        }
    }
}
