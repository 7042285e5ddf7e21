// Stands in for Android's SharedPreferencesImpl: one XML file per name in the device's data folder
// (shared_prefs/NAME.xml, Android's own format), read on each open and written on Apply/Commit.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    internal sealed class SharedPreferencesFile : Java.Lang.Object, ISharedPreferences
    {
        private readonly string _path;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public SharedPreferencesFile(string name)
        {
            _path = Path.Combine(Android.App.AppHost.DataDir, "shared_prefs", name + ".xml");
            if (File.Exists(_path))
            {
                foreach (var e in XDocument.Load(_path).Root.Elements())
                {
                    // Reads only string, int and boolean entries, and any other element is taken
                    // as a boolean, whereas Android's file also holds long, float and set entries.
                    _values[(string)e.Attribute("name")] = e.Name.LocalName == "string" ? e.Value
                        : e.Name.LocalName == "int" ? (object)(int)e.Attribute("value") : (bool)e.Attribute("value");
                }
            }
        }

        public string GetString(string key, string defValue) => Get(key, defValue);

        public int GetInt(string key, int defValue) => Get(key, defValue);

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private T Get<T>(string key, T defValue)
        {
            // A stored value of another type gives defValue here, where Android throws
            // ClassCastException.
            return _values.TryGetValue(key, out var value) && value is T t ? t : defValue;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            new XElement("map", _values.Select(p => p.Value is string s
                ? new XElement("string", new XAttribute("name", p.Key), s)
                : new XElement(p.Value is int ? "int" : "boolean", new XAttribute("name", p.Key), new XAttribute("value", p.Value.ToString().ToLowerInvariant())))).Save(_path);
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferencesFile _file;
            private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            private bool _clear;

            public Editor(SharedPreferencesFile file)
            {
                _file = file;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            /// <summary>
            /// Writes the file before returning, whereas Android's Apply updates memory at once and
            /// writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();

            public bool Commit()
            {
                // Another editor may have written since this file was read: start from what is on disk.
                var current = new SharedPreferencesFile(Path.GetFileNameWithoutExtension(_file._path));
                if (_clear)
                {
                    current._values.Clear();
                }
                foreach (var change in _changes)
                {
                    if (change.Value == null)
                    {
                        current._values.Remove(change.Key);
                    }
                    else
                    {
                        current._values[change.Key] = change.Value;
                    }
                }
                current.Save();
                _file._values.Clear();
                foreach (var p in current._values)
                {
                    _file._values[p.Key] = p.Value;
                }
                return true;
            }

            private ISharedPreferencesEditor Put(string key, object value)
            {
                _changes[key] = value;
                return this;
            }
        }
    }
}
