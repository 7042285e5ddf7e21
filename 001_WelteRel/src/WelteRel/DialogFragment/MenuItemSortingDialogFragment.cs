/*
 * Presents the menu sorting options in a bottom-sheet list. A tap stores the chosen order in
 * DataHolder's shared MenuSortingOrder, passes it and the option text to the host activity's
 * OnSort, updates an optional button label, records an analytics event and closes the sheet. The
 * host is found through Activity on each access rather than through the constructor.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using WelteRel.Utility;
using Google.Android.Material.BottomSheet;
using IxvoMex.Model.Interfaces;
using IxvoMex.Utility;
using static Google.Android.Material.BottomSheet.BottomSheetDialog;

namespace WelteRel.DialogFragment
{
    public class MenuItemSortingDialogFragment : AppCompatDialogFragment
    {
        private Activity _context => Activity;
        /// <summary>
        /// Null when the current activity does not implement IOnMenuDataChangeListner.
        /// </summary>
        private IOnMenuDataChangeListner _menuSort => Activity as IOnMenuDataChangeListner;
        private readonly Button _displayedTextView;
        private readonly IAppAnalytics _appAnalytics;
        /// <summary>
        /// displayedTextView is optional; when it is null, no label is updated after a choice.
        /// </summary>
        public MenuItemSortingDialogFragment(Activity context, IOnMenuDataChangeListner menuSort, IAppAnalytics appAnalytics, Button displayedTextView = null)
        {
            _displayedTextView = displayedTextView;
            _appAnalytics = appAnalytics;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RetainInstance = true;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            View v = Activity.LayoutInflater.Inflate(Resource.Layout.VerticalMenuDialog, null);
            var listView = v.FindViewById<ListView>(Resource.Id.listGridView);
            // Positions in this list index directly into UtilityMethods.MenuSortingOptionList,
            // which the click handler relies on.
            var adapter = new ArrayAdapter<string>(_context, Resource.Layout.TextViewDropdown, UtilityMethods.MenuSortingOptionList);
            listView.Adapter = adapter;
            listView.Divider = null;
            listView.ItemClick += (sender, e) =>
            {
                // This mapping must match the order of MenuSortingOptionList: 0 is price
                // ascending, 1 price descending, 2 most popular, 3 A to Z and 4 Z to A. Any other
                // position leaves the previous MenuSortingOrder, which OnSort still receives.
                if (e.Position == 2)
                    DataHolder.GetInstance.MenuSortingOrder = (int)MenuSortingOptions.MostPopularDESC;
                else if (e.Position == 0)
                    DataHolder.GetInstance.MenuSortingOrder = (int)MenuSortingOptions.PriceAESC;
                else if (e.Position == 1)
                    DataHolder.GetInstance.MenuSortingOrder = (int)MenuSortingOptions.PriceDESC;
                else if (e.Position == 3)
                    DataHolder.GetInstance.MenuSortingOrder = (int)MenuSortingOptions.AtoZ;
                else if (e.Position == 4)
                    DataHolder.GetInstance.MenuSortingOrder = (int)MenuSortingOptions.ZtoA;

                var displayedText = UtilityMethods.MenuSortingOptionList[e.Position];
                _menuSort.OnSort(DataHolder.GetInstance.MenuSortingOrder, displayedText);
                if(_displayedTextView != null)
                {
                    _displayedTextView.Text = displayedText;
                }                
                // The event name is a fixed prefix followed by the label of the tapped option.
                _appAnalytics.TrackEvent("CategoryScreen_Sorting_" + UtilityMethods.MenuSortingOptionList[e.Position]);
                Dismiss();
            };

            var dialog = new BottomSheetDialog(Activity);
            dialog.SetContentView(v);
            // Not cancelable, so the sheet closes through a selection.
            dialog.SetCancelable(false);
            return dialog;
        }
    }
}
