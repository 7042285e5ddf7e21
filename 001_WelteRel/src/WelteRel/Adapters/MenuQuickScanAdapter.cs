/*
 * Shows one row per category, each with a three-column grid of that category's menu items and a
 * horizontal strip of filter tags that narrows the grid. OnBindViewHolder loads items
 * asynchronously, from the master list given to the constructor when it has entries, or else from
 * MenuService by category name. It then builds a MenuQuickScanListAdapter for the grid and stores
 * it in a dictionary keyed by row position. UpdateMenuItemAdapterItem later uses that dictionary
 * to redraw one item. Binding is async void, so failures are caught and reported to analytics
 * rather than thrown to the RecyclerView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using WelteRel.Utility;
using WelteRel.ViewHolder;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using IxvoMex.Service;

namespace WelteRel.Adapters
{
    public class MenuQuickScanAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The adapter lookup starts empty and fills only as rows finish binding.
        /// </summary>
        public MenuQuickScanAdapter(IHttpClient httpClient, Activity activity, List<Category> categoryList, IAppAnalytics appAnalytics, RelativeLayout suggestionLayout, List<MenuItemWithVariant> menuLookUp, int userId, string userName)
        {
            _httpClient = httpClient;
            _userId = userId;
            _userName = userName;
            Categories = categoryList;
            Context = activity;
            _appAnalytics = appAnalytics;
            _suggestionLayout = suggestionLayout;
            _menuItemMasterList = menuLookUp;
            _menuItemsAdapterLookup = new Dictionary<int, MenuQuickScanListAdapter>();
        }

        /// <summary>
        /// Searches the grid adapter last stored for this row position and refreshes only the first
        /// item whose Id matches. For example, with item ids [a, b, c] and itemId b, it calls
        /// NotifyItemChanged(1). It does nothing if that row never finished binding or no id
        /// matches.
        /// </summary>
        public void UpdateMenuItemAdapterItem(string itemId, int position)
        {
            if(_menuItemsAdapterLookup.ContainsKey(position))
            {
                int index = 0;
                foreach(var item in _menuItemsAdapterLookup[position].Items)
                {
                    if(item.Id == itemId)
                    {
                        _menuItemsAdapterLookup[position].NotifyItemChanged(index);
                        return;
                    }
                    index++;
                }
            }
        }

        public List<Category> Categories { get; set; }
        public Activity Context { get; set; }

        public override int ItemCount
        {
            get
            {
                return Categories.Count;
            }
        }

        /// <summary>
        /// The RecyclerView does not await this method, so the holder can be rebound to another
        /// position before the loads below finish.
        /// </summary>
        public override async void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var itemHolder = holder as MenuQuickScanViewHolder;
            var detail = Categories[position];

            // Only the highest matching band is tracked. Position 25 logs only the 20_plus event,
            // 7 logs 5_plus, and 0 to 5 log nothing. Rebinding the same position logs its event
            // again.
            if(position > 20)
            {
                _appAnalytics.TrackEvent("MenuQuickScanCategoryListScrolled_20_plus");
            }else if(position > 10)
            {
                _appAnalytics.TrackEvent("MenuQuickScanCategoryListScrolled_10_plus");
            }else if (position > 5)
            {
                _appAnalytics.TrackEvent("MenuQuickScanCategoryListScrolled_5_plus");
            }

            // New services are built on every bind, using the restaurant id that DataHolder
            // returns at that moment.
            MenuService menuService = new MenuService(_httpClient, DataHolder.GetInstance.GetSelectedRestauratId(Context), _userId, _appAnalytics);
            RestaurantService restaurantService = new RestaurantService(_httpClient, _appAnalytics, DataHolder.GetInstance.GetSelectedRestauratId(Context), _userId);
            var layoutManager = new GridLayoutManager(Context, 3, GridLayoutManager.Vertical, false);
            itemHolder.MenuItemList.SetLayoutManager(layoutManager);
            itemHolder.ProgressBar.Visibility = ViewStates.Visible;
            try
            {
                // The in-house ordering settings are fetched on every bind, even when the items
                // come from the master list.
                var settings = await restaurantService.GetInHouseOrderingSetting();
                List<MenuItemWithVariant> menuList;
                if (_menuItemMasterList != null && _menuItemMasterList.Count > 0)
                {
                    // Matches items to this row by category name, not by category object.
                    menuList = _menuItemMasterList.Where(x => x.Category.Name == detail.Name).ToList();
                }
                else
                {
                    menuList = await menuService.GetMenu(detail.Name, DataHolder.GetInstance.MenuSortingOrder);
                }

                // The holder was bound to another category while this one loaded.
                if (itemHolder.AdapterPosition != position)
                {
                    // Returning here leaves the newer binding untouched, while the finally block
                    // still hides the progress bar.
                    return;
                }
                
                // The veg filter is applied to items from either source, and the tag counts below
                // are then built from the filtered list.
                if (DataHolder.GetInstance.IsOnlyVegFilterEnabled(Context))
                {
                    menuList = menuList.Where(x=> x.IsNonVeg == false).ToList();
                }
                
                
                var adpt = new MenuQuickScanListAdapter(_appAnalytics, _httpClient, _userId, _userName, settings, false, false, false, 0, itemHolder.ParentContainer, _suggestionLayout)
                {
                    Context = Context,
                    DisplayedMenuCategory = detail,
                    Items = menuList
                };
                itemHolder.MenuItemList.SetAdapter(adpt);
                itemHolder.Name.Text = detail.Name;
                // Any adapter stored earlier for this position is replaced, so
                // UpdateMenuItemAdapterItem always targets the latest grid for a row.
                if (_menuItemsAdapterLookup.ContainsKey(position))
                {
                    _menuItemsAdapterLookup[position] = adpt;
                }
                else
                {
                    _menuItemsAdapterLookup.Add(position, adpt);
                }

                // The strip always starts with an "ALL" entry that is selected and counts every
                // shown item. Tag entries are appended after it, so tag index 0 means no filter.
                var filterTagList = new List<(string tag, int count, int index, bool isSelected)>{ ("ALL", menuList.Count, -1, true) };
                var filterTagDict = new Dictionary<string, int>();
                //create filter tag list

                foreach(var item in menuList)
                {
                    
                    // An item with variants is counted only through its variants, and its own
                    // FilterTagList is skipped by the continue. For example, with variant v1
                    // tagged [spicy] and v2 tagged [spicy, mild], spicy gains 1 at v1 and mild
                    // gains 1 at v2.
                    if(item.Variants != null && item.Variants.Count > 0)
                    {
                        foreach(var variant in item.Variants)
                        {
                            if (variant.FilterTagList != null && variant.FilterTagList.Count > 0)
                            {
                                foreach (var tag in variant.FilterTagList)
                                {
                                    if (!filterTagDict.ContainsKey(tag))
                                    {
                                        filterTagDict.Add(tag, 0);
                                    }
                                    // A dish counts once, at its first variant with the tag.
                                    if (item.Variants.First(x => x.FilterTagList != null && x.FilterTagList.Contains(tag)) == variant)
                                    {
                                        filterTagDict[tag] += 1;
                                    }
                                }
                            }
                        }
                        continue;
                    }

                    if (item.FilterTagList != null && item.FilterTagList.Count > 0)
                    {
                        foreach (var tag in item.FilterTagList)
                        {
                            if (!filterTagDict.ContainsKey(tag))
                            {
                                filterTagDict.Add(tag, 0);
                            }
                            filterTagDict[tag] += 1;
                        }
                    }
                }

                // Tags follow ALL in order of descending dish count.
                foreach (var item in filterTagDict.OrderByDescending(x=> x.Value))
                {
                    filterTagList.Add((item.Key, item.Value, -1, false));
                }


                var filterTagAdapter = new MenuItemFilterTagAdapter(Context, _appAnalytics, filterTagList, true);
                // The click position indexes the same filterTagList the strip was built from, so p
                // == 0 is always ALL.
                filterTagAdapter.ItemClick += (s, p) =>
                {
                    var filterTagItem = filterTagList[p];
                    var currenttag = filterTagItem.tag;
                    // The selection is updated before the strip is redrawn, so the highlight moves
                    // to the tapped tag.
                    filterTagAdapter.UpdateSelectedPositon(p);
                    filterTagAdapter.NotifyDataSetChanged();
                    if (p == 0)
                    {
                        adpt.Items = menuList;
                    }
                    else
                    {
                        // An item is kept if its own tags or any of its variants' tags contain the
                        // tag. Unlike the counting pass, this also checks the own tags of items
                        // that have variants.
                        adpt.Items = menuList.Where(x => (x.FilterTagList != null && x.FilterTagList.Contains(currenttag)) || (x.Variants != null && x.Variants.Count > 0 && x.Variants.Count(z => z.FilterTagList != null && z.FilterTagList.Contains(currenttag)) > 0)).ToList();
                    }
                    // Filtering replaces Items on the same adapter, so the entry in the lookup
                    // stays valid.
                    adpt.NotifyDataSetChanged();
                };
                var filterTagItemLayoutmanager = new LinearLayoutManager(Context, LinearLayoutManager.Horizontal, false);
                itemHolder.FilterTagListView.SetLayoutManager(filterTagItemLayoutmanager);
                itemHolder.FilterTagListView.SetAdapter(filterTagAdapter);

                if (!string.IsNullOrEmpty(detail.Description))
                {
                    itemHolder.Desc.Visibility = ViewStates.Visible;
                    itemHolder.Desc.Text = detail.Description;
                }
                else
                {
                    itemHolder.Desc.Visibility = ViewStates.Gone;
                }

                // The separator is hidden only on the last row.
                if (position + 1 == ItemCount)
                {
                    itemHolder.Separator.Visibility = ViewStates.Gone;
                }
                else
                {
                    itemHolder.Separator.Visibility = ViewStates.Visible;
                }
            }
            catch(Exception ex)
            {
                // On failure the row keeps whatever it showed before, and the error is only
                // logged.
                _appAnalytics.TrackException(ex, "MenuQuickScan", "BindViewHolder");
            }
            finally
            {
                // This runs on success, on failure and after the early return, so the spinner
                // never stays visible.
                itemHolder.ProgressBar.Visibility = ViewStates.Gone;
            }
           
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new MenuQuickScanViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.M_MJ_MenuGridMobileQuickScanView, parent, false));
        }

        private readonly IAppAnalytics _appAnalytics;
        private readonly RelativeLayout _suggestionLayout;
        private readonly List<MenuItemWithVariant> _menuItemMasterList;
        /// <summary>
        /// Keyed by adapter position at bind time. It holds at most one grid adapter per position.
        /// </summary>
        private readonly Dictionary<int, MenuQuickScanListAdapter> _menuItemsAdapterLookup;
        private readonly IHttpClient _httpClient;
        private readonly int _userId;
        private readonly string _userName;
    }
}
