// Stands in for the platform's compiled resource table: maps the ids of the app's generated Resource class (and of
// Android.Resource) back to names, and reads the XML that stubs/Android/Android.targets copies beside the app.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    public static class ResourceTable
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        private static readonly Dictionary<int, (string Kind, string Name)> _ids = new Dictionary<int, (string, string)>();
        private static readonly Dictionary<string, int> _byName = new Dictionary<string, int>();
        private static readonly Dictionary<string, XElement> _values = new Dictionary<string, XElement>();

        public static Assembly App { get; private set; }

        public static string Root { get; private set; }

        public static XElement Manifest { get; private set; }

        public static string PackageName => (string)Manifest?.Attribute("package");

        // Reads the Resource class and the Resources folder of the app assembly.
        public static void Load(Assembly app)
        {
            App = app;
            _ids.Clear();
            _byName.Clear();
            _values.Clear();
            var resource = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedTypes().Length > 0);
            foreach (var type in new[] { resource, typeof(Android.Resource) })
            {
                foreach (var kind in type.GetNestedTypes())
                {
                    foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Where(f => f.IsLiteral))
                    {
                        var name = type == resource ? field.Name : char.ToLowerInvariant(field.Name[0]) + field.Name.Substring(1);
                        _ids[(int)field.GetRawConstantValue()] = (kind.Name, name);
                        _byName.TryAdd(kind.Name + "/" + name, (int)field.GetRawConstantValue());
                    }
                }
            }
            var dir = Path.GetDirectoryName(app.Location);
            Root = Path.Combine(dir, "Resources");
            Manifest = XElement.Load(Path.Combine(dir, "AndroidManifest.xml"));
            var values = Path.Combine(Root, "values");
            foreach (var file in Directory.Exists(values) ? Directory.GetFiles(values, "*.xml") : new string[0])
            {
                foreach (var e in XElement.Load(file).Elements().Where(e => e.Attribute("name") != null))
                {
                    _values[e.Name.LocalName.Replace("-array", "") + "/" + (string)e.Attribute("name")] = e;
                }
            }
        }

        // The name of an id, layout, string, ... ("signin", "text1"), or null.
        public static string Name(int id)
        {
            return _ids.TryGetValue(id, out var entry) ? entry.Name : null;
        }

        // The id of a name of a kind ("Id", "Layout", ...).
        public static int Id(string kind, string name)
        {
            return _byName.TryGetValue(kind + "/" + name, out var id) ? id : throw new Resources.NotFoundException(kind + "/" + name);
        }

        // The XML of a layout or menu resource.
        internal static XElement Xml(string folder, int id)
        {
            return XElement.Load(Path.Combine(Root, folder, Name(id) + ".xml"));
        }

        // A value element of values/*.xml, by "string/name", "color/name", "string/array" (string-array).
        internal static XElement Value(string kind, int id)
        {
            return Value(kind + "/" + Name(id));
        }

        internal static XElement Value(string key)
        {
            return _values.TryGetValue(key, out var e) ? e : throw new Resources.NotFoundException(key);
        }

        // An attribute as written, with "@string/name" resolved.
        internal static string Text(string attribute)
        {
            // Only "@string/" references are resolved; "@android:string/..." passes through as
            // written, unlike Android.
            return attribute != null && attribute.StartsWith("@string/") ? Value(attribute.Substring(1)).Value : attribute;
        }
    }
}
