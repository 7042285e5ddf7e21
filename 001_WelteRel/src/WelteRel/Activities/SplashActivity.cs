/*
 * Serves as the launcher entry point and decides which screen opens first. It starts App Center,
 * clears search preferences and reloads persisted order history, then routes the user: to the
 * intro (once) or sign-in options when not fully signed in, to the wallet for a "mywallet" deep
 * link, to a running order if the server reports one, and otherwise to the restaurant list.
 * Failures in the network calls are logged to analytics and do not stop the routing.
 */
using Android.App;
using Android.Content;
using Android.OS;
using IxvoMex.Model;
using IxvoMex.Service;
using WelteRel.Utility;
using System;
using AndroidX.Preference;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;
using Android.Content.PM;
using IxvoMex.Utility;

namespace WelteRel.Activities
{
  
    /// <summary>
    /// NoHistory keeps the splash out of the back stack. The ConfigurationChanges flags mean
    /// rotation does not recreate the activity, so the async routing in OnCreate is not started a
    /// second time.
    /// </summary>
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, Icon = "@drawable/ic_launcher", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SplashActivity : Activity
    {
        /// <summary>
        /// The method is async void, so the awaited calls below finish after OnCreate has returned
        /// and any exception is handled only by the try blocks here.
        /// </summary>
        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            ConfigureAppCenterSDK();
            
            int userId = DataHolder.GetInstance.GetId(this);

            var preferenceManager = PreferenceManager.GetDefaultSharedPreferences(this);
            //Remove Search Settings
            AndroidBasedMethods.ClearSearchPrefrence(this);
            AndroidBasedMethods.ClearOrderHistory();
            AndroidBasedMethods.LoadPersistedOrderHistory(this, DataHolder.GetInstance.AppAnalytics(this));

            try
            {
                // A "close" extra is a request to leave the app: the task moves to the background
                // and the splash finishes before any routing.
                if (Intent.GetBooleanExtra("close", false))
                {
                    MoveTaskToBack(true);
                    Finish();
                    return;
                } 

                Boolean userMobileVerified = DataHolder.GetInstance.IsMobileVerified(this);
                Boolean userLoggedIn = preferenceManager.GetBoolean("logged_in", false);
                Boolean userAuthenticated = DataHolder.GetInstance.Auhthenticated(this);
                string registration_id = preferenceManager.GetString(Constants.DeviceGCMRegistrationPrefKey, ""); 

                var systemLevelSettingService = new SystemLevelSettingService(DataHolder.GetInstance.HttpClient(this), DataHolder.GetInstance.AppAnalytics(this));

                try
                {
                    // Fetching cuisines is best effort. A failure is tracked and routing
                    // continues.
                    await systemLevelSettingService.GetAllCusines();
                }
                catch (Exception ex)
                {
                    DataHolder.GetInstance.AppAnalytics(this).TrackException(ex, "Splash", "OnCreate");
                }

                // Any one of the three flags being false counts as not signed in.
                if (!userLoggedIn || !userMobileVerified || !userAuthenticated) 
                {
                    if (preferenceManager.GetBoolean("introDone", false) == false)
                    {
                        // "introDone" is saved before the intro starts, so the intro appears only
                        // on the first such launch and later launches go to
                        // SignUpInOptionActivity.
                        var edit = preferenceManager.Edit();
                        edit.PutBoolean("introDone", true);
                        edit.Apply();
                        StartActivity(typeof(IntroductionActivity));
                        return;
                    }

                    StartActivity(typeof(SignUpInOptionActivity));
                }
                else if (userAuthenticated & userMobileVerified)
                {
                    var gotoPage = Intent.GetStringExtra("goto");

                    if (!string.IsNullOrEmpty(gotoPage) && String.Compare(gotoPage, "mywallet", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        var walletIntent = new Android.Content.Intent(this, typeof(WalletActivity)); 
                        walletIntent.PutExtra(Constants.FROMPUSHNOTIFICATION, true);
                        StartActivity(walletIntent);
                        return;
                    }

                    try
                    {
                        var userServices = new UserServices(DataHolder.GetInstance.HttpClient(this), DataHolder.GetInstance.AppAnalytics(this));
                        // If this lookup throws, the error is logged and the code falls through to
                        // RestaurantActivity.
                        var orderDetail = await userServices.GetRunningOrder(userId);

                        if (orderDetail != null) {
                            var runningOrderIntent = new Android.Content.Intent(this, typeof(InHouseRestaurantHomeActivity));
                            DataHolder.GetInstance.SetCurrentRunningOrderId(this, orderDetail.Id);
                            DataHolder.GetInstance.SetSelectedRestauratId(this, orderDetail.RestaurantId);
                            // The order and restaurant ids are stored before the activity starts,
                            // and ClearTop removes any copy of that activity already above it in
                            // the stack.
                            runningOrderIntent.AddFlags(ActivityFlags.ClearTop);
                            StartActivity(runningOrderIntent);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        DataHolder.GetInstance.AppAnalytics(this).TrackException(ex, "Splash", "OnCreate");
                    }

                    var activity = new Android.Content.Intent(this, typeof(RestaurantActivity));

                    StartActivity(activity);
                }
            }
            catch (Exception ex)
            {
                DataHolder.GetInstance.AppAnalytics(this).TrackException(ex, "Splash", "OnCreate");
            }
        }

        public override void OnBackPressed()
        {
            // Back exits to the home screen instead of returning to a previous activity.
            MoveTaskToBack(true);
            Finish();
        }

        private void ConfigureAppCenterSDK()
        {
            // Staging builds also register Distribute, and its automatic update check is turned
            // off before AppCenter.Start. Other builds register only Analytics and Crashes.
            var isStaging = AndroidBasedMethods.IsStagingEnv(this);
            if (isStaging)
            {
                Distribute.DisableAutomaticCheckForUpdate();
                AppCenter.Start("<staging-app-center-secret>",
               typeof(Analytics),
               typeof(Crashes),
               typeof(Distribute));
            }
            else
            {
                AppCenter.Start("<app-center-secret>",
              typeof(Analytics),
              typeof(Crashes));
            }
        }
    }
}
