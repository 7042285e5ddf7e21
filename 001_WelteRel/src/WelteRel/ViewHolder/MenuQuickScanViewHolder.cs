/*
 * RecyclerView row holder for one menu category. It finds the category's name, description,
 * filter-tag list, progress bar, nested item list and separator once, when the row is created.
 * Both lists are themselves RecyclerViews that need their own adapters.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace WelteRel.ViewHolder
{
    public class MenuQuickScanViewHolder : RecyclerView.ViewHolder
    {
        public View ParentContainer { get; private set; }
        public TextView Name { get; private set; }
        public TextView Desc { get; private set; }
        public RecyclerView FilterTagListView { get; private set; }
        public ProgressBar ProgressBar { get; private set; }
        public RecyclerView MenuItemList { get; private set; }
        public View Separator { get; private set; }

        public MenuQuickScanViewHolder(View view) : base(view)
        {
            // The container is looked up as a LinearLayout but exposed only as a View.
            ParentContainer = view.FindViewById<LinearLayout>(Resource.Id.parentContainer);
            Name = view.FindViewById<TextView>(Resource.Id.categoryName);
            Desc = view.FindViewById<TextView>(Resource.Id.categoryDesc);
            FilterTagListView = view.FindViewById<RecyclerView>(Resource.Id.filterTagList);
            ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
            MenuItemList = view.FindViewById<RecyclerView>(Resource.Id.menuItemList);
            // The separator is found by the resource id named v.
            Separator = view.FindViewById<View>(Resource.Id.v);
        }
    }
}
