/*
 * Holds one category row's text view and turns a tap on the row into a call with its adapter
 * position.
 */
using System;
using WelteRel;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Android.Views;
using static AndroidX.RecyclerView.Widget.RecyclerView;

namespace IxvoMex.ViewHolder
{
    internal class MenuCategoryViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public TextView Name { get; private set; }

        public MenuCategoryViewHolder(View v, Action<int> listener) : base(v)
        {
            Name = v.FindViewById<TextView>(Resource.Id.Text);

            // The position is read when the tap happens, not when the holder is built, so a reused
            // holder reports its current row.
            v.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }
}
