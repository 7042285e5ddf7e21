/*
 * Base activity for screens that need one location fix. It checks and requests the location
 * permission, can prompt the user to turn GPS on, and gets a single location from the Play
 * services fused location provider. GetCurrentLocation builds and connects a GoogleApiClient. Once
 * connected, OnConnected subscribes to updates, and the first OnLocationChanged unsubscribes,
 * disconnects and passes the location to ApplyLocation, which subclasses override. A granted
 * permission result recreates the activity so its setup runs again with the permission in place.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common.Apis;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using WelteRel.Utility;
using Google.Android.Material.Snackbar;
using Google.Android.Material.Tabs;
using Java.Lang;
using AndroidX.AppCompat.Widget;
using AndroidX.ViewPager.Widget;
using WelteRel.Fragments;
using Newtonsoft.Json;
using AndroidString = Android.Text;
using AndroidResource = Android.Resource;
using JavaString = Java.Lang.String;
using WelteRel.Adapters;
using IxvoMex.Model.Interfaces;

namespace WelteRel.Activities
{
    [Activity(Label = "")]
    public abstract class LocationAwareActivity : BaseActivity, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener, Android.Gms.Location.ILocationListener
    {
        /// <summary>
        /// Set by GetCurrentLocation and read by the connection and location callbacks, so it is
        /// null until that method has run.
        /// </summary>
        protected GoogleApiClient googleApiClient;
        /// <summary>
        /// Request code passed to RequestPermissions and matched again in
        /// OnRequestPermissionsResult.
        /// </summary>
        private const int RequestLocationId = 0;
        /// <summary>
        /// Coarse and fine location are requested together, though CheckIfPermissionIsGranted tests
        /// only fine location.
        /// </summary>
        readonly string[] PermissionsLocation = {
          Android.Manifest.Permission.AccessCoarseLocation,
          Android.Manifest.Permission.AccessFineLocation
        };

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// A new client is built on every call and replaces the field; connecting is asynchronous,
        /// so the location arrives later through OnConnected and OnLocationChanged.
        /// </summary>
        public void GetCurrentLocation()
        {
            GoogleApiClient.Builder builder = new GoogleApiClient.Builder(this);
            builder.AddApi(Android.Gms.Location.LocationServices.API);
            builder.AddConnectionCallbacks(this);
            builder.AddOnConnectionFailedListener(this);
            googleApiClient = builder.Build();
            if (!googleApiClient.IsConnected)
            {
                googleApiClient.Connect();
            }
        }

        /// <summary>
        /// True only when fine location is granted and both the GPS and the network provider are
        /// on; a missing permission or either provider being off gives false.
        /// </summary>
        protected bool IsLocationServiceIsEnable()
        {
            if(CheckIfPermissionIsGranted())
            {
                LocationManager locationManager = GetSystemService(LocationService) as LocationManager;
                if (locationManager.IsProviderEnabled(LocationManager.GpsProvider) && locationManager.IsProviderEnabled(LocationManager.NetworkProvider))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// The positive button opens the system location settings and the negative one just closes
        /// the dialog; touching outside does not dismiss it, and nothing is shown while the
        /// activity is finishing.
        /// </summary>
        protected void ShowGPSDisabledAlertToUser(string message)
        {
            Dialog alert = new AlertDialog.Builder(this)
            .SetTitle("GPS disabled!")
            .SetMessage(message)
            .SetPositiveButton("Enable GPS", HandleOKButton)
            .SetNegativeButton("Cancel", (a, c) =>
            {
                return;
            })
            .Create();
            alert.SetCanceledOnTouchOutside(false);
            if (!this.IsFinishing)
            {
                alert.Show();
            }
        }

        private void HandleOKButton(object sender, DialogClickEventArgs e)
        {
            Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            StartActivity(intent);
        }

        protected bool CheckIfPermissionIsGranted()
        {
            return ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) == Permission.Granted;
        }

        /// <summary>
        /// When the system says a rationale should be shown, the request waits until the user taps
        /// Ok on the explanation; otherwise the permissions are requested at once.
        /// </summary>
        protected void AskForPermission(string message)
        {
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.AccessFineLocation))
            {
                Dialog alert = new AlertDialog.Builder(this)
                .SetTitle("Location Access!")
                .SetMessage(message)
                .SetPositiveButton("Ok", (o, s) =>
                {
                    ActivityCompat.RequestPermissions(this, PermissionsLocation, RequestLocationId);
                })
                .SetNegativeButton("Cancel", (a, c) =>
                {
                    return;
                })
                .Create();
                alert.SetCanceledOnTouchOutside(false);
                if (!this.IsFinishing)
                {
                    alert.Show();
                }
            }
            else
            {
                ActivityCompat.RequestPermissions(this, PermissionsLocation, RequestLocationId);
            }
        }



        /// <summary>
        /// Only the first grant result is checked, which follows the order of PermissionsLocation;
        /// on a grant the activity is recreated, while a denial or an empty result does nothing.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == RequestLocationId)
            {
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    this.Recreate();
                }
            }
        }

        /// <summary>
        /// Hook that receives the single fix; it does nothing unless a subclass overrides it.
        /// </summary>
        protected virtual void ApplyLocation(Location location)
        {

        }

        /// <summary>
        /// A failed connection is only logged to analytics with its error code; no location is
        /// delivered.
        /// </summary>
        public void OnConnectionFailed(Android.Gms.Common.ConnectionResult result)
        {
            _appAnalytics.TrackEvent("ErrorWhileConnectingGoogleClient", new Dictionary<string, string>() { { "ErrorCode", result.ErrorCode.ToString() } }, null);
        }

        /// <summary>
        /// Acts only while the client is connected, and the first fix disconnects it, so
        /// ApplyLocation runs once per GetCurrentLocation and later callbacks are ignored.
        /// </summary>
        public void OnLocationChanged(Location location)
        {
            if (googleApiClient.IsConnected)
            {
                Android.Gms.Location.LocationServices.FusedLocationApi.RemoveLocationUpdates(googleApiClient, this);
                googleApiClient.Disconnect();
                ApplyLocation(location);
            }
        }

        /// <summary>
        /// Subscribes this activity to high-accuracy fused location updates, which arrive in
        /// OnLocationChanged.
        /// </summary>
        public virtual void OnConnected(Bundle connectionHint)
        {
            Android.Gms.Location.LocationRequest locationRequest = new Android.Gms.Location.LocationRequest();
            locationRequest.SetInterval(1000).SetPriority(Android.Gms.Location.LocationRequest.PriorityHighAccuracy).SetFastestInterval(5000);
            Android.Gms.Location.LocationServices.FusedLocationApi.RequestLocationUpdates(googleApiClient, locationRequest, this);
        }

        public void OnConnectionSuspended(int cause)
        {

        }


    }
}
