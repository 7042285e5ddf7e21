/*
 * The first screen, where the user chooses to sign up, sign in or browse as a guest. The
 * fromUserAction extra decides whether the Up button is shown, which happens only when the extra
 * is absent, and it is forwarded to the next screen. Sign up and sign in both finish this screen
 * and start the chosen one. Guest mode asks for confirmation, fetches an unauthenticated token,
 * stores it with user id -2, and opens the restaurant list.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using WelteRel.Utility;
using Square.Picasso;
using IxvoMex.Service;
using IxvoMex.Utility;
using System;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace WelteRel.Activities
{
    [Activity(Label = "Hello Foodie!", Theme = "@style/CustomActionBarTheme", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class SignUpInOptionActivity : BaseActivity
    {

        private TextView _signIn;
        private Button _signUp, _continueAnonymous;
        private String _userAction;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            _internalScreenName = "StartScreen";
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Bind Base UI
        /// </summary>
        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.SignInSignUpOption);
            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            SetSupportActionBar(toolbar);

            // Null when the extra is absent, and then the Up button is enabled.
            _userAction = Intent.GetStringExtra("fromUserAction");

            if (_userAction == null)
            {
                SupportActionBar.SetHomeButtonEnabled(true);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            _signIn = FindViewById<TextView>(Resource.Id.signin);
            _signUp = FindViewById<Button>(Resource.Id.signup);
            _continueAnonymous = FindViewById<Button>(Resource.Id.anonymous);
        }

        /// <summary>
        /// Event Handler Method
        /// </summary>
        protected override void BindUIEventHandler()
        {
            _continueAnonymous.Click += ContinueWithoutLogin;
            _signUp.Click += SignUp;
            _signIn.Click += SignIn;
        }

        private void SignUp(object sender, EventArgs e)
        {
            _appAnalytics.TrackClickEvent("SignUp", this.Title);
            // Records the registration start time in ticks in DataHolder for later use.
            DataHolder.GetInstance.RegistrationStartTime = System.DateTime.Now.Ticks;
            Intent intent = new Intent(this, typeof(RegisterUserActivity));
            Finish();
            // Forwarded under the name fromLogin, whereas SignIn forwards it as fromUserAction.
            intent.PutExtra("fromLogin", _userAction);
            StartActivity(intent);
        }

        private void SignIn(object sender, EventArgs e)
        {
            _appAnalytics.TrackClickEvent("SignIn", this.Title);
            Intent intent = new Intent(this, typeof(SignInActivity));
            Finish();
            intent.PutExtra("fromUserAction", _userAction);
            StartActivity(intent);
        }

        private void ContinueWithoutLogin(object sender, EventArgs e)
        {
            _appAnalytics.TrackClickEvent("ContinueWithLogin", this.Title);

            #region @Show Limited Access Popup
            Android.App.AlertDialog.Builder mBuilder = new AlertDialog.Builder(this);
            mBuilder.SetTitle("Limited Features!");
            mBuilder.SetMessage("You are free to check out digital menu and general information of our restaurant partners. To place an order or to book a table, you will have to register yourself. Do you want to continue?");
            // The dialog cannot be dismissed without pressing one of its buttons.
            mBuilder.SetCancelable(false);
            mBuilder.SetPositiveButton("Yes",async(o, c) =>
            {
                // Go Back Guest Mode
                Button btn = (Button)sender;
                try
                {
                    // btn is the Continue button captured from the outer handler. It shows a
                    // loading state until the token call ends, whether it succeeds or fails.
                    ButtonLoadingState(btn, "Processing...");
                    _appAnalytics.TrackClickEvent("ContinueWithLogin_Confirmation_Yes", Title);
                    string token = await new UserServices(_httpClient, _appAnalytics).GetUnAuthToken();                    
                    var editor = _preferenceManager.Edit();
                    // The guest flag, user id -2 and the token are saved together before the
                    // restaurant list opens.
                    editor.PutBoolean("anonymous_login", true);
                    editor.PutInt("user_id", -2);
                    editor.PutString("authToken", token);
                    editor.Apply();
                    Intent intent = new Intent(this, typeof(RestaurantActivity));
                    StartActivity(intent);
                    // Finishing after StartActivity removes this screen from the back stack.
                    Finish();
                }
                catch (Exception ex)
                {
                    GenerateAlert.ShowGenericAlert(this, ex, this.Title, "ContinueWithoutLogin", _appAnalytics);
                }
                finally
                {
                    ButtonResetState(btn);
                }
            }
            );
            mBuilder.SetNegativeButton("No", (o, c) =>
            {
                _appAnalytics.TrackClickEvent("ContinueWithLogin_Confirmation_No", Title);
            }
            );
            // Showing a dialog on an activity that is finishing fails, so it is skipped in that
            // case.
            if (!this.IsFinishing)
            {
                mBuilder.Show();
            }
            #endregion
        }
    }
}
