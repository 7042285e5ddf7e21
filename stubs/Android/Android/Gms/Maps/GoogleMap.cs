// Stands in for Android.Gms.Maps (MapFragment, GoogleMap, IOnMapReadyCallback, CameraUpdateFactory): a map keeps its
// type, camera and markers; GetMapAsync hands the map over on the UI thread.
using System.Collections.Generic;
using Android.Gms.Maps.Model;
using Android.OS;

namespace Android.Gms.Maps
{
    public class MapFragment : Java.Lang.Object
    {
        public GoogleMap Map { get; } = new GoogleMap();

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            Looper.MainLooper.Post(() => callback.OnMapReady(Map));
        }
    }

    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;

        public int MapType { get; set; }

        public bool MyLocationEnabled { get; set; }

        public CameraUpdate Camera { get; private set; }

        /// <summary>
        /// Keeps each added MarkerOptions, a list Android's GoogleMap does not have.
        /// </summary>
        public List<MarkerOptions> Markers { get; } = new List<MarkerOptions>();

        public void AnimateCamera(CameraUpdate update)
        {
            // Takes the new camera at once, with no animation.
            Camera = update;
        }

        public Marker AddMarker(MarkerOptions options)
        {
            Markers.Add(options);
            return new Marker();
        }
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(LatLng target, float zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public LatLng Target { get; }

        public float Zoom { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom)
        {
            return new CameraUpdate(latLng, zoom);
        }
    }
}
