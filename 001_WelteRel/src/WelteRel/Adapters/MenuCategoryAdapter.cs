/*
 * Shows each category's name in a row and reports row taps as an ItemClick event that carries the
 * tapped position. OnCreateViewHolder hands this adapter's OnClick to each new
 * MenuCategoryViewHolder, and OnClick raises ItemClick with the position it is given.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using WelteRel.Utility;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using IxvoMex.Service;
using IxvoMex.ViewHolder;

namespace WelteRel.Adapters
{
    public class MenuCategoryAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        private readonly Activity _activity;
        /// <summary>
        /// The list is stored as given, so ItemCount and binding always read the caller's current
        /// list.
        /// </summary>
        private readonly List<Category> _categoryList;

        public MenuCategoryAdapter(Activity activity, List<Category> categoryList)
        {
            _activity = activity;
            _categoryList = categoryList;
        }

        public override int ItemCount => _categoryList.Count;

        public event EventHandler<int> ItemClick;
        private void OnClick(int position)
        {
            // With no subscribers the null-conditional call does nothing, so taps are dropped
            // silently.
            ItemClick?.Invoke(this, position);
        }

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            // A holder of any other type is left unbound instead of failing on the cast.
            var itemHolder = holder as MenuCategoryViewHolder;
            if (itemHolder != null)
            {
                var detail = _categoryList[position];
                itemHolder.Name.Text = detail.Name;
            }
        }

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new MenuCategoryViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.menu_category_tab_item, parent, false), OnClick);
        }
    }
}
