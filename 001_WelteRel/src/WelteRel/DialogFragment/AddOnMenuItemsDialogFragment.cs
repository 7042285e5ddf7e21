/*
 * Shows the add-on options for one menu item and, when the dialog closes, checks the mandatory
 * add-on rules and records the item in the current order. OnCreateView gives AddOnMenuItemAdapter
 * the same _addOnList instance that PersistSelectedItems reads later, so the Selected flags
 * present at dismissal decide what is stored. OnDismiss runs PersistSelectedItems first, so
 * _parent.Quantity is already raised before the list row is refreshed and the host activity, cast
 * to IOnMenuDataChangeListner, is told the new quantity. One constructor supplies a RecyclerView
 * adapter to refresh and the other a quantity TextView; whichever is not supplied stays null.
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
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxvoMex.Utility;

namespace WelteRel.DialogFragment
{
    public class AddOnMenuItemsDialogFragment : AppCompatDialogFragment
    {
        /// <summary>
        /// Mixes group-title rows, whose Rule carries a Min count, with item rows that carry
        /// Selected, AddOnItem and the Rule of their group.
        /// </summary>
        private readonly List<AddOnListItemViewModal> _addOnList;        
        /// <summary>
        /// Read from the fragment's Activity on every access, so it is null while the fragment is
        /// detached.
        /// </summary>
        private Activity _context => Activity;
        private readonly RecyclerView.Adapter _adapter;
        private readonly TextView _parantQntTextView;
        private readonly MenuItemWithVariant _parent;
        private readonly int _itemPositionInAdapter;
        /// <summary>
        /// Adapter variant: on dismissal the row at itemPositionInAdapter is refreshed, and
        /// suggestions are shown when the adapter is a MenuAdapter. _parantQntTextView stays null.
        /// </summary>
        public AddOnMenuItemsDialogFragment(Activity context, List<AddOnListItemViewModal> addonList, MenuItemWithVariant parent, RecyclerView.Adapter adapter, int itemPositionInAdapter)
        {
            _addOnList = addonList;
            _adapter = adapter;
            _parent = parent;
            _itemPositionInAdapter = itemPositionInAdapter;
        }

        /// <summary>
        /// TextView variant: the quantity label is written directly and no adapter is notified.
        /// </summary>
        public AddOnMenuItemsDialogFragment(Activity context, List<AddOnListItemViewModal> addonList, MenuItemWithVariant parent, TextView qnt, int itemPositionInAdapter)
        {
            _addOnList = addonList;
            _parent = parent;
            _adapter = null;
            _parantQntTextView = qnt;
            _itemPositionInAdapter = itemPositionInAdapter;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Keeps this instance, and the fields set by the constructor, across configuration
            // changes.
            RetainInstance = true;
            SetStyle((int)DialogFragmentStyle.NoTitle, Resource.Style.ObvevoTheme);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Uses attachToRoot false because the dialog framework attaches the returned view
            // itself.
            var view = inflater.Inflate(Resource.Layout.VerticalListDialog, container, false);
            var listView = view.FindViewById<ListView>(Resource.Id.verticalListView);
            var header = view.FindViewById<TextView>(Resource.Id.custom_title);
            header.Text = string.Format("Add Ons");
            var addonAdapter = new AddOnMenuItemAdapter(_addOnList, _context);            
            listView.Adapter = addonAdapter;
            
            return view;
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            // Persisting must come first, because the refresh and the OnQuantityChange call below
            // read the updated _parent.Quantity.
            PersistSelectedItems();
            _context.InvalidateOptionsMenu();
            _adapter?.NotifyItemChanged(_itemPositionInAdapter);
            (_adapter as MenuAdapter)?.ShowSuggestions(_itemPositionInAdapter);
            (_context as IOnMenuDataChangeListner).OnQuantityChange(_parent.Id, _parent.Category.Name, _parent.Category.OrderId, _parent.Quantity);
            base.OnDismiss(dialog);
        }

        /// <summary>
        /// Validates all group rules, sums the prices of selected add-ons and, only if every
        /// mandatory group is satisfied, adds one unit of the parent to the order.
        /// </summary>
        private void PersistSelectedItems()
        {
            double itemPrice = 0;
            List<MenuItemAddOn> selectedItemAddon = new List<MenuItemAddOn>();
            bool addToCart = true;
            StringBuilder messageBuilder = new StringBuilder();
            messageBuilder.Append("Item not added to cart. Please select the mandatory add on.");
            foreach (var item in _addOnList)
            {
                if(item.Type == AddOnItemAdapterType.GroupTitle && item.Rule.Min > 0)
                {
                    // Counts the selected item rows that share this group's Rule.Id. For example,
                    // Min 2 with only one selected row blocks the add, but the loop still
                    // finishes.
                    if (_addOnList.Where(x => (x.Type == AddOnItemAdapterType.Item) && x.Selected && x.Rule.Id == item.Rule.Id).Count() < item.Rule.Min)
                    {
                        addToCart = false;
                    }

                }

                if (item.Selected)
                {
                    itemPrice += item.AddOnItem.Price;
                }
                // Every row is collected whether or not it is selected. Rows without an AddOnItem
                // are filtered out only when the add-ons are serialised.
                selectedItemAddon.Add(new MenuItemAddOn { AddOnItem = item.AddOnItem, Selected = item.Selected, Rule = item.Rule });
            }
            
            if (addToCart)
            {
                var toast = Toast.MakeText(_context, Constants.ITEMADDEDTOAST, ToastLength.Short);
                toast.SetGravity(GravityFlags.Bottom, 0, 250);
                toast.Show();
                var itemToAdd = 1;
                // Each successful dismissal adds exactly one unit, so Quantity goes from 2 to 3.
                // The stored price is the parent price plus the add-on total, for example 8.00 +
                // 1.50 = 9.50.
                _parent.Quantity += itemToAdd;
                if(_parantQntTextView != null)
                {
                    _parantQntTextView.Text = _parent.Quantity.ToString();
                }
                // Writes the item, with the combined price and the non-null add-ons, into the
                // current running order of the selected restaurant.
                AndroidBasedMethods.SerializeOrderItem(_context,
                                        DataHolder.GetInstance.GetSelectedRestauratId(_context),
                                        DataHolder.GetInstance.GetCurrentRunningOrderId(_context),
                                        _parent.Id,
                                        _parent.Name,
                                        _parent.Price + itemPrice,
                                        1, _parent.Category.Name, null, _parent.Quantity,
                                        addOnItems: selectedItemAddon.Where(x => x.AddOnItem != null).ToList());
                return;
            }
            else
            {
                // When a mandatory group is short, nothing is stored and Quantity is unchanged;
                // only this toast appears.
                var toast = Toast.MakeText(_context, messageBuilder.ToString(), ToastLength.Short);
                toast.SetGravity(GravityFlags.Bottom, 0, 250);
                toast.Show();
            }
           
        }
    }
}
