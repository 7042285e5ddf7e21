/*
 * Drives the in-restaurant home screen: it loads one bundle of home-view data for the signed-in
 * user and the selected restaurant, then shows or hides each card (menu categories, quick info,
 * external link, profile update, wallet, deals, rating, partners) according to what that bundle
 * holds. OnCreate fetches through FetchData, binds through BindViewInitialData and then sets the
 * ordering buttons through ToggleStatus. OnResume refetches only while a running order id is
 * stored, so the screen follows order confirmation and completion. The running order id, the
 * selected restaurant and the menu selections live in the DataHolder singleton, which this screen
 * both reads and writes. Click handlers log analytics with restaurant metadata and then start
 * other activities, dialogs or feedback calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using WelteRel.Adapters;
using WelteRel.CommonUIElements;
using WelteRel.DialogFragment;
using WelteRel.Utility;
using WelteRel.ViewHolder;
using Google.Android.Material.AppBar;
using Java.Lang;
using Square.Picasso;
using IxvoMex.Model;
using IxvoMex.Service;
using IxvoMex.Utility;
using Exception = System.Exception;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Uri = Android.Net.Uri;

namespace WelteRel.Activities
{
    /// <summary>
    /// Registers the screen as an activity with a fixed label and theme; BindUILayout blanks the
    /// toolbar title and OnCreate later replaces the activity Title with the restaurant name.
    /// </summary>
    [Activity(Label = "Welcome Foodie!", Theme = "@style/CustomActionBarTheme")]
    public class InHouseRestaurantHomeActivity : BaseActivity
    {
        /// <summary>
        /// Static, so every instance of this activity shares it. It is set while OnResume is
        /// refreshing, so a second resume that arrives during the await returns at once instead of
        /// starting an overlapping fetch. OnResume clears it in its finally block, so an exception
        /// cannot leave it stuck at true.
        /// </summary>
        static bool IS_LATEST_ORDERING_RUNNING = false;
        Button _orderMoreButton, _viewBill;
        TextView _tableNumberNote;
        Button _startOrderingButton;
        ImageView _brandImage;
        TextView _dealsTitle, _deals;
        Button _moreDeals;
        CardView _dealLayout;
        AppBarLayout _appbar;

        /// <summary>
        /// Views of the first menu-category card, filled from MenuCategoryCardList[0]; its action
        /// button opens the menu on that card's first action key.
        /// </summary>
        TextView _menuCategoryQuickCardOneTitle, _menuCategoryQuickCardOneText;
        Button _menuCategoryQuickCardOneAction;
        ImageView _menuCategoryQuickCardOneImg;
        CardView _menuCategoryQuickCardOne;

        /// <summary>
        /// Views of the second menu-category card, filled from MenuCategoryCardList[1] and bound
        /// independently of the first card.
        /// </summary>
        TextView _menuCategoryQuickCardTwoTitle, _menuCategoryQuickCardTwoText;
        Button _menuCategoryQuickCardTwoAction;
        CardView _menuCategoryQuickCardTwo;
        ImageView _menuCategoryQuickCardTwoImg;

        /// <summary>
        /// Views of the card whose action button opens the first action key of
        /// ExternalNavigationCard as a URL.
        /// </summary>
        TextView _cardWithExternalNavigationTitle, _cardWithExternalNavigationText;
        Button _cardWithExternalNavigationAction;
        TextView _cardWithExternalNavigationNote;
        CardView _cardWithExternalNavigation;
        ImageView _cardWithExternalNavigationImg;

        /// <summary>
        /// Views of the quick-info card, filled from QuickInfoCard.
        /// </summary>
        TextView _quickCardOneTitle, _quickCardOneText;
        CardView _quickCardOne;
        ImageView _quickCardOneImg;

        /// <summary>
        /// Latest home-view bundle from the server. FetchData and OnResume replace it, and the
        /// binding methods and several click handlers read it, so none of them may run before the
        /// first fetch completes.
        /// </summary>
        UserAppRestaurantHomeViewData _homeViewData;
        /// <summary>
        /// Set only in FetchData, so refreshes in OnResume keep using the restaurant details from
        /// the first load.
        /// </summary>
        Restaurant _restaurantDetail;
        List<FeedbackQA> _appFeedbackQuestions;
        /// <summary>
        /// BindViewInitialData creates a new instance on every call; OnCreate and OnResume use
        /// whichever instance the last bind produced.
        /// </summary>
        RateOrderViewHolder _rateViewHolder;
        /// <summary>
        /// True from OnCreate until the first OnResume, which clears it and returns. OnCreate is
        /// async void, so that OnResume can run while OnCreate still awaits FetchData; skipping it
        /// avoids a second fetch and a bind against a null _homeViewData.
        /// </summary>
        bool _onCreateisCalled;

        CardView _statusLayout;
        TextView _statusTitle, _statusMessage;
        /// <summary>
        /// Wallet section of the bundle; null hides the wallet card in BindWalletUIWithData.
        /// </summary>
        UserWalletAppViewV2 _walletData;

        /// <summary>
        /// The user's latest order at this restaurant, or null when the bundle has none. It drives
        /// the jump to the bill summary, the rating card and the app feedback form.
        /// </summary>
        OrderDetail _userLatestOrder;
        CardView _walletLayout;
        TextView _walletTitle, _walletBalance;
        Button _viewWallet;

        CardView _rateRestaurantLayout;
        TextView _rateRestaurantTitle;
        ImageView _rateRestaurantTitleImg;
        TextView _rateRestaurantText;

        CardView _updateProfileLayout;
        ImageView _updateProfileCardTitleImg;
        TextView _updateProfileCardText, _updateProfileCardTitle;
        Button _updateProfileCardAction;

        Button _rateRestaurant;
        LinearLayout _helpLayoutContainer;

        CardView _ourPartners;
        TextView _ourPartnersTitle, _ourPartnersMessage;
        RecyclerView _ourPartnersListView;
        ProgressBar _progressBar;
        LinearLayout _allDataContanierLayout, _bottomFixedLayout;

        /// <summary>
        /// Yes/no icons and caption of each was-this-helpful row; once an icon is tapped,
        /// ToggleWasHelpfulUIVisibility hides the icons and replaces the caption.
        /// </summary>
        TextView _quickCardOneWasThisHelpfultext;
        ImageView _quickCardOneWasThisHelpfulYes, _quickCardOneWasThisHelpfulNo;

        TextView _menuCategoryQuickCardOneWasThisHelpfultext;
        ImageView _menuCategoryQuickCardOneWasThisHelpfulYes, _menuCategoryQuickCardOneWasThisHelpfulNo;

        TextView _menuCategoryQuickCardTwoWasThisHelpfultext;
        ImageView _menuCategoryQuickCardTwoWasThisHelpfulYes, _menuCategoryQuickCardTwoWasThisHelpfulNo;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // Set before the base call so the OnResume that follows this OnCreate sees it and
            // skips its own refresh.
            _onCreateisCalled = true;
            // Screen name used as the analytics source and passed to the generic alert.
            _internalScreenName = "InHouseHomeScreen";
            base.OnCreate(savedInstanceState);
            CheckRequiredData(true, false);
            try
            {
                // Resumes on the UI thread, which the view updates that follow require.
                await FetchData().ConfigureAwait(continueOnCapturedContext: true);
                // Must run before any use of _rateViewHolder below, because BindViewInitialData is
                // where that holder is created.
                BindViewInitialData();
                // DataHolder's name was just set from the fetched restaurant by
                // BindViewInitialData.
                Title = DataHolder.GetInstance.SelectedRestaurantName;
                if (_userLatestOrder != null)
                {
                    // Exact, case-sensitive comparison here, unlike OnResume, which ignores case.
                    // A confirmed order becomes the stored running order, so later resumes refresh
                    // and show the order-more and view-bill buttons.
                    if (_userLatestOrder.Status == Constants.OrderConfirmedStatus)
                    {
                        DataHolder.GetInstance.SetCurrentRunningOrderId(this, _userLatestOrder.Id);
                    }
                    else if (_userLatestOrder.Status == Constants.OrderCompletedStatus && DataHolder.GetInstance.GetCurrentRunningOrderId(this) > 0)
                    {
                        // A completed order while an id is still stored means the order finished
                        // since the last visit. The bill summary for the stored id opens, the id
                        // is reset to 0 and the method returns. The finally block still hides the
                        // progress bar, but the status, help overlay, partner list and staging
                        // update check are skipped.
                        _progressBar.Visibility = ViewStates.Gone;
                        _rateViewHolder.StartBillSummaryActivity(DataHolder.GetInstance.GetCurrentRunningOrderId(this));
                        DataHolder.GetInstance.SetCurrentRunningOrderId(this, 0);
                        return;
                    }
                    // Reached for a confirmed order, for any status other than completed, and for
                    // a completed order when no running id is stored.
                    if (_homeViewData.ShowOrderRatingCard)
                    {
                        _rateViewHolder.ShowRatingOption(_userLatestOrder, null);
                    }
                }
                else
                {
                    // With no latest order, the rating area is built empty and any stored running
                    // id is cleared, so ToggleStatus below shows the start-ordering button.
                    _rateViewHolder.BuildRatingView(false);
                    DataHolder.GetInstance.SetCurrentRunningOrderId(this, 0);
                }
                // Reads the id after the branches above may have changed it, so a just-confirmed
                // order already counts as running.
                ToggleStatus(DataHolder.GetInstance.GetCurrentRunningOrderId(this) > 0,
                    _userLatestOrder != null && _userLatestOrder.AvgFeedbackRating > 0);
                // The first visit shows the help overlay and records that it was seen. The rate-us
                // prompt is offered only on later visits, so the two never appear together.
                if (!DataHolder.GetInstance.HasSeenInhouseHomeScreenHelpOverlay(this))
                {
                    _helpLayoutContainer.Visibility = ViewStates.Visible;
                    DataHolder.GetInstance.SeenInhouseHomeScreenHelpOverlay(this);
                }
                else
                {
                    _helpLayoutContainer.Visibility = ViewStates.Gone;
                    ShowRateUsPlayStoreMessage();
                }
                ShowOurPartnerList();
            }
            catch (Exception ex)
            {
                // Any failure while fetching or binding ends in a generic alert, and the remaining
                // steps of the try block are skipped.
                GenerateAlert.ShowGenericAlert(this, ex, _internalScreenName, "OnCreate", appAnalytics: _appAnalytics);
            }
            finally
            {
                // Runs on every exit path, including the early return after opening the bill
                // summary.
                _progressBar.Visibility = ViewStates.Gone;
            }
            // Reached only when the try block did not return early; on staging builds it asks App
            // Center Distribute to check for an app update.
            if (AndroidBasedMethods.IsStagingEnv(this))
            {
                Microsoft.AppCenter.Distribute.Distribute.CheckForUpdate();
            }
        }

        /// <summary>
        /// Inflates the layout and caches the views the other methods touch, except the
        /// table-number note, which BindViewInitialData looks up. The event handlers and binders
        /// assume these fields are non-null.
        /// </summary>
        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.activity_emtpy_layout_rest_home);
            Toolbar toolbar = base.FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            // The toolbar shows no home or up arrow; leaving the screen goes through the home_icon
            // menu item, which asks for confirmation first.
            SupportActionBar.SetHomeButtonEnabled(false);
            SupportActionBar.SetDisplayHomeAsUpEnabled(false);
            // The toolbar title stays blank; OnCreate sets the activity Title to the restaurant
            // name instead.
            toolbar.Title = string.Empty;
            _orderMoreButton = base.FindViewById<Button>(Resource.Id.order_more);
            _startOrderingButton = base.FindViewById<Button>(Resource.Id.start_ordering);
            _viewBill = base.FindViewById<Button>(Resource.Id.view_bill);
            _brandImage = base.FindViewById<ImageView>(Resource.Id.banner_image);
            _appbar = base.FindViewById<AppBarLayout>(Resource.Id.appbar);
            
            _dealsTitle = base.FindViewById<TextView>(Resource.Id.deal_title);
            _deals = base.FindViewById<TextView>(Resource.Id.deals);
            _dealLayout = base.FindViewById<CardView>(Resource.Id.deal_layout);
            _moreDeals = base.FindViewById<Button>(Resource.Id.btn_more_deals);

            _menuCategoryQuickCardOneTitle = base.FindViewById<TextView>(Resource.Id.card_in_house_home_menu_category_1_layout_title);
            _menuCategoryQuickCardOneText = base.FindViewById<TextView>(Resource.Id.card_in_house_home_quick_menu_category_1_layout_text);
            _menuCategoryQuickCardOne = base.FindViewById<CardView>(Resource.Id.card_in_house_home_menu_category_1_layout);
            _menuCategoryQuickCardOneAction = base.FindViewById<Button>(Resource.Id.card_in_house_home_menu_category_1_action);
            _menuCategoryQuickCardOneImg = base.FindViewById<ImageView>(Resource.Id.card_in_house_home_menu_category_1_img);

            _menuCategoryQuickCardTwoTitle = base.FindViewById<TextView>(Resource.Id.card_in_house_home_quick_menu_category_2_layout_title);
            _menuCategoryQuickCardTwoText = base.FindViewById<TextView>(Resource.Id.card_in_house_home_quick_menu_category_2_layout_text);
            _menuCategoryQuickCardTwo = base.FindViewById<CardView>(Resource.Id.card_in_house_home_menu_category_2_layout);
            _menuCategoryQuickCardTwoAction = base.FindViewById<Button>(Resource.Id.card_in_house_home_menu_category_2_action);
            _menuCategoryQuickCardTwoImg = base.FindViewById<ImageView>(Resource.Id.card_in_house_home_menu_category_2_img);

            _cardWithExternalNavigation = base.FindViewById<CardView>(Resource.Id.card_external_navigation);
            _cardWithExternalNavigationAction = base.FindViewById<Button>(Resource.Id.card_external_navigation_action);
            _cardWithExternalNavigationText = base.FindViewById<TextView>(Resource.Id.card_external_navigation_text);
            _cardWithExternalNavigationTitle = base.FindViewById<TextView>(Resource.Id.card_external_navigation_title);
            _cardWithExternalNavigationNote = base.FindViewById<TextView>(Resource.Id.card_external_navigation_note);
            _cardWithExternalNavigationImg = base.FindViewById<ImageView>(Resource.Id.card_external_navigation_img);

            _quickCardOneTitle = base.FindViewById<TextView>(Resource.Id.card_quick_info_title);
            _quickCardOneText = base.FindViewById<TextView>(Resource.Id.card_quick_info_text);
            _quickCardOne = base.FindViewById<CardView>(Resource.Id.card_quick_info_layout);
            _quickCardOneImg = base.FindViewById<ImageView>(Resource.Id.card_quick_info_img);

            // The banner starts visible; BindViewInitialData loads its image.
            _brandImage.Visibility = ViewStates.Visible;
            _walletLayout = base.FindViewById<CardView>(Resource.Id.card_wallet_layout);
            _walletTitle = base.FindViewById<TextView>(Resource.Id.card_wallet_title);
            _walletBalance = base.FindViewById<TextView>(Resource.Id.card_wallet_balance);
            _viewWallet = base.FindViewById<Button>(Resource.Id.card_wallet_action);

            _rateRestaurantLayout = FindViewById<CardView>(Resource.Id.card_rateus_layout);
            _rateRestaurant = FindViewById<Button>(Resource.Id.card_rateus_action);
            _rateRestaurantText = FindViewById<TextView>(Resource.Id.card_rateus_text);
            _rateRestaurantTitle = FindViewById<TextView>(Resource.Id.card_rateus_title);
            _rateRestaurantTitleImg = FindViewById<ImageView>(Resource.Id.card_rateus_image);
            _helpLayoutContainer = FindViewById<LinearLayout>(Resource.Id.help_layout_container);
            _statusLayout = FindViewById<CardView>(Resource.Id.card_home_status_layout);
            _statusMessage = FindViewById<TextView>(Resource.Id.card_home_status_layoutStatic);
            _statusTitle = FindViewById<TextView>(Resource.Id.card_home_status_layoutTitle);

            _updateProfileLayout = FindViewById<CardView>(Resource.Id.card_update_profile_layout);
            _updateProfileCardTitleImg = FindViewById<ImageView>(Resource.Id.card_update_profile_title_img);
            _updateProfileCardTitle = FindViewById<TextView>(Resource.Id.card_update_profile_layoutTitle);
            _updateProfileCardText = FindViewById<TextView>(Resource.Id.card_update_profile_layoutStatic);
            _updateProfileCardAction = FindViewById<Button>(Resource.Id.card_update_profile_layoutAction);

            _ourPartners = base.FindViewById<CardView>(Resource.Id.card_out_partners);
            _ourPartnersTitle = base.FindViewById<TextView>(Resource.Id.card_out_partners_title);
            _ourPartnersMessage = base.FindViewById<TextView>(Resource.Id.card_out_partners_message);
            _ourPartnersListView = base.FindViewById<RecyclerView>(Resource.Id.card_out_partners_list);
            _progressBar = base.FindViewById<ProgressBar>(Resource.Id.progressbarLayout);
            _allDataContanierLayout = base.FindViewById<LinearLayout>(Resource.Id.allDataContanierLayout);
            _bottomFixedLayout = base.FindViewById<LinearLayout>(Resource.Id.bottom_fixed_layout);
            _quickCardOneWasThisHelpfulNo = base.FindViewById<ImageView>(Resource.Id.card_quick_info_was_helpful_no);
            _quickCardOneWasThisHelpfulYes = base.FindViewById<ImageView>(Resource.Id.card_quick_info_was_helpful_yes);
            _quickCardOneWasThisHelpfultext = base.FindViewById<TextView>(Resource.Id.card_quick_info_was_this_helpful);

            _menuCategoryQuickCardOneWasThisHelpfulNo = base.FindViewById<ImageView>(Resource.Id.card_in_house_home_menu_category_1_was_helpful_no);
            _menuCategoryQuickCardOneWasThisHelpfulYes = base.FindViewById<ImageView>(Resource.Id.card_in_house_home_menu_category_1_was_helpful_yes);
            _menuCategoryQuickCardOneWasThisHelpfultext = base.FindViewById<TextView>(Resource.Id.card_in_house_home_menu_category_1_layout_was_this_help_text);

            _menuCategoryQuickCardTwoWasThisHelpfulNo = base.FindViewById<ImageView>(Resource.Id.card_in_house_home_menu_category_2_was_helpful_no);
            _menuCategoryQuickCardTwoWasThisHelpfulYes = base.FindViewById<ImageView>(Resource.Id.card_in_house_home_menu_category_2_was_helpful_yes);
            _menuCategoryQuickCardTwoWasThisHelpfultext = base.FindViewById<TextView>(Resource.Id.card_in_house_home_menu_category_2_layout_was_this_help_text);
        }


        /// <summary>
        /// Wires every click handler. The handlers that build restaurant metadata read
        /// _restaurantDetail, and several also read _homeViewData, so they rely on FetchData having
        /// completed before the user can tap.
        /// </summary>
        protected override void BindUIEventHandler()
        {
            // Tapping anywhere on the help overlay dismisses it for this visit; OnCreate has
            // already stored the seen flag.
            _helpLayoutContainer.Click += delegate
            {
                _helpLayoutContainer.Visibility = ViewStates.Gone;
            };

            // Order-more and start-ordering log different event names, but both run
            // StartOrderingProcess, which resets the menu selections.
            _orderMoreButton.Click += (sender, e) =>
            {
                // Metadata sent with the click event holds the restaurant id, name and area; each
                // handler below builds the same three keys.
                Dictionary<string, string> meta = new Dictionary<string, string>();
                meta.Add("quadatra_restaurant_id", _restaurantDetail.Id.ToString());
                meta.Add("quadatra_restaurant_name", _restaurantDetail.Name);
                meta.Add("quadatra_restaurant_area", _restaurantDetail.Area);
                _appAnalytics.TrackClickEvent("OrderMore", _internalScreenName, meta);
                StartOrderingProcess();
            };

            _startOrderingButton.Click += (sender, e) =>
            {
                Dictionary<string, string> meta = new Dictionary<string, string>();
                meta.Add("quadatra_restaurant_id", _restaurantDetail.Id.ToString());
                meta.Add("quadatra_restaurant_name", _restaurantDetail.Name);
                meta.Add("quadatra_restaurant_area", _restaurantDetail.Area);
                _appAnalytics.TrackClickEvent("StartOrder", _internalScreenName, meta);
                StartOrderingProcess();
            };

            _viewBill.Click += (sender, e) =>
            {
                Dictionary<string, string> meta = new Dictionary<string, string>();
                meta.Add("quadatra_restaurant_id", _restaurantDetail.Id.ToString());
                meta.Add("quadatra_restaurant_name", _restaurantDetail.Name);
                meta.Add("quadatra_restaurant_area", _restaurantDetail.Area);
                _appAnalytics.TrackClickEvent("ViewBill", _internalScreenName, meta);
                // Opens the bill summary for the stored running order id. ToggleStatus makes this
                // button visible only while that id is above 0.
                _rateViewHolder.StartBillSummaryActivity(DataHolder.GetInstance.GetCurrentRunningOrderId(this));
            };

            _menuCategoryQuickCardOneAction.Click += (s, e) =>
            {
                Dictionary<string, string> meta = new Dictionary<string, string>();
                meta.Add("quadatra_restaurant_id", _restaurantDetail.Id.ToString());
                meta.Add("quadatra_restaurant_name", _restaurantDetail.Name);
                meta.Add("quadatra_restaurant_area", _restaurantDetail.Area);
                Intent intent = new Intent(this, typeof(MenuQuickScanViewActivity));
                // The key of the card's first action button becomes the selected menu category.
                // BindViewInitialData shows this card only when index 0 exists and calls First()
                // on the same list, so a visible card always has at least one button.
                string firstKey = _homeViewData.MenuCategoryCardList[0].ActionButtons.First().Key;
                DataHolder.GetInstance.SelectedMenuCategory = firstKey;
                // Clearing the description and the search query makes the menu screen open on the
                // category alone rather than on an earlier search.
                DataHolder.GetInstance.SelectedMenuCategoryDesc = string.Empty;
                DataHolder.GetInstance.SearchedMenuItemQuery = string.Empty;

                // Unlike the other handlers, this event uses the activity Title (the restaurant
                // name) as its screen name and puts the category key into the event name.
                _appAnalytics.TrackClickEvent($"MenuCategoryCardButton1-{firstKey}", Title, meta);
                // ClearTop reuses a menu screen already in the back stack and drops anything above
                // it, instead of stacking a second one.
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
            };

            _menuCategoryQuickCardTwoAction.Click += (s, e) =>
            {
                Dictionary<string, string> meta = new Dictionary<string, string>();
                meta.Add("quadatra_restaurant_id", _restaurantDetail.Id.ToString());
                meta.Add("quadatra_restaurant_name", _restaurantDetail.Name);
                meta.Add("quadatra_restaurant_area", _restaurantDetail.Area);
                Intent intent = new Intent(this, typeof(MenuQuickScanViewActivity));
                // Same as card one but for MenuCategoryCardList[1]; BindViewInitialData shows this
                // card only when the list has at least two entries.
                string firstKey = _homeViewData.MenuCategoryCardList[1].ActionButtons.First().Key;
                DataHolder.GetInstance.SelectedMenuCategory = firstKey;
                DataHolder.GetInstance.SelectedMenuCategoryDesc = string.Empty;
                DataHolder.GetInstance.SearchedMenuItemQuery = string.Empty;

                _appAnalytics.TrackClickEvent($"MenuCategoryCardButton2-{firstKey}", Title, meta);
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
            };

            _moreDeals.Click += (s, e) =>
            {
                Dictionary<string, string> meta = new Dictionary<string, string>();
                meta.Add("quadatra_restaurant_id", _restaurantDetail.Id.ToString());
                meta.Add("quadatra_restaurant_name", _restaurantDetail.Name);
                meta.Add("quadatra_restaurant_area", _restaurantDetail.Area);
                _appAnalytics.TrackClickEvent("MoreDeals", _internalScreenName, meta);
                // Same deal filter as ToggleStatus, so the dialog lists exactly the deals that the
                // count on the card reports.
                bool orderIsRunning = DataHolder.GetInstance.GetCurrentRunningOrderId(this) > 0;
                IEnumerable<Deal> allDeals = _restaurantDetail.Deals.Where(x => orderIsRunning || (x.Attribute == 2 || x.Attribute == 3));
                
                
                if (allDeals != null && allDeals.Any())
                {
                    var fragmentTransaction = SupportFragmentManager.BeginTransaction();
                    // The HTML texts of the selected deals are joined with two line breaks into
                    // one dialog body, titled with the restaurant name.
                    var dealFragment = new HtmlDialogFragment(
                        $"Running Deals: {_restaurantDetail.Name}",
                        string.Join("<br/><br/>", allDeals.Select(x => x.HtmlFormattedText)));
                    // The dialog is not shown once the activity is finishing.
                    if (!IsFinishing)
                    {
                        dealFragment.Show(fragmentTransaction, "Deals");
                    }
                }
            };

            // Builds a rating helper with the user's id and first name and lets it fetch and show
            // the restaurant rating UI for the current running order id, which is 0 when no order
            // is running.
            _rateRestaurant.Click += async (sender, e) =>
            {
                Dictionary<string, string> meta = new Dictionary<string, string>();
                meta.Add("quadatra_restaurant_id", _restaurantDetail.Id.ToString());
                meta.Add("quadatra_restaurant_name", _restaurantDetail.Name);
                meta.Add("quadatra_restaurant_area", _restaurantDetail.Area);
                _appAnalytics.TrackClickEvent("RateRestaurant", _internalScreenName, meta);
                var restaurantRatingOption = new RestaurantRatingOption(this, _httpClient, _appAnalytics,
                    _userId, _userFirstName, _internalScreenName);
                await restaurantRatingOption.FetchDataAndShow(_restaurantDetail, DataHolder.GetInstance.GetCurrentRunningOrderId(this))
                    .ConfigureAwait(false);
            };

            _viewWallet.Click += (s, e) =>
            {
                Dictionary<string, string> meta = new Dictionary<string, string>();
                meta.Add("quadatra_restaurant_id", _restaurantDetail.Id.ToString());
                meta.Add("quadatra_restaurant_name", _restaurantDetail.Name);
                meta.Add("quadatra_restaurant_area", _restaurantDetail.Area);
                _appAnalytics.TrackClickEvent("ViewWallet", _internalScreenName, meta);
                // A user id of 0 or below means there is no wallet to show, so a toast appears
                // instead of the wallet screen.
                if (_userId > 0)
                {
                    StartActivity(typeof(WalletActivity));
                }
                else
                {
                    Toast.MakeText(this, "No wallet detail available", ToastLength.Long).Show();
                }
            };
            
            _updateProfileCardAction.Click += (o, e) =>
            {
                Dictionary<string, string> meta = new Dictionary<string, string>();
                meta.Add("quadatra_restaurant_id", _restaurantDetail.Id.ToString());
                meta.Add("quadatra_restaurant_name", _restaurantDetail.Name);
                meta.Add("quadatra_restaurant_area", _restaurantDetail.Area);
                _appAnalytics.TrackClickEvent("UpdateProfile", _internalScreenName, meta);
                StartActivity(typeof(UserProfileActivity));
            };

            _cardWithExternalNavigationAction.Click += (o, e) =>
            {
                Dictionary<string, string> meta = new Dictionary<string, string>();
                meta.Add("quadatra_restaurant_id", _restaurantDetail.Id.ToString());
                meta.Add("quadatra_restaurant_name", _restaurantDetail.Name);
                meta.Add("quadatra_restaurant_area", _restaurantDetail.Area);
                // The first action button's key is used directly as the URL, while its value is
                // the caption set in BindViewInitialData. OpenURLIntent logs a second,
                // OpenUrl-prefixed event for the same tap.
                string firstKey = _homeViewData.ExternalNavigationCard.ActionButtons.First().Key;
                _appAnalytics.TrackClickEvent($"ExternalNavigation-{firstKey}", _internalScreenName, meta);
                OpenURLIntent(firstKey);
            };

            // Each yes/no icon reports its card tag and the card's current title. The tag must
            // match a case in ToggleWasHelpfulUIVisibility for the icons to hide.
            _quickCardOneWasThisHelpfulNo.Click += async (o, e) =>
            {
                await CaptureWasHelpfulFeedback("QuickCardOne", _quickCardOneTitle.Text, false).ConfigureAwait(false);
            };

            _quickCardOneWasThisHelpfulYes.Click += async (o, e) =>
            {
                await CaptureWasHelpfulFeedback("QuickCardOne", _quickCardOneTitle.Text, true).ConfigureAwait(false);
            };

            _menuCategoryQuickCardOneWasThisHelpfulNo.Click += async (o, e) =>
            {
                await CaptureWasHelpfulFeedback("MenuCategoryQuickCardOne", _menuCategoryQuickCardOneTitle.Text, false)
                    .ConfigureAwait(false);
            };

            _menuCategoryQuickCardOneWasThisHelpfulYes.Click += async (o, e) =>
            {
                await CaptureWasHelpfulFeedback("MenuCategoryQuickCardOne", _menuCategoryQuickCardOneTitle.Text, true)
                    .ConfigureAwait(false);
            };

            _menuCategoryQuickCardTwoWasThisHelpfulNo.Click += async (o, e) =>
            {
                await CaptureWasHelpfulFeedback("MenuCategoryQuickCardTwo", _menuCategoryQuickCardTwoTitle.Text, false)
                    .ConfigureAwait(false);
            };

            _menuCategoryQuickCardTwoWasThisHelpfulYes.Click += async (o, e) =>
            {
                await CaptureWasHelpfulFeedback("MenuCategoryQuickCardTwo", _menuCategoryQuickCardTwoTitle.Text, true)
                    .ConfigureAwait(false);
            };
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflates the menu that holds the home_icon item handled in OnOptionsItemSelected.
            MenuInflater.Inflate(Resource.Menu.restaurant_home_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Refreshes order state each time the screen returns to the foreground, except for the
        /// resume that directly follows OnCreate and any resume that arrives while a refresh is
        /// still running.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            if (_onCreateisCalled)
            {
                _onCreateisCalled = false;
                return;
            }

            if (IS_LATEST_ORDERING_RUNNING)
            {
                return;
            }

            try
            {
                IS_LATEST_ORDERING_RUNNING = true;
                OrderDetail latestOrder = null;
                // Only a stored running order triggers a refetch; with no running order, the
                // screen is rebound from the data it already holds.
                if (DataHolder.GetInstance.GetCurrentRunningOrderId(this) > 0)
                {
                    // The content and the bottom buttons are hidden behind the progress bar while
                    // fetching; the finally block restores them.
                    _allDataContanierLayout.Visibility = ViewStates.Gone;
                    _bottomFixedLayout.Visibility = ViewStates.Gone;
                    _progressBar.Visibility = ViewStates.Visible;
                    // Fetches a fresh bundle for the same user and restaurant; only its order and
                    // wallet parts are copied into fields below.
                    _homeViewData = await new UserServices(_httpClient, _appAnalytics).GetRestaurantHomeViewData(_userId,
                        DataHolder.GetInstance.GetSelectedRestauratId(this)).ConfigureAwait(true);
                    latestOrder = _homeViewData.UserLatestOrderDetail;
                    _userLatestOrder = latestOrder;
                    _walletData = _homeViewData.UserWalletV2;
                    // Bound at once so the balance updates; BindViewInitialData below binds it
                    // again from the same data.
                    BindWalletUIWithData();
                    if (latestOrder != null)
                    {
                        if (_homeViewData.ShowOrderRatingCard)
                        {
                            _rateViewHolder.ShowRatingOption(latestOrder, null);
                        }

                        // This comparison ignores case. A completed order opens the bill summary
                        // for the stored id and then clears the id to 0, so the ToggleStatus call
                        // below switches back to start-ordering.
                        if (string.Compare(latestOrder.Status, Constants.OrderCompletedStatus, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            _rateViewHolder.StartBillSummaryActivity(DataHolder.GetInstance
                                .GetCurrentRunningOrderId(this));
                            DataHolder.GetInstance.SetCurrentRunningOrderId(this, 0);
                        }
                    }
                }

                // Rebuilds the cards and a new rating holder from _homeViewData, whether or not it
                // was refetched.
                BindViewInitialData();
                ToggleStatus(DataHolder.GetInstance.GetCurrentRunningOrderId(this) > 0,
                    latestOrder != null && latestOrder.AvgFeedbackRating > 0);
            }
            catch (Exception ex)
            {
                // Failures here are only logged and show no alert; the finally block still
                // restores the content.
                _appAnalytics.TrackException(ex, this.Title, "OnResume");
            }
            finally
            {
                _allDataContanierLayout.Visibility = ViewStates.Visible;
                _bottomFixedLayout.Visibility = ViewStates.Visible;
                _progressBar.Visibility = ViewStates.Gone;
                // Released last, so a later resume can refresh again.
                IS_LATEST_ORDERING_RUNNING = false;
            }
            // Runs after the refresh and uses either the refreshed latest order or the one from
            // OnCreate. The flag is cleared before the form opens, so each time the flag is set
            // the form appears at most once.
            if (DataHolder.GetInstance.ShowIxvoMexFeedback(this) && _userLatestOrder != null && !_userLatestOrder.IsOrderCompleted)
            {
                DataHolder.GetInstance.ClearIxvoMexFeedbackFlag(this);
                AndroidBasedMethods.ShowQuadaTraAppFeedbackForm(this, _appAnalytics, _httpClient, _userLatestOrder.Id,
                    _restaurantDetail.Id, _restaurantDetail.Name, _restaurantDetail.Area, _userFirstName, _userId);
            }
        }

        /// <summary>
        /// Handles the toolbar home_icon by asking before leaving. The base handler runs for every
        /// item, including after the dialog is shown.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item != null && item.ItemId == Resource.Id.home_icon)
            {
                _appAnalytics.TrackEvent("BackHomebtn", eventProperties: null, eventMeasurements: null);
                AlertDialog.Builder alertDiag = new AlertDialog.Builder(this);
                alertDiag.SetTitle("Alert!");
                alertDiag.SetMessage("Are you sure you want to navigate away from this screen to check near by restaurants?");
                // Not cancelable, so the user has to pick one of the two buttons.
                alertDiag.SetCancelable(false);
                // The positive button carries the "No" label and only logs; the negative "Yes"
                // button is the one that leaves.
                alertDiag.SetPositiveButton("No", (senderAlert, args) =>
                {
                    _appAnalytics.TrackClickEvent("HomeIcon_Navigate_Confirmation_No", _internalScreenName);
                });
                alertDiag.SetNegativeButton("Yes", (senderAlert, args) =>
                {
                    _appAnalytics.TrackClickEvent("HomeIcon_Navigate_Confirmation_Yes", _internalScreenName);
                    // Opens the restaurant list with ClearTop and a source extra naming this
                    // screen, then finishes this activity so back does not return to it.
                    Intent intent = new Intent(this, typeof(RestaurantActivity));
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra("source", "inhouserestauranthomescreen");
                    StartActivity(intent);
                    Finish();
                });
                alertDiag.Show();
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Loads the home bundle for the current user and the stored restaurant id, then copies its
        /// restaurant, feedback-question, wallet and latest-order parts into fields. It shows the
        /// progress bar but leaves hiding it to the caller, and service exceptions propagate to
        /// OnCreate's catch.
        /// </summary>
        private async Task FetchData()
        {
            var service = new UserServices(this._httpClient, _appAnalytics);
            int currentRestaurantId = DataHolder.GetInstance.GetSelectedRestauratId(this);
            _progressBar.Visibility = ViewStates.Visible;
            // ConfigureAwait(true) keeps the continuation on the UI thread, which the callers'
            // view updates require.
            _homeViewData = await service.GetRestaurantHomeViewData(_userId, currentRestaurantId).ConfigureAwait(true);
            _restaurantDetail = _homeViewData.RestaurantDetail;
            _appFeedbackQuestions = _homeViewData.AppFeedbackQuestion;
            _walletData = _homeViewData.UserWalletV2;
            _userLatestOrder = _homeViewData.UserLatestOrderDetail;
        }

        /// <summary>
        /// Switches between the no-order and running-order button layouts and refreshes the status,
        /// restaurant-rating and deals cards. The status card is always made visible, so StatusCard
        /// must be non-null.
        /// </summary>
        private void ToggleStatus(bool orderIsRunning, bool restaurantFeedbackShared)
        {
            _statusLayout.Visibility = ViewStates.Visible;
            _statusTitle.Text = _homeViewData.StatusCard.Title;
            _statusMessage.TextFormatted = AndroidBasedMethods.FromHtml(_homeViewData.StatusCard.Text);
            if (orderIsRunning)
            {
                _startOrderingButton.Visibility = ViewStates.Gone;
                _orderMoreButton.Visibility = ViewStates.Visible;
                _viewBill.Visibility = ViewStates.Visible;
                // Collapses the app bar while an order is running; this method does not expand it
                // again when the order ends.
                _appbar.SetExpanded(false);
            }
            else
            {
                _startOrderingButton.Visibility = ViewStates.Visible;
                _orderMoreButton.Visibility = ViewStates.Gone;
                _viewBill.Visibility = ViewStates.Gone;
            }
            
            if (_homeViewData.ShowRestaurantFeedbackRatingCard)
            {
                 _rateRestaurantLayout.Visibility = ViewStates.Visible;
                _rateRestaurant.Visibility = ViewStates.Visible;
                _rateRestaurantText.Visibility = ViewStates.Visible;
                _rateRestaurantTitle.Visibility = ViewStates.Visible;
                if (!string.IsNullOrWhiteSpace(_homeViewData.RestaurantFeedbackRatingCardImagePath))
                {
                    _rateRestaurantTitleImg.Visibility = ViewStates.Visible;
                    // Cancelling any pending load first stops an older request from finishing late
                    // into the same view when the cards are rebound.
                    Picasso.Get().CancelRequest(_rateRestaurantTitleImg);
                    Picasso.Get().Load(_homeViewData.RestaurantFeedbackRatingCardImagePath)
                        .Placeholder(Resource.Drawable.spoon_in_plate).Fit().Into(_rateRestaurantTitleImg);
                }
            }
            else
            {
                _rateRestaurantLayout.Visibility = ViewStates.Gone;
                _rateRestaurant.Visibility = ViewStates.Gone;
                _rateRestaurantText.Visibility = ViewStates.Gone;
                _rateRestaurantTitle.Visibility = ViewStates.Gone;
                _rateRestaurantTitleImg.Visibility = ViewStates.Gone;
            }

            // While an order is running every deal counts; otherwise only deals with Attribute 2
            // or 3 do. For three deals with attributes 1, 2 and 3, the card reads "Total 2 deals"
            // without a running order and "Total 3 deals" with one.
            IEnumerable<Deal> allDeals = _restaurantDetail.Deals.Where(x => orderIsRunning || (x.Attribute == 2 || x.Attribute == 3));
            if (allDeals != null && allDeals.Any())
            {
                _deals.Visibility = ViewStates.Visible;
                _dealsTitle.Visibility = ViewStates.Visible;
                _dealLayout.Visibility = ViewStates.Visible;
                // Exactly one deal reads "1 deal", more than one reads "Total N deals", and none
                // hides the whole deals card.
                if (allDeals.Count() > 1)
                {
                    _deals.TextFormatted = AndroidBasedMethods.FromHtml($"Total <b>{allDeals.Count()}</b> deals");
                }
                else
                {
                    _deals.TextFormatted = AndroidBasedMethods.FromHtml($"<b>{allDeals.Count()}</b> deal");
                }
                _moreDeals.Visibility = ViewStates.Visible;
            }
            else
            {
                _deals.Text = string.Empty;
                _deals.Visibility = ViewStates.Gone;
                _dealsTitle.Visibility = ViewStates.Gone;
                _dealLayout.Visibility = ViewStates.Gone;
                _moreDeals.Visibility = ViewStates.Gone;
            }
            
        }

        /// <summary>
        /// Clears any earlier category, search query and searched item so the menu screen opens
        /// unfiltered, stamps the order start time, and opens the menu screen.
        /// </summary>
        private void StartOrderingProcess()
        {
            DataHolder.GetInstance.SelectedMenuCategory = string.Empty;
            DataHolder.GetInstance.SearchedMenuItemQuery = string.Empty;
            DataHolder.GetInstance.SearchedMenuItemId = string.Empty;

            // DateTime.Now.Ticks stores local time as a count of 100-nanosecond intervals.
            DataHolder.GetInstance.OrderStartTime = DateTime.Now.Ticks;
            Intent intent = new Intent(this, typeof(MenuQuickScanViewActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }
        
        /// <summary>
        /// Binds every card from _homeViewData and _restaurantDetail, copies the restaurant's
        /// details into DataHolder and creates a new RateOrderViewHolder. Each card is shown only
        /// when its data passes its check; otherwise it is hidden, and for the menu cards its texts
        /// are cleared.
        /// </summary>
        private void BindViewInitialData()
        {
            // Card one needs a list with at least one entry whose Title is non-empty. The action
            // caption comes from First() on its action buttons, so a shown card must also have at
            // least one button.
            if (_homeViewData.MenuCategoryCardList != null && _homeViewData.MenuCategoryCardList.Count > 0
                && !string.IsNullOrEmpty(_homeViewData.MenuCategoryCardList[0].Title))
            {
                var menuCategoryCard = _homeViewData.MenuCategoryCardList[0];
                _menuCategoryQuickCardOne.Visibility = ViewStates.Visible;
                _menuCategoryQuickCardOneTitle.Visibility = ViewStates.Visible;
                _menuCategoryQuickCardOneText.Visibility = ViewStates.Visible;
                _menuCategoryQuickCardOneAction.Visibility = ViewStates.Visible;

                _menuCategoryQuickCardOneText.TextFormatted =
                    AndroidBasedMethods.FromHtml(menuCategoryCard.Text);
                _menuCategoryQuickCardOneAction.Text = menuCategoryCard.ActionButtons.First().Value;
                _menuCategoryQuickCardOneTitle.Text = menuCategoryCard.Title;
                if (!string.IsNullOrWhiteSpace(menuCategoryCard.ImagePath))
                {
                    _menuCategoryQuickCardOneImg.Visibility = ViewStates.Visible;
                    Picasso.Get().CancelRequest(_menuCategoryQuickCardOneImg);
                    Picasso.Get().Load(menuCategoryCard.ImagePath)
                        .Placeholder(Resource.Drawable.spoon_in_plate).Fit().Into(_menuCategoryQuickCardOneImg);
                }
                else
                {
                    _menuCategoryQuickCardOneImg.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                _menuCategoryQuickCardOne.Visibility = ViewStates.Gone;
                _menuCategoryQuickCardOneTitle.Visibility = ViewStates.Gone;
                _menuCategoryQuickCardOneText.Visibility = ViewStates.Gone;
                _menuCategoryQuickCardOneAction.Visibility = ViewStates.Gone;
                // Clearing the texts as well as hiding them means a card that disappears on a
                // rebind keeps no stale content.
                _menuCategoryQuickCardOneText.TextFormatted =
                    AndroidBasedMethods.FromHtml(string.Empty);
                _menuCategoryQuickCardOneAction.Text = string.Empty;
                _menuCategoryQuickCardOneTitle.Text = string.Empty;
            }

            // Any non-null QuickInfoCard is shown, even one with empty text.
            if (_homeViewData.QuickInfoCard != null)
            {
                _quickCardOne.Visibility = ViewStates.Visible;
                _quickCardOneText.Visibility = ViewStates.Visible;
                _quickCardOneTitle.Visibility = ViewStates.Visible;

                _quickCardOneText.TextFormatted =
                    AndroidBasedMethods.FromHtml(_homeViewData.QuickInfoCard.Text);
                _quickCardOneTitle.Text = _homeViewData.QuickInfoCard.Title;
                if (!string.IsNullOrWhiteSpace(_homeViewData.QuickInfoCard.ImagePath))
                {
                    _quickCardOneImg.Visibility = ViewStates.Visible;
                    Picasso.Get().CancelRequest(_quickCardOneImg);
                    Picasso.Get().Load(_homeViewData.QuickInfoCard.ImagePath)
                        .Placeholder(Resource.Drawable.spoon_in_plate).Fit().Into(_quickCardOneImg);
                }
                else
                {
                    _quickCardOneImg.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                _quickCardOne.Visibility = ViewStates.Gone;
                _quickCardOneText.Visibility = ViewStates.Gone;
                _quickCardOneTitle.Visibility = ViewStates.Gone;
                _quickCardOneImg.Visibility = ViewStates.Gone;
            }

            // Card two needs at least two entries and a non-empty Title at index 1. It is checked
            // on its own, so card two can show while card one stays hidden.
            if (_homeViewData.MenuCategoryCardList != null && _homeViewData.MenuCategoryCardList.Count > 1
                && !string.IsNullOrEmpty(_homeViewData.MenuCategoryCardList[1].Title))
            {
                var menuCategoryCard = _homeViewData.MenuCategoryCardList[1];
                _menuCategoryQuickCardTwo.Visibility = ViewStates.Visible;
                _menuCategoryQuickCardTwoTitle.Visibility = ViewStates.Visible;
                _menuCategoryQuickCardTwoText.Visibility = ViewStates.Visible;
                _menuCategoryQuickCardTwoAction.Visibility = ViewStates.Visible;

                _menuCategoryQuickCardTwoText.TextFormatted =
                    AndroidBasedMethods.FromHtml(menuCategoryCard.Text);
                _menuCategoryQuickCardTwoAction.Text = menuCategoryCard.ActionButtons.First().Value;
                _menuCategoryQuickCardTwoTitle.Text = menuCategoryCard.Title;

                if (!string.IsNullOrWhiteSpace(menuCategoryCard.ImagePath))
                {
                    _menuCategoryQuickCardTwoImg.Visibility = ViewStates.Visible;
                    Picasso.Get().CancelRequest(_menuCategoryQuickCardTwoImg);
                    Picasso.Get().Load(menuCategoryCard.ImagePath)
                        .Placeholder(Resource.Drawable.spoon_in_plate).Fit().Into(_menuCategoryQuickCardTwoImg);
                }
                else
                {
                    _menuCategoryQuickCardTwoImg.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                _menuCategoryQuickCardTwo.Visibility = ViewStates.Gone;
                _menuCategoryQuickCardTwoTitle.Visibility = ViewStates.Gone;
                _menuCategoryQuickCardTwoText.Visibility = ViewStates.Gone;
                _menuCategoryQuickCardTwoAction.Visibility = ViewStates.Gone;
                _menuCategoryQuickCardTwoText.TextFormatted =
                    AndroidBasedMethods.FromHtml(string.Empty);
                _menuCategoryQuickCardTwoAction.Text = string.Empty;
                _menuCategoryQuickCardTwoTitle.Text = string.Empty;
                _menuCategoryQuickCardTwoImg.Visibility = ViewStates.Gone;
            }

            // The external card needs non-blank Text; its action button and its note are each
            // shown only when present.
            if (_homeViewData != null && _homeViewData.ExternalNavigationCard != null
                && !string.IsNullOrWhiteSpace(_homeViewData.ExternalNavigationCard.Text))
            {
                var externalNavigationCard = _homeViewData.ExternalNavigationCard;
                _cardWithExternalNavigation.Visibility = ViewStates.Visible;
                _cardWithExternalNavigationText.Visibility = ViewStates.Visible;
                _cardWithExternalNavigationTitle.Visibility = ViewStates.Visible;

                _cardWithExternalNavigationTitle.Text = externalNavigationCard.Title;
                _cardWithExternalNavigationText.TextFormatted =
                    AndroidBasedMethods.FromHtml(externalNavigationCard.Text);

                if (externalNavigationCard.ActionButtons != null && externalNavigationCard.ActionButtons.Count > 0)
                {
                    _cardWithExternalNavigationAction.Visibility = ViewStates.Visible;
                    _cardWithExternalNavigationAction.Text = externalNavigationCard.ActionButtons.First().Value;
                }
                else
                {
                    _cardWithExternalNavigationAction.Visibility = ViewStates.Gone;
                }

                if (!string.IsNullOrWhiteSpace(externalNavigationCard.Note))
                {
                    _cardWithExternalNavigationNote.Visibility = ViewStates.Visible;
                    _cardWithExternalNavigationNote.Text = externalNavigationCard.Note;
                }
                else
                {
                    _cardWithExternalNavigationNote.Visibility = ViewStates.Gone;
                    _cardWithExternalNavigationNote.Text = string.Empty;
                }

                if (!string.IsNullOrWhiteSpace(externalNavigationCard.ImagePath))
                {
                    _cardWithExternalNavigationImg.Visibility = ViewStates.Visible;
                    Picasso.Get().CancelRequest(_cardWithExternalNavigationImg);
                    Picasso.Get().Load(externalNavigationCard.ImagePath)
                        .Placeholder(Resource.Drawable.spoon_in_plate).Fit().Into(_cardWithExternalNavigationImg);
                }
                else
                {
                    _cardWithExternalNavigationImg.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                _cardWithExternalNavigation.Visibility = ViewStates.Gone;
                _cardWithExternalNavigationAction.Visibility = ViewStates.Gone;
                _cardWithExternalNavigationText.Visibility = ViewStates.Gone;
                _cardWithExternalNavigationTitle.Visibility = ViewStates.Gone;
                _cardWithExternalNavigationImg.Visibility = ViewStates.Gone;
            }

            // The profile card is shown only when its Text is non-blank. Its title and image start
            // hidden and appear only when their own fields are non-blank.
            if (_homeViewData != null && _homeViewData.UpdateProfileCard != null && !string.IsNullOrWhiteSpace(_homeViewData.UpdateProfileCard.Text))
            {
                _updateProfileCardAction.Visibility = ViewStates.Visible;
                _updateProfileCardText.Visibility = ViewStates.Visible;
                _updateProfileCardText.Text = _homeViewData.UpdateProfileCard.Text;
                _updateProfileCardTitle.Visibility = ViewStates.Gone;
                if(!string.IsNullOrWhiteSpace(_homeViewData.UpdateProfileCard.Title))
                {
                    _updateProfileCardTitle.Visibility = ViewStates.Visible;
                    _updateProfileCardTitle.Text = _homeViewData.UpdateProfileCard.Title;
                }
                _updateProfileCardTitleImg.Visibility = ViewStates.Gone;
                if (!string.IsNullOrWhiteSpace(_homeViewData.UpdateProfileCard.ImagePath))
                {
                    _updateProfileCardTitleImg.Visibility = ViewStates.Visible;
                    Picasso.Get().CancelRequest(_updateProfileCardTitleImg);
                    Picasso.Get().Load(_homeViewData.UpdateProfileCard.ImagePath)
                        .Placeholder(Resource.Drawable.spoon_in_plate).Fit().Into(_updateProfileCardTitleImg);
                }
                _updateProfileLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                _updateProfileCardAction.Visibility = ViewStates.Gone;
                _updateProfileCardText.Visibility = ViewStates.Gone;
                _updateProfileCardTitle.Visibility = ViewStates.Gone;
                _updateProfileCardTitleImg.Visibility = ViewStates.Gone;
                _updateProfileLayout.Visibility = ViewStates.Gone;
            }

            // The contact number falls back in order: primary mobile, secondary mobile, primary
            // landline, then the secondary landline as it stands, even if empty. A restaurant with
            // only a primary landline stores that landline.
            string mobileNumber = string.Empty;
            if (!string.IsNullOrEmpty(_restaurantDetail.MobileNumberPrimary))
            {
                mobileNumber = _restaurantDetail.MobileNumberPrimary;
            }
            else if (!string.IsNullOrEmpty(_restaurantDetail.MobileNumberSecondary))
            {
                mobileNumber = _restaurantDetail.MobileNumberSecondary;
            }
            else if (!string.IsNullOrEmpty(_restaurantDetail.LandLinePrimary))
            {
                mobileNumber = _restaurantDetail.LandLinePrimary;
            }
            else
            {
                mobileNumber = _restaurantDetail.LandLineSecondary;
            }

            // Copies the restaurant's id, area, name, coordinates, contact number, table count and
            // tax note into the shared DataHolder; OnCreate reads the name back for the Title.
            DataHolder.GetInstance.SetSelectedRestauratId(this, _restaurantDetail.Id);
            DataHolder.GetInstance.SelectedRestaurantLocation = _restaurantDetail.Area;
            DataHolder.GetInstance.SelectedRestaurantName = _restaurantDetail.Name;
            DataHolder.GetInstance.SelectedRestaurantLatitude = _restaurantDetail.Latitude;
            DataHolder.GetInstance.SelectedRestaurantLongitude = _restaurantDetail.Longitude;
            DataHolder.GetInstance.SelectedRestaurantPhone = mobileNumber;
            DataHolder.GetInstance.SelectedRestaurantTotalTables = _restaurantDetail.TotalTables;
            DataHolder.GetInstance.SelectedRestaurantTaxNoteText = _restaurantDetail.TaxNoteText;
            // A non-blank logo path wins over the complete brand image, which is used only when
            // the logo is blank. The partner logo for the restaurant id just stored serves as the
            // placeholder, and as the image itself when neither path is set.
            if (!string.IsNullOrEmpty(_restaurantDetail.CompleteBrandImagePath) ||
                !string.IsNullOrWhiteSpace(_restaurantDetail.LogoImagePath))
            {
                string url = _restaurantDetail.CompleteBrandImagePath;
                if (!string.IsNullOrWhiteSpace(_restaurantDetail.LogoImagePath))
                {
                    url = _restaurantDetail.LogoImagePath;
                }
                Picasso.Get().Load(url)
                    .Placeholder(
                        AndroidBasedMethods.GetPartnerLogo(this,
                            DataHolder.GetInstance.GetSelectedRestauratId(this)))
                    .Fit()
                    .Into(_brandImage);
            }
            else
            {
                _brandImage.SetImageResource(
                    AndroidBasedMethods.GetPartnerLogo(this, DataHolder.GetInstance.GetSelectedRestauratId(this)));
            }

            // ImageAlpha ranges from 0 to 255, so 175 draws the banner at about 69% opacity.
            _brandImage.ImageAlpha = 175;
            _tableNumberNote = base.FindViewById<TextView>(Resource.Id.tableNumberNote);
            _tableNumberNote.Visibility = ViewStates.Visible;
            // A new holder is attached to the rating container on every bind; OnCreate and
            // OnResume call it after this point.
            _rateViewHolder = new RateOrderViewHolder(this, base.FindViewById<RelativeLayout>(
                Resource.Id.activity_home_rating), _internalScreenName, _appAnalytics, true);

            BindWalletUIWithData();
            _rateRestaurantTitle.Text = $"Rate {_restaurantDetail.Name}";
            // The rating card texts name the restaurant as name and area joined by a comma with no
            // space.
            _rateRestaurantText.Text = $"Did {_restaurantDetail.Name},{_restaurantDetail.Area} meet your expectations? Share the feedback now.";
        }

        /// <summary>
        /// Logs the URL, then hands it to whichever app handles ACTION_VIEW for that URI.
        /// </summary>
        void OpenURLIntent(string url)
        {
            _appAnalytics.TrackClickEvent($"OpenUrl-{url}", _internalScreenName);
            var uri = Uri.Parse(url);
            var intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }

        /// <summary>
        /// Shows the wallet card only when wallet data exists; the balance line puts the formatted
        /// TotalBalance, wrapped in stand-out HTML, after "Balance".
        /// </summary>
        private void BindWalletUIWithData()
        {
            if (_walletData != null)
            {
                _walletLayout.Visibility = ViewStates.Visible;
                _walletBalance.Visibility = ViewStates.Visible;
                _walletTitle.Visibility = ViewStates.Visible;
                _viewWallet.Visibility = ViewStates.Visible;
                _walletBalance.TextFormatted = AndroidBasedMethods.FromHtml($"Balance {UtilityMethods.GetStandOutTextHtml(UtilityMethods.GetFormattedAmount(_walletData.TotalBalance))}");
            }
            else
            {
                _walletLayout.Visibility = ViewStates.Gone;
                _walletBalance.Visibility = ViewStates.Gone;
                _walletTitle.Visibility = ViewStates.Gone;
                _viewWallet.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Offers a store-rating dialog when the bundle asks for it and the user has not yet
        /// answered "Yes" or "No,thanks". OnCreate calls it only on visits after the one that
        /// showed the help overlay.
        /// </summary>
        private void ShowRateUsPlayStoreMessage()
        {
            if (_homeViewData.ShowRateUsCard && !DataHolder.GetInstance.HasSharedPlayStoreRating(this))
            {
                string suggestedRatingText = "Enjoyed using QuadaTra? Please rate us with 5 stars.";
                // The wording depends on _userId % 3: remainders 0 and 2 keep the first wording,
                // and remainder 1 uses the second. For _userId 7, 7 % 3 = 1 gives the second
                // wording; for 8 the remainder is 2, which keeps the first. A negative id gives a
                // negative remainder, which also keeps the first.
                if (_userId % 3 == 0)
                {
                    suggestedRatingText = "Enjoyed using QuadaTra? Please rate us with 5 stars.";
                }
                else if (_userId % 3 == 1)
                {
                    suggestedRatingText = "Please rate us with 5 stars if you enjoyed using QuadaTra.";
                }

                // A non-empty server message replaces either built-in wording.
                if (!string.IsNullOrEmpty(_homeViewData.RateUsMessage))
                {
                    suggestedRatingText = _homeViewData.RateUsMessage;
                }
                AlertDialog.Builder alertDiag = new AlertDialog.Builder(this);
                alertDiag.SetTitle("Rate QuadaTra");
                alertDiag.SetMessage(suggestedRatingText);
                alertDiag.SetCancelable(false);
                alertDiag.SetPositiveButton("Yes", (senderAlert, args) =>
                {
                    // "Yes" and "No,thanks" both record the answer so the dialog is not offered
                    // again; "May be later" records nothing, so the dialog returns on a later
                    // visit.
                    DataHolder.GetInstance.SharedPlayStoreRating(this);
                    _appAnalytics.TrackClickEvent("Yes", "RateUsPlayStore");
                    Uri uri = Uri.Parse("market://details?id=com.quadatra.androidapp");
                    Intent goToMarket = new Intent(Intent.ActionView, uri);
                    try
                    {
                        // Starting the store intent throws ActivityNotFoundException when no app
                        // handles the URI, and that case becomes a toast.
                        StartActivity(goToMarket);
                    }
                    catch (ActivityNotFoundException)
                    {
                        Toast.MakeText(this, "Couldn't launch the market. Please try later", ToastLength.Long).Show();
                    }
                });

                alertDiag.SetNegativeButton("May be later", (senderAlert, args) =>
                {
                    _appAnalytics.TrackClickEvent("May be later", "RateUsPlayStore");
                });
                alertDiag.SetNeutralButton("No,thanks", (senderAlert, args) =>
                {
                    DataHolder.GetInstance.SharedPlayStoreRating(this);
                    _appAnalytics.TrackClickEvent("No", "RateUsPlayStore");
                });

                Android.App.Dialog diag = alertDiag.Create();
                // The builder is not cancelable and outside taps are ignored, so neither back nor
                // a tap outside dismisses the dialog; one of the three buttons must be chosen.
                diag.SetCanceledOnTouchOutside(false);
                if (!IsFinishing)
                {
                    diag.Show();
                }
            }
        }

        /// <summary>
        /// Shows the partners card only when OurPartnersCard is non-null and PartnersList is
        /// non-empty, listing the partners in a horizontal RecyclerView through
        /// RestaurantSearchAdapter. The message line is hidden when its text is blank.
        /// </summary>
        private void ShowOurPartnerList()
        {
            if (_homeViewData != null
                && _homeViewData.OurPartnersCard != null
                && _homeViewData.PartnersList != null && _homeViewData.PartnersList.Count > 0)
            {
                _ourPartners.Visibility = ViewStates.Visible;
                _ourPartnersTitle.Text = _homeViewData.OurPartnersCard.Title;
                if (!string.IsNullOrWhiteSpace(_homeViewData.OurPartnersCard.Text))
                {
                    _ourPartnersMessage.Visibility = ViewStates.Visible;
                    _ourPartnersMessage.Text = _homeViewData.OurPartnersCard.Text;
                }
                else
                {
                    _ourPartnersMessage.Visibility = ViewStates.Gone;
                }
                RestaurantSearchAdapter adapter = new RestaurantSearchAdapter(this, _homeViewData.PartnersList, false, _appAnalytics);

                LinearLayoutManager layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal,
                    false);

                _ourPartnersListView.SetLayoutManager(layoutManager);

                _ourPartnersListView.SetAdapter(adapter);
            }
            else
            {
                _ourPartners.Visibility = ViewStates.Gone;
            }

        }

        /// <summary>
        /// Sends one yes/no answer for a card. User and restaurant come from DataHolder, and Meta
        /// carries the card tag, the answer and the card title. The icons are hidden before the
        /// request so the row cannot be answered twice, and the outcome is only logged, never
        /// retried.
        /// </summary>
        private async Task CaptureWasHelpfulFeedback(string featureName, string featureDetail, bool wasHelpful)
        {
            WasItHelpfulFeedback feedback = new WasItHelpfulFeedback()
            {
                UserId = DataHolder.GetInstance.GetId(this),
                UserName = DataHolder.GetInstance.GetFirstName(this),
                RestaurantName = DataHolder.GetInstance.SelectedRestaurantName,
                RestaurantId = DataHolder.GetInstance.GetSelectedRestauratId(this),
                Meta = new Dictionary<string, object>()
            };
            feedback.Meta.Add("For", featureName);
            feedback.Meta.Add("WasHelpful", wasHelpful);
            feedback.Meta.Add("Detail", featureDetail);
            ToggleWasHelpfulUIVisibility(featureName);
            // The service reports success as a bool. False is logged as a tracked exception; true
            // becomes an event whose name ends in the answer, for example
            // QuickCardOne_CaptureWasHelpfulFeedback_True.
            bool result = await new UserServices(_httpClient, _appAnalytics).CaptureWasItHelpfulFeedback(feedback)
                .ConfigureAwait(true);
            if (!result)
            {
                _appAnalytics.TrackException(new Exception("CaptureWasItHelpfulFeedback Error " + featureName),
                    _internalScreenName, featureName + "_CaptureWasHelpfulFeedback");
            }
            else
            {
                _appAnalytics.TrackEvent($"{featureName}_CaptureWasHelpfulFeedback_{wasHelpful}",
                    eventProperties: null,
                    eventMeasurements: null);
            }
        }

        /// <summary>
        /// Hides the yes/no icons of the card matching the tag and replaces its caption with a
        /// thank-you; an unknown tag changes nothing.
        /// </summary>
        private void ToggleWasHelpfulUIVisibility(string featureName)
        {
            string thanksForYourFeedback = "Thanks for your feedback";
            switch (featureName)
            {
                case "QuickCardOne":
                    this._quickCardOneWasThisHelpfulNo.Visibility = ViewStates.Gone;
                    this._quickCardOneWasThisHelpfulYes.Visibility = ViewStates.Gone;
                    this._quickCardOneWasThisHelpfultext.Text = thanksForYourFeedback;
                    break;
                case "MenuCategoryQuickCardOne":
                    this._menuCategoryQuickCardOneWasThisHelpfulNo.Visibility = ViewStates.Gone;
                    this._menuCategoryQuickCardOneWasThisHelpfulYes.Visibility = ViewStates.Gone;
                    this._menuCategoryQuickCardOneWasThisHelpfultext.Text = thanksForYourFeedback;
                    break;
                case "MenuCategoryQuickCardTwo":
                    this._menuCategoryQuickCardTwoWasThisHelpfulNo.Visibility = ViewStates.Gone;
                    this._menuCategoryQuickCardTwoWasThisHelpfulYes.Visibility = ViewStates.Gone;
                    this._menuCategoryQuickCardTwoWasThisHelpfultext.Text = thanksForYourFeedback;
                    break;
            }
        }
    }
}
