// Stands in for Android.Views.IMenu, IMenuItem and MenuInflater: an options or navigation menu built from
// Resources/menu/NAME.xml (items, also inside <group>; an item's app:actionLayout is inflated as its ActionView).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }

        string Title { get; }

        bool IsVisible { get; }

        View ActionView { get; }

        IMenuItem SetTitle(string title);

        IMenuItem SetVisible(bool visible);
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;

        internal MenuInflater(Context context)
        {
            _context = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            var items = ((Menu)menu).Items;
            XNamespace app = "http://schemas.android.com/apk/res-auto";
            foreach (var e in ResourceTable.Xml("menu", menuRes).Descendants("item"))
            {
                var id = (string)e.Attribute(ResourceTable.AndroidNs + "id");
                var layout = (string)e.Attribute(app + "actionLayout");
                items.Add(new Menu.Item
                {
                    ItemId = id == null ? 0 : ResourceTable.Id("Id", id.Substring(id.IndexOf('/') + 1)),
                    Title = ResourceTable.Text((string)e.Attribute(ResourceTable.AndroidNs + "title")),
                    IsVisible = (string)e.Attribute(ResourceTable.AndroidNs + "visible") != "false",
                    ActionView = layout == null ? null : LayoutInflater.From(_context).Inflate(ResourceTable.Id("Layout", layout.Substring(8)), null),
                });
            }
        }
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        public readonly List<Item> Items = new List<Item>();

        public IMenuItem FindItem(int id)
        {
            return Items.FirstOrDefault(i => i.ItemId == id);
        }

        internal sealed class Item : Java.Lang.Object, IMenuItem
        {
            public int ItemId { get; set; }

            public string Title { get; set; }

            public bool IsVisible { get; set; }

            public View ActionView { get; set; }

            public IMenuItem SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public IMenuItem SetVisible(bool visible)
            {
                IsVisible = visible;
                return this;
            }
        }
    }
}
