/*
 * Lets the user search restaurants by area, restaurant name or cuisine through an autocomplete
 * field. Choosing a suggestion opens RestaurantActivity with the chosen text and records that text
 * in a recent-search list in shared preferences. OnCreateView builds the suggestion list from
 * three lists in _autocompleteData. When the parameterless constructor is used, _autocompleteData
 * stays null and the dialog dismisses itself instead of building a view.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Preference;
using WelteRel.DialogFragment;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelteRel.DialogFragment
{
    public class SearchRestaurantDialogFragment : AppCompatDialogFragment
    {
        private AutoCompleteTextView _search;
        private ISharedPreferences _prefs;
        private Activity _context => Activity;
        /// <summary>
        /// Indexed by the keys "locations", "restaurantname" and "cusinies"; a missing key throws
        /// KeyNotFoundException in OnCreateView.
        /// </summary>
        private readonly Dictionary<string, List<string>> _autocompleteData;
        private readonly IAppAnalytics _appAnalytics;

        public SearchRestaurantDialogFragment(Activity context, Dictionary<string, List<string>> autocompleteData, IAppAnalytics appAnalytics)
        {
            _autocompleteData = autocompleteData;
            _appAnalytics = appAnalytics;
        }

        /// <summary>
        /// Leaves both fields null, so OnCreateView dismisses the dialog at once.
        /// </summary>
        public SearchRestaurantDialogFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RetainInstance = true;
            SetStyle((int)DialogFragmentStyle.NoTitle, Resource.Style.ObvevoTheme);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            dialog.Window.Attributes.WindowAnimations = Resource.Style.DialogAnimation;
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (_autocompleteData == null)
            {
                Dismiss();
                return null;
            }
            // Kept so the dialog can be moved to the top of the screen after the view is built.
            var window = Dialog.Window;
            var view = inflater.Inflate(Resource.Layout.SearchRestaurantDialog, container, false);
            _search = view.FindViewById<AutoCompleteTextView>(Resource.Id.search_auto_complete);
            var closeBtn = view.FindViewById<Button>(Resource.Id.closebutton);
            closeBtn.Click += ClearSearch;

            // Applies to the host activity's window, not this dialog's window.
            _context.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

            var arrayLocations = _autocompleteData["locations"].ToArray();
            var arrayNames = _autocompleteData["restaurantname"].ToArray();
            var cuisineNames = _autocompleteData["cusinies"];
            _prefs = PreferenceManager.GetDefaultSharedPreferences(_context);

            var universalSeachList = new List<UniversalSearchItem>();
            // Passed to the adapter empty; saved recent searches are not loaded into it here.
            var recentSearchItemList = new List<string>();

            foreach (var item in arrayLocations)
                universalSeachList.Add(new UniversalSearchItem(item, "Area"));

            foreach (var item in arrayNames)
                universalSeachList.Add(new UniversalSearchItem(item, "Restaurant"));

            // Underscores in cuisine keys become spaces, so "north_indian" is shown as "north
            // indian".
            foreach (var item in cuisineNames)
                universalSeachList.Add(new UniversalSearchItem(string.Join(" ", item.Split('_')), "Cuisine"));

            var autoComplete = new UniversalSearchAutoCompleteAdapter(_context, Android.Resource.Layout.SimpleDropDownItem1Line, universalSeachList, recentSearchItemList, _appAnalytics);
            _search.Adapter = autoComplete;

            _search.ItemClick += (sender, e) =>
            {
                var textView = (TextView)sender;
                var intent = new Intent(_context, typeof(Activities.RestaurantActivity));
                // If RestaurantActivity is already in the task, the activities above it are
                // cleared and that instance receives the search.
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("search_criteria", textView.Text);
                _appAnalytics.TrackEvent("RestaurantSearch", new Dictionary<string, string> { { "Text", textView.Text } }, null);
                // The preference holds recent searches as one pipe-separated string, newest first.
                var recentSearch = _prefs.GetString("recentsearch", string.Empty);
                var editor = _prefs.Edit();
                if (string.IsNullOrEmpty(recentSearch))
                    editor.PutString("recentsearch", textView.Text);
                else
                {
                    var recenetSearches = recentSearch.Split('|');
                    // With three entries stored, the new text goes first and at most two older
                    // ones follow, skipping any that match it ignoring case. "A|B|C" with "B"
                    // becomes "B|A|C", and with "D" becomes "D|A|B".
                    if (recenetSearches.Length == 3)
                    {
                        var newRecentSearch = new string[3];
                        newRecentSearch[0] = textView.Text;
                        var searchIndex = 1;
                        for (int i = 0; i < recenetSearches.Length; i++)
                        {
                            if (string.Compare(textView.Text, recenetSearches[i], StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                if (searchIndex >= newRecentSearch.Length)
                                    break;
                                newRecentSearch[searchIndex] = recenetSearches[i];
                                searchIndex++;
                            }
                        }
                        editor.PutString("recentsearch", string.Join("|", newRecentSearch));
                    }
                    else
                    {
                        // With fewer than three stored, the new text is placed first and older
                        // non-matching entries follow, so "A|B" with "C" becomes "C|A|B", and "A"
                        // with "a" becomes "a".
                        var list = new List<string> { textView.Text };
                        for (int i = 0; i < recenetSearches.Length; i++)
                        {
                            if (string.Compare(textView.Text, recenetSearches[i], StringComparison.OrdinalIgnoreCase) != 0)
                                list.Add(recenetSearches[i]);
                        }
                        editor.PutString("recentsearch", string.Join("|", list));
                    }
                 }

                // Apply saves in the background, so starting the activity right after does not
                // wait for the disk write.
                editor.Apply();
                StartActivity(intent);
            };

            window.SetGravity(GravityFlags.Top);
            return view;
        }

        /// <summary>
        /// Only empties the field; the dialog stays open.
        /// </summary>
        private void ClearSearch(object sender, EventArgs e)
        {
            _search.Text = string.Empty;
        }
    }
}
