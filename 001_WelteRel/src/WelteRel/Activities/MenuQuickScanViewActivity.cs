/*
 * Shows a restaurant's menu as tabbed category lists, one tab per category kind, with search,
 * category and veg filters, sorting, a cart icon and a confirmation before leaving. OnCreate
 * awaits BindData, which loads categories, in-house ordering settings and autocomplete items in
 * parallel; BindCategoriesView then groups the categories by KindOf into TabFragment pages on a
 * ViewPager. Search, OnCategoryFilter, OnKindOfFilterCleared and ClearSearchFilter rebuild the
 * tabs through BindCategoriesView, while OnSort, OnQuantityChange and OnKindOfFilterApplied change
 * the existing tabs' adapters in place. Search and category state lives in the DataHolder
 * singleton, which each TabFragment reads when its view is built to show the active-search banner.
 * GetPastSelectedItemCount reads the saved order file, and its count decides the cart badge, the
 * cart tap and whether leaving needs confirmation.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using AndroidX.RecyclerView.Widget;
using WelteRel.Adapters;
using WelteRel.DialogFragment;
using WelteRel.Utility;
using Newtonsoft.Json;
using IxvoMex.DialogFragment;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using IxvoMex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Google.Android.Material.Tabs;
using Task = System.Threading.Tasks.Task;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using IxvoMex.Utility;

namespace WelteRel.Activities
{
    [Activity(Label = "Restaurant Menu", Theme = "@style/CustomActionBarTheme")]
    public class MenuQuickScanViewActivity : BaseActivity, IOnMenuDataChangeListner
    {
        /// <summary>
        /// Category list that later filters rebuild from: the full server list after BindData (or
        /// only the selected category), or the search-matched subset after Search.
        /// </summary>
        private List<Category> _categoryList;
        /// <summary>
        /// Time of the last accepted Yes tap on the suggestion bar. It starts at construction time,
        /// so a Yes tap within the first 3 seconds of the activity is also ignored.
        /// </summary>
        private DateTime _lastSuggestionYesClicked = System.DateTime.Now;
        /// <summary>
        /// One TabFragment per non-empty category kind, replaced on every BindCategoriesView call;
        /// callers cast each entry back to TabFragment.
        /// </summary>
        private List<Fragment> _fragments;
        /// <summary>
        /// Stays null until BindData finishes; OnCreateOptionsMenu treats null the same as the
        /// Disabled status and hides the cart.
        /// </summary>
        private InHouseOrderingSettings _inHouseOrderingSettings;
        private ViewPager _pager;
        private AutoCompleteTextView _query;
        private LinearLayout _helpLayoutContainer;
        private RelativeLayout _suggestionViewLayout;
        /// <summary>
        /// Set once the Yes and No handlers are attached, so repeated BindCategoriesView calls
        /// don't add duplicate Click handlers to the same buttons.
        /// </summary>
        private bool _suggestionHandlersBound;
        private ImageView _clearQuery;
        private ProgressBar _progressBar;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            CheckRequiredData(true, false, false);
            // The screen name is set before BindData so its analytics events and error alerts
            // carry it.
            _internalScreenName = "MenuQuickScan";
            Title = "Menu : " + DataHolder.GetInstance.SelectedRestaurantName;
            await BindData().ConfigureAwait(true);
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.activity_menu_quickscan);
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _pager = FindViewById<ViewPager>(Resource.Id.viewpager);
            _query = FindViewById<AutoCompleteTextView>(Resource.Id.appSearch);
            _helpLayoutContainer = FindViewById<LinearLayout>(Resource.Id.helpLayoutContainer);
            _suggestionViewLayout = FindViewById<RelativeLayout>(Resource.Id.suggestionContainer);
            _clearQuery = FindViewById<ImageView>(Resource.Id.clearQuery);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.restaurantProgressBar);
        }

        protected override void BindUIEventHandler()
        {
            // Both a keypad search action and a dropdown pick go to Search, which tells them apart
            // by the type of the event args.
            _query.EditorAction += async (s, e) => { await Search(s, e).ConfigureAwait(false); };
            _query.ItemClick += async (s, e) => { await Search(s, e).ConfigureAwait(false); };
            // Only empties the text box; any search already applied stays in DataHolder until
            // ClearSearchFilter runs.
            _clearQuery.Click += (o, e) =>
            {
                _appAnalytics.TrackClickEvent("SearchCleared", _internalScreenName, null);
                _query.Text = string.Empty;
                _query.RequestFocus();
            };

            // Tapping the help overlay dismisses it; BindData decides whether it is shown at all.
            _helpLayoutContainer.Click += (o, e) =>
            {
                _helpLayoutContainer.Visibility = Android.Views.ViewStates.Gone;
            };
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item != null)
            {
                // Up navigation with items already in the order asks for confirmation instead;
                // returning true consumes the event so the base class doesn't navigate.
                if (item.ItemId == Android.Resource.Id.Home)
                {
                    if (GetPastSelectedItemCount() > 0)
                    {
                        ShowConfirmation();
                        return true;
                    }
                }
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // Same guard as the Up button: with a non-zero count the dialog decides whether the
            // screen is left.
            if (GetPastSelectedItemCount() > 0)
            {
                ShowConfirmation();
                return;
            }

            base.OnBackPressed();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (menu != null)
            {
                // The count is re-read from the order file every time the menu is rebuilt, which
                // happens on each InvalidateOptionsMenu (OnResume and the end of
                // BindCategoriesView), so the badge tracks quantity changes.
                int selectedItemCount = GetPastSelectedItemCount();
                MenuInflater.Inflate(Resource.Menu.menu, menu);
                View actionView = menu.FindItem(Resource.Id.cart).ActionView; // Locates the action bar view
                ImageView orderImage = actionView.FindViewById<ImageView>(Resource.Id.imageWhyrange);
                TextView orderCount = actionView.FindViewById<TextView>(Resource.Id.orderCount);

                // The cart icon and count are hidden while the ordering settings are not loaded
                // yet or ordering is Disabled; only otherwise does tapping the icon go to
                // UpdateCart.
                if (_inHouseOrderingSettings == null || _inHouseOrderingSettings.Status == (int)RestaurantOrderModeConstant.Disabled)
                {
                    orderImage.Visibility = ViewStates.Gone;
                    orderCount.Visibility = ViewStates.Gone;
                }
                else
                {
                    orderImage.Click += UpdateCart;
                    orderCount.Text = selectedItemCount.ToString();
                }
            }

            return base.OnCreateOptionsMenu(menu);
        }

        protected override void OnResume()
        {
            // Forces OnCreateOptionsMenu again so the badge shows the current order count after
            // returning from another screen.
            this.InvalidateOptionsMenu();
            base.OnResume();
        }

        /// <summary>
        /// Called after a sort choice: tells every tab's adapter its data changed and sets every
        /// tab's sort button label to the chosen text; selectedSortOrder is not read here.
        /// </summary>
        public void OnSort(int selectedSortOrder, string selectedSortText)
        {
            // The cast holds because BindCategoriesView adds only TabFragments to _fragments.
            foreach(MenuQuickScanAdapter adapter in _fragments.Select(x => ((TabFragment)x).CategoryAdapter).ToList())
            {
                adapter.NotifyDataSetChanged();
            }

            foreach (var tab in _fragments.Select(x => (TabFragment)x).ToList())
            {
                tab.UpdateSortText(selectedSortText);
            }
        }

        /// <summary>
        /// For each tab, walks the adapter's categories and asks the adapter to refresh itemId in
        /// every category whose name matches categoryName ignoring case, and in every category with
        /// a negative OrderId. Example: categories [Starters(OrderId 2), Specials(-1), Mains(3)]
        /// with categoryName "mains" refresh positions 1 and 2.
        /// </summary>
        public void OnQuantityChange(string itemId, string categoryName, int categoryOrderId, int quantity)
        {
            foreach (MenuQuickScanAdapter adapter in _fragments.Select(x => ((TabFragment)x).CategoryAdapter).ToList())
            {
                // i is the category's position in adapter.Categories, which is the index
                // UpdateMenuItemAdapterItem receives.
                int i = 0;
                foreach (Category category in adapter.Categories)
                {
                    if (string.Compare(category.Name, categoryName, StringComparison.OrdinalIgnoreCase) == 0 || (category.OrderId < 0))
                    {
                        adapter.UpdateMenuItemAdapterItem(itemId, i);
                    }

                    i++;
                }
            }
        }

        /// <summary>
        /// Resets the category, query and item-id search state in DataHolder and reloads the whole
        /// screen from the server through BindData. Search calls it when nothing matches, and each
        /// tab's clear-search button calls it.
        /// </summary>
        public async Task ClearSearchFilter()
        {
            DataHolder.GetInstance.SelectedMenuCategory = string.Empty;
            DataHolder.GetInstance.SearchedMenuItemQuery = string.Empty;
            DataHolder.GetInstance.SearchedMenuItemId = string.Empty;
            _query.Text = string.Empty;
            await BindData().ConfigureAwait(false);
        }

        private async Task Search(object sender, EventArgs e)
        {
            // The autocomplete adapter is used only on the dropdown-pick path, to map the clicked
            // position to a menu item id.
            MenuItemAutoCompleteAdapter adapter = ((AutoCompleteTextView)sender).Adapter as MenuItemAutoCompleteAdapter;
            Dictionary<string, string> customParam = new Dictionary<string, string>() { { "quadatra_search_term", _query.Text } };
            // A dropdown pick carries a position and pins the search to that item's id; a keypad
            // search sets the id to null so SearchMenuItems works from the query text alone.
            if (e is AdapterView.ItemClickEventArgs itemClickEvent)
            {
                customParam.Add("quadatra_autocomplete_position", itemClickEvent.Position.ToString());
                _appAnalytics.TrackClickEvent("MenuItemSearch_Autocomplete", _internalScreenName, customParam);
                DataHolder.GetInstance.SearchedMenuItemId = adapter.GetSelectedItem(itemClickEvent.Position).Id;
            }
            else
            {
                _appAnalytics.TrackClickEvent("MenuItemSearch_Keypad_Search", _internalScreenName, customParam);
                DataHolder.GetInstance.SearchedMenuItemId = null;
            }

            // The query is stored in DataHolder before the text box is emptied, because the new
            // tabs read it from there for their banner. The category selection is cleared so the
            // search covers every category.
            DataHolder.GetInstance.SearchedMenuItemQuery = _query.Text;
            DataHolder.GetInstance.SelectedMenuCategory = string.Empty;
            DataHolder.GetInstance.SelectedMenuCategoryDesc = string.Empty;
            _query.Text = string.Empty;
            _query.DismissDropDown();
            _query.ClearFocus();
            AndroidBasedMethods.HideSoftKeyBoard(this, _query);

            try
            {
                MenuService menuService = new MenuService(_httpClient, DataHolder.GetInstance.GetSelectedRestauratId(this), _userId, _appAnalytics);

                // Categories and search results are fetched at the same time; .Result is read only
                // after WhenAll, so it does not block.
                var categoryListTask = menuService.GetCategories(DataHolder.GetInstance.MenuCategorySortingOrder, DataHolder.GetInstance.IsOnlyVegFilterEnabled(this));
                var itemsListTask = menuService.SearchMenuItems(DataHolder.GetInstance.SearchedMenuItemQuery, DataHolder.GetInstance.SearchedMenuItemId);
                await Task.WhenAll(categoryListTask, itemsListTask).ConfigureAwait(true);
                List<MenuItemWithVariant> list = itemsListTask.Result;
                List<Category> categoryList = categoryListTask.Result;

                // No matches: a toast is shown and ClearSearchFilter reloads the unfiltered menu
                // instead of showing empty tabs.
                if (list == null || list.Count == 0)
                {
                    Toast.MakeText(this, "No result found", ToastLength.Long).Show();
                    await ClearSearchFilter().ConfigureAwait(true);
                    return;
                }



                // Keeps only the categories that contain a matched item, taken from the server
                // list by exact name, in the order the matches first name them. Example: results
                // in Soups then Mains give [Soups, Mains]; Take(1) adds at most one server
                // category per result category.
                _categoryList = new List<Category>();
                foreach (var item in list.Select(x => x.Category).Distinct())
                {
                    _categoryList.AddRange(categoryList.Where(z => z.Name == item.Name).Take(1));
                }


                // Ids containing a dash keep only the part before the first dash, e.g. "123-2"
                // becomes "123", before the list is handed to the tabs as their look-up.
                foreach (MenuItemWithVariant item in list)
                {
                    if (item.Id.Contains("-", StringComparison.OrdinalIgnoreCase))
                    {
                        item.Id = item.Id.Split('-')[0];
                    }
                }

                // The matched items go to every tab as menuLookUp, alongside only the categories
                // that contain them.
                BindCategoriesView(_categoryList, list);
            }
            catch (Exception ex)
            {
                // Any failure in the fetch or rebuild shows the generic alert tagged with this
                // screen and "Search".
                GenerateAlert.ShowGenericAlert(this, ex, _internalScreenName, "Search", _appAnalytics, false, false);
            }
        }

        /// <summary>
        /// Rebuilds every tab from the given categories. menuLookUp is null for plain browsing and
        /// holds the matched items after a search.
        /// </summary>
        private void BindCategoriesView(List<Category> list, List<MenuItemWithVariant> menuLookUp = null)
        {
            Dictionary<string, List<Category>> map = new Dictionary<string, List<Category>>();
            // The map is keyed by every KindOf value from the system settings, in that order, so
            // the tabs follow it. Each category's KindOf must be one of those keys, or the indexer
            // below throws KeyNotFoundException.
            foreach (string item in new SystemLevelSettingService(_httpClient, _appAnalytics).GetAllCategoryKindOf())
            {
                map.Add(item, new List<Category>());
            }

            foreach (Category item in list)
            {
                map[item.KindOf].Add(item);
            }

            _fragments = new List<Fragment>();
            var titleList = new List<string>();

            // Grid mode is shared by all tabs and is on when any kind has 10 or more categories;
            // e.g. kinds with 12 and 3 categories both get grid mode.
            var showGridLayout = map.Max(x => x.Value.Count()) >= 10;

            foreach (var item in map)
            {
                // Kinds with no categories get no tab.
                if (item.Value.Count > 0)
                {
                    // The tab's food flag is true only when the key is "Food" ignoring case. The
                    // suggestion bar's view id is passed so the tab's adapter can find that view
                    // in the activity.
                    var tabFragment = TabFragment.NewInstance(item.Value, DataHolder.GetInstance.GetSelectedRestauratId(this), DataHolder.GetInstance.GetCurrentRunningOrderId(this), showGridLayout, string.Compare(item.Key, "Food", StringComparison.OrdinalIgnoreCase) == 0, _suggestionViewLayout.Id, menuLookUp);
                    _fragments.Add(tabFragment);
                    // An empty kind key is titled "Food" on its tab, while its food flag above
                    // stays false.
                    titleList.Add(!string.IsNullOrEmpty(item.Key) ? item.Key : "Food");
                }
            }

            var adapter = new ViewPagerWithTitleAdapter(SupportFragmentManager)
            {
                Titles = titleList,
                Fragments = _fragments
            };

            _pager.Adapter = adapter;
            _pager.Visibility = ViewStates.Visible;
            // Keeps every other page alive, e.g. 3 tabs give a limit of 2. Every TabFragment
            // therefore gets its view and CategoryAdapter, which OnSort, OnQuantityChange and
            // OnKindOfFilterApplied read from every fragment; the minimum allowed limit is 1,
            // hence the single-tab case.
            _pager.OffscreenPageLimit = _fragments.Count == 1 ? 1 : _fragments.Count - 1;
            var tabLayout = (TabLayout)FindViewById(Resource.Id.sliding_tabs);
            tabLayout.SetupWithViewPager(_pager);
            // The suggestion bar belongs to the activity and outlives the rebuilt fragments, so
            // its buttons are wired only once.
            if (_suggestionViewLayout != null && !_suggestionHandlersBound)
            {
                _suggestionHandlersBound = true;
                var suggestionViewLayoutText = _suggestionViewLayout.FindViewById<TextView>(Resource.Id.suggestedText);
                var suggestionViewLayoutNo = _suggestionViewLayout.FindViewById<Button>(Resource.Id.noBtn);
                var suggestionViewLayoutYes = _suggestionViewLayout.FindViewById<Button>(Resource.Id.yesBtn);

                // Each button's tag, stored under its own id as key, holds "categoryId|itemId",
                // which the handlers split.
                suggestionViewLayoutNo.Click += async (object sender, EventArgs e) => { await SuggestionNoClick(sender).ConfigureAwait(false); };
                suggestionViewLayoutYes.Click += async (object sender, EventArgs e) => { await SuggestionYesClick(sender).ConfigureAwait(false); };
            }

            // Redraws the action bar so the cart icon and count match the newly loaded settings
            // and order.
            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Handles Yes on the suggestion bar: looks the item up again in its category and opens a
        /// dialog with its alternate items, or its related items when there are no alternates.
        /// </summary>
        private async Task SuggestionYesClick(object sender)
        {
            // Ignores taps less than 3 seconds after the last accepted one; taps at 10.0 s and
            // 11.5 s open only one dialog.
            if (System.DateTime.Now.Subtract(_lastSuggestionYesClicked).TotalSeconds < 3)
            {
                return;
            }

            _lastSuggestionYesClicked = System.DateTime.Now;
            _suggestionViewLayout.Visibility = ViewStates.Gone;
            // Example tag "7|42" gives catId "7" and itemId "42".
            string id = (string)((Button)sender).GetTag(Resource.Id.yesBtn);
            string itemId = id.Split('|')[1];
            string catId = id.Split('|')[0];

            var menuService = new MenuService(_httpClient, DataHolder.GetInstance.GetSelectedRestauratId(this), _userId, _appAnalytics);
            // The category's menu is fetched again to get the item with its alternate and related
            // lists; if the id is not found, nothing more happens.
            MenuItemWithVariant item = (await menuService.GetMenu(catId, DataHolder.GetInstance.MenuSortingOrder).ConfigureAwait(true)).Where(x => x.Id == itemId).FirstOrDefault();

            if (item != null)
            {
                // Records the item id in DataHolder's suggested-items map.
                DataHolder.GetInstance.AddMenuItemIdToSuggestedItemsMap(item.Id);
                bool isAlternateItems = item.AlternateItems.Count > 0;
                var suggestedItems = (isAlternateItems ? item.AlternateItems : item.RelatedItems)
                    .Where(x =>
                    {
                        // Leaves out suggestions already in the current order with a non-zero
                        // quantity, wraps the rest as new MenuItemWithVariant objects and orders
                        // them by quantity, lowest first.
                        var orderedItem = AndroidBasedMethods.SearchMenuItem(DataHolder.GetInstance.GetSelectedRestauratId(this), DataHolder.GetInstance.GetCurrentRunningOrderId(this), x.Id);
                        return orderedItem == null || orderedItem.Quantity == 0;
                    })
                    .Select(p => new MenuItemWithVariant(p))
                    .OrderBy(x => x.Quantity)
                    .ToList();

                Dictionary<string, string> customeParam = new Dictionary<string, string>() {
            {"quadatra_item_id", item.Id.ToString()},
            {"quadatra_item_name", item.Name}};
                _appAnalytics.TrackClickEvent(isAlternateItems ? "AlternateItem-Yes" : "RelatedItem-Yes", _internalScreenName, customeParam);
                FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                SuggestedMenuItemsDialogFragment dialog = new SuggestedMenuItemsDialogFragment(this, _appAnalytics, _httpClient, _userId, _userFirstName, this._inHouseOrderingSettings, suggestedItems);
                // The await above may finish after the user has left, so the dialog is shown only
                // while the activity is not finishing.
                if (!this.IsFinishing)
                {
                    dialog.Show(ft, "Related Menu Item");
                }
            }
        }

        /// <summary>
        /// Handles No on the suggestion bar: hides the bar, records the item in the suggested-items
        /// map and logs whether it had alternate or related items; no dialog is shown.
        /// </summary>
        private async Task SuggestionNoClick(object sender)
        {
            _suggestionViewLayout.Visibility = ViewStates.Gone;
            string id = (string)((Button)sender).GetTag(Resource.Id.noBtn);
            string itemId = id.Split('|')[1];
            string catId = id.Split('|')[0];
            var menuService = new MenuService(_httpClient, DataHolder.GetInstance.GetSelectedRestauratId(this), _userId, _appAnalytics);
            MenuItemWithVariant item = (await menuService.GetMenu(catId, DataHolder.GetInstance.MenuSortingOrder).ConfigureAwait(true)).Where(x => x.Id == itemId).FirstOrDefault();
            if (item != null)
            {
                DataHolder.GetInstance.AddMenuItemIdToSuggestedItemsMap(item.Id);
                bool isAlternateItems = item.AlternateItems.Count > 0;
                Dictionary<string, string> customParam = new Dictionary<string, string>() {
            {"quadatra_item_id", item.Id.ToString()},
            {"quadatra_item_name", item.Name}};
                _appAnalytics.TrackClickEvent(isAlternateItems ? "AlternateItem-No" : "RelatedItem-No", _internalScreenName, customParam);
            }
        }

        /// <summary>
        /// Sums Quantity over saved order items whose Variants is null; items with variants add
        /// nothing. Example: A (qty 2, no variants) and B (qty 1, with variants) give 2.
        /// </summary>
        private int GetPastSelectedItemCount()
        {
            var orderitems = AndroidBasedMethods.GetAllMenuItemsFromFile(DataHolder.GetInstance.GetSelectedRestauratId(this), DataHolder.GetInstance.GetCurrentRunningOrderId(this));
            int count = 0;
            foreach (MenuItemWithVariant item in orderitems)
            {
                if (item.Variants == null)
                {
                    count += item.Quantity;
                }
            }

            return count;
        }

        /// <summary>
        /// With at least one counted item, this screen is finished and the order summary opened;
        /// otherwise the select-an-item message is shown.
        /// </summary>
        private void UpdateCart(object sender, EventArgs e)
        {
            if (GetPastSelectedItemCount() > 0)
            {
                Finish();
                Intent intent = new Intent(this, typeof(OrderSummaryActivity));
                Toast.MakeText(this, "Items added to cart.", ToastLength.Short).Show();
                StartActivity(intent);
                return;
            }

            GenerateAlert.ShowMessage(this, Constants.SelectOneMenuItemMessage, "Alert!", false);
        }

        /// <summary>
        /// Loads categories, ordering settings and autocomplete data, then builds the tabs and
        /// decides the help overlay. Used by OnCreate and ClearSearchFilter.
        /// </summary>
        private async Task BindData()
        {
            MenuService menuService = new MenuService(_httpClient, DataHolder.GetInstance.GetSelectedRestauratId(this), _userId, _appAnalytics);
            RestaurantService restaurantService = new RestaurantService(_httpClient, _appAnalytics, DataHolder.GetInstance.GetSelectedRestauratId(this), _userId);
            try
            {
                // The progress bar is shown for the whole load; the finally block hides it on
                // success and on failure alike.
                _progressBar.Visibility = ViewStates.Visible;
                var categoryListTask = menuService.GetCategories(DataHolder.GetInstance.MenuCategorySortingOrder, DataHolder.GetInstance.IsOnlyVegFilterEnabled(this));
                var autoCompleteListTask = menuService.GetMenuAutoComplete(Connectivity.IsConnectedFast(this));
                var inHouseOrderingSettingsTask = restaurantService.GetInHouseOrderingSetting();
                await Task.WhenAll(categoryListTask, inHouseOrderingSettingsTask, autoCompleteListTask).ConfigureAwait(true);
                _categoryList = categoryListTask.Result;
                _inHouseOrderingSettings = inHouseOrderingSettingsTask.Result;
                // The autocomplete adapter is built from the fetched items and the current
                // veg-filter flag, with an empty string list as its fourth argument.
                var adapter = new MenuItemAutoCompleteAdapter(this, Android.Resource.Layout.SimpleDropDownItem1Line, autoCompleteListTask.Result, new List<string>(), DataHolder.GetInstance.IsOnlyVegFilterEnabled(this));
                _query.Adapter = adapter;
                // When a category was chosen earlier, only categories matching its name, ignoring
                // case, are kept, and _categoryList holds just that subset for later filters.
                if(!string.IsNullOrWhiteSpace(DataHolder.GetInstance.SelectedMenuCategory))
                {
                    _categoryList = _categoryList.Where(x => String.Compare(x.Name, DataHolder.GetInstance.SelectedMenuCategory, StringComparison.OrdinalIgnoreCase) == 0).ToList();
                }

                BindCategoriesView(_categoryList);
                // The overlay shows once: the seen flag is stored as soon as it is made visible.
                if (!DataHolder.GetInstance.HasSeenMenuQuickScanScreenHelpOverlay(this))
                {
                    _helpLayoutContainer.Visibility = ViewStates.Visible;
                    DataHolder.GetInstance.SeenMenuQuickScanScreenHelpOverlay(this);
                }
                else
                {
                    _helpLayoutContainer.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                // Load failures show the generic alert tagged with this screen and "BindData".
                GenerateAlert.ShowGenericAlert(this, ex, _internalScreenName, "BindData", _appAnalytics, false, true);
            }
            finally
            {
                _progressBar.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The dialog cannot be dismissed without a choice. "No" sits on the positive button and
        /// does nothing; "Yes" sits on the negative button and returns to RestaurantActivity with
        /// ClearTop, then finishes this screen.
        /// </summary>
        private void ShowConfirmation()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetTitle("Alert!");
            builder.SetMessage("There are items added to the cart. Are you sure you want to navigate away from this screen?");
            builder.SetCancelable(false);
            builder.SetPositiveButton("No", delegate { });
            builder.SetNegativeButton("Yes", delegate
            {
                Intent intent = new Intent(this, typeof(RestaurantActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                Finish();
            });

            builder.Show();
        }

        /// <summary>
        /// One ViewPager page listing the categories of a single kind. All of its inputs travel in
        /// the Arguments bundle, with the category and look-up lists stored as JSON strings.
        /// </summary>
        private class TabFragment : Fragment, IOnMenuListFragmentDataChangeListner
        {
            private const string LIST = "list";
            private const string MENULOOKUP = "menuLookUp";
            private const string RESTAURANT_ID = "restaurantid";
            private const string ORDER_ID = "orderid";
            private const string SHOW_GRID_LAYOUT = "showgridlayout";
            private const string IS_KIND_OF_FOOD = "iskindoffood";
            private const string SUGGESTION_FOOTER_LAYOUT = "suggestedFooterLayoutId";
            private const string MENU_FILTER_TAG = "MenuFilter";

            private int _orderId;
            private bool _showGridLayout;
            private int _selectedRestaurnatId;
            private List<Category> _list;
            private List<MenuItemWithVariant> _menuItemWithVariants;
            private bool _isKindOfFood;
            private Button _sort;
            /// <summary>
            /// Null until OnCreateView runs; the activity reads it from every fragment.
            /// </summary>
            public MenuQuickScanAdapter CategoryAdapter { get; private set; }

            public RecyclerView RecyclerView { get; private set; }

            /// <summary>
            /// The look-up list is stored only when it is non-empty, so OnCreate leaves
            /// _menuItemWithVariants null for plain browsing.
            /// </summary>
            public static TabFragment NewInstance(List<Category> list, int selectedRestaurantId, int orderId, bool showGridLayout, bool isKindOfFood, int suggestedFooterLayoutId, List<MenuItemWithVariant> menuLookUp = null)
            {
                Bundle bundle = new Bundle();
                bundle.PutString(LIST, JsonConvert.SerializeObject(list));
                bundle.PutInt(RESTAURANT_ID, selectedRestaurantId);
                bundle.PutInt(ORDER_ID, orderId);
                bundle.PutBoolean(SHOW_GRID_LAYOUT, showGridLayout);
                bundle.PutBoolean(IS_KIND_OF_FOOD, isKindOfFood);
                bundle.PutInt(SUGGESTION_FOOTER_LAYOUT, suggestedFooterLayoutId);
                if (menuLookUp != null && menuLookUp.Count > 0)
                {
                    bundle.PutString(MENULOOKUP, JsonConvert.SerializeObject(menuLookUp));
                }

                var fragment = new TabFragment { Arguments = bundle };
                return fragment;
            }

            public override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                if (Arguments != null)
                {
                    _list = JsonConvert.DeserializeObject<List<Category>>(Arguments.GetString(LIST));
                    _selectedRestaurnatId = Arguments.GetInt(RESTAURANT_ID);
                    _orderId = Arguments.GetInt(ORDER_ID);
                    _showGridLayout = Arguments.GetBoolean(SHOW_GRID_LAYOUT);
                    _isKindOfFood = Arguments.GetBoolean(IS_KIND_OF_FOOD);
                    // GetString returns null when the key was never stored, which is how a missing
                    // look-up list is detected.
                    if (Arguments.GetString(MENULOOKUP) != null)
                    {
                        _menuItemWithVariants = JsonConvert.DeserializeObject<List<MenuItemWithVariant>>(Arguments.GetString(MENULOOKUP));
                    }
                }
            }

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                base.OnCreateView(inflater, container, savedInstanceState);
                View view = inflater.Inflate(Resource.Layout.fragment_viewpager, container, false);
                RecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerview);
                _sort = view.FindViewById<Button>(Resource.Id.menuItemsSorting);
                var filter = view.FindViewById<Button>(Resource.Id.menuItemFilter);
                var searchFilter = view.FindViewById<Button>(Resource.Id.activeSearchFilter);
                var searchFilterText = view.FindViewById<TextView>(Resource.Id.activeSearchFilterText);
                if (_showGridLayout)
                {
                    // Grid mode also gives the list a light grey background.
                    RecyclerView.SetBackgroundColor(Color.ParseColor("#e4e4e4"));
                }

                RetainInstance = true;
                // The sort button shows the next option in a cycle: MenuPlace shows PriceDesc,
                // PriceDesc shows PriceAsc, and PriceAsc shows MenuPlace. Each check reads the
                // stored order, not selectedSortingOption, so only one applies; e.g. stored
                // PriceDesc sets PriceAsc, and the third check still sees PriceDesc and leaves it.
                // Any other value shows its own label.
                int selectedSortingOption = DataHolder.GetInstance.MenuSortingOrder;
                if (DataHolder.GetInstance.MenuSortingOrder == (int)MenuSortingOption.MenuPlace)
                {
                    selectedSortingOption = (int)MenuSortingOption.PriceDesc;
                }

                if (DataHolder.GetInstance.MenuSortingOrder == (int)MenuSortingOption.PriceDesc)
                {
                    selectedSortingOption = (int)MenuSortingOption.PriceAsc;
                }

                if (DataHolder.GetInstance.MenuSortingOrder == (int)MenuSortingOption.PriceAsc)
                {
                    selectedSortingOption = (int)MenuSortingOption.MenuPlace;
                }

                _sort.Text = IxvoMex.Utility.UtilityMethods.MenuSortingOptionList[selectedSortingOption];
                this.BindEventHandler(filter, _sort, searchFilter);

                // The adapter gets the activity's suggestion bar, found by the view id from the
                // arguments, plus the search look-up list (null when browsing).
                this.CategoryAdapter = new MenuQuickScanAdapter(DataHolder.GetInstance.HttpClient(this.Activity), this.Activity, _list, DataHolder.GetInstance.AppAnalytics(this.Activity), Activity.FindViewById<RelativeLayout>(Arguments.GetInt(SUGGESTION_FOOTER_LAYOUT)), _menuItemWithVariants, DataHolder.GetInstance.GetId(this.Activity), DataHolder.GetInstance.GetFirstName(this.Activity))
                {
                    // With the veg filter on, categories flagged IsNonVegOnly are dropped from
                    // this tab's adapter.
                    Categories = DataHolder.GetInstance.IsOnlyVegFilterEnabled(this.Context) ? _list.Where(x => !x.IsNonVegOnly).ToList() : _list,
                };
                // The banner shows when a category, a query or an item id is set. Its text is the
                // category name, else the query; a pinned item id overrides both with the first
                // look-up item's name, which is null when there is no look-up list.
                if (!string.IsNullOrEmpty(DataHolder.GetInstance.SelectedMenuCategory) || !string.IsNullOrEmpty(DataHolder.GetInstance.SearchedMenuItemQuery) || !string.IsNullOrWhiteSpace(DataHolder.GetInstance.SearchedMenuItemId))
                {
                    string searchText = !string.IsNullOrEmpty(DataHolder.GetInstance.SelectedMenuCategory) ? DataHolder.GetInstance.SelectedMenuCategory : DataHolder.GetInstance.SearchedMenuItemQuery;
                    if(!string.IsNullOrWhiteSpace(DataHolder.GetInstance.SearchedMenuItemId))
                    {
                        searchText = _menuItemWithVariants?.FirstOrDefault()?.Name;
                    }
                    
                    searchFilter.Visibility = ViewStates.Visible;
                    searchFilterText.Visibility = ViewStates.Visible;
                    searchFilterText.Text = "We are showing result for the search of \"" + searchText + "\"";
                }
                else
                {
                    searchFilter.Visibility = ViewStates.Gone;
                    searchFilterText.Visibility = ViewStates.Gone;
                }

                var linearLayoutManager = new LinearLayoutManager(Activity);
                RecyclerView.SetLayoutManager(linearLayoutManager);
                RecyclerView.SetAdapter(CategoryAdapter);
                // The adapter's Context is set to the hosting activity once the adapter is
                // attached to the list.
                CategoryAdapter.Context = Activity;
                return view;
            }

            /// <summary>
            /// Called from OnSort for every tab; _sort exists only after OnCreateView.
            /// </summary>
            public void UpdateSortText(string display)
            {
                _sort.Text = display;
            }

            private void ShowSortOptionList(Button sortText)
            {
                DataHolder.GetInstance.AppAnalytics(this.Activity).TrackClickEvent("MenuListScreenSorting", "MenuQuickScan", null);
                FragmentTransaction ft = Activity.SupportFragmentManager.BeginTransaction();
                // The sorting dialog gets the hosting activity, whose OnSort then refreshes every
                // tab, and the sort button it reports to.
                MenuItemSortingDialogFragment dialog = new MenuItemSortingDialogFragment(this.Activity, (MenuQuickScanViewActivity)this.Activity, DataHolder.GetInstance.AppAnalytics(this.Activity), sortText);
                if (!this.Activity.IsFinishing)
                {
                    dialog.Show(ft, "Sort");
                }
            }

            private void BindEventHandler(Button filter, Button sortIcon, Button clearSearchFilter)
            {
                filter.Click += (s, o) =>
                {
                    DataHolder.GetInstance.AppAnalytics(this.Activity).TrackClickEvent("Filter", "Menu Quick Scan", null);
                    FragmentTransaction ft = Activity.SupportFragmentManager.BeginTransaction();
                    // Any earlier filter dialog is removed in the same transaction, so only one is
                    // attached under MENU_FILTER_TAG. CommitAllowingStateLoss commits even after
                    // the activity has saved its state.
                    Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag(MENU_FILTER_TAG);
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }

                    if (!this.Activity.IsFinishing)
                    {
                        // The dialog gets this tab's current categories, already veg-filtered when
                        // that is on, and the activity as its callback listener.
                        MenuFilterDialogFragment dialog = new MenuFilterDialogFragment(this.CategoryAdapter.Categories, _isKindOfFood, (IOnMenuDataChangeListner)this.Activity);
                        ft.Add(dialog, MENU_FILTER_TAG).CommitAllowingStateLoss();
                    }
                };

                sortIcon.Click += (o, s) =>
                {
                    DataHolder.GetInstance.AppAnalytics(this.Activity).TrackClickEvent("Sort", "Menu Quick Scan", null);
                    this.ShowSortOptionList(_sort);
                };

                clearSearchFilter.Click += async (o, e) =>
                {
                    DataHolder.GetInstance.AppAnalytics(this.Activity).TrackClickEvent("ClearSearch", "Menu Quick Scan", null);
                    // Clearing the search is handed to the activity, which resets DataHolder and
                    // reloads every tab.
                    await ((MenuQuickScanViewActivity)this.Activity).ClearSearchFilter().ConfigureAwait(false);
                };
            }
        }

        /// <summary>
        /// Stores the chosen category and rebuilds the tabs from _categoryList entries with exactly
        /// that name (case-sensitive here, unlike BindData). The new tabs then show the category in
        /// their search banner.
        /// </summary>
        public void OnCategoryFilter(string name)
        {
            DataHolder.GetInstance.SelectedMenuCategory = name;
            BindCategoriesView(_categoryList.Where(z => z.Name == name).ToList());
        }

        /// <summary>
        /// Only "veg" does anything: each tab's adapter drops IsNonVegOnly categories from its
        /// current list and redraws. Repeated calls keep narrowing that list; OnKindOfFilterCleared
        /// restores it.
        /// </summary>
        public void OnKindOfFilterApplied(string kindOf)
        {
            var fragments = _fragments.Select(x => (TabFragment)x).ToList();
            foreach (var fragment in fragments)
            {
                if (string.Compare(kindOf, "veg", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    var adapter = fragment.CategoryAdapter;
                    adapter.Categories = adapter.Categories.Where(x => !x.IsNonVegOnly).ToList();
                    adapter.NotifyDataSetChanged();
                }
            }
        }

        /// <summary>
        /// Undoes kind filtering by rebuilding every tab from _categoryList, which keeps the
        /// current search or category subset.
        /// </summary>
        public void OnKindOfFilterCleared()
        {
            BindCategoriesView(_categoryList);
        }
    }
}
