/*
 * Feeds a list view with navigation drawer rows, each showing the display text and icon of one
 * NavigationDrawerItem. Rows are matched to items by position, which also serves as the row id.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.Widget;
using Java.Lang;
using IxvoMex.Model;

namespace WelteRel
{
    public class NavigationDrawerAdapter : BaseAdapter
    {
        readonly List<NavigationDrawerItem> _items;
        readonly Activity _context;
        public NavigationDrawerAdapter(List<NavigationDrawerItem> navigationList, Activity context)
        {
            _items = navigationList;
            _context = context;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // No item object is returned for any position; callers reach item data only through
            // the rows built in GetView.
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A fresh row is inflated on every call and convertView is never reused.
            View view = _context.LayoutInflater.Inflate(Resource.Layout.navigation_drawer_item, parent, false);
            var image = view.FindViewById<ImageView>(Resource.Id.imgMenuIcon);
            var text = view.FindViewById<TextView>(Resource.Id.tvMenuText);
            text.Text = _items[position].displayText;
            image.SetImageResource(_items[position].iconId);
            return view;
        }

        public override int Count { 
            get 
            {
                // A null list counts as zero rows, so GetView is never asked to index into it.
                if (_items != null)
                {
                    return _items.Count;
                }
                return 0;
            } 
        }
    }
}
