/*
 * Holds app-wide state through one shared instance, GetInstance. Plain properties keep the
 * currently selected restaurant, menu and search. Three in-memory id sets remember which offer
 * snackbars, menu suggestions and expanded menu items have already been handled. Accessors over
 * the default SharedPreferences cover the user profile, the order and restaurant ids and one-time
 * "seen" flags. The in-memory data lasts only while the process runs, whereas preference values
 * survive restarts. The class also lazily builds a single HTTP client and analytics object, caches
 * both in static fields, and hands the analytics object to the HTTP client.
 */
using Android.Content;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using IxvoMex.Model.Interfaces;
using IxvoMex.Model.Exceptions;
using AndroidX.Preference;
using WelteRel.Services;
using IxvoMex.Service;
using IxvoMex.Utility;

namespace WelteRel.Utility
{
    public class DataHolder
    {
        private static IHttpClient _httpClient;
        private static IAppAnalytics _appAnalytics;

        /// <summary>
        /// Used as a set: only the keys matter, and the stored value is always true. The keys here
        /// are offer ids whose snackbar has already been shown.
        /// </summary>
        private readonly Dictionary<string, bool> _snackbarOffersPushed = new Dictionary<string, bool>();

        /// <summary>
        /// Menu item ids whose suggestion has been shown; an entry can be removed again through
        /// ClearSuggestionIdFromMap.
        /// </summary>
        private readonly Dictionary<string, bool> suggestionPushed = new Dictionary<string, bool>();

        /// <summary>
        /// Menu item ids currently expanded to "view more"; an id that is absent means the item is
        /// in its collapsed read-less state.
        /// </summary>
        private readonly Dictionary<string, bool> viewMoreStateMenuItems = new Dictionary<string, bool>();

        /// <summary>
        /// The private constructor together with GetInstance gives one shared instance, created
        /// when the type is initialised.
        /// </summary>
        private DataHolder() { }

        public static DataHolder GetInstance { get; } = new DataHolder();

        public string SelectedRestaurantName { get; set; }

        public string SelectedRestaurantPhone { get; set; }

        public string SelectedRestaurantLocation { get; set; }

        public bool SelectedRestaurantInHouseOrderingEnable { get; set; }

        public bool SelectedRestaurantTableBookingEnable { get; set; }

        public bool SelectedRestaurantMenuEnable { get; set; }

        public double SelectedRestaurantLatitude { get; set; }

        public double SelectedRestaurantLongitude { get; set; }

        public string SelectedMenuCategory { get; set; }

        public string SelectedMenuCategoryDesc { get; set; }

        public int SelectedRestaurantTotalTables { get; set; }

        public string SearchedMenuItemQuery { get; set; }

        public string SearchedMenuItemId { get; set; }

        public string SearchMenuItemSubCategory { get; set; }

        public string SelectedRestaurantTaxNoteText { get; set; }

        public int MenuSortingOrder { get; set; }

        public int MenuCategorySortingOrder { get; set; }

        public long OrderStartTime { get; set; }

        public long RegistrationStartTime { get; set; }

        /// <summary>
        /// Clears only the restaurant name and the two sorting orders; the other
        /// selected-restaurant properties and all three id maps keep their values.
        /// </summary>
        public void Reset()
        {
            SelectedRestaurantName = string.Empty;
            MenuSortingOrder = 0;
            MenuCategorySortingOrder = 0;
        }

        #region Snackbar Work
        /// <summary>
        /// An id that is already present is ignored, so recording the same offer twice is harmless.
        /// </summary>
        public void AddOfferIdToSnackbarMap(string id)
        {
            if (!_snackbarOffersPushed.ContainsKey(id))
                _snackbarOffersPushed.Add(id, true);
        }

        /// <summary>
        /// A null offer id always allows the snackbar, so offers without an id are shown every
        /// time; any other offer is shown only until its id has been added.
        /// </summary>
        public bool ShouldDisplaySnackbar(string offerId)
        {
            if (offerId == null)
                return true;

            return !_snackbarOffersPushed.ContainsKey(offerId);
        }
        #endregion Snackbar Work

        #region Menu item suggestion
        public void AddMenuItemIdToSuggestedItemsMap(string id)
        {
            if (!suggestionPushed.ContainsKey(id))
                suggestionPushed.Add(id, true);
        }

        /// <summary>
        /// Same rule as ShouldDisplaySnackbar: a null id means show, otherwise show only while the
        /// id has not been recorded.
        /// </summary>
        public bool ShouldDisplaySuggestion(string id)
        {
            if (id == null)
                return true;

            return !suggestionPushed.ContainsKey(id);
        }

        /// <summary>
        /// Returns true when the id was absent, so the result only says the id is no longer in the
        /// map, not that something was removed.
        /// </summary>
        public bool ClearSuggestionIdFromMap(string id)
        {
            if (suggestionPushed.ContainsKey(id))
                return suggestionPushed.Remove(id);

            return true;
        }

        public long MenuSuggestionLayoutHidingTime { get; set; }
        #endregion Menu item suggestion

        #region
        public void AddMenuItemInViewMoreState(string itemId)
        {
            if (!viewMoreStateMenuItems.ContainsKey(itemId))
                viewMoreStateMenuItems.Add(itemId, true);
        }

        /// <summary>
        /// True for any item never passed to AddMenuItemInViewMoreState, so items start collapsed.
        /// For example, after adding "42", IsMenuItemReadLessStateOn("42") returns false until
        /// RemoveMenuItemFromViewMoreState("42") is called.
        /// </summary>
        public bool IsMenuItemReadLessStateOn(string itemId)
        {
            return !viewMoreStateMenuItems.ContainsKey(itemId);
        }

        public void RemoveMenuItemFromViewMoreState(string itemId)
        {
            if (viewMoreStateMenuItems.ContainsKey(itemId))
                viewMoreStateMenuItems.Remove(itemId);
        }
        #endregion

        /// <summary>
        /// Reads the id saved by SetCurrentRunningOrderId; 0 means no id has been stored.
        /// </summary>
        public int GetCurrentRunningOrderId(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetInt("current_order_id", 0);
        }

        /// <summary>
        /// Commit writes synchronously and returns whether the write succeeded, unlike the Apply
        /// calls in the flag setters below, which write in the background and return nothing.
        /// </summary>
        public bool SetCurrentRunningOrderId(Context context, int orderId)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutInt("current_order_id", orderId);
            return editor.Commit();
        }

        public int GetSelectedRestauratId(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetInt("selected_restaurant_id", 0);
        }

        public bool SetSelectedRestauratId(Context context, int restaurantId)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutInt("selected_restaurant_id", restaurantId);
            return editor.Commit();
        }

        /// <summary>
        /// Returns -1 when no user id is stored, unlike the order and restaurant ids, which default
        /// to 0.
        /// </summary>
        public int GetId(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetInt("user_id", -1);
        }

        public string AccessToken(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetString("authToken", string.Empty);
        }

        public bool Auhthenticated(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetBoolean("authenticated_user", false);
        }

        public bool IsMobileVerified(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetBoolean(Constants.IS_MOBILE_VERIFIED_PREF_KEY, false);
        }

        public bool IsMobileAutoVerified(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetBoolean(Constants.IS_MOBILE_NUMBER_AUTO_APPROVED_PREF_KEY, false);
        }

        public string GetMobileNumber(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetString(Constants.USER_MOBILE_NUMBER_PREF_KEY, string.Empty);
        }

        /// <summary>
        /// Normalises the stored name to one capital letter followed by lower case: "  jOHN " is
        /// trimmed to "jOHN", lowered to "john" and returned as "John". A missing or blank value
        /// comes back as the empty default.
        /// </summary>
        public string GetFirstName(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            var firstName = sharedPreferences.GetString("first_name", string.Empty)?.Trim();

            if (!string.IsNullOrEmpty(firstName))
            {
                firstName = firstName.ToLower();
                firstName = firstName.Substring(0, 1).ToUpper() + (firstName.Length > 1 ? firstName.Substring(1) : string.Empty);
                firstName = firstName.Trim();
            }

            return firstName;
        }

        /// <summary>
        /// Applies the same capitalisation as GetFirstName to the stored last name.
        /// </summary>
        public string GetLastName(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            var lastName = sharedPreferences.GetString("last_name", string.Empty)?.Trim();

            if (!string.IsNullOrEmpty(lastName))
            {
                lastName = lastName.ToLower();
                lastName = lastName.Substring(0, 1).ToUpper() + (lastName.Length > 1 ? lastName.Substring(1) : string.Empty);
                lastName = lastName.Trim();
            }
            
            return lastName;
        }

        public string GetProfilePicPath(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetString("profile_pic_path", string.Empty);
        }

        public string GetEmailid(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetString("email_id", string.Empty);
        }

        /// <summary>
        /// Writes all three values in one edit, commits them together and returns whether the
        /// commit succeeded. The values are saved exactly as given and are only normalised when
        /// read back through GetFirstName and GetLastName.
        /// </summary>
        public bool UpdateProfile(Context context, string firstName, string lastName, string emailId)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutString("email_id", emailId);
            editor.PutString("last_name", lastName);
            editor.PutString("first_name", firstName);
            return editor.Commit();
        }

        public bool HasSeenBillSummaryTip(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetBoolean("bill_summary_tip_seen", false);
        }

        public bool HasSeenMenuScreenHelpOverlay(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetBoolean("menu_screen_help_overlay_seen", false);
        }

        /// <summary>
        /// Each Seen method sets its flag to true with Apply, and no method here sets it back, so
        /// once a help overlay or tip is marked it is reported as seen from then on.
        /// </summary>
        public void SeenMenuScreenHelpOverlay(Context context)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutBoolean("menu_screen_help_overlay_seen", true);
            editor.Apply();
        }

        public bool HasSeenInhouseHomeScreenHelpOverlay(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetBoolean("inhouse_home_screen_help_overlay_seen", false);
        }

        public void SeenInhouseHomeScreenHelpOverlay(Context context)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutBoolean("inhouse_home_screen_help_overlay_seen", true);
            editor.Apply();
        }

        public bool HasSeenMenuCategoryScreenHelpOverlay(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetBoolean("menu_category_screen_help_overlay_seen", false);
        }

        public void SeenMenuCategoryScreenHelpOverlay(Context context)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutBoolean("menu_category_screen_help_overlay_seen", true);
            editor.Apply();
        }

        public void SeenBillSummaryTip(Context context)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutBoolean("bill_summary_tip_seen", true);
            editor.Apply();
        }

        public bool HasSharedAppFeedback(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetBoolean("shared_app_feedback", false);
        }

        public void SharedAppFeedback(Context context)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutBoolean("shared_app_feedback", true);
            editor.Apply();
        }

        /// <summary>
        /// Reads the same key that SharedPlayStoreRating writes, so the two must change together.
        /// </summary>
        public bool HasSharedPlayStoreRating(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetBoolean("shared_app_playstore_rating-v3", false);
        }

        public void SharedPlayStoreRating(Context context)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutBoolean("shared_app_playstore_rating-v3", true);
            editor.Apply();
        }

        public bool HasSeenForcedRedeemRule(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetBoolean("seen_forced_redeem_rule", false);
        }

        public void ForcedRedeemRuleSeen(Context context)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutBoolean("seen_forced_redeem_rule", true);
            editor.Apply();
        }

        public bool IsOnlyVegFilterEnabled(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetBoolean("only_veg_filter", false);
        }

        public void EnableOnlyVegFilter(Context context)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutBoolean("only_veg_filter", true);
            editor.Apply();
        }

        /// <summary>
        /// Removes the key instead of writing false; reading it afterwards falls back to the
        /// default, false.
        /// </summary>
        public void RemoveOnlyVegFilter(Context context)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.Remove("only_veg_filter");
            editor.Apply();
        }

        public bool HasSeenMenuQuickScanScreenHelpOverlay(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetBoolean("menu_quick_scan_screen_help_overlay_seen", false);
        }

        public void SeenMenuQuickScanScreenHelpOverlay(Context context)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutBoolean("menu_quick_scan_screen_help_overlay_seen", true);
            editor.Apply();
        }

        /// <summary>
        /// AskIxvoMexFeedback sets the flag, ShowIxvoMexFeedback reads it and
        /// ClearIxvoMexFeedbackFlag removes it, so the prompt stays requested until the flag is
        /// cleared.
        /// </summary>
        public void AskIxvoMexFeedback(Context context)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutBoolean("ask_user_quadatra_app_feedback", true);
            editor.Apply();
        }

        public void ClearIxvoMexFeedbackFlag(Context context)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.Remove("ask_user_quadatra_app_feedback");
            editor.Apply();
        }

        public bool ShowIxvoMexFeedback(Context context)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
            return sharedPreferences.GetBoolean("ask_user_quadatra_app_feedback", false);
        }

        /// <summary>
        /// Built once with the first context passed in and kept in a static field; later calls
        /// return that same client whatever context they pass.
        /// </summary>
        public IHttpClient HttpClient(Context context)
        {
            if (_httpClient == null)
            {
                _httpClient = new OkHttpBasedHttpClient(context, AppAnalytics(context));
            }
            return _httpClient;
        }

        /// <summary>
        /// Throws for a null context even when the analytics object already exists.
        /// </summary>
        public IAppAnalytics AppAnalytics(Context context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context is null");
            }

            if (_appAnalytics == null)
            {
                // Created only once. The first argument is the inverse of the staging-environment
                // check, and the user id, mobile number, restaurant id and order id are read from
                // preferences.
                _appAnalytics = new AppCenterAnalytics(!AndroidBasedMethods.IsStagingEnv(context), GetId(context),
                                        GetMobileNumber(context), GetSelectedRestauratId(context), GetCurrentRunningOrderId(context));
            }

            // Runs on every call, including right after creation, so the cached object always
            // carries the latest stored user, mobile number, restaurant and order values.
            _appAnalytics.Refresh(GetId(context), GetMobileNumber(context), GetSelectedRestauratId(context), GetCurrentRunningOrderId(context));

            return _appAnalytics;
        }
    }
}
