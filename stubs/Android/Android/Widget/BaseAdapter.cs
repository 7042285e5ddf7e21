// Stands in for Android.Widget.BaseAdapter and ArrayAdapter<T>: the rows of a list; NotifyDataSetChanged makes the
// lists that show the adapter realise its rows again.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal event Action Changed;

        public abstract int Count { get; }

        public virtual int ViewTypeCount => 1;

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual int GetItemViewType(int position)
        {
            return 0;
        }

        public void NotifyDataSetChanged()
        {
            Changed?.Invoke();
        }
    }

    public class ArrayAdapter<T> : BaseAdapter
    {
        private readonly Context _context;
        private readonly int _resource;
        private readonly List<T> _objects;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            _context = context;
            _resource = textViewResourceId;
            _objects = new List<T>(objects);
        }

        public override int Count => _objects.Count;

        /// <summary>
        /// This stub's ArrayAdapter has no filter, unlike Android's, which filters its items by
        /// prefix.
        /// </summary>
        public virtual Filter Filter => null;

        /// <summary>
        /// Add and Clear here do not tell the lists. Android's ArrayAdapter calls
        /// NotifyDataSetChanged after them by default.
        /// </summary>
        public void Add(T item)
        {
            _objects.Add(item);
        }

        public void Clear()
        {
            _objects.Clear();
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return Java.Lang.Object.Box(_objects[position]);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = LayoutInflater.From(_context).Inflate(_resource, parent, false);
            ((view as TextView) ?? view.FindViewById<TextView>(Android.Resource.Id.Text1)).Text = _objects[position]?.ToString();
            return view;
        }
    }
}
