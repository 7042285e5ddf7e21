// Stands in for Android.Views.InputMethods.InputMethodManager: the soft keyboard, which the device does not show; and
// ImeAction, the action key the device's `enter` presses.
namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Always false, whereas Android returns true on success.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            return false;
        }

        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            return false;
        }
    }

    public enum ShowFlags
    {
        Forced = 2,
    }

    public enum ImeAction
    {
        Search = 3,
    }

    public enum HideSoftInputFlags
    {
        None = 0,
    }
}
