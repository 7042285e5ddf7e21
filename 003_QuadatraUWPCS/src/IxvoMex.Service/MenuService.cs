/*
 * Fetches a restaurant's menu categories, menu items, autocomplete entries, subcategory results,
 * search results and ratings from the HTTP API, reading each reply as a GenericJSONResponse. Four
 * static ConcurrentDictionary caches are shared by all instances. They are keyed by restaurant id,
 * optionally joined with a category or subcategory, and after a fetch fills a key, later calls for
 * it skip the network. The user and restaurant ids set in the constructor fix the URLs and cache
 * keys each instance uses. Category and item lists are returned after SortCategory or
 * SortMenuItems orders them by an integer code; search and rating calls are not cached.
 */
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxvoMex.Service
{
    public class MenuService
    {
        /// <summary>
        /// Static, so cached data outlives any single MenuService. Nothing in this class removes an
        /// entry, and TryAdd never replaces one, so a restaurant's data stays as first fetched for
        /// the life of the process.
        /// </summary>
        private static ConcurrentDictionary<int, List<Category>> menuCategoriesCache;
        private static ConcurrentDictionary<string, List<MenuItemWithVariant>> menuItemsCache;
        private static ConcurrentDictionary<int, List<MenuItem>> menuItemAutoCompleteCache;
        private static ConcurrentDictionary<string, List<MenuItemWithVariant>> menuItemSubCategoryCache;
        private readonly int _restaurantId;
        private readonly int _userId;
        private readonly IAppAnalytics _appAnalytics;
        private readonly IHttpClient _httpClient;

        /// <summary>
        /// Each static cache is created only while it is still null, so later instances reuse the
        /// dictionaries and their contents.
        /// </summary>
        public MenuService(IHttpClient httpClient, int restaurantId, int userId, IAppAnalytics appAnalytics)
        {
            _httpClient = httpClient;
            _restaurantId = restaurantId;
            _userId = userId;
            _appAnalytics = appAnalytics;
            if (menuCategoriesCache == null)
            {
                menuCategoriesCache = new ConcurrentDictionary<int, List<Category>>();
            }
            if (menuItemsCache == null)
            {
                menuItemsCache = new ConcurrentDictionary<string, List<MenuItemWithVariant>>();
            }
            if (menuItemAutoCompleteCache == null)
            {
                menuItemAutoCompleteCache = new ConcurrentDictionary<int, List<MenuItem>>();
            }
            if (menuItemSubCategoryCache == null)
            {
                menuItemSubCategoryCache = new ConcurrentDictionary<string, List<MenuItemWithVariant>>();
            }
        }

        /// <summary>
        /// Codes 0 to 4 order by display order, price ascending, price descending, name, or average
        /// rating descending, and each builds a new list. Any other code returns the same list
        /// object unchanged, which on a cache hit is the cached list itself.
        /// </summary>
        public static List<MenuItemWithVariant> SortMenuItems(List<MenuItemWithVariant> list, int menuSortingOrder)
        {
            switch (menuSortingOrder)
            {
                // ByDisplayOrderId
                case 0:
                    {
                        return list.OrderBy(x => x.DisplayOrderId).ToList();
                    }
                // ByPriceLowToHigh
                case 1:
                    {
                        return list.OrderBy(x => x.Price).ToList();
                    }
                // ByPriceHighToLow
                case 2:
                    {
                        return list.OrderByDescending(x => x.Price).ToList();
                    }
                // ByName
                case 3:
                    {
                        return list.OrderBy(x => x.Name).ToList();
                    }
                // ByRating
                case 4:
                    {
                        return list.OrderByDescending(x => x.AvgRating).ToList();
                    }
                default:
                    {
                        return list;
                    }
            }
        }

        /// <summary>
        /// Returns the cached categories for this restaurant when present, otherwise fetches them.
        /// A successful reply with a list is cached even when the list is empty. A null result or a
        /// failed reply is not cached, so the next call retries the request.
        /// </summary>
        public async Task<List<Category>> GetCategories(int menuCategorySortingOrder, bool isOnlyVegFilterEnabled)
        {
            var cacheResult = new List<Category>();

            if (menuCategoriesCache != null)
            {
                if (menuCategoriesCache.TryGetValue(key: _restaurantId, value: out cacheResult))
                {
                    if (cacheResult != null)
                    {
                        return SortCategory(list: cacheResult, menuCategorySortingOrder: menuCategorySortingOrder, isOnlyVegFilterEnabled: isOnlyVegFilterEnabled);
                    }
                    return cacheResult;
                }
            }

            var url = string.Format("/api/User/{0}/Restaurant/{1}/Menu/Category", _userId, _restaurantId);
            var response = JsonConvert.DeserializeObject<GenericJSONResponse<List<Category>>>(await _httpClient.MakeGetRequestAsync(url).ConfigureAwait(false));
            if (response.IsSuccess)
            {
                if (response.Result != null)
                    menuCategoriesCache.TryAdd(key: _restaurantId, value: response.Result);
                else
                    response.Result = new List<Category>();

                return SortCategory(list: response.Result, menuCategorySortingOrder: menuCategorySortingOrder, isOnlyVegFilterEnabled: isOnlyVegFilterEnabled);
            }
            else
            {
                // A failed reply yields an empty list rather than null.
                return new List<Category>();
            }
        }

        /// <summary>
        /// Codes 1 and 2 order by available item count. With the vegetarian filter on,
        /// non-vegetarian items are subtracted first, e.g. 10 available with 3 non-vegetarian
        /// counts as 7. Code 0 uses OrderId, code 3 uses Name, and other codes return the input
        /// list itself.
        /// </summary>
        public static List<Category> SortCategory(List<Category> list, int menuCategorySortingOrder, bool isOnlyVegFilterEnabled)
        {
            switch (menuCategorySortingOrder)
            {
                case 0: // By Display Order Id
                    {
                        return list.OrderBy(x => x.OrderId).ToList();
                    }
                case 1: // Availabel Items Low To High
                    {
                        return list.OrderBy(x =>
                        {
                            return isOnlyVegFilterEnabled ? x.AvailableMenuItemsCount - x.TotalNonVegItemCount : x.AvailableMenuItemsCount;
                        }).ToList();
                    }
                case 2: // Availabel Items High To Low
                    {
                        return list.OrderByDescending(x =>
                        {
                            return isOnlyVegFilterEnabled ? x.AvailableMenuItemsCount - x.TotalNonVegItemCount : x.AvailableMenuItemsCount;
                        }).ToList();
                    }
                case 3: // Availabel Items By Name
                    {
                        return list.OrderBy(x => x.Name).ToList();
                    }
                default:
                    {
                        return list;
                    }
            }
        }

        /// <summary>
        /// The cache key joins restaurant id and category with a hyphen, e.g. 12-Starters. Only
        /// non-empty results are cached, so an empty or failed reply is fetched again on the next
        /// call.
        /// </summary>
        public async Task<List<MenuItemWithVariant>> GetMenu(string category, int menuSortingOrder)
        {
            var cacheKey = _restaurantId.ToString() + "-" + category;

            var itemList = new List<MenuItemWithVariant>();

            if (menuItemsCache.TryGetValue(key: cacheKey, out itemList))
            {
                // Cached items are shared objects, so this reset changes them for every holder of
                // the list before they are sorted and returned.
                foreach (var item in itemList)
                {
                    // So that bottom sheet not reflect Item Id
                    item.Quantity = 0;
                }
                return SortMenuItems(itemList, menuSortingOrder);
            }

            // On a miss TryGetValue set itemList to null, so a fresh list is needed before the
            // request.
            itemList = new List<MenuItemWithVariant>();

            var url = string.Format("/api/User/{0}/Restaurant/{1}/MenuItems/Category", _userId, _restaurantId);
            var body = JsonConvert.SerializeObject(new { category = category });

            var response = JsonConvert.DeserializeObject<GenericJSONResponse<List<MenuItemWithVariant>>>(await _httpClient.MakePostRequestAsync(url, body).ConfigureAwait(false));
            if (response.IsSuccess)
            {
                itemList = response.Result;
            }
            if (itemList == null || itemList.Count == 0)
            {
                itemList = new List<MenuItemWithVariant>();
            }
            else
            {
                menuItemsCache.TryAdd(key: cacheKey, value: itemList);
            }
            return SortMenuItems(itemList, menuSortingOrder);
        }

        /// <summary>
        /// Uses the bare restaurant id as the key, in the same cache as the category overload. A
        /// category key always contains a hyphen after the id, so the two kinds of key never
        /// collide.
        /// </summary>
        public async Task<List<MenuItemWithVariant>> GetMenu(int menuSortingOrder)
        {
            var cacheKey = _restaurantId.ToString();
            var itemList = new List<MenuItemWithVariant>();
            if (menuItemsCache.TryGetValue(key: cacheKey, out itemList))
            {
                foreach (var item in itemList)
                {
                    // So that bottom sheet not reflect Item Id
                    item.Quantity = 0;
                }
                return SortMenuItems(itemList, menuSortingOrder);
            }

            itemList = new List<MenuItemWithVariant>();

            var url = string.Format("/api/User/{0}/Restaurant/{1}/MenuItems", _userId, _restaurantId);

            var response = JsonConvert.DeserializeObject<GenericJSONResponse<List<MenuItemWithVariant>>>(await _httpClient.MakeGetRequestAsync(url).ConfigureAwait(false));
            if (response.IsSuccess)
            {
                itemList = response.Result;
            }
            if (itemList == null || itemList.Count == 0)
            {
                itemList = new List<MenuItemWithVariant>();
            }
            else
            {
                menuItemsCache.TryAdd(key: cacheKey, value: itemList);
            }
            return SortMenuItems(itemList, menuSortingOrder);
        }

        /// <summary>
        /// Requests the list only when isConnectedSuperFast is true. Otherwise it records a
        /// slow-connection event and returns an empty list without caching, so a later fast call
        /// can still fill the cache.
        /// </summary>
        public async Task<List<MenuItem>> GetMenuAutoComplete(bool isConnectedSuperFast)
        {
            var itemList = new List<MenuItem>();
            if (menuItemAutoCompleteCache.TryGetValue(key: _restaurantId, value: out itemList))
            {
                return itemList;
            }

            itemList = new List<MenuItem>();

            if (isConnectedSuperFast)
            {
                try
                {
                    var url = string.Format("/api/Restaurant/{0}/MenuItems/AutoCompleteList", _restaurantId);

                    var response = JsonConvert.DeserializeObject<GenericJSONResponse<List<AutoCompleteItem>>>(await _httpClient.MakeGetRequestAsync(url).ConfigureAwait(false));
                    // Only a non-empty successful result is mapped and cached. Each entry's
                    // comma-separated SearchKeyWords becomes a list, and its Category string is
                    // wrapped in a new Category that holds just the name.
                    if (response.IsSuccess && response.Result != null && response.Result.Count > 0)
                    {
                        foreach (var item in response.Result)
                        {
                            itemList.Add(new MenuItem
                            {
                                Name = item.Value,
                                Id = item.Data.Id,
                                SearchKeyWords = item.Data.SearchKeyWords.Split(',').ToList(),
                                Category = new Category { Name = item.Data.Category },
                                Price = item.Data.UnitPrice,
                                ServingSize = item.Data.ServingSize,
                                IsNonVeg = item.Data.IsNonVeg,
                                NumberOfTimeSold = item.Data.NumberOfTimeSold,
                            });
                        }
                        menuItemAutoCompleteCache.TryAdd(key: _restaurantId, value: itemList);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, whether from the request, the JSON or a missing field while
                    // mapping, is reported rather than thrown. The list is then returned without
                    // being cached, holding whatever entries were mapped before the failure.
                    _appAnalytics.TrackException(ex, "MenuService", "GetMenuAutoComplete");
                }
            }
            else
            {
                _appAnalytics.TrackEvent("SlowInternet_No_AutoCompleteList");
            }
            return itemList;
        }

        /// <summary>
        /// Caches by restaurant id and subcategory, e.g. 12-Pasta, and only when the result is
        /// non-empty. Unlike GetMenu, cached items are returned as stored, with no quantity reset
        /// and no sorting.
        /// </summary>
        public async Task<List<MenuItemWithVariant>> SearchMenuItemsBySubCategory(string subCategory)
        {
            var itemList = new List<MenuItemWithVariant>();

            var key = String.Format("{0}-{1}", _restaurantId, subCategory);

            if (menuItemSubCategoryCache.TryGetValue(key: key, out itemList))
            {
                return itemList;
            }

            itemList = new List<MenuItemWithVariant>();

            var url = string.Format("/api/User/{0}/Restaurant/{1}/MenuItems/Search/ItemSubCategory", _userId, _restaurantId);

            var body = JsonConvert.SerializeObject(new { itemSubCategory = subCategory});
            var response = JsonConvert.DeserializeObject<GenericJSONResponse<List<MenuItemWithVariant>>>(await _httpClient.MakePostRequestAsync(url, body).ConfigureAwait(false));
            if (response.IsSuccess)
            {
                itemList = response.Result;
            }
            if (itemList == null || itemList.Count == 0)
            {
                itemList = new List<MenuItemWithVariant>();
            }
            else
            {
                menuItemSubCategoryCache.TryAdd(key: key, value: itemList);
            }
            return itemList;
        }

        /// <summary>
        /// Always goes to the server, and the result is not cached. menuItemId is put in the body
        /// only when it is not blank, so a blank id sends the query alone.
        /// </summary>
        public async Task<List<MenuItemWithVariant>> SearchMenuItems(string searchQuery, string menuItemId = null)
        {
            var itemList = new List<MenuItemWithVariant>();

            var url = string.Format("/api/User/{0}/Restaurant/{1}/MenuItems/Search", _userId, _restaurantId);

            string body;

            if (string.IsNullOrWhiteSpace(menuItemId))
                body = JsonConvert.SerializeObject(new { searchQuery = searchQuery });
            else
                body = JsonConvert.SerializeObject(new { searchQuery = searchQuery, menuItemId = menuItemId });

            var response = JsonConvert.DeserializeObject<GenericJSONResponse<List<MenuItemWithVariant>>>(await _httpClient.MakePostRequestAsync(url, body).ConfigureAwait(false));
            if (response.IsSuccess)
            {
                itemList = response.Result;
            }
            // A failed reply or a null result becomes an empty list; unlike the cached lookups, an
            // empty successful list is returned as it is.
            if (itemList == null)
            {
                itemList = new List<MenuItemWithVariant>();
            }
            return itemList;
        }

        /// <summary>
        /// Fetches the ratings for the item id in the URL without caching; a failed reply gives an
        /// empty list.
        /// </summary>
        public async Task<List<Rating>> RatingDetail(string id)
        {
            var url = string.Format("/api/User/{0}/Restaurant/{1}/MenuItems/Rated/{2}", _userId, _restaurantId, id);
            var response = JsonConvert.DeserializeObject<GenericJSONResponse<List<Rating>>>(await _httpClient.MakeGetRequestAsync(url).ConfigureAwait(false));
            if (response.IsSuccess)
            {
                return response.Result;
            }
            return new List<Rating>();
        }

    }
}
