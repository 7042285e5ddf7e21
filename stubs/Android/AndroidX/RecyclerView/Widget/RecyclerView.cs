// Stands in for AndroidX.RecyclerView.Widget.RecyclerView with its Adapter, ViewHolder and LayoutManager: every item
// is realised (a holder created and bound, its view a child) when the adapter is set, and again on the UI thread's next
// pass (the next layout) after the app says its data changed; no recycling. A tap on an item is a click on its view.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private Adapter _adapter;

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// The layout manager is ignored here, and every item is realised once an adapter is set.
        /// Android lays out no items without a layout manager.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout)
        {
        }

        public void SetAdapter(Adapter adapter)
        {
            _adapter?.Lists.Remove(this);
            _adapter = adapter;
            // A null adapter throws here, while Android's RecyclerView accepts null and shows no
            // items.
            adapter.Lists.Add(this);
            Realise();
        }

        internal void Realise()
        {
            RemoveAllViews();
            _holders.Clear();
            for (var i = 0; i < _adapter.ItemCount; i++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(i));
                holder.AdapterPosition = i;
                _holders.Add(holder);
                AddView(holder.ItemView);
                _adapter.OnBindViewHolder(holder, i);
            }
        }

        internal void Rebind(int position)
        {
            if (position >= 0 && position < _holders.Count)
            {
                _adapter.OnBindViewHolder(_holders[position], position);
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Lists = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position)
            {
                return 0;
            }

            public void NotifyDataSetChanged()
            {
                Lists.ForEach(l => Android.OS.Looper.MainLooper.Post(l.Realise));
            }

            public void NotifyItemChanged(int position)
            {
                Lists.ForEach(l => Android.OS.Looper.MainLooper.Post(() => l.Rebind(position)));
            }

            /// <summary>
            /// A removal rebuilds every item in this stub. Android removes only that item's view
            /// and shifts the positions after it.
            /// </summary>
            public void NotifyItemRemoved(int position)
            {
                NotifyDataSetChanged();
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }

            public int AdapterPosition { get; internal set; } = -1;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
        }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context)
        {
        }
    }
}
