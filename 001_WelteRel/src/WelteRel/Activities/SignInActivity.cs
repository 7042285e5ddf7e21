/*
 * Signs a user in with a mobile number and password. OnCreate runs the base setup, builds the
 * clickable terms and privacy text, and reads the fromUserAction extra. ValidateCredentials checks
 * both fields and the number length, then authenticates through UserServices and saves the user
 * object to shared preferences. It then routes to phone verification or the restaurant list,
 * depending on whether the number is verified and which action the caller passed. Back and Up both
 * return to SignUpInOptionActivity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using WelteRel.Utility;
using Google.Android.Material.TextField;
using IxvoMex.Service;
using IxvoMex.Utility;
using System;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace WelteRel.Activities
{
    [Activity(Label = "Sign In", Theme = "@style/CustomActionBarTheme", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class SignInActivity : BaseActivity
    {
        private EditText _phone;
        private EditText _password; 
        private Button _signIn;
        /// <summary>
        /// Holds the "fromUserAction" extra from the caller, which is null when the extra is
        /// absent.
        /// </summary>
        private String _userAction;
        private TextView _termsConditions, _privacyPolicy;
        private ImageView _showPassword;
        private TextInputLayout _phoneNumberLayout, _passwordLayout;
        private TextView _forgotPassword;
        protected override void OnCreate(Bundle savedInstanceState)
        {           
            base.OnCreate(savedInstanceState);
            // Reads _termsConditions and _privacyPolicy, so those views must already be found when
            // this runs.
            BindTnCContent();
            _userAction = Intent.GetStringExtra("fromUserAction");
        }

        /// <summary>
        /// Bind Base UI
        /// </summary>
        protected override void BindUILayout()
        {
            // The layout must be set before the FindViewById calls below.
            SetContentView(Resource.Layout.SigninForm);
            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _phone = FindViewById<EditText>(Resource.Id.phone);
            _password = FindViewById<EditText>(Resource.Id.password);
            _signIn = FindViewById<Button>(Resource.Id.signin);
            _termsConditions = FindViewById<TextView>(Resource.Id.termsConditions);
            _privacyPolicy = FindViewById<TextView>(Resource.Id.privacyPolicy);
            _showPassword = FindViewById<ImageView>(Resource.Id.showpassword);
            _phoneNumberLayout = FindViewById<TextInputLayout>(Resource.Id.phoneNumberLayout);
            _passwordLayout = FindViewById<TextInputLayout>(Resource.Id.passwordLayout);
            _forgotPassword = FindViewById<TextView>(Resource.Id.forgotPassword);

            
        }

        /// <summary>
        /// Event Handler Method
        /// </summary>
        protected override void BindUIEventHandler()
        {
            // Handlers are attached to the views found in BindUILayout.
            _showPassword.Click += ShowPassword;
            _signIn.Click += ValidateCredentials;
            // Forgot password opens on top, and this screen stays in the back stack beneath it.
            _forgotPassword.Click += delegate { StartActivity(typeof(ForgotPasswordActivity)); };
        }

        /// <summary>
        /// Back finishes this screen and opens the choice screen, where ClearTop brings an existing
        /// copy forward instead of adding another. The fromUserAction extra is not passed back.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent intent = new Intent(this, typeof(SignUpInOptionActivity));
            Finish();
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar Up arrow behaves the same as Back.
            if (item != null && item.ItemId == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void BindTnCContent()
        {
            // Builds the two legal lines as spans, each opening its page in a viewer app.
            SpannableString s = new SpannableString("By signing in, you agree to our Terms & Conditions");
            GenericClickableSpan termsConditionSpan = new GenericClickableSpan();
            termsConditionSpan.Click += (view) =>
            {
                var uri = Android.Net.Uri.Parse("https://www.legal-pages.example/home/termofservices");
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };
            // Index 32 is where "Terms & Conditions" starts in the sentence, so only those words
            // are clickable.
            s.SetSpan(termsConditionSpan, 32, s.Length(), SpanTypes.ExclusiveExclusive);

            _termsConditions.TextFormatted = s;
            // LinkMovementMethod is what lets the TextView pass taps to the span.
            _termsConditions.MovementMethod = new LinkMovementMethod();

            SpannableString s2 = new SpannableString("& Privacy Policy");
            GenericClickableSpan termsConditionSpan2 = new GenericClickableSpan();
            termsConditionSpan2.Click += (view) =>
            {
                var uri = Android.Net.Uri.Parse("https://www.legal-pages.example/home/privacypolicy");
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };
            // Index 2 skips "& ", so only "Privacy Policy" is a link.
            s2.SetSpan(termsConditionSpan2, 2, s2.Length(), SpanTypes.ExclusiveExclusive);

            _privacyPolicy.TextFormatted = s2;
            _privacyPolicy.MovementMethod = new LinkMovementMethod();
        }

        private void ShowPassword(object sender, EventArgs e)
        {
            AndroidBasedMethods.TogglePasswordVisibility(_password);

            // Puts the cursor back at the end of the text after the toggle.
            _password.SetSelection(_password.Text.Length);
        }

        /// <summary>
        /// Both empty-field checks run, so both fields can show errors at the same time. The length
        /// check runs only when both are filled. It counts characters after trimming rather than
        /// digits, so "12345 67890" is 11 characters and fails.
        /// </summary>
        private async void ValidateCredentials(object sender, EventArgs e)
        {
            // The sender is the sign-in button. It is put into a loading state here and reset in
            // finally, whatever the outcome.
            Button btn = (Button)sender;
            bool isValid = true;
            if (string.IsNullOrWhiteSpace(_phone.Text))
            {
                _phoneNumberLayout.Error = "Mobile Number is required.";
                isValid = false;
            }
            else
            {
                _phoneNumberLayout.ErrorEnabled = false;
            }

            if (string.IsNullOrWhiteSpace(_password.Text))
            {
                _passwordLayout.Error = "Password is required.";
                isValid = false;
            }
            else
            {
                _passwordLayout.ErrorEnabled = false;
            }

            // Only Validate Mobile Number If Needed
            if (isValid)
            {
                if (_phone.Text.Trim().Length != 10)
                {
                    _phoneNumberLayout.Error = "Enter 10 digit mobile number.";
                    isValid = false;
                }
                else
                {
                    _phoneNumberLayout.ErrorEnabled = false;
                }
            }

            if (isValid)
            {
                try
                {
                    ButtonLoadingState(btn, "Processing...");
                    UserServices userServices = new UserServices(_httpClient, _appAnalytics);
                    IxvoMex.Model.User user = new IxvoMex.Model.User()
                    {
                        MobileNumber = _phone.Text.Trim(),
                        Password = _password.Text.Trim(),
                    };
                    // A false result leaves the user on this screen, and this method shows no
                    // message for it.
                    bool isLogIn=await userServices.AuthenticateUser(user);
                    if (isLogIn)
                    {
                        // Save Credentials
                        SaveSharedPreferences(user);
                        // This screen finishes before the next one starts, so it is not left in
                        // the back stack.
                        Finish();
                        if (DataHolder.GetInstance.IsMobileVerified(this))
                        {
                            // If the caller's action contains "User_Action" (in any case), no new
                            // screen starts, and finishing returns the user to the previous
                            // screen. Otherwise the restaurant list opens.
                            if ((_userAction == null) || (!_userAction.Contains("User_Action", StringComparison.OrdinalIgnoreCase)))
                            {
                                Intent intent = new Intent(this, typeof(RestaurantActivity));
                                StartActivity(intent);
                            }
                        }
                        else
                        {
                            // An unverified number goes to verification with the number and the
                            // original action, passed under the extra name fromLogin.
                            Intent intent = new Intent(this, typeof(VerifyPhoneActivity));
                            intent.PutExtra("mobileNumber", user.MobileNumber);
                            intent.PutExtra("fromLogin", _userAction);
                            StartActivity(intent);
                        }
                    }                   
                }
                catch (Exception ex)
                {
                    GenerateAlert.ShowGenericAlert(this, ex, this.Title, "ValidateCredentials", _appAnalytics);
                }
                finally
                {
                    ButtonResetState(btn);
                }
            }

        }

        /// <summary>
        /// Writes the session keys, marking the user as both authenticated and logged in. Apply
        /// commits to memory at once and writes to disk in the background.
        /// </summary>
        private void SaveSharedPreferences(IxvoMex.Model.User user)
        {
            var editor = _preferenceManager.Edit();
            editor.PutInt("user_id", user.Id);
            editor.PutBoolean("authenticated_user", true);
            editor.PutBoolean("logged_in", true);
            editor.PutString("first_name", user.FName);
            editor.PutString("last_name", user.LName);
            editor.PutString(Constants.USER_MOBILE_NUMBER_PREF_KEY, user.MobileNumber);
            editor.PutBoolean(Constants.IS_MOBILE_VERIFIED_PREF_KEY, user.MobileVerified);
            editor.PutString("email_id", user.EmailId);
            editor.PutString("authToken", user.Token);
            editor.PutString("profile_pic_path", user.ProfilePicPath);
            editor.Apply();
        }
    }
}
