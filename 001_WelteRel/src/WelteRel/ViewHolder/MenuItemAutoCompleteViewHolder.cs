/*
 * Holds the views of one suggestion row, filled in by the caller. Deriving from Java.Lang.Object
 * lets it be stored as an Android view tag.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace WelteRel.ViewHolder
{
    public class MenuItemAutoCompleteViewHolder : Java.Lang.Object
    {
        public TextView Name { get; set; }
        public TextView Category { get; set; }
        public TextView ServingSize { get; set; }
        public TextView Price { get; set; }
        public View Hr { get; set; }
    }
}
