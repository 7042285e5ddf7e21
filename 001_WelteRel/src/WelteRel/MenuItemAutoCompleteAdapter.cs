/*
 * Offers menu items as autocomplete suggestions, ranked against the typed words. The base
 * ArrayAdapter holds the display names, and _allItems holds each MenuItem as JSON at the same
 * position. GetView and GetSelectedItem read an item back by deserializing the string at a row's
 * position. Typing runs CustomFilter, which scores every original item against the query and
 * returns the chosen items as JSON. PublishResults then rebuilds both lists together and stores
 * the query in SearchQuery, so GetView can colour the matched prefix of each name word.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using WelteRel.Utility;
using WelteRel.ViewHolder;
using Newtonsoft.Json;
using IxvoMex.Model;
using IxvoMex.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelteRel
{
    public class MenuItemAutoCompleteAdapter : ArrayAdapter<string>, IFilterable
    {
        /// <summary>
        /// JSON of the items currently listed, indexed by row position. Count reads its size, and
        /// PublishResults replaces it together with the base adapter's strings.
        /// </summary>
        private List<string> _allItems;
        /// <summary>
        /// Copy of the full menu taken at construction. Filtering always scores against this list,
        /// never against the suggestions currently shown.
        /// </summary>
        private readonly List<MenuItem> _mOriginalItems;
        private readonly Activity _context;
        /// <summary>
        /// When true, CustomFilter skips every item whose IsNonVeg is set.
        /// </summary>
        private readonly bool _isOnlyVegFilterEnabled;

        public MenuItemAutoCompleteAdapter(Activity context, int resource, List<MenuItem> allItems, List<string> displayText, bool isOnlyVegFilterEnabled)
            : base(context, resource, displayText)
        {
            _allItems = new List<string>();
            _context = context;
            _isOnlyVegFilterEnabled = isOnlyVegFilterEnabled;
            _mOriginalItems = new List<MenuItem>(allItems);

            foreach (var item in _mOriginalItems)
            {
                _allItems.Add(JsonConvert.SerializeObject(item));
            }
        }

        /// <summary>
        /// Returns a fresh MenuItem deserialized from the JSON at the position, so changes to it do
        /// not reach the stored list.
        /// </summary>
        public MenuItem GetSelectedItem(int position)
        {
            return JsonConvert.DeserializeObject<MenuItem>(_allItems[position]);
        }

        public override int Count => _allItems.Count;
        /// <summary>
        /// A new CustomFilter is built on every read of this property.
        /// </summary>
        public override Filter Filter => new CustomFilter(this, _context, _isOnlyVegFilterEnabled);

        private class CustomFilter : Filter
        {
            private readonly MenuItemAutoCompleteAdapter _adpater;
            private readonly System.Text.RegularExpressions.Regex _regEx;
            /// <summary>
            /// Parentheses are stripped from each name word before comparison, so "(Large)"
            /// compares as "large".
            /// </summary>
            private readonly string _pattern = @"[()]";
            private readonly string _replacement = "";
            private readonly Activity _activity;
            private readonly bool _isOnlyVegFilterEnabled;
            /// <summary>
            /// Score for a whole-word match found after the previous match. It is also the per-word
            /// bar that a multi-word query must clear after its first word.
            /// </summary>
            private const double CompleteWordMatchPoint = 2;

            public CustomFilter(MenuItemAutoCompleteAdapter adapter, Activity activity, bool isOnlyVegFilterEnabled)
            {
                _adpater = adapter;
                _activity = activity;
                _isOnlyVegFilterEnabled = isOnlyVegFilterEnabled;
                _regEx = new System.Text.RegularExpressions.Regex(_pattern);
            }

            /// <summary>
            /// As with Android's Filter, this runs on a worker thread, and PublishResults runs on
            /// the UI thread. It reads only _mOriginalItems and the query, and it hands back JSON
            /// strings instead of touching the adapter's lists.
            /// </summary>
            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                FilterResults filterResults = new FilterResults();

                List<SearchResult> filteredResults = new List<SearchResult>();

                // An empty query yields a zero-count result, which PublishResults ignores, so the
                // previous suggestions stay listed.
                if (constraint == null || constraint.Length() == 0)
                {
                    return filterResults;
                }

                string sourceWord = constraint.ToString().ToLower();
                // Split with no arguments breaks on any whitespace, so repeated spaces give empty
                // entries that the word loop skips.
                var sourceWords = sourceWord.Split();


                foreach (var item in _adpater._mOriginalItems)
                {
                    if (_isOnlyVegFilterEnabled && item.IsNonVeg)
                        continue;

                    var names = item.Name.ToLower().Split();
                    var keyWords = item.SearchKeyWords.Select(x => x.ToLower()).ToList();

                    double relevanceWeight = 0;
                    // Index of the name word matched last. A later match at a higher index scores
                    // fully, a match at a lower index scores a quarter of that, and the same index
                    // is never scored twice in a row.
                    int previousNameWordPosition = -1;
                    // Counts the non-blank query words already processed for this item. It sets
                    // the threshold checked after each word's name scan.
                    int numberOfKeyMatch = 0;

                    foreach (var word in sourceWords)
                    {

                        if (string.IsNullOrWhiteSpace(word))
                            continue;

                        // An exact match ends the scan for this query word, but a prefix match
                        // does not. One query word can therefore earn prefix points from several
                        // name words: "ch" against "Chilli Chicken" scores 1 at index 0 and 1 more
                        // at index 1, for 2.
                        for (int i = 0; i < names.Length; i++)
                        {
                            var name = _regEx.Replace(names[i], _replacement);
                            // The exact comparison is tested first, so a whole word is not also
                            // counted as a prefix. The break leaves the name loop once it scores.
                            if (string.Compare(word, name, true) == 0 && i != previousNameWordPosition)
                            {
                                //keyword is adjecent to last match keyword
                                if (i > previousNameWordPosition)
                                {
                                    relevanceWeight += CompleteWordMatchPoint;
                                }
                                else
                                {
                                    relevanceWeight += 0.5;
                                }
                                previousNameWordPosition = i;

                                break;
                            }

                            if (name.StartsWith(word) && i != previousNameWordPosition)
                            {
                                //if adjucent to previous match give a good point
                                if (i > previousNameWordPosition)
                                {
                                    relevanceWeight += 1;
                                }
                                else
                                {
                                    relevanceWeight += 0.25;
                                }
                                previousNameWordPosition = i;
                            }
                        }

                        // when first keyword match found and second keyword match is not good enough
                        if (numberOfKeyMatch > 0 && relevanceWeight <= CompleteWordMatchPoint * numberOfKeyMatch)
                        {
                            // From the second query word on, the running total after name matching
                            // must exceed 2 points per earlier word, or the item is dropped. For
                            // "chicken tikka", "Chicken Tikka Masala" reaches 2 and then 4, which
                            // clears 2, while "Chicken Biryani" stays at 2 and is reset to 0. This
                            // check runs before the current word's keyword scoring, so only
                            // keyword points from earlier words help.
                            relevanceWeight = 0;
                            break;
                        }


                        // Each search keyword adds 2 for an exact match or 0.75 for a prefix
                        // match. Every matching keyword counts, so keyword points for one query
                        // word add up.
                        foreach (var keyWord in keyWords)
                        {
                            if (string.Compare(word, keyWord, true) == 0)
                            {
                                relevanceWeight += CompleteWordMatchPoint;
                            }
                            else if (keyWord.StartsWith(word))
                            {
                                relevanceWeight += 0.75;
                            }
                        }
                        numberOfKeyMatch++;
                    }

                    // Only items with a positive score are kept. An item dropped by the threshold
                    // check has 0 here.
                    if (relevanceWeight > 0)
                    {
                        filteredResults.Add(new SearchResult
                        {
                            Item = item,
                            Relevance = relevanceWeight
                        });
                    }
                }

                // The result size defaults to 5. When more than 5 items score at least 2, it grows
                // to include all of them.
                int _consideredCount = 5;
                // Keeps items scoring above 1, which excludes a lone in-order prefix hit worth
                // exactly 1. The query is deferred and re-evaluated at each use.
                var complteMatch = filteredResults.Where(x => x.Relevance > 1);

                if (complteMatch.Where(x => x.Relevance >= CompleteWordMatchPoint).Count() > _consideredCount)
                {
                    _consideredCount = complteMatch.Where(x => x.Relevance >= CompleteWordMatchPoint).Count();
                }

                // Ties on relevance are broken by NumberOfTimeSold, highest first.
                var sortedDetailsFound = ((from x in complteMatch orderby x.Relevance descending, x.Item.NumberOfTimeSold descending select x).Take(_consideredCount)).ToList();
                bool isLongSearchHandled = false;

                //if they type a long term to confuse us
                if (sourceWord.Length > 4)
                {
                    // This applies to a query longer than 4 characters, spaces included, when no
                    // item scores above 1 or there are more such items than the result size. In
                    // that case the full, uncapped scored list replaces the trimmed one. If the
                    // query has several space-separated words and any of them is shorter than 2
                    // characters, the trimmed list is kept instead. Either way, the fallback below
                    // is skipped.
                    if (complteMatch.Count() == 0 || complteMatch.Count() > _consideredCount)
                    {
                        var words = sourceWord.Split(' ', StringSplitOptions.None);
                        bool canContinue = true;
                        if (words.Count() > 1)
                        {
                            foreach (var word in words)
                            {
                                if (word.Trim().Length < 2)
                                {
                                    canContinue = false;
                                }
                            }
                        }

                        if (canContinue)
                            sortedDetailsFound = ((from x in filteredResults orderby x.Relevance descending, x.Item.NumberOfTimeSold descending select x)).ToList();

                        isLongSearchHandled = true;
                    }
                }

                // Short queries, and long ones not handled above, fall back when 2 or fewer strong
                // matches were found. They then use all positive scores, still capped at the
                // result size, so weaker prefix and keyword hits fill the list.
                if (!isLongSearchHandled && sortedDetailsFound.Count <= 2)
                {
                    sortedDetailsFound = ((from x in filteredResults orderby x.Relevance descending, x.Item.NumberOfTimeSold descending select x).Take(_consideredCount)).ToList();
                }

                // Each chosen item travels as its JSON string wrapped in a Java string, since
                // FilterResults carries Java objects.
                Java.Lang.Object[] obj_names = new Java.Lang.Object[sortedDetailsFound.Count()];

                for (int i = 0; i < sortedDetailsFound.Count(); i++)
                {
                    obj_names[i] = new Java.Lang.String(JsonConvert.SerializeObject(sortedDetailsFound[i].Item));
                }

                filterResults.Values = obj_names;
                filterResults.Count = sortedDetailsFound.Count;

                return filterResults;
            }

            /// <summary>
            /// Acts only when there is at least one result. It clears the base adapter's names and
            /// rebuilds them alongside _allItems in the same order, so positions stay aligned. It
            /// then records the query for highlighting.
            /// </summary>
            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                if (results != null && results.Count > 0)
                {
                    _adpater.Clear();
                    _adpater._allItems = new List<string>();

                    foreach (Java.Lang.Object obj in (Java.Lang.Object[])results.Values)
                    {
                        var javaString = (Java.Lang.String)obj;

                        var item = JsonConvert.DeserializeObject<MenuItem>(javaString.ToString());
                        _adpater.Add(item.Name);
                        _adpater._allItems.Add(javaString.ToString());
                    }

                    _adpater.SearchQuery = constraint.ToString();
                    _adpater.NotifyDataSetChanged();
                }
            }
        }

        private class SearchResult
        {
            public MenuItem Item { get; set; }
            public double Relevance { get; set; }
        }

        public string SearchQuery { get; set; }

        /// <summary>
        /// Reuses a recycled row and the holder kept in its Tag. A newly inflated row gets a fresh
        /// holder, and Tag is assigned below on both paths.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            MenuItemAutoCompleteViewHolder holder;

            if (view == null)
            {
                view = _context.LayoutInflater.Inflate(Resource.Layout.menu_auto_complete_item, parent, false);

                holder = new MenuItemAutoCompleteViewHolder
                {
                    Name = view.FindViewById<TextView>(Resource.Id.Name),
                    Category = view.FindViewById<TextView>(Resource.Id.Category),
                    Price = view.FindViewById<TextView>(Resource.Id.Price),
                    ServingSize = view.FindViewById<TextView>(Resource.Id.ServingSize),
                    Hr = view.FindViewById<View>(Resource.Id.Hr)
                };
            }
            else
            {
                holder = (MenuItemAutoCompleteViewHolder)view.Tag;
            }

            var item = JsonConvert.DeserializeObject<MenuItem>(_allItems[position]);

            view.Tag = holder;
            holder.Price.Text = UtilityMethods.GetFormattedAmount(item.Price);
            // A positive serving size shows text such as "Serve Size: 2 persons" or "Serve Size: 1
            // person". Zero or less hides the field.
            if (item.ServingSize > 0)
            {
                holder.ServingSize.Visibility = ViewStates.Visible;
                holder.ServingSize.Text = $"Serve Size: {item.ServingSize} {((item.ServingSize > 1) ? "persons" : "person")}";
            }
            else
            {
                holder.ServingSize.Visibility = ViewStates.Gone;
            }

            holder.Category.TextFormatted = AndroidBasedMethods.FromHtml("In " + UtilityMethods.GetStandOutTextHtml(item.Category.Name));

            // Each name word is checked against the query words in order, and the first query word
            // that is a case-insensitive prefix wins. For query "chi" and name "Chilli Chicken",
            // both words get their first three letters wrapped in the colour tag. The words are
            // rejoined with single spaces and the result is trimmed.
            if (!string.IsNullOrWhiteSpace(SearchQuery))
            {
                var words = item.Name.Split();

                var sb = new System.Text.StringBuilder();
                foreach (var word in words)
                {
                    bool isMactched = false;
                    foreach (var queryWord in SearchQuery.Split())
                    {
                        if (word.StartsWith(queryWord, StringComparison.OrdinalIgnoreCase))
                        {
                            isMactched = true;
                            int queryLength = queryWord.Length;
                            // When the word is no longer than the query word, it equals it apart
                            // from case, so the whole word is coloured.
                            if (word.Length > queryLength)
                            {
                                sb.Append("<font color=\"#107999\">" + word.Substring(0, queryLength) + "</font>" + word.Substring(queryLength));
                                break;
                            }
                            else
                            {
                                sb.Append("<font color=\"#107999\">" + word + "</font>");
                                break;
                            }
                        }
                    }

                    if (!isMactched)
                    {
                        sb.Append(word);
                    }

                    //append space
                    sb.Append(" ");
                }

                holder.Name.TextFormatted = AndroidBasedMethods.FromHtml(sb.ToString().Trim());
            }
            else
            {
                holder.Name.TextFormatted = AndroidBasedMethods.FromHtml(item.Name);

            }
            // The divider is hidden on every row.
            holder.Hr.Visibility = ViewStates.Gone;
            return view;
        }
    }
}
