// Stands in for Android.Content.ISharedPreferences and ISharedPreferencesEditor: named values kept by the app.
namespace Android.Content
{
    /// <summary>
    /// Lacks Android's GetLong, GetFloat, Contains and change listeners.
    /// </summary>
    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);

        int GetInt(string key, int defValue);

        bool GetBoolean(string key, bool defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor Remove(string key);

        ISharedPreferencesEditor Clear();

        void Apply();

        bool Commit();
    }
}
