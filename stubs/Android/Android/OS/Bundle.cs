// Stands in for Android.OS.Bundle: a map of named values handed to activities (Intent extras) and fragments.
using System.Collections.Generic;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void PutString(string key, string value) => Values[key] = value;

        public void PutInt(string key, int value) => Values[key] = value;

        public void PutBoolean(string key, bool value) => Values[key] = value;

        public void PutDouble(string key, double value) => Values[key] = value;

        public string GetString(string key) => Get<string>(key, null);

        public int GetInt(string key) => Get(key, 0);

        public bool GetBoolean(string key) => Get(key, false);

        public double GetDouble(string key) => Get(key, 0d);

        internal T Get<T>(string key, T fallback)
        {
            return Values.TryGetValue(key, out var value) && value is T t ? t : fallback;
        }

        /// <summary>
        /// Gives only the key=value pairs joined by commas, unlike Android's Bundle, which wraps
        /// its map as Bundle[{...}].
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string>();
            foreach (var pair in Values)
            {
                parts.Add(pair.Key + "=" + pair.Value);
            }
            return string.Join(", ", parts);
        }
    }
}
