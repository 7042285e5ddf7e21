/*
 * Fetches restaurant search results, details, settings and feedback forms from the API through
 * IHttpClient and unwraps GenericJSONResponse replies. Results are kept in static
 * ConcurrentDictionary caches shared by every instance for the life of the process. Entries are
 * added with TryAdd and never replaced or removed, so the first stored value for a key wins.
 * Search results also seed the detail cache that GetDetail reads. Setting getters are keyed by the
 * restaurant id passed to the constructor. SearchResultMessage holds the last success message seen
 * by the search methods of this instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using Newtonsoft.Json;

namespace IxvoMex.Service
{
    public class RestaurantService
    {
        private readonly int _restaurantId;
        private readonly IHttpClient _httpClient;
        private readonly IAppAnalytics _appAnalytics;
        private readonly int _userId;

        /// <summary>
        /// Search results are keyed by the serialised criteria JSON, or by a fixed key for
        /// suggestions. The other caches are keyed by restaurant id.
        /// </summary>
        private static ConcurrentDictionary<string, GenericJSONResponse<List<Restaurant>>> searchedRestaurantCache;
        private static ConcurrentDictionary<int, TableBookingSetting> restaurantTableSettingCached;
        private static ConcurrentDictionary<int, MenuSettings> restaurantMenuSettingCached;
        private static ConcurrentDictionary<int, InHouseOrderingSettings> restaurantInHouseOrderingSettingCached;
        private static ConcurrentDictionary<int, FeedbackSettings> restaurantFeedbackSettingCached;
        private static ConcurrentDictionary<int, Restaurant> restaurantDetailCache;

        #region CTOR
        public RestaurantService(IHttpClient httpClient, IAppAnalytics appAnalytics, int restaurantId, int userId)
        {
            _httpClient = httpClient;
            _appAnalytics = appAnalytics;
            _userId = userId;
            _restaurantId = restaurantId;
            // The first instance creates each cache; later instances find it non-null and reuse
            // it.
            if (searchedRestaurantCache == null)
            {
                searchedRestaurantCache = new ConcurrentDictionary<string, GenericJSONResponse<List<Restaurant>>>();
            }
            if (restaurantTableSettingCached == null)
            {
                restaurantTableSettingCached = new ConcurrentDictionary<int, TableBookingSetting>();
            }
            if (restaurantInHouseOrderingSettingCached == null)
            {
                restaurantInHouseOrderingSettingCached = new ConcurrentDictionary<int, InHouseOrderingSettings>();
            }
            if (restaurantMenuSettingCached == null)
            {
                restaurantMenuSettingCached = new ConcurrentDictionary<int, MenuSettings>();
            }
            if (restaurantFeedbackSettingCached == null)
            {
                restaurantFeedbackSettingCached = new ConcurrentDictionary<int, FeedbackSettings>();
            }
            if (restaurantDetailCache == null)
            {
                restaurantDetailCache = new ConcurrentDictionary<int, Restaurant>();
            }
            
        }
        #endregion

        /// <summary>
        /// Set from SuccessMessage on a cache hit or a successful fetch by the search methods; left
        /// unchanged when a fetch fails.
        /// </summary>
        public string SearchResultMessage { get; set; }

        /// <summary>
        /// The cache key is the criteria's JSON, so two criteria objects with equal property values
        /// share one cached result.
        /// </summary>
        public async Task<List<Restaurant>> Search(RestaurantSearchCriteria searchCriteria)
        {
            string searchTerm = JsonConvert.SerializeObject(searchCriteria);
            GenericJSONResponse<List<Restaurant>> listRestaurant = new GenericJSONResponse<List<Restaurant>>();
            // On a miss TryGetValue sets listRestaurant to null, discarding the object created
            // above; it stays null unless the fetch succeeds.
            if (searchedRestaurantCache != null && searchedRestaurantCache.TryGetValue(searchTerm, out listRestaurant))
            {
                this.SearchResultMessage = listRestaurant.SuccessMessage;
                return listRestaurant.Result;
            }
            string url = string.Format("/api/User/" + _userId + "/Search/Restaurant");
            string resultString = await _httpClient.MakePostRequestAsync(url, searchTerm, null);
            // An empty reply skips parsing, leaving listRestaurant null.
            if (!string.IsNullOrEmpty(resultString))
            {
                GenericJSONResponse<List<Restaurant>> result = JsonConvert.DeserializeObject<GenericJSONResponse<List<Restaurant>>>(resultString);
                if (result.IsSuccess)
                {
                    listRestaurant = result;
                    this.SearchResultMessage = result.SuccessMessage;
                    // Each restaurant is seeded into the detail cache by Id; TryAdd leaves an
                    // existing entry untouched.
                    foreach (var r in listRestaurant.Result)
                        restaurantDetailCache.TryAdd(r.Id, r);
                }
            }
            // After a miss, listRestaurant is non-null only when the fetch succeeded, so only
            // successful results are cached. Failures return the Result of a freshly created
            // response and are retried on the next call.
            if (listRestaurant != null)
            {
                searchedRestaurantCache.TryAdd(searchTerm, listRestaurant);
            }
            else
            {
                listRestaurant = new GenericJSONResponse<List<Restaurant>>();
            }
            return listRestaurant.Result;
        }
        
        /// <summary>
        /// Uses the fixed key "suggestedbyus" in the same cache as Search and posts with no body.
        /// Unlike Search, it does not seed the detail cache.
        /// </summary>
        public async Task<List<Restaurant>> SuggestedRestaurants()
        {
            string cacheKey = "suggestedbyus";
            GenericJSONResponse<List<Restaurant>> listRestaurant = new GenericJSONResponse<List<Restaurant>>();
            if (searchedRestaurantCache != null && searchedRestaurantCache.TryGetValue(cacheKey, out listRestaurant))
            {
                this.SearchResultMessage = listRestaurant.SuccessMessage;
                return listRestaurant.Result;
            }
            string url = string.Format("/api/User/" + _userId + "/Restaurant/Suggested");
            string resultString = await _httpClient.MakePostRequestAsync(url, null, null);
            if (!string.IsNullOrEmpty(resultString))
            {
                GenericJSONResponse<List<Restaurant>> result = JsonConvert.DeserializeObject<GenericJSONResponse<List<Restaurant>>>(resultString);
                if (result.IsSuccess)
                {
                    listRestaurant = result;
                    this.SearchResultMessage = result.SuccessMessage;
                }
            }
            if (listRestaurant != null)
            {
                searchedRestaurantCache.TryAdd(cacheKey, listRestaurant);
            }
            else
            {
                listRestaurant = new GenericJSONResponse<List<Restaurant>>();
            }
            return listRestaurant.Result;
        }

        /// <summary>
        /// Not cached. The radius comes from SystemLevelSettingService, which defaults to 3000.
        /// With longitude 77.5, latitude 12.9 and radius 3000, the query is
        /// "?longitude=77.5&amp;latitude=12.9&amp;maxDistance=3000"; the invariant culture keeps
        /// '.' as the decimal separator.
        /// </summary>
        public async Task<List<Restaurant>> Search(double latitude, double longitude)
        {
            SystemLevelSettingService systemSettingService = new SystemLevelSettingService(_httpClient, _appAnalytics);
            var _nearbyDistance = systemSettingService.GetSearchWithinDistance();
            string url = string.Format(CultureInfo.InvariantCulture, "/api/User/" + _userId + "/Search/Restaurant/NearBy?longitude={0}&latitude={1}&maxDistance={2}", longitude, latitude, _nearbyDistance);
            List<Restaurant> listRestaurant = new List<Restaurant>();
            var data = await _httpClient.MakeGetRequestAsync(url);
            GenericJSONResponse<List<Restaurant>> result = JsonConvert.DeserializeObject<GenericJSONResponse<List<Restaurant>>>(data);
            if (result.IsSuccess)
            {
                listRestaurant = result.Result;
                this.SearchResultMessage = result.SuccessMessage;
                foreach (var r in listRestaurant)
                    restaurantDetailCache.TryAdd(r.Id, r);
            }
            // Gives callers a non-null list even when a successful reply carries a null Result.
            if (listRestaurant == null)
            {
                listRestaurant = new List<Restaurant>();
            }
            return listRestaurant;
        }

        /// <summary>
        /// Each settings getter follows the same pattern: look up _restaurantId, fetch on a miss,
        /// and cache only a successful Result. On failure a new default instance is returned
        /// uncached, so the next call asks the server again.
        /// </summary>
        public async Task<TableBookingSetting> GetTableBookingSetting()
        {
            TableBookingSetting setting = new TableBookingSetting();
            if (restaurantTableSettingCached != null && restaurantTableSettingCached.TryGetValue(_restaurantId, out var cached))
            {
                return cached;
            }
            string url = string.Format("/api/User/" + _userId + "/Restaurant/" + _restaurantId + "/Setting/" + "tablebooking");
            string data = await _httpClient.MakeGetRequestAsync(url);
            GenericJSONResponse<TableBookingSetting> result = JsonConvert.DeserializeObject<GenericJSONResponse<TableBookingSetting>>(data);
            if (result.IsSuccess)
            {
                setting = result.Result;
                restaurantTableSettingCached.TryAdd(_restaurantId, setting);
            }
            return setting;
        }

        /// <summary>
        /// Same flow as GetTableBookingSetting, for the "menu" setting.
        /// </summary>
        public async Task<MenuSettings> GetMenuSetting()
        {
            MenuSettings setting = new MenuSettings();
            if (restaurantMenuSettingCached != null && restaurantMenuSettingCached.TryGetValue(_restaurantId, out var cached))
            {
                return cached;
            }
            string url = string.Format("/api/User/" + _userId + "/Restaurant/" + _restaurantId + "/Setting/" + "menu");
            string data = await _httpClient.MakeGetRequestAsync(url);
            GenericJSONResponse<MenuSettings> result = JsonConvert.DeserializeObject<GenericJSONResponse<MenuSettings>>(data);
            if (result.IsSuccess)
            {
                setting = result.Result;
                restaurantMenuSettingCached.TryAdd(_restaurantId, setting);
            }
            return setting;
        }

        /// <summary>
        /// Same flow as GetTableBookingSetting, for the "feedback" setting.
        /// </summary>
        public async Task<FeedbackSettings> GetFeedbackSetting()
        {
            FeedbackSettings setting = new FeedbackSettings();
            if (restaurantFeedbackSettingCached != null && restaurantFeedbackSettingCached.TryGetValue(_restaurantId, out var cached))
            {
                return cached;
            }
            string url = string.Format("/api/User/" + _userId + "/Restaurant/" + _restaurantId + "/Setting/" + "feedback");
            string data = await _httpClient.MakeGetRequestAsync(url);
            GenericJSONResponse<FeedbackSettings> result = JsonConvert.DeserializeObject<GenericJSONResponse<FeedbackSettings>>(data);
            if (result.IsSuccess)
            {
                setting = result.Result;
                restaurantFeedbackSettingCached.TryAdd(_restaurantId, setting);
            }
            return setting;
        }

        /// <summary>
        /// Same flow as GetTableBookingSetting, for the "inhouseordering" setting.
        /// </summary>
        public async Task<InHouseOrderingSettings> GetInHouseOrderingSetting()
        {
            InHouseOrderingSettings setting = new InHouseOrderingSettings();
            if (restaurantInHouseOrderingSettingCached != null && restaurantInHouseOrderingSettingCached.TryGetValue(_restaurantId, out var cached))
            {
                return cached;
            }
            string url = string.Format("/api/User/" + _userId + "/Restaurant/" + _restaurantId + "/Setting/" + "inhouseordering");
            string data = await _httpClient.MakeGetRequestAsync(url);
            GenericJSONResponse<InHouseOrderingSettings> result = JsonConvert.DeserializeObject<GenericJSONResponse<InHouseOrderingSettings>>(data);
            if (result.IsSuccess)
            {
                setting = result.Result;
                restaurantInHouseOrderingSettingCached.TryAdd(_restaurantId, setting);
            }
            return setting;
        }

        /// <summary>
        /// Uses its own restaurantId and userId arguments rather than the constructor's. Setting
        /// withTodaySpecial to true skips the cache read, but the fetched result is stored only if
        /// no entry for that id exists yet.
        /// </summary>
        public async Task<Restaurant> GetDetail(int restaurantId, int userId, bool withTodaySpecial = false)
        {
            // A cached entry may have been seeded from search results rather than from this
            // endpoint. If TryGetValue fails, control falls through to a fetch.
            if (!withTodaySpecial && restaurantDetailCache.ContainsKey(restaurantId))
            {
                Restaurant cacheResult;
                if (restaurantDetailCache.TryGetValue(restaurantId, out cacheResult))
                {
                    return cacheResult;
                }
            }

            string url = string.Format("/api/User/{0}/GetRestaurantDetail/{1}", userId, restaurantId);
            string data =  await _httpClient.MakeGetRequestAsync(url);
            var resultContent = JsonConvert.DeserializeObject<GenericJSONResponse<Restaurant>>(data);
            var restaurant = resultContent.Result;
            // A null restaurant is not cached and is returned as null.
            if (restaurant != null)
            {
                restaurantDetailCache.TryAdd(restaurantId, restaurant);
            }
            return restaurant;
        }

        /// <summary>
        /// Not cached. Returns the answer sheet and question set from a successful reply, otherwise
        /// null.
        /// </summary>
        public async Task<Tuple<RestaurantFeedbackAnswerSheet, List<FeedbackQA>>> GetFeedbackForm(int restaurantId, int userId, int orderId)
        {
            string url = string.Format("/api/User/{0}/Restaurant/{1}/Feedback/GetForm/{2}", userId, restaurantId, orderId);
            string data = await _httpClient.MakeGetRequestAsync(url);
            GenericJSONResponse<RestaurantFeedbackResponse> response = JsonConvert.DeserializeObject<GenericJSONResponse<RestaurantFeedbackResponse>>(data);
            if (response.IsSuccess)
            {
                return new Tuple<RestaurantFeedbackAnswerSheet, List<FeedbackQA>>(response.Result.Answer, response.Result.QASet);
            }
            return null;
        }

        /// <summary>
        /// The URL uses the sheet's own UserId and RestaurantId. Returns true only when the reply
        /// is successful and its Result is true.
        /// </summary>
        public async Task<bool> SaveFeedback(RestaurantFeedbackAnswerSheet sheet)
        {
            string url = string.Format("/api/User/{0}/Restaurant/{1}/Feedback", sheet.UserId, sheet.RestaurantId);
            GenericJSONResponse<bool> response = JsonConvert.DeserializeObject<GenericJSONResponse<bool>>(await _httpClient.MakePostRequestAsync(url, JsonConvert.SerializeObject(sheet), null));
            return response.IsSuccess && response.Result;
        }

        /// <summary>
        /// Keeps all members through the Android linker so Json.NET can set these properties by
        /// reflection.
        /// </summary>
        [global::Android.Runtime.Preserve(AllMembers = true)]
        class RestaurantFeedbackResponse
        {
            public RestaurantFeedbackAnswerSheet Answer { get; set; }

            public List<FeedbackQA> QASet { get; set; }
        }
    }
}
