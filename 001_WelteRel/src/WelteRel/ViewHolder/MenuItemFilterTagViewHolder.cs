/*
 * Caches the name and icon of one filter tag row, and reports taps anywhere on the row to a
 * callback supplied by the adapter.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Square.Picasso;

namespace WelteRel.ViewHolder
{
    public class MenuItemFilterTagViewHolder : RecyclerView.ViewHolder
    {

        public TextView Name { get; private set; }
        public ImageView Icon { get; private set; }

        public MenuItemFilterTagViewHolder(View view, Action<int> listener) : base(view)
        {
            Name = view.FindViewById<TextView>(Resource.Id.name);
            Icon = view.FindViewById<ImageView>(Resource.Id.imgbtn);
            // AdapterPosition is read at click time, not in the constructor, so a reused holder
            // reports its current position. The value is -1 (NO_POSITION) if the item has been
            // removed.
            view.Click += (sender, e) => listener(AdapterPosition);
        }
    }
}
