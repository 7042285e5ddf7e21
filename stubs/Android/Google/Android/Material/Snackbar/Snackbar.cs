// Stands in for Google.Android.Material.Snackbar.Snackbar: a shown snackbar is printed once by the device, with its
// action's label.
using System;
using Android.Views;

namespace Google.Android.Material.Snackbar
{
    /// <summary>
    /// Show prints the text and action label; view, duration and the action's listener are ignored.
    /// </summary>
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthLong = 0;

        private readonly string _text;
        private string _action;

        private Snackbar(string text)
        {
            _text = text;
        }

        public static Snackbar Make(View view, string text, int duration)
        {
            return new Snackbar(text);
        }

        public Snackbar SetAction(string text, Action<View> listener)
        {
            _action = text;
            return this;
        }

        public Snackbar SetDuration(int duration)
        {
            return this;
        }

        public void Show()
        {
            global::Android.App.AppHost.Print("snackbar: " + _text + (_action == null ? "" : " [" + _action + "]"));
        }
    }
}
