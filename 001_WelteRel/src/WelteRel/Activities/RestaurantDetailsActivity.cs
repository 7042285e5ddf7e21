/*
 * Shows one restaurant's detail screen. OnCreate sets the analytics screen name, runs the base
 * setup and a data check, then awaits BindData. BindData builds the map location from the
 * coordinates already held in the shared DataHolder, fetches the detail from RestaurantService
 * while a progress bar hides the content, sets the title and hands off to BindUI. BindUI turns the
 * booking and menu settings into two flags, fills the views through ShowRestaurantDetails, writes
 * the loaded restaurant's data back into DataHolder, and then asks the map fragment for its map,
 * which arrives in OnMapReady. Fetch failures show a generic alert, while map failures are only
 * tracked.
 */
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using WelteRel.Utility;
using Newtonsoft.Json;
using Square.Picasso;
using IxvoMex.Model;
using IxvoMex.Service;
using IxvoMex.Utility;
using System.Linq;
using System.Threading.Tasks;
using static Android.Gms.Maps.GoogleMap;
using static AndroidX.AppCompat.Widget.SearchView;
using Exception = System.Exception;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace WelteRel.Activities
{
    [Activity(Theme = "@style/CustomActionBarTheme", Label = "@string/RestaurantDetails")]
    public class RestaurantDetailsActivity : BaseActivity, IOnMapReadyCallback
    {
        /// <summary>
        /// Fallback text for timings, specials, deals and price for two when the detail has nothing
        /// to show.
        /// </summary>
        private const string NOT_AVAILABLE = "Not Available";

        /// <summary>
        /// Restaurant detail loaded by BindData. It is null until the fetch completes, and BindUI
        /// and ShowRestaurantDetails read it without a null check, so they must run only after it
        /// is set.
        /// </summary>
        Restaurant _detail;
        private ImageView _restaurantImage;
        private TextView _website;
        private ImageView _websiteIcon;
        private TextView _contactNumber;
        private TextView _timings;
        private TextView _address;
        private TextView _cuisines;
        private TextView _restaurantType;
        private TextView _servingType;
        private TextView _facilitiesTitle;
        private TextView _facilities;
        private TextView _deals;
        private TextView _todaysSpecial;
        private TextView _priceForTwo;
        private TextView _appFamousCuisinesDisplayTitle, _appFamousCuisinesDisplay;
        private Button _viewMenu, _bookTable;

        /// <summary>
        /// Assigned only in OnMapReady, and only when the fragment delivers a non-null map.
        /// </summary>
        private GoogleMap _googleMap = null;
        private MapFragment _mapFragment;
        /// <summary>
        /// Built in BindData from the DataHolder coordinates before the fetch runs. BindUI later
        /// updates DataHolder but does not touch this field.
        /// </summary>
        private LatLng _restaurantLocation;
        /// <summary>
        /// These two flags are set to true by BindUI when the matching partner setting is enabled.
        /// They decide whether the menu and booking buttons are shown.
        /// </summary>
        bool _showBookingsIcon;
        bool _showMenuIcon;
        TextView _ratingDetail;
        RatingBar _avgRating;
        LinearLayout _container;
        ProgressBar _progressBar;
        /// <summary>
        /// async void lets the lifecycle override await the fetch. OnCreate returns to Android at
        /// the first await, so the screen can appear with the progress bar while BindData is still
        /// running.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // Set before base.OnCreate, and reused as the screen name in the analytics and alert
            // calls below.
            _internalScreenName = "RestaurantDetail";
            base.OnCreate(savedInstanceState);            
            CheckRequiredData(true, false, false);
            await BindData();
        }

        /// <summary>
        /// Bind Base UI
        /// </summary>
        protected override void BindUILayout()
        {
            // The layout must be set before any FindViewById call below, otherwise every lookup
            // returns null.
            SetContentView(Resource.Layout.RestaurantDetail);
            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            // The toolbar has to be installed as the support action bar before SupportActionBar is
            // used on the next two lines.
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _website = FindViewById<TextView>(Resource.Id.website);
            _websiteIcon = FindViewById<ImageView>(Resource.Id.web_icon);
            _address = FindViewById<TextView>(Resource.Id.restaurant_address);
            _contactNumber = FindViewById<TextView>(Resource.Id.restaurant_phone);
            _cuisines = FindViewById<TextView>(Resource.Id.restaurant_cuisines);
            _timings = FindViewById<TextView>(Resource.Id.restaurant_timings);
            _restaurantImage = FindViewById<ImageView>(Resource.Id.restaurant_image);
            _restaurantType = FindViewById<TextView>(Resource.Id.restaurant_type);
            _servingType = FindViewById<TextView>(Resource.Id.serve_type);
            _facilitiesTitle = FindViewById<TextView>(Resource.Id.facilities_title);
            _facilities = FindViewById<TextView>(Resource.Id.facilities);
            _deals = FindViewById<TextView>(Resource.Id.deals);
            _todaysSpecial = FindViewById<TextView>(Resource.Id.specials);
            _priceForTwo = FindViewById<TextView>(Resource.Id.price_two);
            _appFamousCuisinesDisplay = FindViewById<TextView>(Resource.Id.appFamousCuisinesDisplay);
            _appFamousCuisinesDisplayTitle = FindViewById<TextView>(Resource.Id.appFamousCuisinesDisplayTitle);
            _viewMenu = FindViewById<Button>(Resource.Id.menu);
            _bookTable = FindViewById<Button>(Resource.Id.book);
            _ratingDetail = FindViewById<TextView>(Resource.Id.avgRatingAmount);
            _avgRating = FindViewById<RatingBar>(Resource.Id.avgRating);
            // BindData swaps the visibility of the container and the progress bar while it loads.
            _container = FindViewById<LinearLayout>(Resource.Id.container);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.progress_bar);

        }

        /// <summary>
        /// Event Handler Method
        /// </summary>
        protected override void BindUIEventHandler()
        {
        }

        /// <summary>
        /// Callback from GetMapAsync in BindUI. It sets the normal map type, turns on the
        /// my-location layer, animates to _restaurantLocation, and adds a blue marker titled with
        /// the name that ShowRestaurantDetails stored in DataHolder. Any exception, such as one
        /// raised when location permission is missing for the my-location layer, is sent to
        /// analytics, and the map is left as it is.
        /// </summary>
        public void OnMapReady(GoogleMap map)
        {
            try
            {                
                if (map != null)
                {
                    _googleMap = map;
                    _googleMap.MapType = GoogleMap.MapTypeNormal;
                    _googleMap.MyLocationEnabled = true;
                    // Zoom 15 frames a few streets around the point.
                    _googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(_restaurantLocation, 15));

                    var markerOptions = new MarkerOptions()
                        .SetPosition(_restaurantLocation)
                        .SetTitle(DataHolder.GetInstance.SelectedRestaurantName)
                        .SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueBlue));
                    _googleMap.AddMarker(markerOptions);
                }
            }
            catch (Exception ex)
            {
                _appAnalytics.TrackException(ex, "Restaurant Detail", "On Map Ready");
            }
        }

        /// <summary>
        /// Bind UI Data
        /// </summary>
        private async Task BindData()
        {
            // The coordinates come from DataHolder as set before this screen opened. This line
            // sits outside the try block, so it runs even if the fetch later fails.
            _restaurantLocation = new LatLng(DataHolder.GetInstance.SelectedRestaurantLatitude, DataHolder.GetInstance.SelectedRestaurantLongitude);
            try
            {
                // The content is hidden and the spinner shown while fetching. The finally block
                // reverses this on both success and failure.
                _progressBar.Visibility = Android.Views.ViewStates.Visible;
                _container.Visibility = Android.Views.ViewStates.Gone;
                // The selected restaurant id is read from DataHolder twice, once for the service
                // constructor and once for GetDetail. The current user id is passed in both places
                // as well.
                _detail = await new RestaurantService(_httpClient, _appAnalytics, DataHolder.GetInstance.GetSelectedRestauratId(this), _userId).GetDetail(DataHolder.GetInstance.GetSelectedRestauratId(this), _userId, true);
                 
                 // The title becomes the name and area joined by a comma, for example "Name,
                 // Area".
                 Title = _detail.Name+", "+ _detail.Area;
                 // BindUI runs inside the try block, so any exception while filling the views also
                 // ends in the generic alert.
                 BindUI();

            }
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(this, ex, _internalScreenName, "BindData", _appAnalytics, true);
            }
            finally
            {
                // This runs after a failure too, so the container becomes visible holding whatever
                // views were filled before the error.
                _progressBar.Visibility = Android.Views.ViewStates.Gone;
                _container.Visibility = Android.Views.ViewStates.Visible;
            }
        }

        /// <summary>
        /// Turns the partner settings into button flags, refreshes the options menu, fills the
        /// views, and then starts the asynchronous map load. The map is requested last, so the
        /// marker title that OnMapReady reads is the name ShowRestaurantDetails has just written to
        /// DataHolder.
        /// </summary>
        private void BindUI()
        {

            // A null setting counts as disabled. Only a status equal to
            // PartnerSettings.Status.Enable sets the flag.
            if ((_detail.TableBookingSetting != null) && (_detail.TableBookingSetting.Status == (int)PartnerSettings.Status.Enable))
            {
                _showBookingsIcon = true;
            }

            if ((_detail.MenuSettings != null) && (_detail.MenuSettings.Status == (int)PartnerSettings.Status.Enable))
            {
                _showMenuIcon = true;
            }

            // Asks Android to rebuild the options menu so it is recreated after the flags above
            // are set.
            InvalidateOptionsMenu();

            ShowRestaurantDetails();

            /*
            * INTIALIZE MAP
            */
            try
            {
                // If the map fragment is missing, the call on it throws. The catch only records
                // the error, so the screen simply has no map.
                _mapFragment = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.map);
                _mapFragment.GetMapAsync(this);
            }
            catch (Exception ex)
            {
                _appAnalytics.TrackException(ex, _internalScreenName, "BindUI");
            }

        }

        /// <summary>
        /// Copies each part of _detail into its view and picks fallbacks for missing data. It also
        /// writes the restaurant's id, name, location, phone and table data into DataHolder, where
        /// OnMapReady reads the name for its marker.
        /// </summary>
        private void ShowRestaurantDetails()
        {
            if (_detail.GuestAvgRating > 0)
            {
                _ratingDetail.Visibility = Android.Views.ViewStates.Visible;
                _avgRating.Visibility = Android.Views.ViewStates.Visible;
                // The rating is rounded to one decimal, so 4.26 becomes 4.3.
                _avgRating.Rating = (float)System.Math.Round((_detail.GuestAvgRating), 1);
                // The format keeps at least one decimal place. For example, a rating of 4.3 with
                // 12 ratings gives "(4.3) 12 ratings", while a count of 1 or less uses the word
                // "rate".
                _ratingDetail.Text = string.Format("({0:0.0##}) " + _detail.TotalTimeRated + " " + (_detail.TotalTimeRated > 1 ? "ratings" : "rate"), _avgRating.Rating);
            }
            else
            {
                // With no rating, the bar stays visible with zero stars and the text is blanked.
                _ratingDetail.Visibility = Android.Views.ViewStates.Visible;
                _ratingDetail.Text = string.Empty;
                _avgRating.Rating = 0;
                _avgRating.Visibility = Android.Views.ViewStates.Visible;
            }
            // Bind Image            
            Picasso.Get().CancelRequest(_restaurantImage);
            // The pending Picasso load for this view was cancelled just above, so an earlier
            // request cannot overwrite this one. The partner logo for the selected id serves as
            // the placeholder while loading, and as the image itself when there is no path.
            if (!string.IsNullOrEmpty(_detail.CompleteBrandImagePath))
            {
                Picasso.Get().Load(_detail.CompleteBrandImagePath).Fit().Placeholder(AndroidBasedMethods.GetPartnerLogo(this, DataHolder.GetInstance.GetSelectedRestauratId(this))).Into(_restaurantImage);
            }
            else
            {
                _restaurantImage.SetImageResource(AndroidBasedMethods.GetPartnerLogo(this, DataHolder.GetInstance.GetSelectedRestauratId(this)));
            }


            //Bind Website
            if (!string.IsNullOrEmpty(_detail.WebsiteURL))
            {
                _website.Text = _detail.WebsiteURL.Trim();

                // The whole trimmed URL becomes one clickable span. ExclusiveExclusive keeps text
                // inserted at either edge out of the span.
                SpannableString s = new SpannableString(_website.Text);
                GenericClickableSpan termsConditionSpan = new GenericClickableSpan();
                termsConditionSpan.Click += (view) =>
                {
                    // Passes the untrimmed field, because OpenURLIntent trims it itself.
                    OpenURLIntent(_detail.WebsiteURL);
                };

                s.SetSpan(termsConditionSpan, 0, (s.Length()), SpanTypes.ExclusiveExclusive);

                _website.TextFormatted = s;

                // Without LinkMovementMethod, the TextView ignores taps on the span.
                _website.MovementMethod = new Android.Text.Method.LinkMovementMethod();
            }
            else
            {
                // Both the link and its icon are hidden when there is no website.
                _website.Visibility = Android.Views.ViewStates.Gone;
                _websiteIcon.Visibility = Android.Views.ViewStates.Gone;
            }
            //Bind Cuisines
            _cuisines.Text = _detail.AppCuisinesDisplay;

            //RestaurantType
            _restaurantType.Text = _detail.AppTypeOfDisplay;//Service Type of restaurant type - Casual,Cafe,QSR etc.

            //Bind ServingType


            _servingType.Text = _detail.AppServingTypeDisplay;

            //Bind Contact Number
            if (!string.IsNullOrEmpty(_detail.MobileNumberPrimary))
            {
                // Picks the first non-empty value among mobile primary, mobile secondary and
                // landline primary. Otherwise it falls back to landline secondary, even if that is
                // empty or null.
                _contactNumber.Text = _detail.MobileNumberPrimary;
            }
            else if (!string.IsNullOrEmpty(_detail.MobileNumberSecondary))
            {
                _contactNumber.Text = _detail.MobileNumberSecondary;
            }
            else
            {
                if (!string.IsNullOrEmpty(_detail.LandLinePrimary))
                {
                    _contactNumber.Text = _detail.LandLinePrimary;
                }
                else
                {
                    _contactNumber.Text = _detail.LandLineSecondary;
                }
            }

            //set partnerId here
            DataHolder.GetInstance.SetSelectedRestauratId(this, _detail.Id);
            // The selected id now comes from the fetched detail, and the running order id is reset
            // to 0.
            DataHolder.GetInstance.SetCurrentRunningOrderId(this, 0);
            DataHolder.GetInstance.SelectedRestaurantLocation = _detail.Area;
            DataHolder.GetInstance.SelectedRestaurantName = _detail.Name;
            DataHolder.GetInstance.SelectedRestaurantLatitude = _detail.Latitude;
            DataHolder.GetInstance.SelectedRestaurantLongitude = _detail.Longitude;
            // This stores the number chosen above rather than a raw field, so it must stay after
            // the contact-number block.
            DataHolder.GetInstance.SelectedRestaurantPhone = _contactNumber.Text;

            DataHolder.GetInstance.SelectedRestaurantTotalTables = _detail.TotalTables;
            DataHolder.GetInstance.SelectedRestaurantTaxNoteText = _detail.TaxNoteText;

            //BindAddress
            _address.Text = _detail.AddressLine1;
            if (!string.IsNullOrEmpty(_detail.AddressLine2))
            {
                _address.Text += "\n" + _detail.AddressLine2;
            }
            _address.Text += "\n" + _detail.Area + " " + _detail.City;

            //BindTiming
            if ((_detail.WHTimingDisplay != null) && (_detail.WHTimingDisplay.Count > 0))
            {
                // Each timing entry goes on its own line.
                _timings.Text = string.Join("\n", _detail.WHTimingDisplay);
            }
            else
            {
                _timings.Text = NOT_AVAILABLE;
            }

            //Bind facility
            if (!string.IsNullOrEmpty(_detail.AppMetaDisplay))
            {
                // The facilities title and text are shown or hidden together.
                _facilities.Visibility = Android.Views.ViewStates.Visible;
                _facilitiesTitle.Visibility = Android.Views.ViewStates.Visible;
                //Parking valet,Disabled friendly,Home delivery,AC etc
                _facilities.Text = _detail.AppMetaDisplay;
            }
            else
            {
                _facilities.Text = string.Empty;
                _facilities.Visibility = Android.Views.ViewStates.Gone;
                _facilitiesTitle.Visibility = Android.Views.ViewStates.Gone;
            }


            // Each special becomes its name, a line break and its highlighted, formatted price.
            // Specials are separated by a blank line, and the HTML is then turned into styled
            // text.
            if (_detail.AppTodaysSpecialDisplay.Count > 0)
            {
                _todaysSpecial.TextFormatted = AndroidBasedMethods.FromHtml(string.Join("<br/><br/>", _detail.TodaysSpecial.Select(x => $"{x.Name}<br/>{UtilityMethods.GetStandOutTextHtml(UtilityMethods.GetFormattedAmount(x.Price))}")));
            }
            else
            {
                _todaysSpecial.Text = NOT_AVAILABLE;
            }
            if (_detail.Deals.Count > 0)
            {
                // Deals supply their own HTML, which is joined with a blank line between each
                // deal.
                _deals.TextFormatted = AndroidBasedMethods.FromHtml(string.Join("<br/><br/>", _detail.Deals.Select(x => x.HtmlFormattedText)));
            }
            else
            {
                _deals.Text = NOT_AVAILABLE;
            }
            //Bind Total Price For Two
            if (_detail.BillSizeForTwo > 0)
            {
                // Only a positive bill size is shown. Zero or a negative value reads as not
                // available.
                _priceForTwo.Text = UtilityMethods.GetFormattedAmount(_detail.BillSizeForTwo);
            }
            else
            {
                _priceForTwo.Text = NOT_AVAILABLE;
            }
            
            // The famous-cuisines title and text are hidden together when the value is null or
            // empty.
            if (string.IsNullOrEmpty(_detail.AppFamousCuisinesDisplay))
            {
                _appFamousCuisinesDisplay.Visibility = Android.Views.ViewStates.Gone;
                _appFamousCuisinesDisplayTitle.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                _appFamousCuisinesDisplay.Visibility = Android.Views.ViewStates.Visible;
                _appFamousCuisinesDisplayTitle.Visibility = Android.Views.ViewStates.Visible;
                _appFamousCuisinesDisplay.Text = _detail.AppFamousCuisinesDisplay;
            }

            // The click handler is attached only when the button is shown.
            if (_showMenuIcon)
            {
                _viewMenu.Visibility = Android.Views.ViewStates.Visible;
                _viewMenu.Click += delegate
               {
                   CheckMenu();
               };
            }
            else
            {
                _viewMenu.Visibility = Android.Views.ViewStates.Gone;
            }

            if (_showBookingsIcon)
            {
                _bookTable.Visibility = Android.Views.ViewStates.Visible;
                _bookTable.Click += delegate
               {
                   BookTable();
               };
            }
            else
            {
                _bookTable.Visibility = Android.Views.ViewStates.Gone;
            }
        }

        private void OpenURLIntent(string url)
        {
            _appAnalytics.TrackClickEvent("OpenWebsite", _internalScreenName);
            string target = url.Trim();
            if (!target.StartsWith("http://", System.StringComparison.OrdinalIgnoreCase) && !target.StartsWith("https://", System.StringComparison.OrdinalIgnoreCase))
            {
                target = "http://" + target;
            }
            var uri = Android.Net.Uri.Parse(target);
            var intent = new Intent(Intent.ActionView, uri);
            // Hands the URI to whichever app handles ACTION_VIEW for it.
            StartActivity(intent);
        }

        /// <summary>
        /// ClearTop means that if a menu screen is already in the back stack, the screens above it
        /// are closed and it comes forward instead of a second copy being stacked.
        /// </summary>
        private void CheckMenu()
        {
            _appAnalytics.TrackClickEvent("ViewMenu", _internalScreenName);
            Intent intent = new Intent(this, typeof(MenuQuickScanViewActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        /// <summary>
        /// Same pattern as CheckMenu, but it opens the table booking screen.
        /// </summary>
        private void BookTable()
        {
            _appAnalytics.TrackClickEvent("BookTable", _internalScreenName);
            Intent intent = new Intent(this, typeof(TableBookingActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }
    }
}
