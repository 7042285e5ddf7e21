// Stands in for Android.Locations.Location and LocationManager: the device's position fix (set by the device's
// "location LAT LON") and whether its providers are on (once the device has a fix).
using System;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        // The great-circle distance in metres, in results[0].
        public static void DistanceBetween(double startLatitude, double startLongitude, double endLatitude, double endLongitude, float[] results)
        {
            double Radians(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Radians(endLatitude - startLatitude) / 2), 2)
                + Math.Cos(Radians(startLatitude)) * Math.Cos(Radians(endLatitude)) * Math.Pow(Math.Sin(Radians(endLongitude - startLongitude) / 2), 2);
            results[0] = (float)(6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)));
        }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        // The device's current fix, or null.
        public static Location Fix { get; private set; }

        internal static event Action<Location> FixChanged;

        public static void SetFix(double latitude, double longitude)
        {
            Fix = new Location { Latitude = latitude, Longitude = longitude };
            FixChanged?.Invoke(Fix);
        }

        internal static void Reset()
        {
            Fix = null;
            FixChanged = null;
        }

        public bool IsProviderEnabled(string provider)
        {
            return Fix != null;
        }
    }
}
