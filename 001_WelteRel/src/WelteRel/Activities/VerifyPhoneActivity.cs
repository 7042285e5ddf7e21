/*
 * Collects a mobile number, prefilled from the "mobileNumber" extra, and asks the server to send a
 * verification code to it. The send button runs SendVerificationCode, which validates the input
 * and calls UserServices with the number and _userId. On success it shows a non-cancelable dialog
 * holding an intent for VerificationCodeActivity, carrying the user id, the passed-through
 * "fromLogin" value and the number. A false result shows a wait-and-retry message instead.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Widget;
using WelteRel.DialogFragment;
using WelteRel.Utility;
using System;
using Google.Android.Material.TextField;

namespace WelteRel.Activities
{
    [Activity(Theme = "@style/CustomActionBarTheme", Label = "Verify Mobile Number")]
    public class VerifyPhoneActivity : BaseActivity
    {
        EditText _phoneNumber;
        Button _btnSendVerificationCode;
        TextInputLayout _verifyPhoneNumberLayout;
        string _fromLogin;

        protected override void OnCreate(Bundle bundle)
        {
            // base.OnCreate runs BindUILayout, which assigns _phoneNumber, so the field is set
            // before its text is written below.
            base.OnCreate(bundle);
            string mobileNumber = Intent.GetStringExtra("mobileNumber");
            _fromLogin = Intent.GetStringExtra("fromLogin");

            if (string.IsNullOrEmpty(mobileNumber))
                _phoneNumber.Text = string.Empty;
            else
                _phoneNumber.Text = mobileNumber.Trim();
        }

        protected override void BindUIEventHandler()
        {
            // The lambda awaits the task so its result is observed; the task catches its own
            // errors and restores the button itself.
            _btnSendVerificationCode.Click += async (sender, e) => { await SendVerificationCode(sender, e).ConfigureAwait(false); };
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.VerifyPhoneActivity);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            SetSupportActionBar(toolbar);

            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _phoneNumber = FindViewById<EditText>(Resource.Id.verifyPhoneNumberEditText);
            _verifyPhoneNumberLayout = FindViewById<TextInputLayout>(Resource.Id.verifyPhoneNumberLayout);
            _btnSendVerificationCode = FindViewById<Button>(Resource.Id.verifyPhoneButton);
        }

        protected async System.Threading.Tasks.Task SendVerificationCode(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            if (string.IsNullOrWhiteSpace(_phoneNumber.Text))
            {
                _verifyPhoneNumberLayout.Error = "Mobile Number is missing.";
                return;
            }
            else
                _verifyPhoneNumberLayout.ErrorEnabled = false;

            // Only the trimmed length is checked, e.g. " 9876543210 " passes with 10 characters.
            // Each failed check sets the layout error and stops.
            if (_phoneNumber.Text.Trim().Length != 10)
            {
                _verifyPhoneNumberLayout.Error = "Enter 10 digit of mobile number";
                return;
            }
            else
                _verifyPhoneNumberLayout.ErrorEnabled = false;

            // Only the exact value -1 is rejected here. A new ApplicationException is passed so
            // the usual generic alert and analytics path reports it.
            if (_userId == -1)
            {
                Utility.GenerateAlert.ShowGenericAlert(this, new ApplicationException("user id is null"), Title, "SendVerificationCode", _appAnalytics, false, false);
                return;
            }

            var user = new IxvoMex.Model.User()
            {
                MobileNumber = _phoneNumber.Text.Trim(),
                Id = _userId
            };

            IxvoMex.Service.UserServices _service = new IxvoMex.Service.UserServices(_httpClient, _appAnalytics);
            // The loading state is set before the try, so the finally block restores the button
            // however the service call ends.
            ButtonLoadingState(btn, "Sending...");
            try
            {
                bool result = await _service.SendMobileVerificationCode(user);
                if (result)
                {
                    Intent intent = new Intent(this, typeof(VerificationCodeActivity));
                    intent.PutExtra("userId", user.Id);
                    intent.PutExtra("fromLogin", _fromLogin);
                    intent.PutExtra("mobileNumber", user.MobileNumber);

                    AndroidX.Fragment.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
                    // Cancelable is false so the dialog, which carries the intent for the next
                    // screen, cannot be dismissed by tapping outside or pressing back.
                    CustomMessageDialogSheet msgDialogFragment = new CustomMessageDialogSheet("Success!", "Verification code has been sent to your mobile number. It may take around 30-60 seconds to reach.", null, intent) { Cancelable = false };
                    // Only show the dilaog fragment if this activity is running!
                    if (!IsFinishing)
                        msgDialogFragment.Show(transaction, "Success!");
                }
                else
                {
                    GenerateAlert.ShowMessage(this, " Wait for 30 seconds before requesting again.", "Alert!");
                }
            }
            catch (Exception ex)
            {
                Utility.GenerateAlert.ShowGenericAlert(this, ex, Title, "SendVerificationCode", _appAnalytics, false, false);
            }
            finally
            {
                ButtonResetState(btn);
            }
        }
    }
}
