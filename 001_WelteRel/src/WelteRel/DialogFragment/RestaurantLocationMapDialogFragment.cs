/*
 * Shows a restaurant's name, an optional address and a Google map centred on its location with a
 * blue marker. The map is a MapFragment looked up by id in the supplied activity's
 * FragmentManager. OnCreateView requests it asynchronously with this fragment as the callback,
 * OnMapReady configures it, and OnDestroyView removes that map fragment from the activity's
 * manager.
 */
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace WelteRel.DialogFragment
{
    public class RestaurantLocationMapDialogFragment : AppCompatDialogFragment, IOnMapReadyCallback
    {
        private readonly LatLng _location;
        private readonly string _name;
        private readonly string _address;
        /// <summary>
        /// Used for its FragmentManager, where the map fragment is found and later removed.
        /// </summary>
        private readonly AppCompatActivity _activity;
        public RestaurantLocationMapDialogFragment(LatLng location, string name, string address, AppCompatActivity activity)
        {
            _location = location;
            _name = name;
            _address = address;
            _activity = activity;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RetainInstance = true;
            SetStyle((int)DialogFragmentStyle.NoTitle, Resource.Style.ObvevoTheme);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
           
            var view = inflater.Inflate(Resource.Layout.MapDialog, container, false);
            var name = view.FindViewById<TextView>(Resource.Id.custom_title);
            var address = view.FindViewById<TextView>(Resource.Id.address_label);
            // A null, empty or whitespace-only address hides the label instead of showing a blank
            // line.
            if (!string.IsNullOrWhiteSpace(_address))
            {
                address.Visibility = ViewStates.Visible;
                address.Text = _address;
            }
            else
            {
                address.Visibility = ViewStates.Gone;
            }
            name.Text = string.Format("{0}", _name);
            var map = (MapFragment)_activity.FragmentManager.FindFragmentById(Resource.Id.map2);
            // OnMapReady is called later, once the map is available.
            map.GetMapAsync(this);
            
            return view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Removes the map fragment when this view is torn down, if the fragment is still
            // present.
            var fragment = _activity.FragmentManager.FindFragmentById(Resource.Id.map2);
            if (fragment != null)
            {
                var trans = _activity.FragmentManager.BeginTransaction();
                trans.Remove(fragment);
                trans.Commit();
            }
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            if(googleMap != null)
            {
                googleMap.MapType = GoogleMap.MapTypeNormal;
                // Turns on the device-location layer, which requires location permission at
                // runtime.
                googleMap.MyLocationEnabled = true;
                // Animates to the location at zoom level 15 on the Google Maps zoom scale.
                googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(_location, 15));
                var marker = new MarkerOptions()
                                   .SetPosition(_location)
                                   .SetTitle(_name)
                                   .SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueBlue));

                googleMap.AddMarker(marker);
            }
        }
    }
}
