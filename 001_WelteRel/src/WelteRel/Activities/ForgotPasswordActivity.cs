/*
 * Requests a password for the entered mobile number. SendPassword checks that the trimmed input is
 * ten characters long and then asks UserServices.GetPassword to send it. On success it shows an
 * alert that leads to SignInActivity; otherwise it shows an error, and the button is reset in
 * every case.
 */
using System;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;


using AndroidX.AppCompat.Widget;
using WelteRel.DialogFragment;
using WelteRel.Utility;
using AlertDialog = Android.App.AlertDialog;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

using IxvoMex.Model;
using IxvoMex.Service;
using IxvoMex.Utility;
using Google.Android.Material.TextField;

namespace WelteRel.Activities
{
    [Activity(Label = "Forgot Password", Theme = "@style/CustomActionBarTheme")]
    public class ForgotPasswordActivity : BaseActivity
    {
        EditText _mobileNumber;
        Button _sendPassword;
        Google.Android.Material.TextField.TextInputLayout _mobileNumberLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void BindUIEventHandler()
        {
            // No code follows the await, so continuing off the UI thread does not affect any view
            // code here.
            _sendPassword.Click += async (sender, e) => await SendPassword(sender, e).ConfigureAwait(false);
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.forgot_password);
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            this.SupportActionBar.SetHomeButtonEnabled(true);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _mobileNumber = FindViewById<EditText>(Resource.Id.fp_mobile_number);
            _sendPassword = FindViewById<Button>(Resource.Id.fp_send_password);
            _mobileNumberLayout = FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.fp_mobile_number_layout);
        }

        #region Private Methods
        async Task SendPassword(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            // Only the trimmed length is checked, so any ten characters pass. On failure it
            // returns before the loading state, leaving the button as it was.
            if (string.IsNullOrWhiteSpace(_mobileNumber.Text) || _mobileNumber.Text.Trim().Length != 10)
            {
                _mobileNumberLayout.Error = "Valid Mobile Number is required.";
                return;
            }

            // An earlier error is cleared only once the input has passed validation.
            _mobileNumberLayout.ErrorEnabled = false;            
            ButtonLoadingState(btn, "Sending...");

            try
            {
                UserServices userService = new UserServices(_httpClient , _appAnalytics);

                User user = new User()
                {
                    MobileNumber = _mobileNumber.Text.Trim(),
                };

                // Resumes on the captured context, so the alerts below run on the UI thread.
                bool isPasswordSent = await userService.GetPassword(user);

                if (isPasswordSent)
                {
                    // The message puts +91 in front of the number entered, and this alert is given
                    // an intent for SignInActivity.
                    GenerateAlert.ShowMessage(this, $"Password sent to your mobile number +91{_mobileNumber.Text.Trim()}. SMS may take around 30 seconds to get delivered.", "Success!", true, new Intent(this, typeof(SignInActivity)));
                }
                else
                {
                    GenerateAlert.ShowMessage(this, Constants.ExceptionGenericMessage, "Alert!", false);
                }
            }           
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(this, ex, this.Title, nameof(SendPassword),_appAnalytics);
            }
            finally
            {
                // Resets the button after success, a refusal or an exception.
                ButtonResetState(btn);
            }
        }
        #endregion
    }
}
