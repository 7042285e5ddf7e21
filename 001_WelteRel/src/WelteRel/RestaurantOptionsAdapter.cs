/*
 * Supplies one list row per RestaurantActionOption. Every GetView call inflates a new row instead
 * of reusing convertView and gives it the same logo drawable. It shows the title, description and
 * footer only when each one is non-empty.
 */
using Android.App;
using Android.Graphics;
using Android.Gms.Common.Images;
using Android.OS;
using Android.Views;
using Android.Widget;
using IxvoMex.Model;
using System;
using System.Collections.Generic;
using Text = Android.Text;

namespace WelteRel
{
    public class RestaurantOptionsAdapter : BaseAdapter
    {
        private readonly List<RestaurantActionOption> _options;
        private readonly Activity _context;
        public RestaurantOptionsAdapter(Activity activity, List<RestaurantActionOption> options)
        {
            _context = activity;
            _options = options;
        }

        /// <summary>
        /// Returns the option's title converted to a Java object, not the option itself.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return _options[position].Title;
        }

        /// <summary>
        /// Every position reports id 0, so ids do not tell rows apart.
        /// </summary>
        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = _context.LayoutInflater.Inflate(Resource.Layout.restaurant_option_item, parent, false);

            TextView txtOptionTitle = row.FindViewById<TextView>(Resource.Id.Title);
            TextView txtOptionDescription = row.FindViewById<TextView>(Resource.Id.Description);
            TextView txtFooter = row.FindViewById<TextView>(Resource.Id.Footer);
            var imageViewLogo = row.FindViewById<ImageView>(Resource.Id.Restaurant_Logo);
            imageViewLogo.SetImageResource(Resource.Drawable.ic_deal_plus);
            var option = _options[position];

            // Each text field is set to Gone when its value is null or empty, so a missing field
            // takes no space in the row. Otherwise it is made visible and filled.
            if (string.IsNullOrEmpty(option.Title))
            {
                txtOptionTitle.Visibility = ViewStates.Gone;
            }
            else
            {
                txtOptionTitle.Visibility = ViewStates.Visible;
                txtOptionTitle.Text = option.Title;
            }

            if (string.IsNullOrEmpty(option.Description))
            {
                txtOptionDescription.Visibility = ViewStates.Gone;
            }
            else
            {
                txtOptionDescription.Visibility = ViewStates.Visible;
                txtOptionDescription.Text = option.Description;
            }

            if (string.IsNullOrEmpty(option.FooterNote))
            {
                txtFooter.Visibility = ViewStates.Gone;
            }
            else
            {
                txtFooter.Visibility = ViewStates.Visible;
                txtFooter.Text = option.FooterNote;
            }

            return row;
        }

        /// <summary>
        /// Count reads the list given to the constructor, which the adapter holds by reference.
        /// </summary>
        public override int Count => _options.Count;
    }
}
