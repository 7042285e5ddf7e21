// Stands in for Android.Gms.Maps.Model (LatLng, MarkerOptions, Marker, BitmapDescriptorFactory): a marker's place,
// title and icon.
namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public string Title { get; private set; }

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        /// <summary>
        /// The icon is not kept.
        /// </summary>
        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            return this;
        }
    }

    public class Marker : Java.Lang.Object
    {
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
    }

    public static class BitmapDescriptorFactory
    {
        public const float HueBlue = 240;

        /// <summary>
        /// Ignores hue: every descriptor is the same empty object.
        /// </summary>
        public static BitmapDescriptor DefaultMarker(float hue)
        {
            return new BitmapDescriptor();
        }
    }
}
