/*
 * Lists the variants of one menu item in a bottom sheet. On close it writes each variant's
 * quantity into the current order and sets the parent's quantity to their sum. OnCreate builds the
 * view and a MenuAdapter over _variantList, first copying quantities already in the order into
 * each variant, and OnCreateDialog only wraps that prebuilt view. OnDismiss persists before the
 * outer list row is refreshed and the host activity is told the parent's new quantity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using WelteRel.Adapters;
using WelteRel.Utility;
using Google.Android.Material.BottomSheet;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using System.Collections.Generic;

namespace WelteRel.DialogFragment
{
    public class MenuVariantItemsDialogFragment : AppCompatDialogFragment
    {       
        private readonly InHouseOrderingSettings _inHouseOrderingSettings;
        private readonly List<MenuItemWithVariant> _variantList;
        private readonly Activity _context;
        private readonly MenuItemWithVariant _parent;
        private readonly RecyclerView.Adapter _adapter;
        private readonly int _itemPositionInAdapter;
        private readonly IAppAnalytics _appAnalytics;
        private readonly int _userId;
        private readonly string _userName;
        private readonly IHttpClient _httpClient;
        /// <summary>
        /// Built in OnCreate and reused by OnCreateDialog, which the fragment lifecycle calls
        /// afterwards.
        /// </summary>
        private View _view;

        /// <summary>
        /// Unlike the other dialogs, the activity is kept in a field instead of being read from
        /// Activity.
        /// </summary>
        public MenuVariantItemsDialogFragment(Activity context, IAppAnalytics appAnalytics, IHttpClient httpClient, int userId, string userName, InHouseOrderingSettings inHouseOrderingSettings, List<MenuItemWithVariant> variantList, MenuItemWithVariant parent, RecyclerView.Adapter adapter, int itemPositionInAdapter)
        {
            _inHouseOrderingSettings = inHouseOrderingSettings;
            _variantList = variantList;
            _context = context;
            _parent = parent;
            _adapter = adapter;
            _itemPositionInAdapter = itemPositionInAdapter;
            _appAnalytics = appAnalytics;
            _userId = userId;
            _userName = userName;
            _httpClient = httpClient;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _view = Activity.LayoutInflater.Inflate(Resource.Layout.MenuVariantItemsDialog, null);
            var recylerView = _view.FindViewById<RecyclerView>(Resource.Id.verticalRecyclerView);
            var headerLabel = _view.FindViewById<TextView>(Resource.Id.custom_title);
            headerLabel.Text = _parent.Name + " Options";

            var adapter = new MenuAdapter(_appAnalytics, _httpClient, _userId, _userName, _inHouseOrderingSettings, true, false, false, 1);
            // Syncs with the stored order. A variant already in the order with quantity 2 starts
            // at 2; a variant not found keeps its current Quantity.
            foreach(var item in _variantList)
            {
                var existingItem = AndroidBasedMethods.SearchMenuItem(DataHolder.GetInstance.GetSelectedRestauratId(_context), DataHolder.GetInstance.GetCurrentRunningOrderId(_context), item.Id);
                if(existingItem != null)
                    item.Quantity = existingItem.Quantity;
            }
            // The adapter gets the same list instance, so PersistSelectedItems reads whatever
            // Quantity each variant object holds at dismissal.
            adapter.Items = _variantList;
            adapter.Context = _context;

            var layoutManager = new LinearLayoutManager(Activity);
            recylerView.SetLayoutManager(layoutManager);
            recylerView.SetAdapter(adapter);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = new BottomSheetDialog(_context);
            dialog.SetContentView(_view);
            return dialog;
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            // Must run first, because the refresh and OnQuantityChange below read the recomputed
            // _parent.Quantity.
            PersistSelectedItems();
            _context.InvalidateOptionsMenu();
            _adapter?.NotifyItemChanged(_itemPositionInAdapter);
            (_adapter as MenuAdapter)?.ShowSuggestions(_itemPositionInAdapter);
            (_context as IOnMenuDataChangeListner).OnQuantityChange(_parent.Id, _parent.Category.Name, _parent.Category.OrderId, _parent.Quantity);
            base.OnDismiss(dialog);
        }

        /// <summary>
        /// Serialises every variant, including any at quantity 0, under the name "Parent (Variant)"
        /// with the variant's own price.
        /// </summary>
        private void PersistSelectedItems()
        {
            int parantQuantity = 0;
            foreach (var item in _variantList)
            {
                AndroidBasedMethods.SerializeOrderItem(_context,
                       DataHolder.GetInstance.GetSelectedRestauratId(_context),
                       DataHolder.GetInstance.GetCurrentRunningOrderId(_context),
                       item.Id,
                       $"{_parent.Name} ({item.Name})",
                       item.Price,
                       item.Quantity,
                       item.Category.Name,
                       item.Variants,
                       parent: _parent
                       );

                parantQuantity += item.Quantity;
            }

            // Overwrites rather than adds. For example, variants at 1, 0 and 2 set the parent to
            // 3.
            _parent.Quantity = parantQuantity;
        }
    }
}
