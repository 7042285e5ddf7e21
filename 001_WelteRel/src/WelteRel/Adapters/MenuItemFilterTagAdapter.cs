/*
 * Binds a list of filter tags to RecyclerView rows, each showing a label followed by a count, with
 * an optional icon and a selected look. Row taps reach the ViewHolder, which calls OnClick, and
 * are raised again as the ItemClick event with the row position. The host can then call
 * UpdateSelectedPositon with that position to mark the row as selected. A selected row is drawn
 * bold in the accent colour and every other row in white at normal weight. compactView chooses
 * between two row layouts.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using WelteRel.ViewHolder;
using IxvoMex.Model.Interfaces;

namespace WelteRel.Adapters
{
    public class MenuItemFilterTagAdapter : RecyclerView.Adapter
    {
        private readonly IAppAnalytics _appAnalytics;

        public event EventHandler<int> ItemClick;

        /// <summary>
        /// Tuple fields: Item1 is the label text, Item2 the count shown after it, Item3 a drawable
        /// resource id (0 or less hides the icon) and Item4 the selected flag.
        /// UpdateSelectedPositon replaces the whole list.
        /// </summary>
        private List<(string, int, int, bool)> _tagList;
        private readonly Context _context;
        private readonly bool _compactView;

        public MenuItemFilterTagAdapter(Context context, IAppAnalytics appAnalytics, List<(string, int, int, bool)> tagList, bool compactView = false)
        {
            _tagList = tagList;

            _context = context;
            _appAnalytics = appAnalytics;
            _compactView = compactView;
        }

        /// <summary>
        /// Rebuilds the list so that only the tuple at position is flagged true, and logs an
        /// analytics event with that tag. For example, position 2 in four tags gives false, false,
        /// true, false. A position outside the list clears every flag and logs nothing. The method
        /// only swaps the data and does not redraw anything.
        /// </summary>
        public void UpdateSelectedPositon(int position)
        {
            var tagList = new List<(string, int, int, bool)>();

            for (var i = 0; i < _tagList.Count; i++)
            {
                if (i == position)
                {
                    _appAnalytics.TrackEvent("MenuItemFilterTagClicked", new Dictionary<string, string> { { "tag", _tagList[i].Item1 } });
                    tagList.Add((_tagList[i].Item1, _tagList[i].Item2, _tagList[i].Item3, true));
                }
                else
                    tagList.Add((_tagList[i].Item1, _tagList[i].Item2, _tagList[i].Item3, false));

            }

            _tagList = tagList;
            tagList = null;
        }

        public override int ItemCount
        {
            get { return _tagList.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MenuItemFilterTagViewHolder filterTagViewHolder = holder as MenuItemFilterTagViewHolder;
            var item = _tagList[position];
            var tag = item.Item1;
            var count = item.Item2;
            var resId = item.Item3;
            var isSelected = item.Item4;

            filterTagViewHolder.Name.Text = $"{tag} {count}";

            if (isSelected)
            {
                filterTagViewHolder.Name.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(_context, Resource.Color.colorAccent));
                filterTagViewHolder.Name.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
            }
            else
            {
                filterTagViewHolder.Name.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(_context, Resource.Color.colorWhite));
                filterTagViewHolder.Name.SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
            }

            // Hidden first because a recycled row may still show the previous tag's icon.
            filterTagViewHolder.Icon.Visibility = ViewStates.Gone;

            if (resId > 0)
            {
                filterTagViewHolder.Icon.Visibility = ViewStates.Visible;
                filterTagViewHolder.Icon.SetBackgroundResource(resId);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // compactView is fixed at construction, so every row uses the same layout.
            View itemView = LayoutInflater.From(parent.Context).Inflate(_compactView ? Resource.Layout.MenuItemFilterTagItemCompactView : Resource.Layout.MenuItemFilterTagItemView, parent, false);
            MenuItemFilterTagViewHolder viewHolder = new MenuItemFilterTagViewHolder(itemView, OnClick);
            return viewHolder;
        }

        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }
    }
}
