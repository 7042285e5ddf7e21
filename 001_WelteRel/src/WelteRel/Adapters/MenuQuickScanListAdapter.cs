/*
 * Binds a list of menu items to quick-scan rows in a RecyclerView and turns row taps into cart
 * changes for the current restaurant and running order. Each bind reads the saved order file to
 * show the current quantity, price or offer price, image and average rating. Taps on the image or
 * name open a detail screen with a shared-element transition. Taps on plus, minus or add either
 * open a variant or add-on dialog, or change the quantity directly, report it to the hosting
 * activity, save it, and may show an offer snackbar or a related-item suggestion bar. Context and
 * Items must be set before the list is shown.
 */
using Android.OS;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Text;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using WelteRel.Activities;
using Square.Picasso;
using IxvoMex.Model;
using WelteRel.ViewHolder;
using System;
using IxvoMex.Utility;
using AndroidX.Fragment.App;
using WelteRel.DialogFragment;
using System.Threading;
using System.Threading.Tasks;
using static Android.Widget.AdapterView;
using Google.Android.Material.Snackbar;
using System.Linq;
using AndroidX.AppCompat.App;
using Orientation = Android.Widget.Orientation;
using Java.Interop;
using Android.Graphics.Drawables;
using Android;
using WelteRel.Utility;
using AndroidX.Core.App;
using AndroidX.Core.Util;
using IxvoMex.Model.Interfaces;

namespace WelteRel.Adapters
{
    public class MenuQuickScanListAdapter : RecyclerView.Adapter
    {
        readonly InHouseOrderingSettings _inHouseOrderingSettings;
        readonly bool _showCategoryName;
        readonly bool _showRelatedItem;
        readonly bool _showDetailIcon;
        /// <summary>
        /// A value of 2 makes quantity changes also send the RelatedItem add and remove analytics
        /// events.
        /// </summary>
        readonly int _source;
        readonly View _parentView;
        /// <summary>
        /// Optional suggestion bar. When it is null, the three views below stay null and
        /// ShowSuggestions does nothing.
        /// </summary>
        readonly View _suggestionViewLayout;
        readonly TextView _message;
        readonly Button _no;
        readonly Button _yes;
        readonly IAppAnalytics _appAnalytics;
        private readonly int _userId;
        private readonly string _userName;
        private readonly IHttpClient _httpClient;

        /// <summary>
        /// Finds the suggestion bar's message and yes/no buttons once here, so ShowSuggestions can
        /// reuse them on every call.
        /// </summary>
        public MenuQuickScanListAdapter(IAppAnalytics appAnalytics, IHttpClient httpClient, int userId, string userName, InHouseOrderingSettings inHouseOrderingSettings, bool showCategoryName, bool showRelatedItem, bool showDetailICon, int source, View parentView, View suggestionViewLayout = null)
        {
            _inHouseOrderingSettings = inHouseOrderingSettings;
            _showCategoryName = showCategoryName;
            _showRelatedItem = showRelatedItem;
            _showDetailIcon = showDetailICon;
            _source = source;
            _parentView = parentView;
            _suggestionViewLayout = suggestionViewLayout;
            _appAnalytics = appAnalytics;
            _userId = userId;
            _userName = userName;
            _httpClient = httpClient;

            if (_suggestionViewLayout != null)
            {
                _message = _suggestionViewLayout.FindViewById<TextView>(Resource.Id.suggestedText);
                _no = _suggestionViewLayout.FindViewById<Button>(Resource.Id.noBtn);
                _yes = _suggestionViewLayout.FindViewById<Button>(Resource.Id.yesBtn);
            }
        }

        public override int ItemCount
        {
            get
            {
                // Reads Items directly, so Items must be assigned before the RecyclerView first
                // asks for the count, or this throws.
                return Items.Count;
            }
        }

        /// <summary>
        /// Used both as a plain activity and, through casts further down, as AppCompatActivity and
        /// MenuQuickScanViewActivity, so it must be an instance of both.
        /// </summary>
        public Android.App.Activity Context { get; set; }
        public Category DisplayedMenuCategory { get; set; }
        public List<MenuItemWithVariant> Items { get; set; }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Buckets are checked from the highest down, so each bind fires at most one event.
            // Position 25 sends only the 20_plus event, position 7 only the 5_plus event, and
            // positions 0 to 5 send none. Binding a row again, for example when scrolling back,
            // fires the event again.
            if (position > 20)
            {
                _appAnalytics.TrackEvent("MenuQuickScanListScrolled_20_plus");
            }
            else if (position > 10)
            {
                _appAnalytics.TrackEvent("MenuQuickScanListScrolled_10_plus");
            }
            else if (position > 5)
            {
                _appAnalytics.TrackEvent("MenuQuickScanListScrolled_5_plus");
            }

            MenuQuickScanItemViewHolder vh = (MenuQuickScanItemViewHolder)holder;
            var item = Items[position];

            // Missing settings count as inactive, which hides the plus, minus and quantity views.
            if (_inHouseOrderingSettings != null && _inHouseOrderingSettings.Status == (int)InHouseOrderingStatus.Active)
            {
                vh.Increase.Visibility = ViewStates.Visible;
                vh.Reduce.Visibility = ViewStates.Visible;
                vh.Quantity.Visibility = ViewStates.Visible;
            }
            else
            {
                vh.Increase.Visibility = ViewStates.Gone;
                vh.Reduce.Visibility = ViewStates.Gone;
                vh.Quantity.Visibility = ViewStates.Gone;
            }

            // Counts the item's saved order lines plus any lines whose Parent is this item, so
            // variant lines add up under their parent row. For example, saved lines Half ×1 and
            // Full ×2 for one dish show 3. This overwrites whatever Quantity the item held before
            // the bind.
            var menuItem = AndroidBasedMethods.GetAllMenuItemsFromFile(DataHolder.GetInstance.GetSelectedRestauratId(Context), DataHolder.GetInstance.GetCurrentRunningOrderId(Context)).Where(x => x.Id == item.Id || x.Parent?.Id == item.Id);
            if (menuItem != null)
            {
                item.Quantity = menuItem.Sum(x => x.Quantity);
            }

            vh.Name.Text = item.Name;
            // Resets the paint flags and the offer view on every bind, because a recycled row may
            // still have the strike-through from an earlier offer item.
            vh.Price.PaintFlags = PaintFlags.AntiAlias;
            vh.OfferPrice.Text = string.Empty;
            vh.OfferPrice.Visibility = ViewStates.Gone;

            if (item.Variants == null || item.Variants.Count == 0)
            {
                vh.Price.Text = string.Format("{0}{1}", Constants.RupeeSymbol, item.Price);
                // The offer is shown only when it is cheaper. For example, price 200 with offer
                // 150 shows the rupee symbol and 200 struck through, followed by " 150*".
                if (item.Offer != null && item.Offer.Price < item.Price)
                {
                    vh.OfferPrice.Visibility = ViewStates.Visible;
                    vh.Price.PaintFlags = PaintFlags.AntiAlias | PaintFlags.StrikeThruText;
                    vh.OfferPrice.Text = string.Format(" {0}*", item.Offer.Price);
                }
            }
            else
            {
                // Items with variants show the lowest variant price and ignore any offer.
                vh.Price.Text = string.Format("{0}{1}", Constants.RupeeSymbol, item.Variants.Min(x => x.Price));
            }

            // Cancels any load still pending for this recycled ImageView, so an older item's image
            // cannot arrive in this row after rebinding.
            Picasso.With(Context).CancelRequest(vh.Pic);
            if (!string.IsNullOrEmpty(item.CompleteImagePath))
            {
                vh.Pic.ImageAlpha = 255;
                Picasso.With(Context).Load(item.CompleteImagePath).Resize(110, 90).Placeholder(Resource.Drawable.no_image).Into(vh.Pic);
            }
            else
            {
                // Items with no image path show the app icon, dimmed to alpha 150 out of 255. The
                // branch above restores full alpha for rows that get recycled.
                vh.Pic.SetImageResource(Resource.Drawable.icon);
                vh.Pic.ImageAlpha = 150;
            }

            if (item.TotalRating > 0)
            {
                vh.Rating.Visibility = ViewStates.Visible;
                vh.RatingIcon.Visibility = ViewStates.Visible;
                // The average is rounded to one decimal, and the "0.0##" format always shows at
                // least one decimal digit, so an average of 4 shows "4.0" and 4.26 shows "4.3".
                vh.Rating.Text = string.Format("{0:0.0##}", (float)Math.Round(item.AccumlateiveRating / item.TotalRating, 1));
            }
            else
            {
                vh.Rating.Visibility = ViewStates.Gone;
                vh.RatingIcon.Visibility = ViewStates.Gone;
                vh.Rating.Text = string.Empty;
            }

            vh.Quantity.Text = item.Quantity.ToString();
            // A zero quantity shows only the Add button, and any other quantity shows the
            // plus/minus group.
            if (item.Quantity == 0)
            {
                vh.Add.Visibility = ViewStates.Visible;
                vh.PlusMinusContainer.Visibility = ViewStates.Gone;
            }
            else
            {
                vh.Add.Visibility = ViewStates.Gone;
                vh.PlusMinusContainer.Visibility = ViewStates.Visible;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                   Inflate(Resource.Layout.MenuItemQuickScanListViewItemLayout, parent, false);

            MenuQuickScanItemViewHolder vh = new MenuQuickScanItemViewHolder(itemView);

            // Handlers are attached once for each holder and read holder.AdapterPosition when
            // clicked, so they stay correct after the holder is rebound to another item.
            vh.Pic.Click += (o, e) => { ShowDetailActivity(vh); };
            vh.Reduce.Click += (o, e) => { ReduceQuantity(vh); };
            vh.Increase.Click += (o, e) => { IncreaseQuantity(vh); };
            vh.Name.Click += (o, e) => { ShowDetailActivity(vh); };

            // Switches to the plus/minus view right away, before IncreaseQuantity runs. Items with
            // variants or add-ons only open a dialog there, with this adapter and the position
            // passed to it.
            vh.Add.Click += (o, e) =>
            {
                vh.PlusMinusContainer.Visibility = ViewStates.Visible;
                vh.Add.Visibility = ViewStates.Gone;
                IncreaseQuantity(vh);
            };

            return vh;
        }

        /// <summary>
        /// Returns false only when the suggestion bar was shown. Otherwise it returns true,
        /// including when there is no bar, nothing to suggest, or DataHolder rules out a suggestion
        /// for this item.
        /// </summary>
        public bool ShowSuggestions(int position)
        {
            bool shouldAddItemToCart = true;

            if (_suggestionViewLayout != null)
            {
                if ((Items[position].RelatedItems != null && Items[position].RelatedItems.Count > 0) ||
                    (Items[position].AlternateItems != null && Items[position].AlternateItems.Count > 0))
                {
                    if (DataHolder.GetInstance.ShouldDisplaySuggestion(Items[position].Id))
                    {
                        // Alternate items take precedence over related items whenever both exist.
                        bool showAlternateItemSuggestion = Items[position].AlternateItems != null && Items[position].AlternateItems.Count > 0;
                        // Keeps a suggestion unless a MenuItemWithVariant is found for it in the
                        // saved order with a non-zero quantity, so items already in the cart are
                        // not suggested again.
                        var relatedItems = (showAlternateItemSuggestion ? Items[position].AlternateItems : Items[position].RelatedItems).Where(x => !(AndroidBasedMethods.SearchMenuItem(DataHolder.GetInstance.GetSelectedRestauratId(Context), DataHolder.GetInstance.GetCurrentRunningOrderId(Context), x.Id, 0) is MenuItemWithVariant item) || item.Quantity == 0).ToList();
                        var cntRelatedItems = relatedItems.Count();

                        if (cntRelatedItems > 0)
                        {
                            _appAnalytics.TrackEvent(showAlternateItemSuggestion ? "AlternateSuggestionSnackbar" : "RelatedSuggestionSnackbar");

                            // Marks the bar to hide 10 seconds from now. The delayed check below
                            // compares against this shared value, so a newer suggestion pushes the
                            // hiding time further out.
                            DataHolder.GetInstance.MenuSuggestionLayoutHidingTime = DateTime.Now.AddSeconds(10.0).Ticks;

                            string itemName = Items[position].Name;
                            // The message names at most the first two suggestions, even when more
                            // are left after filtering.
                            string suggestedItemName = relatedItems[0].Name;
                            if (showAlternateItemSuggestion)
                            {
                                if (cntRelatedItems == 1)
                                {
                                    _message.TextFormatted = AndroidBasedMethods.FromHtml("You can also try <b>" + suggestedItemName + "</b>. Check & Add now?");
                                }
                                else
                                {
                                    _message.TextFormatted = AndroidBasedMethods.FromHtml("You can also try <b>" + suggestedItemName + "</b> or <b>" + relatedItems[1].Name + "</b>. Check & Add now?");
                                }
                            }
                            else if (cntRelatedItems == 1)
                            {
                                _message.TextFormatted = AndroidBasedMethods.FromHtml("Many guests have ordered <b>" + suggestedItemName + "</b> with " + itemName + ". Check & Add now?");
                            }
                            else
                            {
                                _message.TextFormatted = AndroidBasedMethods.FromHtml("Many guests have ordered <b>" + suggestedItemName + "</b> and <b>" + relatedItems[1].Name + "</b> with " + itemName + ". Check & Add now?");
                            }
                            _suggestionViewLayout.Visibility = ViewStates.Visible;
                            shouldAddItemToCart = false;
                            // Both buttons carry "CategoryName|ItemId" under their own resource-id
                            // keys, so a later click can tell which item triggered the suggestion.
                            _no.SetTag(Resource.Id.noBtn, Items[position].Category.Name + "|" + Items[position].Id);
                            _yes.SetTag(Resource.Id.yesBtn, Items[position].Category.Name + "|" + Items[position].Id);

                            ThreadPool.QueueUserWorkItem(async q =>
                            {
                                // Waits 12 seconds, past the 10-second mark, then hides the bar
                                // only if no later call moved the hiding time ahead. For example,
                                // a second suggestion 5 seconds later sets the time to t+15. The
                                // first check at t+12 leaves the bar up, and the second check at
                                // t+17 hides it.
                                await Task.Delay(12000);
                                // View changes must happen on the UI thread, so the thread-pool
                                // callback posts back through the activity.
                                Context.RunOnUiThread(() =>
                                {
                                    if (_suggestionViewLayout != null)
                                    {
                                        if (DataHolder.GetInstance.MenuSuggestionLayoutHidingTime <= DateTime.Now.Ticks)
                                        {
                                            _suggestionViewLayout.Visibility = ViewStates.Gone;
                                        }
                                    }
                                });
                            });
                        }
                    }
                }
            }

            return shouldAddItemToCart;
        }

        void ShowDetailActivity(MenuQuickScanItemViewHolder holder)
        {
            _appAnalytics.TrackEvent("ShowMenuItemDetail");

            int position = holder.AdapterPosition;
            // A negative position means the holder is not bound to an adapter item at the time of
            // the click, so the tap is ignored.
            if (position < 0)
            {
                return;
            }
            var item = Items[position];
            // The image and name views are paired with the transition names "Pic" and "Name",
            // which the detail activity's views must use for the shared-element animation.
            var activityOptions = ActivityOptionsCompat.MakeSceneTransitionAnimation(Context, new AndroidX.Core.Util.Pair(holder.Pic, "Pic"), new AndroidX.Core.Util.Pair(holder.Name, "Name"));
            var intent = new Intent(Context, typeof(MenuItemDetailActivity));
            intent.PutExtra("Id", item.Id);
            // Null strings are sent as empty strings, so the detail screen always receives a
            // string for these keys.
            intent.PutExtra("ImagePath", item.CompleteImagePath ?? string.Empty);
            intent.PutExtra("VideoPath", item.VideoPath ?? string.Empty);
            intent.PutExtra("Name", item.Name);
            intent.PutExtra("Description", item.Detail ?? string.Empty);
            intent.PutExtra("Category", item.Category?.Name ?? string.Empty);
            intent.PutExtra("ServeSize", item.ServingSize);
            intent.PutExtra("NutritionDetail", item.NutritionCount ?? string.Empty);
            intent.PutExtra("Price", item.Price);
            string otherText = string.Empty;

            // Sends the raw average, without rounding, and 0 when the item was never rated, so
            // there is no division by zero.
            intent.PutExtra("Rating", item.TotalRating > 0 ? (item.AccumlateiveRating / item.TotalRating) : 0);
            intent.PutExtra("NumberOfTimeRated", item.TotalRating);

            // Variants take precedence over add-ons. For variants Half and Full, OtherText is the
            // available_in string followed by ": Half/Full".
            if (item.Variants != null && item.Variants.Count > 0)
            {
                otherText = string.Format("{0}: {1}", Context.Resources.GetString(Resource.String.available_in), string.Join("/", item.Variants.Select(x => x.Name)));
            }
            else if (item.AddOns != null && item.AddOns.Count > 0)
            {
                otherText = Context.Resources.GetString(Resource.String.available_with_addon);
            }
            intent.PutExtra("OtherText", otherText);

            Context.StartActivity(intent, activityOptions.ToBundle());
        }

        void ReduceQuantity(MenuQuickScanItemViewHolder holder)
        {
            int position = holder.AdapterPosition;
            if (position < 0)
            {
                return;
            }
            var item = Items[position];

            // For items with variants, minus opens the same variant dialog as plus and returns
            // without changing the quantity here.
            if (item.Variants != null && item.Variants.Count > 0)
            {
                FragmentTransaction ft = ((AppCompatActivity)Context).SupportFragmentManager.BeginTransaction();
                List<MenuItemWithVariant> variants = new List<MenuItemWithVariant>();
                foreach (var variant in item.Variants)
                {
                    MenuItem menuItem = new MenuItem
                    {
                        Id = variant.Id,
                        Name = variant.Name,
                        Detail = variant.Detail,
                        Price = variant.Price,
                        ItemSubCategory = variant.ItemSubCategory,
                        Available = variant.Available,
                        Category = item.Category,
                        //Applicable for Filters
                        FilterTagList = variant.FilterTagList,
                        IsNonVeg = variant.IsNonVeg
                    };

                    variants.Add(new MenuItemWithVariant(menuItem));
                }

                MenuVariantItemsDialogFragment fragment = new MenuVariantItemsDialogFragment(Context, _appAnalytics, _httpClient, _userId, _userName, _inHouseOrderingSettings, variants, item, this, position);

                //Don't do fragment show otherwise we'll get IllegalStateException if user tried to navigate away from the screen
                if (!Context.IsFinishing)
                {
                    fragment.Show(ft, "Variants Item");
                }
                return;
            }
            else if (item.AddOns != null && item.AddOns.Count > 0)
            {
                if (item.Quantity == 1)
                {
                    _appAnalytics.TrackEvent("SingleAddedItemWithAddOnRemove");
                }

                // An add-on item already in the cart cannot be reduced from this row, so an alert
                // appears instead. At quantity 0 the code falls through, and the decrement below
                // is clamped back to 0.
                if (item.Quantity >= 1)
                {
                    GenerateAlert.ShowMessage(Context, Context.Resources.GetString(Resource.String.remove_otheritem), "Alert!", false);
                    return;
                }
            }
            item.Quantity--;

            // Clamps at zero and switches the row back to the Add button, so repeated taps never
            // store a negative count.
            if (item.Quantity <= 0)
            {
                item.Quantity = 0;
                holder.PlusMinusContainer.Visibility = ViewStates.Gone;
                holder.Add.Visibility = ViewStates.Visible;
            }
            ((MenuQuickScanViewActivity)Context).OnQuantityChange(item.Id, item.Category.Name, item.Category.OrderId, item.Quantity);
            // The activity is told first, and then the row's text is updated from the same value,
            // so both always show the same quantity.
            holder.Quantity.Text = Convert.ToString(item.Quantity);

            Toast toast = Toast.MakeText(Context, Constants.ITEMREMOVEDTOAST, ToastLength.Short);
            toast.SetGravity(GravityFlags.Bottom, 0, 30);
            toast.Show();

            // Saves the new quantity, including zero, for items without add-ons.
            PersistSelectedItems(item);

            if (_source == 2)
            {
                _appAnalytics.TrackEvent("RelatedItem-Item-Removed");
            }

            // Asks the activity to rebuild its options menu, so menu content that depends on the
            // cart can refresh.
            Context.InvalidateOptionsMenu();
        }

        void IncreaseQuantity(MenuQuickScanItemViewHolder holder)
        {
            int position = holder.AdapterPosition;
            if (position < 0)
            {
                return;
            }
            var item = Items[position];

            // The category-specific click event is sent only when the displayed category has a
            // negative OrderId.
            if (DisplayedMenuCategory != null && DisplayedMenuCategory.OrderId < 0)
            {
                _appAnalytics.TrackClickEvent(DisplayedMenuCategory.Name + "-Item-Added", Context.Title);
            }

            // Variant rows are wrapped as MenuItem copies that keep the parent's Category, so the
            // dialog receives each variant as a separate item.
            if (item.Variants != null && item.Variants.Count > 0)
            {
                List<MenuItemWithVariant> variants = new List<MenuItemWithVariant>();
                foreach (var variant in item.Variants)
                {
                    MenuItem menuItem = new MenuItem
                    {
                        Id = variant.Id,
                        Name = variant.Name,
                        Detail = variant.Detail,
                        Price = variant.Price,
                        ItemSubCategory = variant.ItemSubCategory,
                        Available = variant.Available,
                        Category = item.Category,
                        NutritionCount = variant.NutritionCount,
                        AccumlateiveRating = variant.AccumlateiveRating,
                        TotalRating = variant.TotalRating,
                        ServingSize = variant.ServingSize,
                        CompleteImagePath = variant.ImagePath,
                        VideoPath = variant.VideoPath,
                        //Applicable for Filters
                        FilterTagList = variant.FilterTagList,
                        IsNonVeg = variant.IsNonVeg
                    };

                    variants.Add(new MenuItemWithVariant(menuItem));
                }

                if (!Context.IsFinishing)
                {
                    FragmentTransaction ft = ((AppCompatActivity)Context).SupportFragmentManager.BeginTransaction();
                    MenuVariantItemsDialogFragment fragment = new MenuVariantItemsDialogFragment(Context, _appAnalytics, _httpClient, _userId, _userName, _inHouseOrderingSettings, variants, item, this, position);
                    fragment.Show(ft, "Variants Item");
                }
            }
            else if (item.AddOns != null && item.AddOns.Count > 0)
            {
                FragmentTransaction ft = ((AppCompatActivity)Context).SupportFragmentManager.BeginTransaction();
                List<AddOnListItemViewModal> viewModal = new List<AddOnListItemViewModal>();

                // Groups add-ons by their Rule object, used as the dictionary key. The same Rule
                // instance adds to one list.
                Dictionary<AddOnRuleGroup, List<MenuItemAddOn>> addOnGroup = new Dictionary<AddOnRuleGroup, List<MenuItemAddOn>>();
                foreach (var addOn in item.AddOns)
                {
                    if (!addOnGroup.ContainsKey(addOn.Rule))
                    {
                        addOnGroup.Add(addOn.Rule, new List<MenuItemAddOn>());
                    }

                    addOnGroup[addOn.Rule].Add(addOn);
                }

                // Builds a flat list for the dialog in which each rule group is a title row
                // followed by its add-ons. Groups are sorted by OrderId and then Name, and add-ons
                // within a group by price and then name. For example, rule Size (OrderId 1) and
                // rule Extras (OrderId 2) give: Size title, size add-ons from cheapest up, then
                // Extras title and its add-ons.
                foreach (var group in addOnGroup.OrderBy(x => x.Key.OrderId).ThenBy(x => x.Key.Name))
                {
                    viewModal.Add(new AddOnListItemViewModal { AddOnItem = null, Rule = group.Key, Selected = false, Title = group.Key.Name, Type = AddOnItemAdapterType.GroupTitle });
                    // The add-ons for each group are matched by Rule.Id against the original list,
                    // not taken from the dictionary's list.
                    foreach (var addOnItem in item.AddOns.Where(x => x.Rule.Id == group.Key.Id).OrderBy(x => x.AddOnItem.Price).ThenBy(x => x.AddOnItem.Name))
                    {
                        viewModal.Add(new AddOnListItemViewModal { AddOnItem = addOnItem.AddOnItem, Selected = false, Title = string.Empty, Type = AddOnItemAdapterType.Item, Rule = addOnItem.Rule });
                    }
                }

                if (!Context.IsFinishing)
                {
                    AddOnMenuItemsDialogFragment fragment = new AddOnMenuItemsDialogFragment(Context, viewModal, item, this, position);
                    fragment.Show(ft, "Add On Item");
                }
            }
            else
            {
                item.Quantity++;
                ((MenuQuickScanViewActivity)Context).OnQuantityChange(item.Id, item.Category.Name, item.Category.OrderId, item.Quantity);

                // The offer snackbar appears only on the first unit added, with a parent view to
                // attach to, a popup-enabled offer with a non-blank message, and DataHolder's
                // approval for that offer id. In every other case the suggestion bar is tried
                // instead, so each add shows at most one of the two.
                if (_parentView != null && item.Quantity == 1 && item.Offer != null && item.Offer.ShowPopup && DataHolder.GetInstance.ShouldDisplaySnackbar(item.Offer.Id) && !string.IsNullOrWhiteSpace(item.Offer.SnackbarMessage))
                {
                    Snackbar snackbar = Snackbar.Make(_parentView, item.Offer.SnackbarMessage, Snackbar.LengthLong);

                    snackbar.SetAction("Ok", (Android.Views.View obj) =>
                    {
                        try
                        {
                            _appAnalytics.TrackEvent("Offer-Snackbar-OK-Clicked");
                        }
                        catch { };
                    });

                    // The explicit 10000 ms duration replaces the LengthLong set in Make.
                    snackbar.SetDuration(10000);
                    snackbar.Show();

                    if (item.Offer.Id != null)
                    {
                        // The offer id is recorded in DataHolder's snackbar map after showing, but
                        // only when it is not null.
                        DataHolder.GetInstance.AddOfferIdToSnackbarMap(item.Offer.Id);
                    }
                }
                else
                {
                    // The result is not used here, because this branch has already incremented the
                    // quantity whether or not a suggestion appears.
                    ShowSuggestions(position);
                }

                holder.Quantity.Text = Convert.ToString(item.Quantity);

                PersistSelectedItems(item);

                Context.InvalidateOptionsMenu();

                Toast toast = Toast.MakeText(Context, Constants.ITEMADDEDTOAST, ToastLength.Short);
                // This toast sits 250 pixels above the bottom, while the removal toast sits at 30.
                toast.SetGravity(GravityFlags.Bottom, 0, 250);
                toast.Show();

                if (_source == 2)
                {
                    _appAnalytics.TrackEvent("RelatedItem-Item-Added");
                }
            }
        }

        /// <summary>
        /// Only items without add-ons are written to the order file here. Add-on items are not
        /// saved through this method. The last two arguments are always passed as null.
        /// </summary>
        void PersistSelectedItems(MenuItemWithVariant item)
        {
            if (item.AddOns == null || item.AddOns.Count == 0)
            {
                AndroidBasedMethods.SerializeOrderItem(Context, DataHolder.GetInstance.GetSelectedRestauratId(Context), DataHolder.GetInstance.GetCurrentRunningOrderId(Context), item.Id, item.Name, item.Price, item.Quantity, item.Category.Name, item.Variants, item.ClientId, null, null);
            }
        }

        static readonly Random rnd = new Random();
    }
}
