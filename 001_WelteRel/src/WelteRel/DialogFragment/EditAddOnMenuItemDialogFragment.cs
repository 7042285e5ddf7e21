/*
 * Edits the add-ons of an order line in a full-screen dialog. OnCreateView lists the shared
 * AddOnListItemViewModal list through AddOnMenuItemAdapter. When the dialog is dismissed,
 * PersistSelectedItems checks each group's minimum. If every minimum is met, it rewrites the
 * parent OrderItem's add-ons and prices, reports the price change to OrderSummaryActivity, and
 * saves the item through AndroidBasedMethods.SerializeOrderItem. The outer RecyclerView adapter is
 * then refreshed so the order list shows the new values.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using WelteRel.Activities;
using WelteRel.Adapters;
using WelteRel.Utility;
using IxvoMex.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static Android.Widget.AdapterView;

namespace WelteRel.DialogFragment
{
    public class EditAddOnMenuItemDialogFragment : AppCompatDialogFragment
    {
        private readonly Activity _context;
        private readonly RecyclerView.Adapter _adapter;
        /// <summary>
        /// This is the same list the adapter shows; PersistSelectedItems reads the selections from
        /// it on dismiss.
        /// </summary>
        private readonly List<AddOnListItemViewModal> _addOnList;
        private readonly double _itemBasePrice;
        private readonly OrderItem _parent;

        public EditAddOnMenuItemDialogFragment(Activity context, RecyclerView.Adapter adapter, double itemBasePrice, List<AddOnListItemViewModal> addOnList, OrderItem parent)
        {
            _context = context;
            _adapter = adapter;
            _itemBasePrice = itemBasePrice;
            _addOnList = addOnList;
            _parent = parent;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Keeps this instance across configuration changes, so the constructor-supplied fields
            // survive; the style makes the dialog full screen with no title.
            RetainInstance = true;
            SetStyle(StyleNoTitle, Resource.Style.FullScreenDialogStyle);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View rootView = inflater.Inflate(Resource.Layout.AddOnMenuItemSelectionOption, container, false);
            var listView = rootView.FindViewById<ListView>(Resource.Id.listview);
            var dialogTitle = rootView.FindViewById<TextView>(Resource.Id.dialog_title);
            dialogTitle.Text = String.Format("Add Ons");
            var listViewAdapter = new AddOnMenuItemAdapter(_addOnList, _context);
            listView.Adapter = listViewAdapter;

            return rootView;
        }

        /// <summary>
        /// Saving happens on every dismissal, with no separate confirm step; the options menu is
        /// rebuilt afterwards.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            PersistSelectedItems();
            _context.InvalidateOptionsMenu();
            if (_adapter != null)
            {
                _adapter.NotifyDataSetChanged();
            }
            base.OnDismiss(dialog);
        }

        /// <summary>
        /// Sums the prices of every selected entry and copies each entry. It also checks every
        /// group title whose rule has a Min above 0: if fewer selected items share that rule's Id
        /// than Min requires, the update is blocked.
        /// </summary>
        private void PersistSelectedItems()
        {
            double newlyAddedPrice = 0.0;
            List<MenuItemAddOn> list = new List<MenuItemAddOn>();
            bool allMandatoryAddOnSelected = true;
            StringBuilder stringBuilderForItemNotUpdated = new StringBuilder();
            stringBuilderForItemNotUpdated.Append("Item not updated. Please select the mandatory add on.");
            foreach (var addOn in _addOnList)
            {
                if (addOn.Type == AddOnItemAdapterType.GroupTitle && addOn.Rule.Min > 0)
                {
                    var count = _addOnList.Where(x => x.Type == AddOnItemAdapterType.Item && x.Selected && x.Rule.Id == addOn.Rule.Id).Count();
                    if (count < addOn.Rule.Min)
                    {
                        allMandatoryAddOnSelected = false;
                    }
                }

                if (addOn.Selected)
                {
                    newlyAddedPrice += addOn.AddOnItem.Price;
                }

                //Must do copy constructor, otherwise it will populate multiple values.
                list.Add(new MenuItemAddOn
                {
                    AddOnItem = addOn.AddOnItem,
                    Selected = addOn.Selected,
                    Rule = addOn.Rule
                });
            }

            if (allMandatoryAddOnSelected)
            {
                Toast.MakeText(_context, "Item updated successfully", ToastLength.Short).Show();

                // Example: a base price of 100 with selected add-ons of 20 and 15 gives a unit
                // price of 135; with quantity 2 and a previous line price of 200, 70 is passed to
                // UpdateTotalText.
                double updatedItemPrice = _itemBasePrice + newlyAddedPrice;

                int qty = _parent.Quantity;
                // Computed before _parent.Price is overwritten, so it holds the change in this
                // line's total, not a previous total.
                double previousTotalPriceForQty = updatedItemPrice * qty - _parent.Price;
                if(_context is OrderSummaryActivity orderSummaryActivity)
                {
                    orderSummaryActivity.UpdateTotalText(previousTotalPriceForQty);
                }
                _parent.AddOns = list;
                _parent.UnitPrice = updatedItemPrice;
                _parent.Price = updatedItemPrice * qty;

                // Only entries that have an AddOnItem are saved, while _parent.AddOns keeps the
                // full copied list.
                AndroidBasedMethods.SerializeOrderItem(_context,DataHolder.GetInstance.GetSelectedRestauratId(_context),DataHolder.GetInstance.GetCurrentRunningOrderId(_context), _parent.Id, _parent.Name, _parent.UnitPrice, _parent.Quantity, _parent.Category.Name, null, _parent.ClientId, null, list.Where(x => x.AddOnItem != null).ToList());

                _adapter?.NotifyDataSetChanged();
            }
            else
            {
                // On failure the parent item is left unchanged and only the warning is shown.
                Toast.MakeText(_context, stringBuilderForItemNotUpdated.ToString(), ToastLength.Short).Show();                
            }
        }
    }
}
