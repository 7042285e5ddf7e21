// Stands in for Android.Views.LayoutInflater: builds a view tree from Resources/layout/NAME.xml. A tag names a view
// class by its last dotted segment, looked up among the View classes of the stand-in and of the app (a full name of
// the app's own class wins); an unknown tag becomes a plain ViewGroup. It applies id, text, hint, visibility,
// enabled, checked, inputType, rating and <include layout=...>. A <fragment android:name=...> tag becomes a plain
// ViewGroup with its id, and the named fragment is put under that id in the activity's FragmentManager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        private static Dictionary<string, Type> _types;
        private readonly Context _context;

        internal LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            // Any platform layout (package byte 0x01) becomes a bare TextView with id Text1 in
            // this stub, while Android inflates that platform layout itself.
            var view = resource >> 24 == 0x01 ? new TextView(_context) { Id = Android.Resource.Id.Text1 } : Create(ResourceTable.Xml("layout", resource));
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private View Create(XElement e)
        {
            var a = new Attributes(e);
            if (e.Name.LocalName == "include")
            {
                var included = Create(ResourceTable.Xml("layout", ResourceTable.Id("Layout", e.Attribute("layout").Value.Substring(8))));
                Apply(included, a);
                return included;
            }
            if (e.Name.LocalName == "fragment")
            {
                var holder = new ViewGroup(_context);
                Apply(holder, a);
                var name = a.Get("name").Substring(a.Get("name").LastIndexOf('.') + 1);
                ((Android.App.Activity)_context).FragmentManager.Fragments[holder.Id] = (Java.Lang.Object)Activator.CreateInstance(typeof(View).Assembly.GetTypes().First(t => t.Name == name));
                return holder;
            }
            var type = ViewType(e.Name.LocalName);
            var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            var view = (View)(withAttrs != null ? withAttrs.Invoke(new object[] { _context, a }) : Activator.CreateInstance(type, _context));
            Apply(view, a);
            foreach (var child in view is ViewGroup ? e.Elements() : Enumerable.Empty<XElement>())
            {
                ((ViewGroup)view).AddView(Create(child));
            }
            return view;
        }

        private static void Apply(View view, Attributes a)
        {
            var id = a.Get("id");
            if (id != null)
            {
                view.Id = ResourceTable.Id("Id", id.Substring(id.IndexOf('/') + 1));
            }
            var visibility = a.Get("visibility");
            if (visibility != null)
            {
                view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            }
            view.Enabled = a.Get("enabled") != "false";
            if (view is TextView text)
            {
                text.Text = ResourceTable.Text(a.Get("text"));
                text.Hint = ResourceTable.Text(a.Get("hint"));
                // Only an inputType naming a password maps to a flag here; Android applies every
                // inputType value, which this stub ignores.
                if (a.Get("inputType")?.Contains("Password") == true)
                {
                    text.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
                }
            }
            if (view is CompoundButton button)
            {
                button.Checked = a.Get("checked") == "true";
            }
            if (view is RatingBar bar && a.Get("rating") != null)
            {
                bar.Rating = float.Parse(a.Get("rating"), System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private static Type ViewType(string tag)
        {
            if (_types == null)
            {
                _types = new Dictionary<string, Type>();
                foreach (var type in typeof(View).Assembly.GetTypes().Concat(ResourceTable.App.GetTypes()))
                {
                    if (typeof(View).IsAssignableFrom(type) && !type.IsAbstract && type.IsVisible)
                    {
                        _types[type.FullName] = type;
                        _types.TryAdd(type.Name, type);
                    }
                }
            }
            // An unknown tag gives a plain ViewGroup in this stub, unlike Android, which throws an
            // InflateException.
            return _types.TryGetValue(tag, out var t) || _types.TryGetValue(tag.Substring(tag.LastIndexOf('.') + 1), out t) ? t : typeof(ViewGroup);
        }

        // The attributes of one layout element, as a view's (Context, IAttributeSet) constructor receives them.
        private sealed class Attributes : Java.Lang.Object, IAttributeSet
        {
            private readonly XElement _element;

            public Attributes(XElement element)
            {
                _element = element;
            }

            public string Get(string name)
            {
                return (string)_element.Attribute(ResourceTable.AndroidNs + name);
            }

            public string GetAttributeValue(string namespaceUri, string name)
            {
                return (string)_element.Attribute(XNamespace.Get(namespaceUri) + name);
            }
        }
    }
}
