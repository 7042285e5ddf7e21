/*
 * Base class for the app's screens. OnCreate builds the view through the two abstract hooks and
 * loads the user's id, email and first name from DataHolder. It then shows an upgrade prompt when
 * the installed version is below the server's minimum. After that it registers a Firebase
 * messaging token with the server when none is stored. OnStart and OnStop bracket each visit so
 * its length reaches analytics, and subclasses also get helpers for restarting from the splash
 * screen and for a button loading state.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Preference;
using IxvoMex.Model.Interfaces;
using Android.Gms.Extensions;
using Firebase.Iid;
using WelteRel.Utility;

namespace WelteRel.Activities
{
    /// <summary>
    /// Keyboard, orientation and screen-size changes are declared as handled here, so Android does
    /// not recreate the activity on rotation and OnCreate's network work does not run again then.
    /// </summary>
    [Activity(Theme = "@style/CustomActionBarTheme", Label = "Base Activity", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public abstract class BaseActivity : AppCompatActivity
    {
        protected int _userId;
        protected string _emailId;
        protected string _userFirstName;
        protected IHttpClient _httpClient;
        protected IAppAnalytics _appAnalytics;
        protected ISharedPreferences _preferenceManager;
        protected string _internalScreenName = string.Empty;
        protected long _screenVisitStartTimeTicks = DateTime.Now.Ticks;

        /// <summary>
        /// OnCreate calls this before the HTTP client, analytics and preferences are assigned, so
        /// overrides should only inflate views. The layout hook runs before the handler hook so the
        /// views exist when events are attached.
        /// </summary>
        protected abstract void BindUILayout();
        protected abstract void BindUIEventHandler();

        /// <summary>
        /// Declared async void, so it returns to a subclass's OnCreate at its first pending await.
        /// The token registration below can therefore still be running when the subclass starts its
        /// own loading.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            BindUILayout();
            BindUIEventHandler();
            SetupUserData();

            _httpClient = DataHolder.GetInstance.HttpClient(this);
            _appAnalytics = DataHolder.GetInstance.AppAnalytics(this);
            _preferenceManager = PreferenceManager.GetDefaultSharedPreferences(this);

            // Check mandatory MinimumSupported Version
            var customSettingService = new IxvoMex.Service.SystemLevelSettingService(_httpClient, _appAnalytics);
            // The highest entry that parses as an integer wins, and entries that don't parse count
            // as 0. For example {"12", "x", "15"} gives 15, so installed version 14 gets the
            // upgrade alert; an empty set leaves 0.
            var minSupportedVersions = customSettingService.GetMinSupportedVersion();
            int maxVal = 0;
            foreach (var val in minSupportedVersions)
            {
                maxVal = Math.Max(maxVal, int.TryParse(val, out var version) ? version : 0);
            }
            if (int.Parse(Utility.AndroidBasedMethods.GetAppVersionNumber(this)) < maxVal)
            {
                var uri = Android.Net.Uri.Parse("market://details?id=com.quadatra.androidapp");
                var intent = new Intent(Intent.ActionView, uri);
                try
                {
                    Utility.GenerateAlert.ShowMessage(this, IxvoMex.Utility.Constants.MustUpgradeMessage, "Alert", true, intent);
                }
                catch (ActivityNotFoundException ex)
                {
                    // Client does not have play store installed.
                    _appAnalytics.TrackException(ex, "BaseActivity", "OpenPlayStore");
                }
            }

            try
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                DataHolder.GetInstance.Auhthenticated(this);
                // The token saved after a successful server call is preferred. The second key is
                // read only when the first is absent (null), not when it holds an empty string.
                string deviceFCMToken = prefs.GetString(IxvoMex.Utility.Constants.DeviceGCMRegistrationPrefKey, null) ?? prefs.GetString(IxvoMex.Utility.Constants.NEW_FCMId, string.Empty);

                // A fresh token is fetched only when none is stored and a user is signed in (id
                // above 0).
                if (string.IsNullOrWhiteSpace(deviceFCMToken) && _userId > 0)
                {
                    var userService = new IxvoMex.Service.UserServices(_httpClient, _appAnalytics);

                    // Get default token where app was installed and user have just logged in
                    var result = await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>()
                        .ConfigureAwait(true);
                    deviceFCMToken = result.Token;

                    bool tokenSavedInServer = !string.IsNullOrWhiteSpace(deviceFCMToken);
                    if (tokenSavedInServer)
                        tokenSavedInServer = await userService.SendFCMRegistrationTokenToServer(_userId, deviceFCMToken).ConfigureAwait(true);

                    // The token is saved locally only after the server accepts it, so an empty or
                    // rejected token leaves the preference unset and the next OnCreate tries
                    // again.
                    if (tokenSavedInServer)
                    {
                        ISharedPreferencesEditor editor = prefs.Edit();
                        editor.PutString(IxvoMex.Utility.Constants.DeviceGCMRegistrationPrefKey, deviceFCMToken);
                        editor.Apply();
                    }
                }
            }
            catch (Exception ex)
            {
                _appAnalytics.TrackException(ex, Title, "RegisterToGCMInBaseActivity", new Dictionary<string, string>() { { "Where", "GCMRegisterInBaseActivity" } });
            }
        }

        /// <summary>
        /// Goes back to SplashActivity: ClearTop removes activities above an existing splash
        /// instance in the task, and Finish closes this screen.
        /// </summary>
        public void CrashRecovery()
        {
            Intent intent = new Intent(this, typeof(SplashActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// Checks the requested values in order (restaurant, order, user). The first one that is
        /// missing or not positive triggers CrashRecovery and the rest are skipped; by default only
        /// the restaurant id is required.
        /// </summary>
        protected void CheckRequiredData(bool restaurantId = true, bool orderId = false, bool userId = false)
        {
            if (restaurantId)
            {
                if (DataHolder.GetInstance == null || DataHolder.GetInstance.GetSelectedRestauratId(this) <= 0)
                {
                    CrashRecovery();
                    return; // to make sure no more statements are executed.
                }
            }
            if (orderId)
            {
                if (DataHolder.GetInstance == null || DataHolder.GetInstance.GetCurrentRunningOrderId(this) <= 0)
                {
                    CrashRecovery();
                    return;
                }
            }
            if (userId)
            {
                if (DataHolder.GetInstance.GetId(this) <= 0)
                {
                    CrashRecovery();
                    return;
                }
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item != null && item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            else
                return base.OnOptionsItemSelected(item);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // User data is reloaded on every start so the fields reflect DataHolder changes made
            // while another screen was in front.
            SetupUserData();
            _screenVisitStartTimeTicks = DateTime.Now.Ticks;
        }
        protected override void OnStop()
        {
            base.OnStop();
            // Reports _internalScreenName if set, otherwise Title, with the visit length in ticks;
            // a 3 second visit sends 30,000,000.
            _appAnalytics.TrackAppScreen(string.IsNullOrEmpty(_internalScreenName) ? Title : _internalScreenName, (DateTime.Now.Ticks - _screenVisitStartTimeTicks));
        }

        public override void OnBackPressed()
        {
            Finish();
        }

        void SetupUserData()
        {
            _emailId = DataHolder.GetInstance.GetEmailid(this);
            _userId = DataHolder.GetInstance.GetId(this);
            _userFirstName = DataHolder.GetInstance.GetFirstName(this);
        }

        /// <summary>
        /// Saves the current text in Tag so ButtonResetState can restore it, and blocks clicks at
        /// half opacity while work runs.
        /// </summary>
        protected virtual void ButtonLoadingState(Button btn, string loadingText = "Processing...")
        {
            if (btn != null)
            {
                btn.Tag = btn.Text;
                btn.Clickable = false;
                btn.Text = loadingText;
                btn.Alpha = 0.5f;
            }
        }

        protected virtual void ButtonResetState(Button btn)
        {
            if (btn != null)
            {
                btn.Clickable = true;
                // Uses the text saved in Tag, or keeps the current text if Tag was never set, e.g.
                // "Send" → "Sending..." → "Send".
                btn.Text = string.Format("{0}", btn.Tag ?? btn.Text);
                btn.Alpha = 1f;
            }
        }
    }
}
