// Stands in for Android.Views.View: keeps what the app sets (id, visibility, enabled, tags, ...) and raises Click when
// the device taps it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        private Dictionary<int, Java.Lang.Object> _keyedTags;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public Context Context { get; }

        public int Id { get; set; } = -1;

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Clickable { get; set; } = true;

        public float Alpha { get; set; } = 1;

        public Java.Lang.Object Tag { get; set; }

        /// <summary>
        /// Always null here, while on Android it is set once the view is attached to a window.
        /// </summary>
        public Android.OS.IBinder WindowToken => null;

        public IViewParent Parent { get; internal set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public bool Focusable { get; set; } = true;

        public bool FocusableInTouchMode { get; set; } = true;

        public event EventHandler Click;

        /// <summary>
        /// Always gains focus and returns true, ignoring Focusable and visibility, which Android
        /// checks.
        /// </summary>
        public bool RequestFocus()
        {
            OnFocusChanged(true, FocusSearchDirection.Down, null);
            return true;
        }

        public void ClearFocus()
        {
            OnFocusChanged(false, FocusSearchDirection.Down, null);
        }

        protected virtual void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
        }

        public void SetTag(int key, Java.Lang.Object tag)
        {
            (_keyedTags ??= new Dictionary<int, Java.Lang.Object>())[key] = tag;
        }

        public Java.Lang.Object GetTag(int key)
        {
            return _keyedTags != null && _keyedTags.TryGetValue(key, out var tag) ? tag : null;
        }

        // What the view's background is: a colour or "@drawable/name".
        public string Background { get; private set; }

        public void SetBackgroundColor(Android.Graphics.Color color)
        {
            Background = "#" + color.Argb.ToString("x8");
        }

        public void SetBackgroundResource(int resid)
        {
            Background = "@drawable/" + Android.Content.Res.ResourceTable.Name(resid);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Find(id);
        }

        // The device's tap: what Android does when a finger lifts off an enabled view.
        public virtual bool PerformClick()
        {
            // Unlike Android's performClick, which calls the listener whatever Enabled and
            // Clickable are, this checks both.
            if (!Enabled || !Clickable || Click == null)
            {
                return false;
            }
            Click(this, EventArgs.Empty);
            return true;
        }

        internal virtual View Find(int id)
        {
            return Id == id ? this : null;
        }
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public enum FocusSearchDirection
    {
        Down = 130,
    }

    public interface IViewParent
    {
    }
}
