/*
 * Shows suggested menu items in a bottom sheet where the user can set quantities, then writes the
 * result back into the running order when the sheet closes. Before display, each suggestion's
 * Quantity is replaced by the quantity already stored for that item in the current order, so the
 * list starts from the existing selections. MenuAdapter works on these same item objects. On
 * dismiss, every item is reported to the host through IOnMenuDataChangeListner and serialized into
 * the order, and the options menu is invalidated. The host activity must implement that interface.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using WelteRel.Adapters;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using System.Collections.Generic;
using Dialog = Android.App.Dialog;
using Google.Android.Material.BottomSheet;
using WelteRel.Utility;
using Android.Widget;
using Android.Views;

namespace WelteRel.DialogFragment
{
    class SuggestedMenuItemsDialogFragment : AppCompatDialogFragment
    {
        private readonly InHouseOrderingSettings _inHouseOrderingSettings;
        private readonly List<MenuItemWithVariant> _itemList;
        private readonly Activity _context;
        private readonly IAppAnalytics _appAnalytics;
        private readonly IHttpClient _httpClient;        private readonly int _userId;
        private readonly string _userName;

        public SuggestedMenuItemsDialogFragment(Activity context, IAppAnalytics appAnalytics, IHttpClient httpClient, int userId, string userName, InHouseOrderingSettings inHouseOrderingSettings, List<MenuItemWithVariant> suggestedItemList)
        {
            _inHouseOrderingSettings = inHouseOrderingSettings;
            _itemList = suggestedItemList;
            this._context = context;
            _appAnalytics = appAnalytics;
            _userId = userId;
            _userName = userName;
            _httpClient = httpClient;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var view = Activity.LayoutInflater.Inflate(Resource.Layout.menu_suggestions_popup, null);

            var mListView = view.FindViewById<RecyclerView>(Resource.Id.listview);
            var title = view.FindViewById<TextView>(Resource.Id.titleLabel);
            title.Text = "Recommendation For You";
            
            var adapter = new MenuAdapter(_appAnalytics, _httpClient, _userId,_userName, _inHouseOrderingSettings, true, false);

            // Items not found in the current order keep the Quantity they arrived with.
            foreach (var i in _itemList)
            {
                var menuItem = AndroidBasedMethods.SearchMenuItem(DataHolder.GetInstance.GetSelectedRestauratId(_context), DataHolder.GetInstance.GetCurrentRunningOrderId(_context), i.Id);
                if (menuItem != null)
                {
                    i.Quantity = menuItem.Quantity;
                }
            }

            adapter.Items = _itemList;
            adapter.Context = _context;
            var layoutManager = new LinearLayoutManager(_context);
            mListView.SetLayoutManager(layoutManager);
            mListView.SetAdapter(adapter);
            
            var presenterDialog = new BottomSheetDialog(Activity);
            presenterDialog.SetContentView(view);
            // Not cancelable, so back presses and outside taps do not close the sheet.
            presenterDialog.SetCancelable(false);
            return presenterDialog;
        }

        /// <summary>
        /// Persisting runs on every dismissal, whatever closed the sheet; the options menu is then
        /// rebuilt so it reflects the updated order.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            PersistSelectedItems();
            _context.InvalidateOptionsMenu();
            base.OnDismiss(dialog);
        }

        /// <summary>
        /// Every listed item is reported and serialized, whether or not its quantity changed,
        /// including items at zero.
        /// </summary>
        private void PersistSelectedItems()
        {
            foreach (var item in _itemList)
            {
                ((IOnMenuDataChangeListner)_context).OnQuantityChange(item.Id,item.Category.Name,item.Category.OrderId,item.Quantity);
                AndroidBasedMethods.SerializeOrderItem(_context, DataHolder.GetInstance.GetSelectedRestauratId(_context), DataHolder.GetInstance.GetCurrentRunningOrderId(_context), item.Id, item.Name, item.Price, item.Quantity, item.Category.Name, item.Variants);
            }
        }
    }
}
