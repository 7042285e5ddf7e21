/*
 * Shows a feedback form with email, topic and message fields and sends it through UserServices
 * when the send button is tapped. BindUILayout stores the toolbar and views in fields, and
 * BindUIEventHandler wires the button. The layout binding has to run first, or the handler would
 * dereference a null button. The click handler checks the input, disables the button, awaits the
 * service call and reports the result with a toast.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.TextField;
using WelteRel.Utility;
using IxvoMex.Service;

namespace WelteRel.Activities
{
    [Activity(Label = "Write To Us", Theme = "@style/CustomActionBarTheme")]
    public class WriteToUsActivity : BaseActivity
    {
        private EditText _topic;
        private EditText _message;
        private EditText _email;
        private TextInputLayout _topicLayout;
        private TextInputLayout _messageLayout;
        private TextInputLayout _emailLayout;
        private Button _sendNow;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.activity_write_toUs);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _topic = FindViewById<EditText>(Resource.Id.topic);
            _message = FindViewById<EditText>(Resource.Id.message);
            _email = FindViewById<EditText>(Resource.Id.email);
            _topicLayout = FindViewById<TextInputLayout>(Resource.Id.topicLayout);
            _messageLayout = FindViewById<TextInputLayout>(Resource.Id.messageLayout);
            _emailLayout = FindViewById<TextInputLayout>(Resource.Id.emailLayout);
            _sendNow = FindViewById<Button>(Resource.Id.sendNow);
        }

        protected override void BindUIEventHandler()
        {
            _sendNow.Click += async (s, e) =>
            {
                Button btn = (Button)s;

                // Errors from a previous attempt are cleared first. The fields are then checked in
                // the order email, topic, message, and only the first blank one gets an error, so
                // an all-empty form shows just the email error.
                _emailLayout.Error = string.Empty;
                _topicLayout.Error = string.Empty;
                _messageLayout.Error = string.Empty;

                if (string.IsNullOrWhiteSpace(_email.Text))
                {
                    _emailLayout.Error = "Email is required";
                    return;
                }
                if (string.IsNullOrWhiteSpace(_topic.Text))
                {
                    _topicLayout.Error = "Topic is required";
                    return;
                }
                if (string.IsNullOrWhiteSpace(_message.Text))
                {
                    _messageLayout.Error = "Message is required";
                    return;
                }

                var userService = new UserServices(_httpClient, _appAnalytics);
                // Disabling the button while the request is pending keeps a second tap from
                // sending the same message twice.
                btn.Text = "Sending...";
                btn.Clickable = false;

                // Values are trimmed before sending, so " Hi " goes out as "Hi".
                // ConfigureAwait(true) resumes on the captured UI context, so the views below can
                // be updated safely.
                if (await userService.WriteToUs(DataHolder.GetInstance.GetId(this),
                    _email.Text.Trim(), _topic.Text.Trim(), _message.Text.Trim()).ConfigureAwait(true))
                {
                    // Fields are cleared only on success; after a failure the text stays so the
                    // user can retry.
                    _email.Text = string.Empty;
                    _topic.Text = string.Empty;
                    _message.Text = string.Empty;
                    Toast.MakeText(this, "Thanks for your feedback", ToastLength.Long).Show();
                }
                else
                {
                    Toast.MakeText(this, "Sorry we encountered some error, please try again.", ToastLength.Long).Show();
                }
                btn.Text = "Send Now";
                btn.Clickable = true;
            };

        }

    }
}
