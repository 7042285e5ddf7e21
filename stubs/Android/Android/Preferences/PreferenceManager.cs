// Stands in for Android.Preferences.PreferenceManager, the platform's older name for AndroidX's.
namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context)
        {
            return AndroidX.Preference.PreferenceManager.GetDefaultSharedPreferences(context);
        }
    }
}
