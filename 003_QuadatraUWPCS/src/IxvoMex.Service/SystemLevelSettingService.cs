/*
 * Serves system-wide setting lists from one static cache keyed by setting name. The cache is
 * filled from a single GetAll endpoint that returns a dictionary of string lists. The three async
 * getters fetch on a miss and store every key the server sends, so one successful call also
 * answers the others. The synchronous getters only read the cache and fall back to built-in
 * defaults, so they return server values only after an async getter has succeeded. Stored values
 * are never refreshed. Exceptions in the async getters are reported to IAppAnalytics and turned
 * into empty lists or false.
 */
using Newtonsoft.Json;

using IxvoMex.Model;
using IxvoMex.Model.Interfaces;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxvoMex.Service
{
    public class SystemLevelSettingService
    {
        #region CTOR
        private readonly IHttpClient _httpClient;
        private readonly IAppAnalytics _appAnalytics;
        /// <summary>
        /// Keys are the server's setting names, compared case-sensitively, for example "cuisines",
        /// "nearbyDistance" and "buggyversion".
        /// </summary>
        private static ConcurrentDictionary<string, List<string>> CACHE;
        public SystemLevelSettingService(IHttpClient httpClient, IAppAnalytics appAnalytics)
        {
            _httpClient = httpClient;
            _appAnalytics = appAnalytics;
            // Created by the first instance and shared by all later ones, including the static
            // GetBuggyVersion.
            if (SystemLevelSettingService.CACHE == null)
            {
                SystemLevelSettingService.CACHE = new ConcurrentDictionary<string, List<string>>();
            }
        }
        #endregion

        /// <summary>
        /// A cache hit returns the stored list itself, so changes made by a caller are seen by
        /// later callers.
        /// </summary>
        public async Task<List<string>> GetAllCusines()
        {
            try
            {
                List<string> x = new List<string>();
                if (CACHE.TryGetValue("cuisines", out x))
                {
                    return x;
                }
                string url = "/api/SystemSetting/GetAll";
                // One GetAll response fills every key, so a later GetAllArea or
                // GetAllRestaurantName call hits the cache without a request.
                GenericJSONResponse<Dictionary<string, List<string>>> responseObj = JsonConvert.DeserializeObject<GenericJSONResponse<Dictionary<string, List<string>>>>(await _httpClient.MakeGetRequestAsync(url));
                if (responseObj.IsSuccess)
                {
                    foreach (KeyValuePair<string, List<string>> keyValuePair in responseObj.Result)
                    {
                        CACHE.TryAdd(keyValuePair.Key, keyValuePair.Value);
                    }
                    // If the server sent no "cuisines" key, an empty list is returned and nothing
                    // is cached for it, so the next call fetches again.
                    if (CACHE.TryGetValue("cuisines", out x))
                    {
                        return x;
                    }
                }
                return new List<string>();
            }
            catch (Exception ex)
            {
                // Any failure in the request or parsing ends here and yields an empty list.
                _appAnalytics.TrackException(ex, "Service", "GetAllCusines");
                return new List<string>();
            }
        }

        /// <summary>
        /// Same flow as GetAllCusines, for the "area" key.
        /// </summary>
        public async Task<List<string>> GetAllArea()
        {
            try
            {
                List<string> x = new List<string>();
                if (CACHE.TryGetValue("area", out x))
                {
                    return x;
                }
                string url = "/api/SystemSetting/GetAll";
                GenericJSONResponse<Dictionary<string, List<string>>> responseObj = JsonConvert.DeserializeObject<GenericJSONResponse<Dictionary<string, List<string>>>>(await _httpClient.MakeGetRequestAsync(url));
                if (responseObj.IsSuccess)
                {
                    foreach (KeyValuePair<string, List<string>> keyValuePair in responseObj.Result)
                    {
                        CACHE.TryAdd(keyValuePair.Key, keyValuePair.Value);
                    }
                    if (CACHE.TryGetValue("area", out x))
                    {
                        return x;
                    }
                }
                return new List<string>();
            }
            catch (Exception ex)
            {
                _appAnalytics.TrackException(ex, "Service", "GetAllArea");
                return new List<string>();
            }
        }

        /// <summary>
        /// Same flow as GetAllCusines, for "restaurantname". Both a failed reply and an exception
        /// fall through to the empty list at the end.
        /// </summary>
        public async Task<List<string>> GetAllRestaurantName()
        {
            try
            {
                List<string> x = new List<string>();
                if (CACHE.TryGetValue("restaurantname", out x))
                {
                    return x;
                }
                string url = "/api/SystemSetting/GetAll";
                GenericJSONResponse<Dictionary<string, List<string>>> responseObj = JsonConvert.DeserializeObject<GenericJSONResponse<Dictionary<string, List<string>>>>(await _httpClient.MakeGetRequestAsync(url));
                if (responseObj.IsSuccess)
                {
                    foreach (KeyValuePair<string, List<string>> keyValuePair in responseObj.Result)
                    {
                        CACHE.TryAdd(keyValuePair.Key, keyValuePair.Value);
                    }
                    if (CACHE.TryGetValue("restaurantname", out x))
                    {
                        return x;
                    }
                }
            }
            catch (Exception ex)
            {
                _appAnalytics.TrackException(ex, "Service", "GetAllRestaurantName");
            }
            return new List<string>();
        }

        /// <summary>
        /// The fallback list is not stored, so each call without a cached value builds a new one.
        /// </summary>
        public List<string> GetAllCategoryKindOf()
        {
            List<string> val;
            if (CACHE.TryGetValue("menucategorykindof", out val))
            {
                return val;
            }
            val = new List<string>() {
                "Food",
                "Beverages",
                "",
                "Tobacco"
            };
            return val;
        }

        public List<string> GetAllMenuItemSubType()
        {
            List<string> val;
            if (CACHE.TryGetValue("menuitemsubtype", out val))
            {
                return val;
            }
            val = new List<string>() {
                "Veg",
                "Non Veg",
                "Egg",
                "Chicken",
                "Mutton",
                "Fish",
                "Seafood",
                "Lamb",
                "Beef",
                "Pork",
                "Meat",
                "Other Meat",
                "N.A.",
                "Alcoholic",
                "Non-Alcoholic",
                "Cigarette",
                "Cigar",
                "Hukka"
            };
            return val;
        }

        /// <summary>
        /// Falls back to a single entry "10" until the server has supplied "minsupportedversion".
        /// </summary>
        public List<string> GetMinSupportedVersion()
        {
            List<string> x;
            if (CACHE.TryGetValue("minsupportedversion",out x))
            {
                return x;
            }
            x = new List<string>() {
                "10"
            };
            return x;
        }

        /// <summary>
        /// Static but reads CACHE, which only the constructor creates, so an instance must exist
        /// before this is called.
        /// </summary>
        public static List<string> GetBuggyVersion()
        {
            List<string> x;
            if (CACHE.TryGetValue("buggyversion", out x))
            {
                return x;
            }
            x = new List<string>();
            return x;
        }

        /// <summary>
        /// Only the first list element is read, parsed with the current culture; a server value of
        /// "5000" gives 5000. An empty cached list makes values[0] throw.
        /// </summary>
        public double GetSearchWithinDistance()
        {
            double nearbyDistance = 3000;
            List<string> values;
            if (CACHE.TryGetValue("nearbyDistance", out values))
            {
                nearbyDistance = double.Parse(values[0]);
            }
            return nearbyDistance;
        }

        /// <summary>
        /// Same rule as GetSearchWithinDistance, as an int with a default of 250.
        /// </summary>
        public int AllowedmaxDistancePlacingOrder()
        {
            int defaultMax = 250;
            List<string> x;
            if (CACHE.TryGetValue("maxDistanceAllowedPlacingOrder", out x))
            {
                defaultMax = int.Parse(x[0]);
            }
            return defaultMax;
        }

        /// <summary>
        /// Asked per user on every call and never cached. It returns true only for a successful
        /// reply whose Result is true; errors give false.
        /// </summary>
        public async Task<bool> ByPassAllowedDistanceCheckPlacingOrder(int userId)
        {
            try
            {
                string url = string.Format("/api/SystemSetting/userId/{0}/ByPassAllowedDistanceCheckPlacingOrderV2", userId);
                GenericJSONResponse<bool> responseObj = JsonConvert.DeserializeObject<GenericJSONResponse<bool>>(await _httpClient.MakeGetRequestAsync(url));
                return responseObj.IsSuccess && responseObj.Result;
            }
            catch (Exception ex)
            {
                _appAnalytics.TrackException(ex, "Service", "ByPassAllowedDistanceCheckPlacingOrder");
            }
            return false;
        }

        /// <summary>
        /// The built-in answers are returned whenever the server has not supplied
        /// "walletRedeemFAQ".
        /// </summary>
        public List<string> WalletRedeemFAQ()
        {
            List<string> x;
            if (CACHE.TryGetValue("walletRedeemFAQ", out x))
            {
                return x;
            }
            return new List<string>() {
                "a) QuadaTra app automatically determines the best possible amount that can be redeemed from your wallet and auto applies the same." ,
                "b) The redeemed amount can be checked on the Bill Summary screen.",
                "c) Redeemed amount will auto deduct after restaurant has settled the bill. It might take some time to update on your wallet." ,
                "d) Read QuadaTra table stand or Check \"View Offers\" for more details about specific redeem policy for that restaurant."
            };
        }
    }
}
