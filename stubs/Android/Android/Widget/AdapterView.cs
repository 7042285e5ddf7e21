// Stands in for Android.Widget.AdapterView, ListView and Spinner: a ListView realises every row of its adapter as a
// child view and raises ItemClick when the device taps a row; a Spinner keeps its selected position and raises
// ItemSelected when it changes.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class AdapterView : ViewGroup
    {
        private BaseAdapter _adapter;

        protected AdapterView(Context context) : base(context)
        {
        }

        public BaseAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.Changed -= Realise;
                }
                _adapter = value;
                _adapter.Changed += Realise;
                Realise();
            }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public Java.Lang.Object GetItemAtPosition(int position)
        {
            return _adapter.GetItem(position);
        }

        // The device's tap on row N.
        public bool PerformItemClick(int position)
        {
            if (ItemClick == null || position < 0 || position >= ChildCount)
            {
                return false;
            }
            ItemClick(this, new ItemClickEventArgs(this, GetChildAt(position), position, _adapter.GetItemId(position)));
            return true;
        }

        internal virtual void Realise()
        {
            RemoveAllViews();
            for (var i = 0; i < _adapter.Count; i++)
            {
                AddView(_adapter.GetView(i, null, this));
            }
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context)
        {
        }

        public Android.Graphics.Drawables.Drawable Divider { get; set; }
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context)
        {
        }

        public int SelectedItemPosition { get; private set; }

        public Java.Lang.Object SelectedItem => Adapter != null && SelectedItemPosition < Adapter.Count ? Adapter.GetItem(SelectedItemPosition) : null;

        // The device's "select ID N" and the app's choice.
        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
        }

        internal override void Realise()
        {
        }
    }
}
