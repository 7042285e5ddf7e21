/*
 * Shows a bottom sheet where the user either picks a menu category or switches a veg-only filter
 * on or off, and reports the choice to the listener passed in. OnCreate inflates the layout, wires
 * the category list and the switch, and keeps the view in _view. OnCreateDialog then places that
 * stored view in the sheet, so it relies on OnCreate having run first. Either action dismisses the
 * sheet.
 */
using System.Collections.Generic;
using AndroidX.AppCompat.App;
using Android.OS;
using Android.App;
using Android.Widget;
using Android.Views;
using Google.Android.Material.BottomSheet;
using AndroidX.RecyclerView.Widget;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using AndroidX.AppCompat.Widget;
using WelteRel.Adapters;
using WelteRel.Utility;
using WelteRel;

namespace IxvoMex.DialogFragment
{
    internal class MenuFilterDialogFragment : AppCompatDialogFragment
    {
        private readonly List<Category> _categories;
        private readonly bool _isKindOfFood;
        private readonly IOnMenuDataChangeListner _listner;

        private View _view;
        private RecyclerView _categoryList;

        public MenuFilterDialogFragment(List<Category> categories, bool isKindOfFood, IOnMenuDataChangeListner listner)
        {
            _categories = categories;
            _isKindOfFood = isKindOfFood;
            _listner = listner;
        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The view is inflated without a parent because OnCreateDialog attaches it to the
            // bottom sheet later.
            _view = Activity.LayoutInflater.Inflate(Resource.Layout.menu_filter_dialog_fragment, null);

            _categoryList = _view.FindViewById<RecyclerView>(Resource.Id.categoryList);
            var vegOnlySwitch = _view.FindViewById<SwitchCompat>(Resource.Id.vegOnlySwitch);
            var vegText = _view.FindViewById<TextView>(Resource.Id.vegText);

            var linearManager = new LinearLayoutManager(Activity);
            // The adapter gets the same _categories list that CategoryAdapter_ItemClick indexes,
            // so positions line up only while both keep this order.
            var adapter = new MenuCategoryAdapter(Activity, _categories);
            adapter.ItemClick += CategoryAdapter_ItemClick;
            _categoryList.SetAdapter(adapter);

            _categoryList.SetLayoutManager(linearManager);
            // The switch starts from the stored filter setting even when it is hidden.
            vegOnlySwitch.Checked = DataHolder.GetInstance.IsOnlyVegFilterEnabled(Context);
            // The switch and its label show only when the dialog is built with _isKindOfFood true;
            // otherwise only the category list is offered.
            vegOnlySwitch.Visibility = _isKindOfFood ? ViewStates.Visible : ViewStates.Gone;
            vegText.Visibility = _isKindOfFood ? ViewStates.Visible : ViewStates.Gone;

            // By the time Click fires, Checked already holds the new state, so checked means the
            // user just turned the filter on. The stored setting is changed before the listener is
            // told.
            vegOnlySwitch.Click += (s, o) =>
            {
                DataHolder.GetInstance.AppAnalytics(Activity).TrackClickEvent("Only Veg", "Filter");
                Dismiss();
                if (((SwitchCompat)s).Checked)
                {
                    DataHolder.GetInstance.EnableOnlyVegFilter(Context);
                    DataHolder.GetInstance.AppAnalytics(Activity).TrackEvent("VegFilterApplied");
                    _listner.OnKindOfFilterApplied("veg");
                }
                else
                {
                    DataHolder.GetInstance.RemoveOnlyVegFilter(Context);
                    _listner.OnKindOfFilterCleared();
                }
            };
        }

        /// <summary>
        /// e is the adapter position reported by the view holder, used as an index into
        /// _categories; only the category's Name reaches the listener.
        /// </summary>
        private void CategoryAdapter_ItemClick(object sender, int e)
        {
            DataHolder.GetInstance.AppAnalytics(Activity).TrackClickEvent("Category", "Filter");
            var category = _categories[e].Name;
            _listner.OnCategoryFilter(category);
            Dismiss();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var bottomSheetDialog = new BottomSheetDialog(Activity);
            bottomSheetDialog.SetContentView(_view);

            return bottomSheetDialog;
        }
    }
}
