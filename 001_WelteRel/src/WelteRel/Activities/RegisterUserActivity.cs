/*
 * Registration screen that collects first name, mobile number, optional email and password,
 * validates them, and creates the account through UserServices. When SignUp returns a positive id,
 * that id and the entered details are saved to shared preferences, and a dialog carries an intent
 * to VerificationCodeActivity for the code sent to the phone. A ServerException gets a dialog
 * that, for an already registered phone number, offers to go to SignInActivity. The fromLogin
 * extra is taken from the launching Intent and forwarded to the verification screen. Both back and
 * the toolbar home button return to SignUpInOptionActivity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using WelteRel.DialogFragment;
using WelteRel.Utility;
using Google.Android.Material.TextField;
using Newtonsoft.Json;
using IxvoMex.Model;
using IxvoMex.Model.Exceptions;
using IxvoMex.Service;
using IxvoMex.Utility;
using UtilityMethods = IxvoMex.Utility.UtilityMethods;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace WelteRel.Activities
{
    [Activity(Theme = "@style/CustomActionBarTheme", Label = "@string/RegisterUser", WindowSoftInputMode = SoftInput.AdjustPan, LaunchMode = LaunchMode.SingleTask)]
    public class RegisterUserActivity : BaseActivity
    {
        private EditText _email, _phone, _password;
        private Button _register;
        /// <summary>
        /// Id returned by SignUp; it stays 0 until a call returns and is written to preferences
        /// only when positive.
        /// </summary>
        private int _newUserId = 0;
        /// <summary>
        /// Read in OnCreate and forwarded unchanged in the success intent.
        /// </summary>
        private string _fromLogin;
        private TextView _termsConditions, _privacyPolicy;
        private ImageView _showPassword;
        private TextInputLayout _emailLayout, _phoneNumberLayout, _passwordLayout, _firstNameLayout;
        private EditText _firstName;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _fromLogin = Intent.GetStringExtra("fromLogin");
            // BindTnCLayout uses the terms and privacy views, so it must run after BindUILayout
            // has found them.
            BindTnCLayout();
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.RegisterUserLayout);

            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar_layout_register_user);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _email = FindViewById<EditText>(Resource.Id.register_userEmail);
            _phone = FindViewById<EditText>(Resource.Id.register_userContact);
            _password = FindViewById<EditText>(Resource.Id.register_userPassword);
            _register = FindViewById<Button>(Resource.Id.register_userAcount);
            _termsConditions = FindViewById<TextView>(Resource.Id.register_userTermsAndConditions);
            _privacyPolicy = FindViewById<TextView>(Resource.Id.register_userprivacyPolicy);
            _showPassword = FindViewById<ImageView>(Resource.Id.register_showPassword);

            _emailLayout = FindViewById<TextInputLayout>(Resource.Id.register_emailLayout);
            _phoneNumberLayout = FindViewById<TextInputLayout>(Resource.Id.register_UserphoneLayout);
            _passwordLayout = FindViewById<TextInputLayout>(Resource.Id.register_passwordLayout);
            // Asks for an email keyboard and turns off suggestions for this field.
            _email.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress | InputTypes.TextFlagNoSuggestions;

            _firstName = FindViewById<EditText>(Resource.Id.register_UserFirstName);
            _firstNameLayout = FindViewById<TextInputLayout>(Resource.Id.register_UserFirstNameLayout);
        }

        protected override void BindUIEventHandler()
        {
            // Only a visual tick or cross at the end of the field; ValidateInput checks the email
            // again before submitting.
            _email.TextChanged += (o, e) =>
            {
                if (UtilityMethods.IsValidEmail(_email.Text))
                {
                    _email.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.tick, 0);
                }
                else
                {
                    _email.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.cross, 0);
                }
            };
            _register.Click += ValidateInput;
            _showPassword.Click += ShowPassword;
        }

        /// <summary>
        /// Finishes this screen and opens SignUpInOptionActivity with ClearTop, so an existing
        /// instance in the task is reused and the screens above it are closed.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent myIntent = new Intent(this, typeof(SignUpInOptionActivity));
            Finish();
            myIntent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(myIntent);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Handle presses on the action bar items
            switch (item.ItemId)
            {
                // The toolbar up arrow behaves exactly like the back button.
                case Android.Resource.Id.Home:
                    OnBackPressed();
                    return true;

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Builds two clickable texts that open the terms and privacy pages with ACTION_VIEW. Each
        /// span runs from a fixed offset to the end of its string: in "&amp; Privacy Policy",
        /// offset 2 skips "&amp; ", so only "Privacy Policy" is clickable, and the terms span
        /// starts at offset 32. Changing either text means updating its offset.
        /// </summary>
        private void BindTnCLayout()
        {
            SpannableString spannableString = new SpannableString("By signing up, you agree to our Terms & Conditions");
            GenericClickableSpan myClickableSpan = new GenericClickableSpan();
            myClickableSpan.Click += a =>
            {
                Android.Net.Uri uri = Android.Net.Uri.Parse("https://www.app-vendor.example/home/termofservices");
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };
            spannableString.SetSpan(myClickableSpan, 32, spannableString.Length(), SpanTypes.ExclusiveExclusive);
            _termsConditions.TextFormatted = spannableString;

            // LinkMovementMethod is what lets the spans receive taps; without it the text is not
            // clickable.
            _termsConditions.MovementMethod = new LinkMovementMethod();

            SpannableString stringPrivacy = new SpannableString("& Privacy Policy");
            GenericClickableSpan privacyClick = new GenericClickableSpan();
            privacyClick.Click += a =>
            {
                Android.Net.Uri uri = Android.Net.Uri.Parse("https://www.app-vendor.example/home/privacypolicy");
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };
            stringPrivacy.SetSpan(privacyClick, 2, stringPrivacy.Length(), SpanTypes.ExclusiveExclusive);
            _privacyPolicy.TextFormatted = stringPrivacy;

            _privacyPolicy.MovementMethod = new LinkMovementMethod();
        }

        /// <summary>
        /// Toggles visibility, then puts the cursor after the last character of the password.
        /// </summary>
        private void ShowPassword(object sender, EventArgs e)
        {
            AndroidBasedMethods.TogglePasswordVisibility(_password);
            _password.SetSelection(_password.Text.Length);
        }

        /// <summary>
        /// Validation runs in two passes. The first only checks that first name, phone and password
        /// are present; length and format checks run only when all three are filled, so a missing
        /// field never also shows a length error. A failing field sets its layout's Error, and a
        /// passing field clears ErrorEnabled.
        /// </summary>
        private async void ValidateInput(object sender, EventArgs e)
        {
            Button btn = (Button)sender;

            bool canContinue = true;

            if (string.IsNullOrWhiteSpace(_firstName.Text))
            {
                _firstNameLayout.Error = "First Name is required.";
                canContinue = false;
            }
            else
            {
                _firstNameLayout.ErrorEnabled = false;
            }

            if (string.IsNullOrWhiteSpace(_phone.Text))
            {
                _phoneNumberLayout.Error = "Mobile Number is required.";
                canContinue = false;
            }
            else
            {
                _phoneNumberLayout.ErrorEnabled = false;
            }

            if (string.IsNullOrWhiteSpace(_password.Text))
            {
                _passwordLayout.Error = "Password is required.";
                canContinue = false;
            }
            else
            {
                _passwordLayout.ErrorEnabled = false;
            }

            if (canContinue)
            {
                // The length is taken after trimming, so "  abcde " counts as 5 and is rejected,
                // even though RegisterUser sends the untrimmed password.
                if (_password.Text.Trim().Length < 6)
                {
                    _passwordLayout.Error = Constants.MinLengthPasswordErrorMessage;
                    canContinue = false;
                }
                else
                {
                    _passwordLayout.ErrorEnabled = false;
                }

                // Requires exactly 10 characters after trimming; digits are not checked here, so
                // an 11-character entry fails and any 10 characters pass.
                if (_phone.Text.Trim().Length != 10)
                {
                    _phoneNumberLayout.Error = "Enter 10 digit mobile number.";
                    canContinue = false;
                }
                else
                {
                    _phoneNumberLayout.ErrorEnabled = false;
                }

                // Email is optional: only a non-empty value is checked for format.
                if (_email.Text.Trim().Length > 0 && !UtilityMethods.IsValidEmail(_email.Text.Trim()))
                {
                    _emailLayout.Error = "Enter valid email id.";
                    canContinue = false;
                }
                else
                {
                    _emailLayout.ErrorEnabled = false;
                }
            }

            if (canContinue)
            {
                try
                {
                    // The button shows a loading state while the request runs, and the finally
                    // block resets it after success or any error.
                    ButtonLoadingState(btn, "Processing...");
                    await StartRegisteratinProcess().ConfigureAwait(true);
                }
                catch (ServerException ex)
                {
                    ShowMessageWithGotoSignInOption(ex);
                }
                catch (Exception ex)
                {
                    GenerateAlert.ShowGenericAlert(this, ex, Title, "ValidateInput", _appAnalytics, false, false);
                }
                finally
                {
                    ButtonResetState(btn);
                }
            }
        }

        /// <summary>
        /// The dialog cannot be cancelled and Ok just closes it. Only the PhoneNumberAlreadyExist
        /// code adds a button that finishes this screen and opens SignInActivity.
        /// </summary>
        private void ShowMessageWithGotoSignInOption(ServerException exception)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle("Alert!");
            alert.SetMessage(exception.Message);
            alert.SetCancelable(false);
            alert.SetPositiveButton("Ok", (a, c) =>
            {
                return;
            });

            if (exception.ErrorCode == (int)ServerErroCode.PhoneNumberAlreadyExist)
            {
                alert.SetNegativeButton("Go To Sign In!", (a, c) =>
                {
                    Finish();
                    StartActivity(typeof(SignInActivity));
                });
            }

            Dialog dialog = alert.Create();
            dialog.SetCanceledOnTouchOutside(false);
            if (!IsFinishing)
            {
                dialog.Show();
            }
        }

        /// <summary>
        /// Continues only for a positive id; otherwise nothing is shown and ValidateInput's finally
        /// resets the button. On success it tracks the time since DataHolder's
        /// RegistrationStartTime in ticks (100 ns units), and the dialog gets an intent carrying
        /// the user id, fromLogin and the trimmed mobile number.
        /// </summary>
        private async System.Threading.Tasks.Task StartRegisteratinProcess()
        {
            int response = await RegisterUser().ConfigureAwait(true);

            if (response > 0)
            {
                string mobileNumber = _phone.Text.Trim();
                _appAnalytics.TrackRegistrationMode("QuadaTraRegister", DateTime.Now.Ticks - DataHolder.GetInstance.RegistrationStartTime);
                Intent successIntent = new Intent(this, typeof(VerificationCodeActivity));
                successIntent.PutExtra("userId", response);
                successIntent.PutExtra("fromLogin", _fromLogin);
                successIntent.PutExtra("mobileNumber", mobileNumber);
                AndroidX.Fragment.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();

                CustomMessageDialogSheet customMessageDialog = new CustomMessageDialogSheet("Success!", "Verification code has been sent to your mobile number +91" + mobileNumber + ". It may take around 30-45 seconds to reach.", null, successIntent, false)
                {
                    Cancelable = false
                };

                if (!IsFinishing)
                {
                    customMessageDialog.Show(ft, "Success!");
                }
            }
        }

        /// <summary>
        /// Marks the user as logged in and authenticated on the device and stores the id and
        /// profile fields. It reads _newUserId, so it must be called after SignUp has set that
        /// field. Apply writes the changes asynchronously.
        /// </summary>
        private void SaveSharedPreferences(IxvoMex.Model.User user)
        {
            ISharedPreferencesEditor editor = _preferenceManager.Edit();
            editor.PutInt("user_id", _newUserId);
            editor.PutBoolean("authenticated_user", true);
            editor.PutBoolean("logged_in", true);
            editor.PutString("first_name", user.FName);
            editor.PutString("last_name", user.LName);
            editor.PutString(Constants.USER_MOBILE_NUMBER_PREF_KEY, user.MobileNumber);
            editor.PutString("email_id", user.EmailId);
            editor.PutString("authToken", user.Token);
            editor.Apply();
        }

        /// <summary>
        /// Sends the trimmed email, phone and first name with the untrimmed password. The id from
        /// SignUp is both kept in _newUserId and returned, and preferences are saved only when it
        /// is positive.
        /// </summary>
        private async System.Threading.Tasks.Task<int> RegisterUser()
        {
            IxvoMex.Model.User userDetails = new IxvoMex.Model.User()
            {
                EmailId = _email.Text.Trim(),
                Password = _password.Text,
                MobileNumber = _phone.Text.Trim(),
                FName = _firstName.Text.Trim()
            };

            _newUserId = await new UserServices(_httpClient, _appAnalytics).SignUp(userDetails).ConfigureAwait(true);
            if (_newUserId > 0)
            {
                SaveSharedPreferences(userDetails);
                return _newUserId;
            }
            else
            {
                return _newUserId;
            }
        }
    }
}
