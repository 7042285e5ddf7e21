// Stands in for Android.Gms.Location (LocationServices, the fused location API, LocationRequest, ILocationListener):
// a listener that asks for updates hears the device's fix, now if there is one, else when the device sets one.
using Android.Gms.Common.Apis;
using Android.Locations;
using Android.OS;

namespace Android.Gms.Location
{
    public static class LocationServices
    {
        public static readonly Api API = new Api();

        public static readonly IFusedLocationProviderApi FusedLocationApi = new FusedLocationProvider();

        private sealed class FusedLocationProvider : Java.Lang.Object, IFusedLocationProviderApi
        {
            /// <summary>
            /// Does not check that the client is connected, as the real API does.
            /// </summary>
            public void RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener)
            {
                if (LocationManager.Fix != null)
                {
                    Looper.MainLooper.Post(() => listener.OnLocationChanged(LocationManager.Fix));
                }
                // Request settings are ignored: the listener hears each SetFix at once, on
                // SetFix's thread.
                LocationManager.FixChanged += listener.OnLocationChanged;
            }

            public void RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener)
            {
                LocationManager.FixChanged -= listener.OnLocationChanged;
            }
        }
    }

    public interface IFusedLocationProviderApi
    {
        void RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener);

        void RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener);
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Android.Locations.Location location);
    }

    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;

        public LocationRequest SetInterval(long millis)
        {
            return this;
        }

        public LocationRequest SetFastestInterval(long millis)
        {
            return this;
        }

        public LocationRequest SetPriority(int priority)
        {
            return this;
        }
    }
}
