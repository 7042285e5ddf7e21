/*
 * Main restaurant search screen: it chooses between a typed search and a location-based search,
 * binds the results into a RecyclerView and hosts a navigation drawer that changes with sign-in
 * state. OnCreate loads the user's latest completed order for a rating prompt, sets up the drawer,
 * then calls SearchRestaurants. SearchRestaurants parses a "value (kind)" search string from the
 * intent or saved preferences and otherwise falls back to a nearby search. A nearby search asks
 * the base class for the current location, which comes back later through ApplyLocation into
 * BindNearby, where a single restaurant in range opens its in-house home screen directly. The
 * _doNearBySearch, _showSuggestedByUs and _searchCriteria fields carry the chosen mode into
 * BindRestaurantView and OnCreateOptionsMenu.
 */
using Android;
using Android.App;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using WelteRel.Adapters;
using WelteRel.DialogFragment;
using WelteRel.Utility;
using WelteRel.ViewHolder;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Navigation;
using Square.Picasso;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Android.Widget.AdapterView;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using IxvoMex.Service;
using IxvoMex.Model;
using IxvoMex.Utility;
using static WelteRel.Utility.GenerateAlert;
using Android.Content;
using AndroidX.Preference;

namespace WelteRel.Activities
{
    /// <summary>
    /// The activity handles orientation and screen-size changes itself, so rotating does not
    /// recreate it or rerun the network calls in OnCreate.
    /// </summary>
    [Activity(Theme = "@style/CustomActionBarTheme", Label = "Search...", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class RestaurantActivity : LocationAwareActivity
    {
        /// <summary>
        /// True while results come from location or the recommended list rather than a typed
        /// search. OnCreateOptionsMenu and BindRestaurantView read it to choose the title and the
        /// message.
        /// </summary>
        private bool _doNearBySearch = true;
        private string _searchText;
        private const string LOCATION_PERMISSION_REQUIRED = "Location access is required to show near by restaurants";
        private RecyclerView _listView;
        /// <summary>
        /// Set when the user leaves for location settings from the GPS alert, so that the next
        /// OnResume retries a nearby search once.
        /// </summary>
        private bool _fireNearBySearch = false;
        private TextView _searchResultMessage;
        private readonly List<NavigationDrawerItem> _navigationItems = new List<NavigationDrawerItem>();  
        /// <summary>
        /// Autocomplete lists keyed "locations", "restaurantname" and "cusinies".
        /// AddSystemLevelData fills them and every search dialog receives them.
        /// </summary>
        private readonly Dictionary<string, List<string>> _autoCompleteData = new Dictionary<string, List<string>>();
        RestaurantSearchCriteria _searchCriteria;
        /// <summary>
        /// True when location services are off and the recommended list is shown instead of nearby
        /// results. It drives the title and the GPS prompt.
        /// </summary>
        private bool _showSuggestedByUs = false;
        DrawerLayout _drawerLayout;
        NavigationView _navigationView;
        private RateOrderViewHolder _ratingViewHolder = null;
        OrderDetail _userLatestCompletedOrder = null;
        private LinearLayout _containerLayout;
        RelativeLayout _layoutContainer;
        FloatingActionButton _search;
        ProgressBar _progressBar;
        /// <summary>
        /// Value of the "source" extra. When it names the in-house restaurant home screen,
        /// BindNearby does not redirect back to that screen.
        /// </summary>
        private string _comingFrom = string.Empty;

        protected async override void OnCreate(Bundle bundle)
        {
            _internalScreenName = "RestaurantSearch";
            // The progress bar used below is only assigned in BindUILayout, so it can only be
            // touched after base.OnCreate has bound the layout.
            base.OnCreate(bundle);
            _progressBar.Visibility = ViewStates.Visible;
            var userService = new UserServices(_httpClient, _appAnalytics);
            // The latest completed order is only fetched for a signed-in user id. A failure is
            // only tracked, which leaves the order null so no rating prompt appears.
            if (_userId > 0)
            {
                try
                {
                    _userLatestCompletedOrder = await userService.GetMyLatestCompletedOrder(this._userId).ConfigureAwait(true);
                }
                catch (Exception ex)
                {
                    this._appAnalytics.TrackException(ex, this._internalScreenName, "OnCreate");
                }
            }
            // The rating view is built before the search so that BindRestaurantView can show the
            // prompt once results arrive.
            _ratingViewHolder = new RateOrderViewHolder(this, _layoutContainer, _internalScreenName, _appAnalytics, false);
            _ratingViewHolder.BuildRatingView(false);
            _comingFrom = Intent.GetStringExtra("source");
            NavigationSetup();           
            SetUserProfilePic();            

            // Missing permission is only requested here; the search below runs whatever the
            // answer.
            if (!CheckIfPermissionIsGranted())
            {
                AskForPermission(LOCATION_PERMISSION_REQUIRED);
            }
            // ConfigureAwait(true) keeps each continuation on the UI thread, which the view
            // updates after these awaits depend on.
            await SearchRestaurants().ConfigureAwait(true);
            _progressBar.Visibility = ViewStates.Gone;
            // Update checks through App Center Distribute run only in the staging environment.
            if (AndroidBasedMethods.IsStagingEnv(this))
                Microsoft.AppCenter.Distribute.Distribute.CheckForUpdate();
        }
        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.RestaurantConainerLayout);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.menu);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer);
            _navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
            _search = FindViewById<FloatingActionButton>(Resource.Id.search);
            _containerLayout = FindViewById<LinearLayout>(Resource.Id.containerLayout);
            _layoutContainer = FindViewById<RelativeLayout>(Resource.Id.bottomSheetContainer);
            _listView = FindViewById<RecyclerView>(Resource.Id.restaurantListView);
            _searchResultMessage = FindViewById<TextView>(Resource.Id.searchResultMessage);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
        }

        protected override void BindUIEventHandler()
        {
            // Each tap builds a fresh search dialog holding the autocomplete lists. The dialog is
            // not shown while the activity is finishing.
            _search.Click += (sender, e) =>
             {
                 this._appAnalytics.TrackClickEvent("SearchActionButton", this._internalScreenName, null);
                 var transaction = SupportFragmentManager.BeginTransaction();
                 SearchRestaurantDialogFragment searchFragment = new SearchRestaurantDialogFragment(this, _autoCompleteData, _appAnalytics);
                 if (!IsFinishing)
                     searchFragment.Show(transaction, "Search");
             };
        }

        protected override void OnResume()
        {
            // Runs once after returning from location settings. The flag is cleared first, and the
            // nearby search is only retried when both the GPS and network providers are now
            // enabled.
            if (this._fireNearBySearch)
            {
                this._fireNearBySearch = false;
                LocationManager manager = (LocationManager)GetSystemService(Context.LocationService);
                if (manager.IsProviderEnabled(LocationManager.GpsProvider) && manager.IsProviderEnabled(LocationManager.NetworkProvider))      // is location service is on?
                {
                    this._doNearBySearch = true;
                    _showSuggestedByUs = false;
                    // The saved typed search is cleared so that a later start does not restore it
                    // over the nearby results.
                    AndroidBasedMethods.ClearSearchPrefrence(this);
                    GetCurrentLocation();
                }
            }
            base.OnResume();
        }

        /// <summary>
        /// Fetches restaurants around a coordinate and may leave this screen before binding the
        /// list. It is async void, so its errors are handled here and never reach the caller.
        /// </summary>
        private async void BindNearby(double latitude, double longitude, RestaurantService restaurantService)
        {
            try
            {
                _progressBar.Visibility = ViewStates.Visible;
                var restaurants = await restaurantService.Search(latitude, longitude).ConfigureAwait(true);
                SystemLevelSettingService sysLevelSettingService = new SystemLevelSettingService(_httpClient, _appAnalytics);
                if (restaurants != null)
                {
                    // The allowed distance is divided by 1000 to compare it with DistanceInKM; for
                    // example, a setting of 500 keeps only restaurants within 0.5 km. Only this
                    // filtered list decides the redirect, while the full list is what gets bound
                    // below.
                    var validDistRestaurants = restaurants.Where(x => (x.DistanceInKM <= (sysLevelSettingService.AllowedmaxDistancePlacingOrder() / 1000.0))).ToList();

                    // Exactly one restaurant in range: unless the user came from the in-house home
                    // screen, its id is stored, this screen finishes and that restaurant's home
                    // opens. The return skips binding the list.
                    if (validDistRestaurants.Count == 1)
                    {
                        if (_comingFrom == null || string.Compare(_comingFrom, "inhouserestauranthomescreen", StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            Intent intent = new Intent(this, typeof(InHouseRestaurantHomeActivity));
                            intent.AddFlags(ActivityFlags.ClearTop);
                            DataHolder.GetInstance.SetSelectedRestauratId(this, validDistRestaurants[0].Id);
                            Finish();
                            StartActivity(intent);
                            return;
                        }
                    }
                    else if (validDistRestaurants.Count > 1)
                    {
                        if (_comingFrom == null || string.Compare(_comingFrom, "inhouserestauranthomescreen", StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            // With several restaurants in range, a non-cancelable chooser dialog
                            // appears over the list, which is still bound below.
                            var optListDialog = new RestaurantCheckInOptionDialogFragment(this, validDistRestaurants);
                            if (!IsFinishing)
                            {
                                var transaction = SupportFragmentManager.BeginTransaction();
                                optListDialog.Cancelable = false;
                                optListDialog.Show(transaction, "PartnerOptionList");
                            }
                        }
                    }

                    // Reached with zero or several in-range restaurants. If the service set a
                    // message, it replaces the count text.
                    BindRestaurantView(restaurants, restaurantService.SearchResultMessage);
                }
            }
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(this, ex, this._internalScreenName, "BindNearby", this._appAnalytics);
            }
            finally
            {
                _progressBar.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Wires the drawer menu actions. Each selection unchecks its item, and the drawer closes
        /// after the action.
        /// </summary>
        private void NavigationSetup()
        {
            // The version item's title shows the installed app's version name.
            _navigationView.Menu.FindItem(Resource.Id.app_version).SetTitle(AndroidBasedMethods.GetAppVersionName(this));
            _navigationView.NavigationItemSelected += (sender, e) =>
            {
                e.MenuItem.SetChecked(false);
                switch (e.MenuItem.ItemId)
                {
                    // Sign in wipes stored preferences before opening the sign-up/sign-in screen.
                    case Resource.Id.sign_in:
                        RemovePreferences();
                        Intent signIn = new Intent(this, typeof(SignUpInOptionActivity));
                        signIn.AddFlags(ActivityFlags.ClearTop);
                        this.StartActivity(signIn);
                        break;
                    case Resource.Id.sideMenu_Orders:
                        Intent orders = new Intent(this, typeof(OrdersActivity));
                        orders.AddFlags(ActivityFlags.ClearTop);
                        this.StartActivity(orders);
                        break;
                    case Resource.Id.sideMenu_Table_Bookings:
                        Intent tableBooking = new Intent(this, typeof(BookingsActivity));
                        tableBooking.AddFlags(ActivityFlags.ClearTop);
                        this.StartActivity(tableBooking);
                        break;
                    // Sign out also resets the shared DataHolder state and finishes this screen
                    // before opening the sign-in screen.
                    case Resource.Id.sign_out:
                        RemovePreferences();
                        ResetGloblaData();
                        Finish();
                        Intent signOut = new Intent(this, typeof(SignUpInOptionActivity));
                        signOut.AddFlags(ActivityFlags.ClearTop);
                        this.StartActivity(signOut);
                        break;
                    case Resource.Id.sideMenu_Notifications:
                        Intent notification = new Intent(this, typeof(NotificationListActivity));
                        notification.AddFlags(ActivityFlags.ClearTop);
                        this.StartActivity(notification);
                        break;
                    case Resource.Id.sideMenu_User_Profile:
                        Intent userProfile = new Intent(this, typeof(UserProfileActivity));
                        userProfile.AddFlags(ActivityFlags.ClearTop);
                        this.StartActivity(userProfile);
                        break;
                    case Resource.Id.rate_us:
                        // Opens the app's store listing through a market URI. If nothing on the
                        // device can handle that URI, a short toast appears instead.
                        Android.Net.Uri uri = Android.Net.Uri.Parse("market://details?id=com.quadatra.androidapp");
                        Intent intent = new Intent(Intent.ActionView, uri);
                        try
                        {
                            this.StartActivity(intent);
                        }
                        catch (ActivityNotFoundException)
                        {
                            Toast.MakeText(this, "Couldn't launch the market", ToastLength.Short).Show();

                        }
                        break;
                    case Resource.Id.wallet:
                        this.StartActivity(typeof(WalletActivity));
                        break;
                    case Resource.Id.write_us:
                        Intent writeToUs = new Intent(this, typeof(WriteToUsActivity));
                        writeToUs.AddFlags(ActivityFlags.ClearTop);
                        this.StartActivity(writeToUs);
                        break;
                }
                _drawerLayout.CloseDrawers();
            };
        }

        /// <summary>
        /// The signed-in state shows orders, bookings, profile, notifications, wallet and sign out,
        /// and hides sign in. The signed-out state does the reverse.
        /// </summary>
        private void ToggleNavigationMenuItems(bool state)
        {
            _navigationView.Menu.FindItem(Resource.Id.sideMenu_Orders).SetVisible(state);
            _navigationView.Menu.FindItem(Resource.Id.sideMenu_Table_Bookings).SetVisible(state);
            _navigationView.Menu.FindItem(Resource.Id.sideMenu_User_Profile).SetVisible(state);
            _navigationView.Menu.FindItem(Resource.Id.sideMenu_Notifications).SetVisible(state);
            _navigationView.Menu.FindItem(Resource.Id.wallet).SetVisible(state);

            if (state)
            {
                _navigationView.Menu.FindItem(Resource.Id.sign_out).SetVisible(true);
                _navigationView.Menu.FindItem(Resource.Id.sign_in).SetVisible(false);
            }
            else
            {
                _navigationView.Menu.FindItem(Resource.Id.sign_out).SetVisible(false);
                _navigationView.Menu.FindItem(Resource.Id.sign_in).SetVisible(true);
            }
        }

        private void SetUserProfilePic()
        {
            // The greeting falls back to a generic welcome when the stored first name is blank
            // after trimming.
            var fName = DataHolder.GetInstance.GetFirstName(this);
            if (fName.Trim().Length == 0)
                fName = "Welcome, Foodie!";
            else
                fName = "Welcome, " + fName + "!";
            // Drawer items are toggled from the stored authentication flag before the header is
            // built.
            ToggleNavigationMenuItems(DataHolder.GetInstance.Auhthenticated(this));

            var header = _navigationView.InflateHeaderView(Resource.Layout.SideNavigationHeader);
            var username = header.FindViewById<TextView>(Resource.Id.username);
            var profilePic = header.FindViewById<ImageView>(Resource.Id.profilePic);
            var profilePicPath = DataHolder.GetInstance.GetProfilePicPath(this);
            username.Text = fName;

            // The default picture is set first, so it stays when no path is stored; otherwise
            // Picasso replaces it with a 100x100 image from the path.
            profilePic.SetImageResource(Resource.Drawable.pro_pic_large);
            if (!string.IsNullOrEmpty(profilePicPath))
            {
                Picasso.Get().Load(profilePicPath).Resize(100, 100).Into(profilePic);
            }
        }       

        /// <summary>
        /// Fills the autocomplete lists with three service calls in sequence. Dictionary.Add throws
        /// on a key that is already present, so this may only run once per instance; its only
        /// caller, SearchRestaurants, runs from OnCreate.
        /// </summary>
        private async Task AddSystemLevelData()
        {
            SystemLevelSettingService systemLevelService = new SystemLevelSettingService(_httpClient, this._appAnalytics);             
            this._autoCompleteData.Add("locations", await systemLevelService.GetAllArea().ConfigureAwait(true));
            this._autoCompleteData.Add("restaurantname", await systemLevelService.GetAllRestaurantName().ConfigureAwait(true));            
            this._autoCompleteData.Add("cusinies", await systemLevelService.GetAllCusines().ConfigureAwait(true));
        }

        /// <summary>
        /// Chooses the search mode. An intent "search_criteria" extra wins and is saved to
        /// preferences; otherwise a saved one is reused; with neither, the nearby path runs. The
        /// text must look like "value (kind)", where kind is restaurant, area or cuisine.
        /// </summary>
        private async Task SearchRestaurants()
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            List<Restaurant> restaurant = new List<Restaurant>();
            RestaurantService restaurantService = new RestaurantService(_httpClient, this._appAnalytics, DataHolder.GetInstance.GetSelectedRestauratId(this), DataHolder.GetInstance.GetId(this));
            await AddSystemLevelData().ConfigureAwait(true);

            this._searchText = this.Intent.GetStringExtra("search_criteria");
            if (string.IsNullOrEmpty(_searchText))
            {
                this._searchText = prefs.GetString("search_criteria", "");
                if (!string.IsNullOrEmpty(_searchText))
                { this._doNearBySearch = false; }
            }
            else
            {
                this._doNearBySearch = false;
                var editor = prefs.Edit();
                editor.PutString("search_criteria", _searchText);
                editor.Apply();
            }

            if (!this._doNearBySearch)
            {

                try
                {
                    _searchCriteria = new RestaurantSearchCriteria();
                    // Example: "South Indian (Cuisine)" gives splitPos 13 and splitLen 21 - 13 - 1
                    // = 7, so searchBy is "Cuisine" and searchStr is "South Indian". With no
                    // parentheses both indexes are -1, splitLen is -1 and the nearby search is
                    // used.
                    var splitPos = _searchText.IndexOf("(", StringComparison.OrdinalIgnoreCase);
                    var splitLen = _searchText.IndexOf(")", StringComparison.OrdinalIgnoreCase) - splitPos - 1;
                    if (splitLen <= 0)
                    {
                        this._doNearBySearch = true;
                    }
                    else
                    {
                        var searchBy = _searchText.Substring(splitPos + 1, splitLen);
                        var searchStr = _searchText.Substring(0, splitPos);
                        searchStr = searchStr.Trim();

                        if (string.Compare("restaurant", searchBy, StringComparison.OrdinalIgnoreCase) == 0)
                            _searchCriteria.Name = searchStr;
                        else if (string.Compare("area", searchBy, StringComparison.OrdinalIgnoreCase) == 0)
                            _searchCriteria.Area = searchStr;
                        else if (string.Compare("cuisine", searchBy, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Spaces become underscores for the cuisine fields, so "South Indian"
                            // is sent as "South_Indian". OnCreateOptionsMenu turns the underscores
                            // back into spaces for the title.
                            _searchCriteria.Speciality = string.Join("_", searchStr.Split(' '));
                            _searchCriteria.PreferredCuisine = string.Join("_", searchStr.Split(' '));
                        }
                        else
                            this._doNearBySearch = true;

                        // A failed typed search raises an alert but leaves _doNearBySearch false,
                        // so it does not fall back to location.
                        try
                        {
                            if (!_doNearBySearch)
                            {
                                restaurant = await restaurantService.Search(_searchCriteria).ConfigureAwait(true);
                                BindRestaurantView(restaurant, restaurantService.SearchResultMessage);
                            }
                        }
                        catch (Exception ex)
                        {
                            GenerateAlert.ShowGenericAlert(this, ex, _internalScreenName, "SearchRestaurants", _appAnalytics);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any other parsing failure switches to the nearby search. For example, a ")"
                    // with no "(" makes Substring(0, -1) throw.
                    this._doNearBySearch = true;
                }
            }

            if (this._doNearBySearch)
            {
                // Clears the saved typed search so that the next start does not reuse it.
                AndroidBasedMethods.ClearSearchPrefrence(this);
                // With location services off, the recommended list is shown instead, and
                // _showSuggestedByUs later triggers the GPS prompt in BindRestaurantView.
                if (!IsLocationServiceIsEnable())
                {
                    try
                    {
                        this._showSuggestedByUs = true;
                        restaurant = await restaurantService.SuggestedRestaurants().ConfigureAwait(true);
                        BindRestaurantView(restaurant, restaurantService.SearchResultMessage);
                    }
                    catch (Exception ex)
                    {
                        GenerateAlert.ShowGenericAlert(this, ex, this.Title, "SearchRestaurants", _appAnalytics, true);
                    }
                    return;
                }
                this._showSuggestedByUs = false;
                GetCurrentLocation();     //  At the end control goes to the function ApplyLocation
            }
        }
        /// <summary>
        /// Title precedence: nearby mode gives "Recommended restaurants" or "Nearby Search"; a
        /// typed search shows the area, then the name, then the cuisine with underscores turned
        /// back into spaces; otherwise "Welcome".
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.add_menu, menu);
            string tmpTitle = "Welcome";
            if (_doNearBySearch)
            {
                if (this._showSuggestedByUs)
                    tmpTitle = "Recommended restaurants";
                else
                    tmpTitle = "Nearby Search";
            }
            else if (_searchCriteria != null)
            {
                if (!string.IsNullOrEmpty(_searchCriteria.Area))
                    tmpTitle = _searchCriteria.Area;
                else if (!string.IsNullOrEmpty(_searchCriteria.Name))
                    tmpTitle = _searchCriteria.Name;
                else if (!string.IsNullOrEmpty(_searchCriteria.Speciality))
                    tmpTitle = string.Join(" ", (_searchCriteria.Speciality).Split('_'));
            }
            Title = tmpTitle;

            return base.OnCreateOptionsMenu(menu);
        }

        private void BindRestaurantView(List<Restaurant> list, string message)
        {
            _containerLayout.Visibility = ViewStates.Visible;
            // Invalidating the menu makes OnCreateOptionsMenu rebuild the title for the current
            // search mode after each result.
            this.InvalidateOptionsMenu();
            // A service message takes priority over the count text. With no message and no
            // results, the text is hidden.
            if (!string.IsNullOrEmpty(message))
            {
                ShowInlineMessage(message);
            }
            else
            {
                // The count text uses "restaurant" for exactly one result and "restaurants"
                // otherwise, worded differently for nearby and typed searches.
                if (list.Count > 0)
                    if (this._doNearBySearch)
                        ShowInlineMessage(String.Format("We found <b>{0}</b> {1} around your area. Hit {2} button to check the {3}, {4} and view other details.", list.Count, list.Count == 1 ? "restaurant" : "restaurants", UtilityMethods.GetStandOutTextHtml("Know more"), UtilityMethods.GetStandOutTextHtml("digital menu"), UtilityMethods.GetStandOutTextHtml("book your table")));
                    else
                        ShowInlineMessage(String.Format("We found <b>{0}</b> {1} for your search. Hit {2} button to check the {3}, {4} and view other details.", list.Count, list.Count == 1 ? "restaurant" : "restaurants", UtilityMethods.GetStandOutTextHtml("Know more"), UtilityMethods.GetStandOutTextHtml("digital menu"), UtilityMethods.GetStandOutTextHtml("book your table")));
                else
                    HideInlineMessage();         // no data found                
            }

            var adapter = new RestaurantSearchAdapter(this, list, true, this._appAnalytics);
            LinearLayoutManager linearLayoutManager = new LinearLayoutManager(this);
            _listView.SetLayoutManager(linearLayoutManager);
            _listView.SetAdapter(adapter);

            // The rating prompt is suppressed only when the stored rate-later order id equals the
            // latest order's id. For example, stored 42 with latest 43 shows it, and the default
            // -1 shows it for any real order id.
            if (this._userLatestCompletedOrder != null)
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                int orderId = prefs.GetInt(Constants.RATE_ORDER_LATER_ORDER_ID_KEY, -1);
                if (orderId == -1 || orderId != _userLatestCompletedOrder.Id)
                    _ratingViewHolder.ShowRatingOption(_userLatestCompletedOrder, $"Rate {_userLatestCompletedOrder.RestaurantName}'s food", 20, true, true);
            }

            // Suggested results while location permission is granted mean location services are
            // off, so the user is prompted to switch on high-accuracy GPS.
            if (_showSuggestedByUs && CheckIfPermissionIsGranted())
            {
                this._appAnalytics.TrackEvent("GPS Disabled");
                ShowGPSDisabledAlert("Enable High Precision GPS (Settings -> Location (On)-> Mode -> High Accuracy) if you are inside a restaurant and want to place an order.");
            }
        }

        private void ShowInlineMessage(string message)
        {
            // The message is HTML (bold counts and stand-out labels), so it is converted before
            // display.
            _searchResultMessage.TextFormatted = AndroidBasedMethods.FromHtml(message);
            _searchResultMessage.Visibility = ViewStates.Visible;
        }

        private void HideInlineMessage()
        {
            _searchResultMessage.Text = string.Empty;
            _searchResultMessage.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Home opens the drawer and consumes the event; the nearby search item runs its search and
        /// then falls through to the base handler.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item != null)
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        this._appAnalytics.TrackClickEvent("MenuList", _internalScreenName, null);
                        _drawerLayout.OpenDrawer(AndroidX.Core.View.GravityCompat.Start);
                        return true;
                    case Resource.Id.nearBySearch:
                        this._appAnalytics.TrackClickEvent("NearBy", _internalScreenName, null);
                        SearchRestaurantsNearby();
                        break;
                }
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Needs both permission and enabled location. Without permission it only asks for it, and
        /// with location off it only shows the GPS alert. Otherwise it resets to nearby mode, hides
        /// the results and waits for ApplyLocation.
        /// </summary>
        private void SearchRestaurantsNearby()
        {
            if (this.CheckIfPermissionIsGranted())
            {
                if (!IsLocationServiceIsEnable())
                {
                    ShowGPSDisabledAlert("Enable High Precision GPS (Settings -> Location (On)-> Mode -> High Accuracy) to search for restaurants near your location.");
                    return;
                }
            }
            else
            {
                AskForPermission(LOCATION_PERMISSION_REQUIRED);
                return;
            }

            this._doNearBySearch = true;
            _showSuggestedByUs = false;
            AndroidBasedMethods.ClearSearchPrefrence(this);
            _progressBar.Visibility = ViewStates.Visible;
            // The results container stays hidden until BindRestaurantView makes it visible again.
            _containerLayout.Visibility = ViewStates.Gone;
            GetCurrentLocation();
        }

        private void ShowGPSDisabledAlert(string message)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetTitle("GPS disabled!");
            builder.SetMessage(message);
            builder.SetPositiveButton("Enable GPS", HandleOKButton);
            builder.SetNegativeButton("Cancel", (sender, e) => { });
            var gpsAlert = builder.Create();
            // Touching outside does not dismiss the dialog, so the user must pick Enable GPS or
            // Cancel. The dialog is not shown on a finishing activity.
            gpsAlert.SetCanceledOnTouchOutside(false);
            if (!IsFinishing)
            {
                gpsAlert.Show();
            }
        }

        private void HandleOKButton(object sender, DialogClickEventArgs e)
        {
            // The flag makes the next OnResume retry the nearby search after the user returns from
            // the settings screen.
            this._fireNearBySearch = true;
            Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            StartActivity(intent);
        }

        /// <summary>
        /// Callback from the location-aware base class once a location is available. A null
        /// location is ignored.
        /// </summary>
        protected override void ApplyLocation(Android.Locations.Location location)
        {
            if (location != null)
            {
                // A fresh service is built from the stored selected restaurant id and user id, the
                // same way SearchRestaurants builds it.
                RestaurantService restaurantService = new RestaurantService(_httpClient, this._appAnalytics, DataHolder.GetInstance.GetSelectedRestauratId(this), DataHolder.GetInstance.GetId(this));
                BindNearby(location.Latitude, location.Longitude, restaurantService);
            }
        }

        /// <summary>
        /// Clears every default preference, including any saved search, then writes introDone back
        /// as true.
        /// </summary>
        private void RemovePreferences()
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            var editor = prefs.Edit();
            editor.Clear();
            editor.PutBoolean("introDone", true);
            editor.Apply();
        }

        /// <summary>
        /// Resets the shared DataHolder singleton state as part of sign out.
        /// </summary>
        private void ResetGloblaData()
        {
            DataHolder.GetInstance.Reset();
        }
    }
}
