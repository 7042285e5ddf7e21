/*
 * Static Android helpers, plus an in-memory cart of lines for each restaurant and order. The cart
 * lives in a dictionary keyed "restaurantId_orderId" and is guarded by locking on that dictionary.
 * SerializeOrderItem and DeleteMenuItemsFromFile rewrite all of it to order_history.json in
 * FilesDir after each change, and LoadPersistedOrderHistory merges that file back in. Despite
 * their names, the readers SearchMenuItem and GetAllMenuItemsFromFile read memory only, so carts
 * from an earlier run appear only after the load has run. Other helpers build the API base URL,
 * read package version info, pick partner logos, toggle password masking and show dialogs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.Fragment.App;
using AndroidX.Preference;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using IxvoMex.Service;
using Newtonsoft.Json;
using WelteRel.DialogFragment;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace WelteRel.Utility
{
    public static class AndroidBasedMethods
    {
        private const string OrderHistoryFile = "order_history.json";

        // Cart lines of each restaurant and running order, keyed "restaurantId_orderId", kept in FilesDir.
        private static readonly Dictionary<string, List<MenuItemWithVariant>> _orderHistory = new Dictionary<string, List<MenuItemWithVariant>>();

        /// <summary>
        /// Trailing slashes are removed, so callers append paths that start with "/".
        /// </summary>
        public static string ApiURL(this Context context)
        {
            return context.Resources.GetString(Resource.String.api_base_url).TrimEnd('/');
        }

        public static ISpanned FromHtml(string html)
        {
            // A null string is treated as empty text, parsed in legacy HTML mode.
            return Html.FromHtml(html ?? string.Empty, FromHtmlOptions.ModeLegacy);
        }

        /// <summary>
        /// Adds or updates the line matching both itemId and clientId in the order's list, or
        /// removes it when quantity is zero or less. Variants is always overwritten, even with
        /// null. Parent and add-ons keep their earlier values when null is passed. The whole cache
        /// is written to the file afterwards, under the same lock.
        /// </summary>
        public static void SerializeOrderItem(Context context, int restaurantId, int orderId, string itemId, string itemName, double price, int quantity, string categoryName, List<MenuItemVariant> variants, int clientId = 0, MenuItemWithVariant parent = null, List<MenuItemAddOn> addOnItems = null)
        {
            lock (_orderHistory)
            {
                var key = OrderKey(restaurantId, orderId);
                // An order's list is created on its first write and is never removed here, so an
                // order whose lines are all removed stays as an empty list.
                if (!_orderHistory.TryGetValue(key, out var lines))
                {
                    lines = new List<MenuItemWithVariant>();
                    _orderHistory[key] = lines;
                }

                // The same itemId with clientId 0 and clientId 1 makes two separate lines.
                var line = lines.FirstOrDefault(x => x.Id == itemId && x.ClientId == clientId);
                if (quantity <= 0)
                {
                    // When no line matched, line is null and Remove finds nothing, so the list is
                    // unchanged; the file is still rewritten.
                    lines.Remove(line);
                }
                else
                {
                    if (line == null)
                    {
                        line = new MenuItemWithVariant { Id = itemId, ClientId = clientId };
                        lines.Add(line);
                    }
                    line.Name = itemName;
                    line.Price = price;
                    line.Quantity = quantity;
                    // The category is replaced with a new one that carries only the name.
                    line.Category = new Category { Name = categoryName };
                    line.Variants = variants;
                    line.Parent = parent ?? line.Parent;
                    line.AddOns = addOnItems ?? line.AddOns;
                }
                // A write failure propagates to the caller after memory has already changed.
                PersistOrderHistory(context);
            }
        }

        /// <summary>
        /// The returned line is the cached object itself. Changing it alters the cart without
        /// writing the file.
        /// </summary>
        public static MenuItemWithVariant SearchMenuItem(int restaurantId, int orderId, string itemId, int clientId = 0)
        {
            return GetAllMenuItemsFromFile(restaurantId, orderId).FirstOrDefault(x => x.Id == itemId && x.ClientId == clientId);
        }

        public static IEnumerable<MenuItemWithVariant> GetAllMenuItemsFromFile(int restaurantId, int orderId)
        {
            lock (_orderHistory)
            {
                // Gives a new list each call, and an empty one for an unknown order. The list is a
                // copy, but its items are the cached objects.
                return _orderHistory.TryGetValue(OrderKey(restaurantId, orderId), out var lines) ? lines.ToList() : new List<MenuItemWithVariant>();
            }
        }

        public static void DeleteMenuItemsFromFile(Context context, int restaurantId)
        {
            lock (_orderHistory)
            {
                // The "_" keeps restaurant 1 ("1_") from matching keys such as "12_3". ToList is
                // needed because removing keys while enumerating Keys would throw.
                foreach (var key in _orderHistory.Keys.Where(x => x.StartsWith(restaurantId + "_")).ToList())
                {
                    _orderHistory.Remove(key);
                }
                PersistOrderHistory(context);
            }
        }

        /// <summary>
        /// Clears memory only. The next persist by either writer overwrites the file with whatever
        /// memory then holds, dropping the orders cleared here.
        /// </summary>
        public static void ClearOrderHistory()
        {
            lock (_orderHistory)
            {
                _orderHistory.Clear();
            }
        }

        /// <summary>
        /// Merges the file into memory: keys in the file overwrite the same keys, and keys only in
        /// memory stay. A missing file does nothing. Read or JSON errors are sent to analytics, not
        /// thrown.
        /// </summary>
        public static void LoadPersistedOrderHistory(Context context, IAppAnalytics analytics)
        {
            try
            {
                var path = Path.Combine(context.FilesDir.AbsolutePath, OrderHistoryFile);
                if (!File.Exists(path))
                {
                    return;
                }
                var persisted = JsonConvert.DeserializeObject<Dictionary<string, List<MenuItemWithVariant>>>(File.ReadAllText(path));
                // The file is read outside the lock; the lock is held only for the merge.
                lock (_orderHistory)
                {
                    foreach (var pair in persisted)
                    {
                        _orderHistory[pair.Key] = pair.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                analytics.TrackException(ex, nameof(AndroidBasedMethods), nameof(LoadPersistedOrderHistory));
            }
        }

        public static void ClearSearchPrefrence(Context context)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.Remove("search_criteria");
            // Apply updates the preferences in memory at once and writes them to disk
            // asynchronously.
            editor.Apply();
        }

        public static bool IsStagingEnv(Context context)
        {
            // Decided only by a ".staging" package-name suffix, ignoring case.
            return context.PackageName.EndsWith(".staging", StringComparison.OrdinalIgnoreCase);
        }

        public static string GetAppVersionNumber(Context context)
        {
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode.ToString();
        }

        public static string GetAppVersionName(Context context)
        {
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        public static int GetPartnerLogo(Context context, int restaurantId)
        {
            // GetIdentifier gives 0 when no drawable has that name. For example, restaurant 7
            // looks for partner_logo_7 and falls back to the placeholder.
            var logo = context.Resources.GetIdentifier("partner_logo_" + restaurantId, "drawable", context.PackageName);
            return logo != 0 ? logo : Resource.Drawable.Restaurant_Placeholder_2;
        }

        public static void HideSoftKeyBoard(Activity activity, View view)
        {
            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }

        // The show-password icon: reveals the typed password, or masks it again.
        public static void TogglePasswordVisibility(Android.Widget.EditText password)
        {
            var visible = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
            // Only the exact visible-password type switches to masked. Any other type, including
            // masked with extra flags, becomes visible.
            password.InputType = password.InputType == visible ? InputTypes.ClassText | InputTypes.TextVariationPassword : visible;
        }

        public static void ShowRedeemRule(Activity activity, List<string> rules)
        {
            var builder = new AlertDialog.Builder(activity);
            builder.SetTitle("Wallet Redeem Rules");
            // One rule per line.
            builder.SetMessage(string.Join("\n", rules));
            builder.SetPositiveButton("Ok", delegate { });
            builder.Show();
        }

        /// <summary>
        /// This is async void, so callers cannot await it, and every failure must be caught inside
        /// and sent to analytics. That includes the InvalidCastException when the activity is not a
        /// FragmentActivity.
        /// </summary>
        public static async void ShowQuadaTraAppFeedbackForm(Activity activity, IAppAnalytics analytics, IHttpClient httpClient, int orderId, int restaurantId, string restaurantName, string restaurantArea, string userFirstName, int userId)
        {
            try
            {
                // ConfigureAwait(true) resumes on the calling context, so the dialog is built and
                // shown on the UI thread.
                var questions = await new UserServices(httpClient, analytics).GetAppFeedbackForm(userId, restaurantId, orderId).ConfigureAwait(true);
                // IsFinishing is checked after the await, because the activity may have closed
                // while the form loaded.
                if (questions == null || questions.Count == 0 || activity.IsFinishing)
                {
                    return;
                }
                var answerSheet = new IxvoMexFeedbackAnswerSheet
                {
                    UserId = userId,
                    UserName = userFirstName,
                    RestaurantId = restaurantId,
                    RestaurantName = restaurantName,
                    RestaurantArea = restaurantArea,
                    OrderId = orderId
                };
                var dialog = new FeedbackQADialogFragment(questions, analytics, httpClient, userId, "QuadaTra Feedback",
                    $"Hi {userFirstName}, how was ordering with QuadaTra at {restaurantName}?", string.Empty, activity, answerSheet, true,
                    "Thanks for sharing your feedback.");
                dialog.Show(((FragmentActivity)activity).SupportFragmentManager.BeginTransaction(), "QuadaTraAppFeedback");
            }
            catch (Exception ex)
            {
                // The activity's title is reported as the screen name.
                analytics.TrackException(ex, activity.Title, nameof(ShowQuadaTraAppFeedbackForm));
            }
        }

        private static string OrderKey(int restaurantId, int orderId)
        {
            // For example, restaurant 3 and order 15 give the key "3_15".
            return restaurantId + "_" + orderId;
        }

        private static void PersistOrderHistory(Context context)
        {
            // Serializes and overwrites the whole file with every order. Both callers hold the
            // lock.
            File.WriteAllText(Path.Combine(context.FilesDir.AbsolutePath, OrderHistoryFile), JsonConvert.SerializeObject(_orderHistory));
        }
    }
}
