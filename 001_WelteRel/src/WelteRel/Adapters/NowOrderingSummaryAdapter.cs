/*
 * Shows the items of an order being built as editable rows: name, quantity, unit price, line
 * total, category and selected add-ons. Each row has buttons to raise or lower the quantity,
 * remove the item or edit its add-ons. Quantity changes edit the ExtendedOrderSummaryItem objects
 * in the caller's list in place. Each change passes the price difference to
 * OrderSummaryActivity.UpdateTotalText, so the on-screen total follows the rows. The activity
 * passed in must be an OrderSummaryActivity, and also an AppCompatActivity for the add-on dialog.
 * Removing an item records it through AndroidBasedMethods.SerializeOrderItem with zeroed numeric
 * arguments before it leaves the list.
 */
using Android.App;
using Android.Text;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using WelteRel.Activities;
using WelteRel.Utility;
using WelteRel.ViewHolder;
using IxvoMex.Model;
using IxvoMex.Utility;
using System.Collections.Generic;
using System.Linq;

namespace WelteRel.Adapters
{
    public class NowOrderingSummaryAdapter : RecyclerView.Adapter
    {
        private readonly List<ExtendedOrderSummaryItem> _itemsList;
        private readonly Activity _activity;
        private readonly int _restaurantId;
        private readonly int _orderId;

        public NowOrderingSummaryAdapter(List<ExtendedOrderSummaryItem> orderedItems, Activity context, int restaurantId, int orderId)
        {
            _itemsList = orderedItems;
            _activity = context;
            _restaurantId = restaurantId;
            _orderId = orderId;
        }

        /// <summary>
        /// Returns a new list holding only the Regular items, but its elements are the same objects
        /// this adapter edits.
        /// </summary>
        public List<ExtendedOrderSummaryItem> GetRunningOrderList => _itemsList.Where(x => x.Type == Protocols.Orders.OrderItemType.Regular).ToList();

        public override int ItemCount
        {
            get { return _itemsList.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            NowOrderingItemViewHolder nowOrderingItemViewHolder = holder as NowOrderingItemViewHolder;

            nowOrderingItemViewHolder.Name.Text = _itemsList[position].Name;
            nowOrderingItemViewHolder.Quantity.Text = $"Qty: {_itemsList[position].Quantity}";
            nowOrderingItemViewHolder.Price.Text = UtilityMethods.GetFormattedAmount(_itemsList[position].UnitPrice);
            nowOrderingItemViewHolder.TotalPerItem.Text = UtilityMethods.GetFormattedAmount(_itemsList[position].Price);


            // Category is optional; the label is hidden when the category or its name is null or
            // empty.
            if (!string.IsNullOrEmpty(_itemsList[position].Category?.Name))
            {
                nowOrderingItemViewHolder.CategoryName.Visibility = ViewStates.Visible;
                nowOrderingItemViewHolder.CategoryName.Text = $"In {_itemsList[position].Category.Name}";
            }
            else
                nowOrderingItemViewHolder.CategoryName.Visibility = ViewStates.Gone;

            // Only the last row hides its separator; with 3 items, only position 2 does.
            if (position + 1 == ItemCount)
                nowOrderingItemViewHolder.Separator.Visibility = ViewStates.Gone;
            else
                nowOrderingItemViewHolder.Separator.Visibility = ViewStates.Visible;

            // Null AddOns hides both the add-on text and the edit link. An add-on set with nothing
            // selected still shows the edit link, with a different label than when some add-ons
            // are selected.
            if (_itemsList[position].AddOns != null)
            {
                // Produces one line per selected add-on as "name : formatted price", joined by
                // newlines, and an empty string when none is selected.
                var addOnString = string.Join ("\n", _itemsList[position].AddOns.Where(x=> x.Selected).Select(x=> $"{x.AddOnItem.Name} : {UtilityMethods.GetFormattedAmount(x.AddOnItem.Price)}").ToArray());
                if (addOnString.Length > 0)
                {
                    nowOrderingItemViewHolder.AddOnsList.Visibility = ViewStates.Visible;
                    nowOrderingItemViewHolder.AddOnsList.Text = addOnString;
                }
                else
                {
                    nowOrderingItemViewHolder.AddOnsList.Visibility = ViewStates.Gone;
                    nowOrderingItemViewHolder.AddOnsList.Text = string.Empty;
                }

                if(nowOrderingItemViewHolder.AddOnsListEdit != null)
                {
                    nowOrderingItemViewHolder.AddOnsListEdit.Visibility = ViewStates.Visible;

                    if(addOnString.Length == 0)
                        nowOrderingItemViewHolder.AddOnsListEdit.Text = Html.FromHtml(_activity.Resources.GetString(Resource.String.lbl_edit_add_on), null, null).ToString();
                    else
                        nowOrderingItemViewHolder.AddOnsListEdit.Text = Html.FromHtml(_activity.Resources.GetString(Resource.String.lbl_edit_total_adon), null, null).ToString();

                }
            }
            else
            {
                if (nowOrderingItemViewHolder.AddOnsListEdit != null)
                {
                    nowOrderingItemViewHolder.AddOnsListEdit.Visibility = ViewStates.Gone;
                }
                nowOrderingItemViewHolder.AddOnsList.Visibility = ViewStates.Gone;
            }

            nowOrderingItemViewHolder.UpdatedQty.Text = _itemsList[position].Quantity.ToString();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.RunningOrderItemView, parent, false);
            NowOrderingItemViewHolder viewHolder = new NowOrderingItemViewHolder(itemView);

            // Handlers are attached once per ViewHolder, not on each bind, so each one finds its
            // item through AdapterPosition at click time.
            viewHolder.IncreaseQty.Click += (o, e) => IncreaseQuantity(viewHolder);
            viewHolder.AddOnsListEdit.Click += (o, e) => ShowAddOnListOption(viewHolder);
            viewHolder.DeleteItem.Click += (o, e) => ConfirmAndRemoveItem(viewHolder);
            viewHolder.ReduceQty.Click += (o, e) => ReduceQuantity(viewHolder);

            return viewHolder;
        }

        /// <summary>
        /// Builds a flat list for the edit dialog. Add-ons that have an AddOnItem are grouped by
        /// Rule, and groups are ordered by Rule OrderId, then Name. Each group is a title row
        /// followed by its items, ordered by price, then name. For example, rule B with OrderId 0
        /// comes before rule A with OrderId 1.
        /// </summary>
        private void ShowAddOnListOption(NowOrderingItemViewHolder holder)
        {
            // A negative AdapterPosition means the holder is no longer tied to a row, so the tap
            // is ignored.
            if (holder.AdapterPosition < 0)
            {
                return;
            }
            var item = _itemsList[holder.AdapterPosition];
            var transaction = (_activity as AndroidX.AppCompat.App.AppCompatActivity).SupportFragmentManager.BeginTransaction();
            List<AddOnListItemViewModal> viewList = new List<AddOnListItemViewModal>();

            Dictionary<AddOnRuleGroup, List<MenuItemAddOn>> addOnListDict = new Dictionary<AddOnRuleGroup, List<MenuItemAddOn>>();

            foreach (var addOnItem in item.AddOns.Where(x=>x.AddOnItem != null))
            {
                // Groups are keyed by the AddOnRuleGroup object itself, while the item loop below
                // matches on Rule.Id.
                if (!addOnListDict.ContainsKey(addOnItem.Rule))
                {
                    addOnListDict.Add(addOnItem.Rule, new System.Collections.Generic.List<MenuItemAddOn>());

                }

                addOnListDict[addOnItem.Rule].Add(addOnItem);
            }

            foreach (var kvp in addOnListDict.OrderBy(x => x.Key.OrderId).ThenBy(x => x.Key.Name))
            {
                viewList.Add(new AddOnListItemViewModal()
                {
                    AddOnItem = null,
                    Rule = kvp.Key,
                    Selected = false,
                    Title = kvp.Key.Name,
                    Type = AddOnItemAdapterType.GroupTitle
                });

                foreach (var addOnItem in item.AddOns.Where(x => x.AddOnItem != null && x.Rule.Id == kvp.Key.Id).OrderBy(x => x.AddOnItem.Price).ThenBy(x => x.AddOnItem.Name))
                {
                    viewList.Add(new AddOnListItemViewModal()
                    {
                        AddOnItem = addOnItem.AddOnItem,
                        Selected = addOnItem.Selected,
                        Title = string.Empty,
                        Type = AddOnItemAdapterType.Item,
                        Rule = addOnItem.Rule
                    });
                }

            }

            // The dialog receives the unit price minus the prices of the selected add-ons. For
            // example, a unit price of 150 with selected add-ons of 20 and 30 gives 100.
            var dFrag = new WelteRel.DialogFragment.EditAddOnMenuItemDialogFragment(_activity, this, item.UnitPrice - item.AddOns.Where(x=> x.Selected).Sum(x=>x.AddOnItem.Price), viewList, item);

            if (!_activity.IsFinishing)//while navigating between fragments, this is causing app crash
                dFrag.Show(transaction, "Update Add On Item");
        }

        /// <summary>
        /// A quantity of 1 never drops to 0; it opens the removal confirmation instead. Otherwise
        /// one unit price comes off the line total: quantity 3 at unit 50 (price 150) becomes
        /// quantity 2 at price 100, and the order total drops by 50.
        /// </summary>
        void ReduceQuantity(NowOrderingItemViewHolder holder)
        {
            if (holder.AdapterPosition < 0)
            {
                return;
            }
            var item = _itemsList[holder.AdapterPosition];

            if (item.Quantity > 1)
            {
                item.Price -= item.UnitPrice;
                item.Quantity--;

                ((OrderSummaryActivity)_activity).UpdateTotalText(-item.UnitPrice);

                holder.Quantity.Text = $"Qty: {item.Quantity}";
                holder.Price.Text = UtilityMethods.GetFormattedAmount(item.UnitPrice);
                holder.TotalPerItem.Text = UtilityMethods.GetFormattedAmount(item.Price);
                holder.UpdatedQty.Text = item.Quantity.ToString();
            }
            else
                ConfirmAndRemoveItem(holder);
        }

        /// <summary>
        /// There is no upper limit; each tap adds one unit price to both the line total and the
        /// order total, and only this holder's views are refreshed.
        /// </summary>
        void IncreaseQuantity(NowOrderingItemViewHolder holder)
        {
            if (holder.AdapterPosition < 0)
            {
                return;
            }
            var item = _itemsList[holder.AdapterPosition];

            item.Price += item.UnitPrice;
            item.Quantity++;

            ((OrderSummaryActivity)_activity).UpdateTotalText(item.UnitPrice);

            holder.Quantity.Text = $"Qty: {item.Quantity}";
            holder.Price.Text = UtilityMethods.GetFormattedAmount(item.UnitPrice);
            holder.TotalPerItem.Text = UtilityMethods.GetFormattedAmount(item.Price);
            holder.UpdatedQty.Text = item.Quantity.ToString();
        }

        void ConfirmAndRemoveItem(NowOrderingItemViewHolder holder)
        {
            var position = holder.AdapterPosition;
            if (position < 0)
            {
                return;
            }

            AndroidX.AppCompat.App.AlertDialog.Builder removeItemConfirmation = new AndroidX.AppCompat.App.AlertDialog.Builder(_activity);
            removeItemConfirmation.SetTitle("Alert!");
            removeItemConfirmation.SetMessage("Are you sure to remove this item?");

            // Not cancelable, so the dialog closes only through Yes or No.
            removeItemConfirmation.SetCancelable(false);
            // On Yes, the whole line Price comes off the order total and the removal is recorded.
            // The item then leaves the shared list, and NotifyItemRemoved updates just that row.
            removeItemConfirmation.SetPositiveButton("Yes", delegate
            {
                var item = _itemsList[position];

                ((OrderSummaryActivity)_activity).UpdateTotalText(-item.Price);

                AndroidBasedMethods.SerializeOrderItem(_activity, _restaurantId, _orderId, item.Id, item.Name, 0, 0, item.Category?.Name, null, item.ClientId);
                _itemsList.RemoveAt(position);
                NotifyItemRemoved(position);
            });

            removeItemConfirmation.SetNegativeButton("No", delegate
            {
                removeItemConfirmation.Dispose();
            });
            removeItemConfirmation.Show();
        }
    }
}
