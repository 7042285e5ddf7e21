// Stands in for Android.Widget.AutoCompleteTextView: typing filters its adapter (when EnoughToFilter) and shows the
// adapter's rows in a drop-down (none when nothing matched); the device's tap on row N puts that row's text in the
// field and raises ItemClick.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class AutoCompleteTextView : EditText, Filter.IFilterListener
    {
        private BaseAdapter _adapter;
        private bool _completing;

        public AutoCompleteTextView(Context context) : base(context)
        {
        }

        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public BaseAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.Changed -= ShowDropDown;
                }
                // A null adapter throws here in this stub, while Android's AutoCompleteTextView
                // accepts null as no adapter.
                _adapter = value;
                _adapter.Changed += ShowDropDown;
            }
        }

        // The drop-down's rows while it shows, else empty.
        public List<View> DropDownItems { get; } = new List<View>();

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

        public virtual bool EnoughToFilter()
        {
            return Text.Length >= 2;
        }

        protected virtual void PerformFiltering(Java.Lang.ICharSequence text, int keyCode)
        {
            (_adapter as IFilterable)?.Filter?.InvokeFilter(text, this);
        }

        protected void PerformFiltering(string text, int keyCode)
        {
            PerformFiltering(new Java.Lang.String(text), keyCode);
        }

        /// <summary>
        /// A nonzero count leaves the drop-down as it is in this stub: rows appear only when the
        /// adapter raises Changed. Android shows the drop-down itself when matches remain.
        /// </summary>
        public void OnFilterComplete(int count)
        {
            if (count == 0)
            {
                DismissDropDown();
            }
        }

        public void DismissDropDown()
        {
            DropDownItems.Clear();
        }

        // The device's tap on row N of the drop-down.
        public void PerformCompletion(int position)
        {
            _completing = true;
            Text = _adapter.GetItem(position)?.ToString();
            _completing = false;
            var view = DropDownItems[position];
            DismissDropDown();
            ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, view, position, _adapter.GetItemId(position)));
        }

        internal override void OnTextSet()
        {
            if (!_completing && _adapter != null && EnoughToFilter())
            {
                PerformFiltering(TextFormatted, 0);
            }
        }

        private void ShowDropDown()
        {
            DropDownItems.Clear();
            for (var i = 0; i < _adapter.Count; i++)
            {
                DropDownItems.Add(_adapter.GetView(i, null, null));
            }
        }
    }
}
