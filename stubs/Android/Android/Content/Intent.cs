// Stands in for Android.Content.Intent: the activity to start (component) or an action with data, plus extras and
// flags. Intents for another app (a URL, a call, a share) are recorded and printed by AppHost, not followed.
using System;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";

        private readonly Bundle _extras = new Bundle();

        public Intent(string action, Android.Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>
        /// The context is not used, and Component holds the activity's Type where Android's Intent
        /// holds a ComponentName.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Type Component { get; }

        public string Action { get; }

        public Android.Net.Uri Data { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, double value) => Put(name, value);

        public string GetStringExtra(string name) => _extras.Get<string>(name, null);

        public int GetIntExtra(string name, int defaultValue) => _extras.Get(name, defaultValue);

        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.Get(name, defaultValue);

        public double GetDoubleExtra(string name, double defaultValue) => _extras.Get(name, defaultValue);

        private Intent Put(string name, object value)
        {
            _extras.Values[name] = value;
            return this;
        }

        public override string ToString()
        {
            var extras = _extras.ToString();
            // Gives the component name or action, the data and the extras, unlike Android's
            // "Intent { act=... }" form.
            return (Component?.Name ?? Action) + (Data == null ? "" : " " + Data) + (extras.Length == 0 ? "" : " {" + extras + "}");
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
    }
}
