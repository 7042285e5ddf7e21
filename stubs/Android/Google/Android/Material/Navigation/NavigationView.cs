// Stands in for Google.Android.Material.Navigation.NavigationView: a drawer's menu (its layout's app:menu) and header;
// the device's "menu ID" on one of its items raises NavigationItemSelected.
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Navigation
{
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var menu = attrs.GetAttributeValue("http://schemas.android.com/apk/res-auto", "menu");
            if (menu != null)
            {
                new MenuInflater(context).Inflate(global::Android.Content.Res.ResourceTable.Id("Menu", menu.Substring(6)), Menu);
            }
        }

        public IMenu Menu { get; } = new Menu();

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public View InflateHeaderView(int res)
        {
            var header = LayoutInflater.From(Context).Inflate(res, null);
            AddView(header);
            return header;
        }

        // The device's "menu ID" on a drawer item; false if it has no such visible item or nobody listens.
        public bool SelectItem(int id)
        {
            var item = Menu.FindItem(id);
            if (item == null || !item.IsVisible || NavigationItemSelected == null)
            {
                return false;
            }
            NavigationItemSelected(this, new NavigationItemSelectedEventArgs(item));
            return true;
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(IMenuItem menuItem)
            {
                MenuItem = menuItem;
            }

            public IMenuItem MenuItem { get; }
        }
    }
}
