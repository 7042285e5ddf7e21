/*
 * Offers universal search suggestions and shows recent searches when the box is empty. The
 * constructor stores the options, keeps each one as JSON in _filteredOptions, and parses the saved
 * recent searches from shared preferences into _savedSearch. CustomFilter returns those saved
 * entries for an empty query, or ranks the options by where the typed text begins a word.
 * PublishResults then rebuilds the base adapter's "text (type)" strings and _filteredOptions
 * together. GetView reads the JSON at each position and picks one icon from IsSuggested and Type.
 */
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using IxvoMex.Utility;

namespace WelteRel
{
    public class UniversalSearchAutoCompleteAdapter : ArrayAdapter<string>, IFilterable
    {
        /// <summary>
        /// JSON of the listed items by row position. Count and GetView read it, and PublishResults
        /// replaces it.
        /// </summary>
        private List<string> _filteredOptions;
        private readonly List<UniversalSearchItem> _searchOptions;
        /// <summary>
        /// Stays null when no recent search is stored, and an empty query then returns no results.
        /// </summary>
        private readonly List<UniversalSearchItem> _savedSearch;
        private readonly Activity _context;
        private readonly IAppAnalytics _appAnalytics;

        public UniversalSearchAutoCompleteAdapter(Activity context, int resource, List<UniversalSearchItem> options, List<string> displayText, IAppAnalytics appAnalytics)
            : base(context, resource, displayText)
        {
            _filteredOptions = new List<string>();
            _context = context;
            _appAnalytics = appAnalytics;
            _searchOptions = options;
            foreach (var item in options)
            {
                _filteredOptions.Add(JsonConvert.SerializeObject(item));
            }

            // The "recentsearch" preference holds entries joined by '|', each ending in its type
            // in parentheses. An absent or empty value leaves _savedSearch null.
            var preferences = PreferenceManager.GetDefaultSharedPreferences(context);
            var search = preferences.GetString("recentsearch", string.Empty);

            if (!string.IsNullOrEmpty(search))
            {
                //Restaurant (res) | Suggested Restaurant (sres) | Menu | Cuisine | Category              
                _savedSearch = new List<UniversalSearchItem>();
                foreach (var text in search.Split('|'))
                {
                    //Get Start Index of the Type in String
                    var startIndex = text.LastIndexOf("(");
                    //Get End Index of the Type in String
                    var endIndex = text.LastIndexOf(")") - startIndex - 1;
                    // endIndex holds the count of characters between the last '(' and the last
                    // ')'. For "Veg Thali (res)", startIndex is 10 and the last ')' is at 14,
                    // giving a count of 3, type "res" and saved text "Veg Thali " with its
                    // trailing space. A count of zero or less, as with "()" or no ')' after the
                    // '(', throws and aborts construction.
                    if (endIndex <= 0)
                    {
                        throw new System.ApplicationException("In Search , type of the search is missing , the search text was " + text);
                    }
                    //Search Type
                    var type = text.Substring(startIndex + 1, endIndex);
                    //Search Text
                    var savedText = text.Substring(0, startIndex);

                    _savedSearch.Add(new UniversalSearchItem(savedText, type, true));
                }
            }
        }

        public override int Count => _filteredOptions.Count;
        /// <summary>
        /// A new CustomFilter is built on every read of this property.
        /// </summary>
        public override Filter Filter => new CustomFilter(this, _appAnalytics, _context);

        private class CustomFilter : Filter
        {
            private readonly UniversalSearchAutoCompleteAdapter _adpater;
            private readonly IAppAnalytics _appAnalytics;
            private readonly Activity _context;

            public CustomFilter(UniversalSearchAutoCompleteAdapter adapter, IAppAnalytics appAnalytics, Activity context)
            {
                _adpater = adapter;
                _appAnalytics = appAnalytics;
                _context = context;
            }

            /// <summary>
            /// Runs on the filter's worker thread. It returns JSON strings and leaves the adapter's
            /// lists to PublishResults.
            /// </summary>
            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                FilterResults filterResults = new FilterResults();
                try
                {
                    List<SearchResult> filteredResults = new List<SearchResult>();

                    // An empty query returns every saved recent search in stored order, or an
                    // empty result when none are saved.
                    if (constraint == null || constraint.Length() < 1)
                    {
                        if (_adpater._savedSearch != null)
                        {
                            filterResults.Count = _adpater._savedSearch.Count;

                            Java.Lang.Object[] savedNames = new Java.Lang.Object[_adpater._savedSearch.Count];

                            for (int i = 0; i < _adpater._savedSearch.Count; i++)
                            {
                                savedNames[i] = new Java.Lang.String(JsonConvert.SerializeObject(_adpater._savedSearch[i]));
                            }
                            filterResults.Values = savedNames;
                        }
                        return filterResults;
                    }

                    string sourceWord = constraint.ToString().ToLower();

                    // Queries of 3 or more characters are reported to analytics, including the
                    // lowercased text.
                    if (sourceWord.Length >= 3)
                    {
                        _appAnalytics.TrackEvent("RestaurantSearchAutoComplete", new Dictionary<string, string>() { { "Word", sourceWord } });
                    }

                    foreach (var item in _adpater._searchOptions)
                    {
                        // Each display word position carries half the weight of the one before it:
                        // 1, 0.5, 0.25 and so on. The whole lowercased query must be a prefix of
                        // the word. For "Veg Thali Veg" and query "ve", words 0 and 2 match, for a
                        // score of 1.25. A split word contains no whitespace, so a query
                        // containing a space matches nothing.
                        var words = item.DisplayText.ToLower().Split();

                        double count = 1;
                        double relevanceWeight = 0;

                        foreach (var word in words)
                        {
                            if (word.StartsWith(sourceWord))
                            {
                                relevanceWeight += count;
                            }
                            count /= 2;
                        }

                        if (relevanceWeight > 0)
                        {
                            filteredResults.Add(new SearchResult
                            {
                                Relevance = relevanceWeight,
                                Text = JsonConvert.SerializeObject(item)
                            });
                        }
                    }

                    Java.Lang.Object[] obj_names = new Java.Lang.Object[filteredResults.Count];

                    // OrderBy is stable, so items with equal relevance keep the order of the
                    // original options.
                    var sortedDetailsFound = (from x in filteredResults orderby x.Relevance descending select x).ToList();

                    for (int i = 0; i < sortedDetailsFound.Count; i++)
                    {
                        obj_names[i] = new Java.Lang.String(sortedDetailsFound[i].Text);
                    }

                    filterResults.Values = obj_names;
                    filterResults.Count = filteredResults.Count;

                }
                catch (Exception exception)
                {
                    // Any failure is logged, and the filter returns whatever was set before it.
                    // When nothing was set, the count stays 0 and PublishResults leaves the list
                    // unchanged.
                    Log.Error(Constants.LoggingTag, exception.Message);

                }
                return filterResults;
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                // Only a non-empty result replaces the list. The base adapter gets trimmed
                // "DisplayText (Type)" strings, and _filteredOptions gets the matching JSON in the
                // same order.
                if (results != null && results.Count > 0)
                {
                    _adpater.Clear();
                    _adpater._filteredOptions = new List<string>();

                    foreach (Java.Lang.Object obj in (Java.Lang.Object[])results.Values)
                    {
                        var javaString = (Java.Lang.String)obj;

                        var item = JsonConvert.DeserializeObject<UniversalSearchItem>(javaString.ToString());
                        _adpater.Add($"{item.DisplayText.Trim()} ({item.Type.Trim()})");
                        _adpater._filteredOptions.Add(javaString.ToString());
                    }

                    _adpater.NotifyDataSetChanged();
                }
            }

        }

        private class SearchResult
        {
            public string Text { get; set; }
            public double Relevance { get; set; }
        }
        /// <summary>
        /// Inflates a new row on every call, ignoring convertView. IsSuggested items show only the
        /// clock icon. Otherwise a Type of "area" or "restaurant", compared ignoring case, shows
        /// its own icon, and any other type shows the search icon. Every path sets all four icons,
        /// so exactly one is visible.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = _context.LayoutInflater.Inflate(Resource.Layout.universal_search_auto_complete_item, parent, false);
            var valueFound = JsonConvert.DeserializeObject<UniversalSearchItem>(_filteredOptions[position]);

            var txt = view.FindViewById<TextView>(Resource.Id.txt);
            var txtRecent = view.FindViewById<ImageView>(Resource.Id.cmdClock);
            var txtSuggestedArea = view.FindViewById<ImageView>(Resource.Id.cmdSuggestedArea);
            var txtSuggestedRes = view.FindViewById<ImageView>(Resource.Id.cmdSuggestedRestaurant);
            var txtSuggestedMenu = view.FindViewById<ImageView>(Resource.Id.cmdSearch);
            var txtResultType = view.FindViewById<TextView>(Resource.Id.ResultType);

            // Both the text and the type are shown in upper case.
            txt.Text = valueFound.DisplayText.ToUpper();
            txtResultType.Text = valueFound.Type.ToUpper();

            if (valueFound.IsSuggested)
            {
                txtRecent.Visibility = ViewStates.Visible;
                txtSuggestedArea.Visibility = ViewStates.Gone;
                txtSuggestedRes.Visibility = ViewStates.Gone;
                txtSuggestedMenu.Visibility = ViewStates.Gone;
                return view;
            }
            else
            {
                txtRecent.Visibility = ViewStates.Gone;
            }

            if (string.Compare("area", valueFound.Type, true) == 0)
            {
                txtSuggestedArea.Visibility = ViewStates.Visible;
                txtSuggestedRes.Visibility = ViewStates.Gone;
                txtSuggestedMenu.Visibility = ViewStates.Gone;
                return view;
            }

            if (string.Compare("restaurant", valueFound.Type, true) == 0)
            {
                txtSuggestedRes.Visibility = ViewStates.Visible;
                txtSuggestedArea.Visibility = ViewStates.Gone;
                txtSuggestedMenu.Visibility = ViewStates.Gone;
                return view;
            }

            txtSuggestedRes.Visibility = ViewStates.Gone;
            txtSuggestedArea.Visibility = ViewStates.Gone;
            txtSuggestedMenu.Visibility = ViewStates.Visible;
            return view;
        }
    }
}
