// Stands in for Android.Widget.Toast: a shown toast is printed once by the device.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(string text)
        {
            _text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset)
        {
        }

        public void Show()
        {
            Android.App.AppHost.Print("toast: " + _text);
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }
}
