/*
 * A property bag for an add-on row's name, price and check box.
 */
using Android.Widget;

namespace WelteRel.ViewHolder
{
    public class ViewHolderAddOnList : Java.Lang.Object
    {
        public TextView Name { get; set; }
        public TextView Price { get; set; }
        public CheckBox Select { get; set; }
    }
}
