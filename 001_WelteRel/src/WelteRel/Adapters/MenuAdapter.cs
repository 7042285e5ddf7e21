/*
 * Binds a list of menu items to recyclable card views in a RecyclerView and handles the taps on
 * those cards: picture and video previews, expanding or collapsing descriptions, and adding or
 * removing items from the running order. OnCreateViewHolder inflates a card and wires its click
 * handlers once. OnBindViewHolder then refills every field of the card for whichever item the
 * holder currently shows. Quantity changes go through IncreaseQuantity and ReduceQuantity. Items
 * with variants or add-ons open a dialog that receives this adapter and the position, while plain
 * items change their quantity in place and are saved through PersistSelectedItems. After an add,
 * the adapter may show an offer snackbar or a suggestion panel, and DataHolder's shared singleton
 * state decides whether either appears again.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using WelteRel.DialogFragment;
using WelteRel.Utility;
using WelteRel.ViewHolder;
using Google.Android.Material.Snackbar;
using Square.Picasso;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using IxvoMex.Utility;

namespace WelteRel.Adapters
{
    /// <summary>
    /// Context must be an AppCompatActivity and Items must be assigned before the list is shown,
    /// because ItemCount and every handler read them directly and the dialog code casts Context.
    /// </summary>
    public class MenuAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// When null or not active, the quantity controls are hidden on every card, so this setting
        /// alone decides whether ordering is possible from this list.
        /// </summary>
        private readonly InHouseOrderingSettings _inHouseOrderingSettings;
        private readonly bool _showCategoryName;
        private readonly bool _showRelatedItem;
        private readonly bool _showDetailIcon;
        /// <summary>
        /// Only the value 2 is checked; it adds the RelatedItem analytics events on adds and
        /// removals.
        /// </summary>
        private readonly int _source;
        /// <summary>
        /// Anchor view for the offer snackbar; when null, IncreaseQuantity never shows a snackbar
        /// and goes straight to suggestions.
        /// </summary>
        private readonly View _parentView;

        /// <summary>
        /// Optional panel shared by all rows; a single instance is reused for every suggestion, so
        /// a newer suggestion overwrites the text and button tags of an older one.
        /// </summary>
        private readonly View _suggestionViewLayout;
        private readonly TextView _message;
        private readonly Button _no;
        private readonly Button _yes;

        private readonly IAppAnalytics _appAnalytics;
        private readonly int _userId;
        private readonly string _userName;
        private readonly IHttpClient _httpClient;

        public MenuAdapter(IAppAnalytics appAnalytics, IHttpClient httpClient, int userId, string userName, InHouseOrderingSettings inHouseOrderingSettings, bool showCategoryName, bool showRelatedItem, bool showDetailICon = false, int source = 0, View parentView = null, View suggestionViewLayout = null)
        {
            _inHouseOrderingSettings = inHouseOrderingSettings;
            _showCategoryName = showCategoryName;
            _showRelatedItem = showRelatedItem;
            _showDetailIcon = showDetailICon;
            _source = source;
            _parentView = parentView;

            _suggestionViewLayout = suggestionViewLayout;

            _appAnalytics = appAnalytics;
            _httpClient = httpClient;

            _userId = userId;
            _userName = userName;

            // The message and the two buttons are looked up once here and stay null without a
            // panel; ShowSuggestions checks the panel before touching them.
            if (_suggestionViewLayout != null)
            {
                _message = _suggestionViewLayout.FindViewById<TextView>(Resource.Id.message);
                _no = _suggestionViewLayout.FindViewById<Button>(Resource.Id.dialogButtonNO);
                _yes = _suggestionViewLayout.FindViewById<Button>(Resource.Id.dialogButtonOK);
            }
        }

        public override int ItemCount => Items.Count;

        public Activity Context { get; set; }
        public Category DisplayedMenuCategory { get; set; }
        public List<MenuItemWithVariant> Items { get; set; }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The else-if chain logs only the highest bracket reached: position 25 logs the
            // 20_plus event, position 7 logs 5_plus, and positions 0 to 5 log nothing. The event
            // fires on every bind, including rebinds while scrolling back.
            if (position > 20)
            {
                _appAnalytics.TrackEvent("MenuListScrolled_20_plus");
            }
            else if (position > 10)
            {
                _appAnalytics.TrackEvent("MenuListScrolled_10_plus");
            }
            else if (position > 5)
            {
                _appAnalytics.TrackEvent("MenuListScrolled_5_plus");
            }

            var viewHolder = (MenuViewHolder)holder;

            var item = Items[position];

            // Cards are recycled, so every field below is first reset to hidden or empty and then
            // filled from the item; skipping a reset would let a previous item's text or
            // visibility show on this one.
            viewHolder.PlayStopVideo.Text = string.IsNullOrWhiteSpace(item.PlayVideoText) ? "Play Video" : item.PlayVideoText;

            if (_inHouseOrderingSettings != null && _inHouseOrderingSettings.Status == (int)InHouseOrderingStatus.Active)
            {
                viewHolder.Increase.Visibility = ViewStates.Visible;
                viewHolder.Reduce.Visibility = ViewStates.Visible;
                viewHolder.Quantity.Visibility = ViewStates.Visible;
            }
            else
            {
                viewHolder.Increase.Visibility = ViewStates.Gone;
                viewHolder.Reduce.Visibility = ViewStates.Gone;
                viewHolder.Quantity.Visibility = ViewStates.Gone;
            }

            viewHolder.Name.Text = item.Name;

            viewHolder.Description.Visibility = ViewStates.Gone;
            viewHolder.Description.Text = string.Empty;
            if (!string.IsNullOrEmpty(item.Detail))
            {
                viewHolder.Description.Visibility = ViewStates.Visible;

                // A preview is shown only when the item is in its collapsed state and a read-more
                // option exists; otherwise the full Detail is shown even if the flag is set.
                if (item.ReadLessCurrentStateOn && item.ShowReadMoreOption)
                {
                    viewHolder.Description.Text = item.DetailPreview;
                }
                else
                {
                    viewHolder.Description.Text = item.Detail;
                }
            }

            viewHolder.NutritionCountLayout.Visibility = ViewStates.Gone;
            viewHolder.NutritionCount.Text = string.Empty;
            if (!string.IsNullOrWhiteSpace(item.NutritionCount))
            {
                viewHolder.NutritionCount.Text = item.NutritionCount;
                viewHolder.NutritionCountLayout.Visibility = ViewStates.Visible;
            }

            viewHolder.IngreditentsLayout.Visibility = ViewStates.Gone;
            viewHolder.Ingreditents.Text = string.Empty;
            if (!string.IsNullOrWhiteSpace(item.Ingredients))
            {
                viewHolder.Ingreditents.Text = item.Ingredients;
                viewHolder.IngreditentsLayout.Visibility = ViewStates.Visible;
            }

            viewHolder.ServeSizeLayout.Visibility = ViewStates.Gone;
            viewHolder.ServeSize.Text = string.Empty;
            // The item's own serving size shows first. With variants whose smallest serving size
            // is positive and whose sizes differ, it is replaced by a range: variants serving 2
            // and 4 give "Good for 2 to 4 people", while variants all serving 3 keep the item's
            // own text.
            if (item.ServingSize > 0)
            {
                viewHolder.ServeSize.Text = string.Format("Good for {0} people", item.ServingSize);
                viewHolder.ServeSizeLayout.Visibility = ViewStates.Visible;

                if (item.Variants != null && item.Variants.Count > 0)
                {
                    if (item.Variants.Min(x => x.ServingSize) > 0)
                    {
                        int minServingSets = item.Variants.Min(x => x.ServingSize);
                        int maxServingSets = item.Variants.Max(x => x.ServingSize);
                        if (maxServingSets > minServingSets)
                        {
                            viewHolder.ServeSize.Text = string.Format("Good for {0} to {1} people", minServingSets, maxServingSets);
                        }
                    }
                }
            }

            // Assumes item.Category is not null; the category line is always filled but only made
            // visible when _showCategoryName is set.
            viewHolder.Category.TextFormatted = AndroidBasedMethods.FromHtml("In " + UtilityMethods.GetStandOutTextHtml(item.Category.Name));

            viewHolder.OfferDescription.Visibility = ViewStates.Gone;
            viewHolder.OffersIndicator.Visibility = ViewStates.Gone;
            // Resets the strike-through from a previously bound item, so only items with a cheaper
            // offer show a struck price.
            viewHolder.Price.PaintFlags = PaintFlags.AntiAlias;
            viewHolder.OfferPrice.Text = string.Empty;
            viewHolder.OfferPrice.Visibility = ViewStates.Gone;

            // Without variants, the item's own price is shown, and an offer struck against it only
            // when the offer is lower. With variants, the cheapest variant price is shown as a
            // starting price and no offer price is given, though the offer description still
            // appears.
            if (item.Variants == null || item.Variants.Count == 0)
            {
                viewHolder.Price.Text = UtilityMethods.GetFormattedAmount(item.Price);
                if (item.Offer != null)
                {
                    if (item.Offer.Price < item.Price)
                    {
                        viewHolder.OfferPrice.Visibility = ViewStates.Visible;
                        viewHolder.Price.PaintFlags = PaintFlags.StrikeThruText | PaintFlags.AntiAlias;
                        viewHolder.OfferPrice.Text = string.Format("{0}{1}*", Constants.RupeeSymbol, item.Offer.Price);
                    }

                    viewHolder.OfferDescription.Text = item.Offer.InlineDescription;
                    viewHolder.OfferDescription.Visibility = ViewStates.Visible;
                    viewHolder.OffersIndicator.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                viewHolder.Price.Text = string.Format("Starts from {0} {1}", Constants.RupeeSymbol, item.Variants.Min(x => x.Price));
                if (item.Offer != null)
                {
                    viewHolder.OfferDescription.Text = item.Offer.InlineDescription;
                    viewHolder.OfferDescription.Visibility = ViewStates.Visible;
                    viewHolder.OffersIndicator.Visibility = ViewStates.Visible;
                }
            }

            viewHolder.Category.Visibility = _showCategoryName ? ViewStates.Visible : ViewStates.Gone;
            viewHolder.GoToDetails.SetImageResource(Resource.Drawable.big_symbol);

            // Cancels any image load still pending for this recycled ImageView so a slow download
            // for an earlier item cannot land on this card.
            Picasso.Get().CancelRequest(viewHolder.Pic);
            if (!string.IsNullOrEmpty(item.CompleteImagePath))
            {
                Picasso.Get().Load(item.CompleteImagePath).Resize(200, 200).Placeholder(Resource.Drawable.no_image_icon).Into(viewHolder.Pic);
            }
            else
            {
                viewHolder.Pic.SetImageResource(Resource.Drawable.default_backdrop_icon);
            }


            if (item.TotalRating > 0)
            {
                viewHolder.ItemTotalRating.Visibility = ViewStates.Visible;
                viewHolder.Ratingbar.Visibility = ViewStates.Visible;
                // The average rating is rounded to one decimal. For example, an accumulated 40
                // over 10 ratings gives 4, shown as "(4.0) 10 times"; exactly one rating uses the
                // singular "time".
                viewHolder.Ratingbar.Rating = (float)Math.Round((item.AccumlateiveRating / item.TotalRating), 1);
                viewHolder.ItemTotalRating.Text = string.Format("({0:0.0##}) {1} {2}", viewHolder.Ratingbar.Rating, item.TotalRating, item.TotalRating > 1 ? "times" : "time");
            }
            else
            {
                // Unrated items still show an empty rating bar and an empty count, rather than
                // hiding them.
                viewHolder.ItemTotalRating.Visibility = ViewStates.Visible;
                viewHolder.ItemTotalRating.Text = string.Empty;
                viewHolder.Ratingbar.Rating = 0;
                viewHolder.Ratingbar.Visibility = ViewStates.Visible;
            }

            viewHolder.GoToDetails.Visibility = ViewStates.Gone;

            viewHolder.Quantity.Text = item.Quantity.ToString();

            // Variants take precedence over add-ons for the customization label; the variant names
            // are joined with slashes, e.g. "Small/Large".
            if (item.Variants != null && item.Variants.Count > 0)
            {
                viewHolder.CustomizationText.Text = string.Format("{0}: {1}", Context.Resources.GetString(Resource.String.customizableDish),
                    string.Join("/", item.Variants.Select(x => x.Name)));

                viewHolder.CustomizationText.Visibility = ViewStates.Visible;
            }
            else if (item.AddOns != null && item.AddOns.Count > 0)
            {
                viewHolder.CustomizationText.Text = Context.Resources.GetString(Resource.String.customizableAddOns);
                viewHolder.CustomizationText.Visibility = ViewStates.Visible;
            }
            else
            {
                viewHolder.CustomizationText.Visibility = ViewStates.Gone;
            }

            // Hides the divider under the last row only.
            viewHolder.Separator.Visibility = position + 1 == ItemCount ? ViewStates.Gone : ViewStates.Visible;

            viewHolder.ViewMoreDetails.Visibility = item.ShowReadMoreOption ? ViewStates.Visible : ViewStates.Gone;

            viewHolder.ViewMoreDetails.Text = item.ReadLessCurrentStateOn ? Context.Resources.GetString(Resource.String.viewLess) : Context.Resources.GetString(Resource.String.viewMore);

            viewHolder.PlayStopVideo.Visibility = !string.IsNullOrEmpty(item.VideoPath) ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Handlers are attached once per holder, not per bind, so each handler reads
        /// holder.AdapterPosition when tapped to find the item the holder currently shows.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.menu_item_card, parent, false);

            MenuViewHolder viewHolder = new MenuViewHolder(itemView);

            viewHolder.Pic.Click += delegate
            {
                ShowDishPic(viewHolder);
            };
            viewHolder.PlayStopVideo.Click += delegate
            {
                ShowDishVideo(viewHolder);
            };
            viewHolder.Reduce.Click += delegate
            {
                ReduceQuantity(viewHolder);
            };
            viewHolder.Increase.Click += delegate
            {
                IncreaseQuantity(viewHolder);
            };
            viewHolder.ViewMoreDetails.Click += delegate
            {
                ViewMoreDescription(viewHolder);
            };

            return viewHolder;
        }

        /// <summary>
        /// Shows the suggestion panel for the item at position when it has related or alternate
        /// items that are not yet in the cart. Returns false when the panel was shown and true
        /// otherwise. Alternate items take precedence when both lists are non-empty.
        /// </summary>
        public bool ShowSuggestions(int position)
        {
            bool populateItems = true;

            if (_suggestionViewLayout != null &&
                ((Items[position].RelatedItems != null && Items[position].RelatedItems.Count > 0) || (Items[position].AlternateItems != null && Items[position].AlternateItems.Count > 0)))
            {
                // DataHolder decides, per item id, whether a suggestion may be shown again; when
                // it refuses, nothing is shown and true is returned.
                if (DataHolder.GetInstance.ShouldDisplaySuggestion(Items[position].Id))
                {
                    bool isAlternateItem = Items[position].AlternateItems != null && Items[position].AlternateItems.Count > 0;

                    // Keeps only candidates that are absent from the saved order for the current
                    // restaurant and running order, or present with quantity zero, so items
                    // already added are not suggested.
                    List<MenuItem> items = (isAlternateItem ? Items[position].AlternateItems : Items[position].RelatedItems).Where(x =>
                    {
                        MenuItemWithVariant selectedItemFromCart = AndroidBasedMethods.SearchMenuItem(DataHolder.GetInstance.GetSelectedRestauratId(Context), DataHolder.GetInstance.GetCurrentRunningOrderId(Context), x.Id);
                        return selectedItemFromCart == null || selectedItemFromCart.Quantity == 0;
                    }).ToList();

                    int count = items.Count;

                    if (count > 0)
                    {
                        _appAnalytics.TrackEvent(isAlternateItem ? "AlternateSuggestionSnackbar" : "RelatedSuggestionSnackbar");

                        // The hiding deadline is set 10 seconds ahead, but each timer below checks
                        // it after 12 seconds. A panel shown at 0 s and replaced at 5 s moves the
                        // deadline to 15 s, so the first timer at 12 s leaves it visible and the
                        // second timer at 17 s hides it.
                        DataHolder.GetInstance.MenuSuggestionLayoutHidingTime = DateTime.Now.AddSeconds(10).Ticks;

                        string baseItemName = Items[position].Name;
                        // The message names at most two suggestions, even when more candidates
                        // passed the filter.
                        string itemName1 = items[0].Name;

                        if (isAlternateItem)
                        {
                            if (count == 1)
                            {
                                _message.TextFormatted = AndroidBasedMethods.FromHtml("You can also try <b>" + itemName1 + "</b>. Check & Add now?");
                            }
                            else
                            {
                                string itemName2 = items[1].Name;
                                _message.TextFormatted = AndroidBasedMethods.FromHtml("You can also try <b>" + itemName1 + "</b> or <b>" + itemName2 + "</b>. Check & Add now?");
                            }
                        }
                        else
                        {
                            if (count == 1)
                            {
                                _message.TextFormatted = AndroidBasedMethods.FromHtml("Many guests have ordered <b>" + itemName1 + "</b> with " + baseItemName + ". Check & Add now?");
                            }
                            else
                            {
                                string itemName2 = items[1].Name;
                                _message.TextFormatted = AndroidBasedMethods.FromHtml("Many guests have ordered <b>" + itemName1 + "</b> and <b>" + itemName2 + "</b> with " + baseItemName + ". Check & Add now?");
                            }
                        }

                        _suggestionViewLayout.Visibility = ViewStates.Visible;

                        populateItems = false;

                        // The row position is stored as a tag on each button, presumably for the
                        // button handlers set elsewhere to read. Because the panel is shared, a
                        // later suggestion overwrites these tags.
                        _no.SetTag(Resource.Id.dialogButtonNO, position);
                        _yes.SetTag(Resource.Id.dialogButtonOK, position);

                        // Waits on a thread-pool thread and hides the panel on the UI thread,
                        // since views may only be changed from the UI thread.
                        ThreadPool.QueueUserWorkItem(async o =>
                        {
                            await Task.Delay(12000).ConfigureAwait(false);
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

            return populateItems;
        }

        private static readonly Random rnd = new Random();

        /// <summary>
        /// Toggles one item between full and preview description, mirroring the text choice in
        /// OnBindViewHolder. The flag is flipped last, so a later rebind shows the same state.
        /// DataHolder is also updated so the state is recorded by item id.
        /// </summary>
        private void ViewMoreDescription(MenuViewHolder holder)
        {
            _appAnalytics.TrackEvent("ViewMoreDetail-MenuList");

            // Category click events are logged only for categories with a negative OrderId.
            if (DisplayedMenuCategory != null && DisplayedMenuCategory.OrderId < 0)
            {
                _appAnalytics.TrackClickEvent(DisplayedMenuCategory.Name + "-ViewMoreDetail-MenuList", Context.Title);
            }

            int position = holder.AdapterPosition;
            // A negative AdapterPosition means the holder is no longer bound to a row, e.g. during
            // removal, so the tap is ignored.
            if (position < 0)
            {
                return;
            }
            var item = Items[position];

            holder.Description.Text = string.Empty;
            holder.Description.Visibility = ViewStates.Gone;
            // Flag set means the preview is currently shown: switch to the full Detail and relabel
            // the button with the viewMore text. Otherwise switch to DetailPreview with the
            // viewLess text.
            if (item.ReadLessCurrentStateOn)
            {
                DataHolder.GetInstance.AddMenuItemInViewMoreState(item.Id);

                if (!string.IsNullOrEmpty(item.Detail))
                {
                    holder.Description.Visibility = ViewStates.Visible;
                    holder.Description.Text = item.Detail;
                }

                holder.ViewMoreDetails.Text = Context.Resources.GetString(Resource.String.viewMore);
            }
            else
            {
                DataHolder.GetInstance.RemoveMenuItemFromViewMoreState(item.Id);

                if (!string.IsNullOrWhiteSpace(item.Detail))
                {
                    holder.Description.Visibility = ViewStates.Visible;
                    holder.Description.Text = item.DetailPreview;
                }

                holder.ViewMoreDetails.Text = Context.Resources.GetString(Resource.String.viewLess);
            }

            item.ReadLessCurrentStateOn = !item.ReadLessCurrentStateOn;
        }

        /// <summary>
        /// Opens a preview dialog for the tapped item's image. Nothing opens when the item has no
        /// image path, and the dialog is not shown while the activity is finishing.
        /// </summary>
        private void ShowDishPic(MenuViewHolder holder)
        {
            int position = holder.AdapterPosition;
            if (position < 0)
            {
                return;
            }

            _appAnalytics.TrackEvent("MenuItemPic");

            if (DisplayedMenuCategory != null && DisplayedMenuCategory.OrderId < 0)
            {
                _appAnalytics.TrackClickEvent(DisplayedMenuCategory.Name + "-MenuItemPic", Context.Title);
            }


            var item = Items[position];

            if (!string.IsNullOrEmpty(item.CompleteImagePath))
            {
                var transaction = ((AppCompatActivity)Context).SupportFragmentManager.BeginTransaction();

                List<KeyValuePair<string, string>> imagePaths = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(item.CompleteImagePath, item.Name) };

                ImagePreviewDialogFragment dialog = new ImagePreviewDialogFragment(Context, _httpClient, _appAnalytics, _userId, _userName, item.Id, item.Name, imagePaths, item.Detail);
                if (!Context.IsFinishing)
                {
                    dialog.Show(transaction, "Preview");
                }
            }
        }

        private void ShowDishVideo(MenuViewHolder holder)
        {
            int position = holder.AdapterPosition;
            if (position < 0)
            {
                return;
            }

            if (DisplayedMenuCategory != null && DisplayedMenuCategory.OrderId < 0)
            {
                _appAnalytics.TrackClickEvent(DisplayedMenuCategory.Name + "-Played-Video", Context.Title);
            }

            // Logs the button's current label, which is the item's PlayVideoText or "Play Video"
            // as set during binding.
            _appAnalytics.TrackClickEvent(holder.PlayStopVideo.Text);

            var transaction = ((AppCompatActivity)Context).SupportFragmentManager.BeginTransaction();
            // The item name is passed twice, in two separate argument positions of the dialog
            // constructor.
            PlayVideoDialogFragment dialog = new PlayVideoDialogFragment(Context, _userId, _userName, _httpClient, _appAnalytics, Items[position].Id, Items[position].Name, Items[position].VideoPath, Items[position].Name, "Dish Video", false);
            if (!Context.IsFinishing)
            {
                dialog.Show(transaction, "Play Video");
            }
        }

        /// <summary>
        /// Lowers the quantity of a plain item by one and saves it. Items with variants open the
        /// variant dialog instead. Items with add-ons cannot be reduced here while any are in the
        /// order.
        /// </summary>
        private void ReduceQuantity(MenuViewHolder holder)
        {
            
            int position = holder.AdapterPosition;
            if (position < 0)
            {
                return;
            }
            var item = Items[position];

            if (item.Variants != null && item.Variants.Count > 0)
            {
                var transaction = ((AppCompatActivity)Context).SupportFragmentManager.BeginTransaction();

                List<MenuItemWithVariant> variantsList = new List<MenuItemWithVariant>();
                // Builds a MenuItem per variant carrying the variant's own id, name, price and
                // tags, with the parent's category. Fewer fields are copied here than in
                // IncreaseQuantity.
                foreach (MenuItemVariant x in item.Variants)
                {
                    MenuItem menuItem = new MenuItem()
                    {
                        Id = x.Id,
                        Name = x.Name,
                        Detail = x.Detail,
                        Price = x.Price,
                        ItemSubCategory = x.ItemSubCategory,
                        Available = x.Available,
                        Category = item.Category,
                        FilterTagList = x.FilterTagList,
                        IsNonVeg = x.IsNonVeg
                    };

                    variantsList.Add(new MenuItemWithVariant(menuItem));
                }

                MenuVariantItemsDialogFragment dialog = new MenuVariantItemsDialogFragment(Context, _appAnalytics, _httpClient, _userId, _userName, _inHouseOrderingSettings, variantsList, item, this, position);
                if (!Context.IsFinishing)
                {
                    dialog.Show(transaction, "Variants Item");
                }
                // The variant dialog receives this adapter and the position and handles the change
                // itself, so nothing else is done here.
                return;
            }
            else if (item.AddOns != null && item.AddOns.Count > 0)
            {
                // The alert is shown for any quantity of at least one; quantity one only adds an
                // extra analytics event first.
                if (item.Quantity == 1)
                {
                    _appAnalytics.TrackEvent("SingleAddedItemWithAddOnRemove");
                }

                if (item.Quantity >= 1)
                {
                    GenerateAlert.ShowMessage(Context, Context.Resources.GetString(Resource.String.addOnBundledItemCanNotReduceAlertMessage), "Alert!", false);
                    return;
                }
            }

            // Quantity zero is left unchanged with no toast and no save, so repeated taps on an
            // empty item do nothing.
            if (item.Quantity <= 0)
            {
                return;
            }

            item.Quantity -= 1;
            // Clamps at zero in case the stored quantity was not a whole positive count.
            if (item.Quantity <= 0)
            {
                item.Quantity = 0;
            }

            holder.Quantity.Text = Convert.ToString(item.Quantity);

            Toast toast = Toast.MakeText(Context, Constants.ITEMREMOVEDTOAST, ToastLength.Short);
            toast.SetGravity(GravityFlags.Bottom, 0, 30);
            toast.Show();

            // Saves the new quantity to the stored order before the options menu is invalidated,
            // so the menu is rebuilt from saved data.
            PersistSelectedItems(item);

            if (_source == 2)
            {
                _appAnalytics.TrackEvent("RelatedItem-Item-Removed");
            }

            // Causes the activity to rebuild its options menu, which reflects the changed order.
            Context.InvalidateOptionsMenu();
        }

        /// <summary>
        /// Adds the tapped item. Variant items open the variant chooser, add-on items open the
        /// add-on chooser, and plain items go up by one, are saved, and may trigger an offer
        /// snackbar or a suggestion.
        /// </summary>
        private void IncreaseQuantity(MenuViewHolder holder)
        {
            int position = holder.AdapterPosition;
            if (position < 0)
            {
                return;
            }
            var item = Items[position];

            if (DisplayedMenuCategory != null && DisplayedMenuCategory.OrderId < 0)
            {
                _appAnalytics.TrackClickEvent(DisplayedMenuCategory.Name + "-Item-Added", Context.Title);
            }

            if (item.Variants != null && item.Variants.Count > 0)
            {
                List<MenuItemWithVariant> variantsList = new List<MenuItemWithVariant>();
                foreach (MenuItemVariant x in item.Variants)
                {
                    // This copy of the variant includes rating, serving size, image and video, so
                    // the chooser can show them; the image goes to CompleteImagePath from the
                    // variant's ImagePath.
                    MenuItem menuItem = new MenuItem()
                    {
                        Id = x.Id,
                        Name = x.Name,
                        Detail = x.Detail,
                        Price = x.Price,
                        ItemSubCategory = x.ItemSubCategory,
                        Available = x.Available,
                        Category = item.Category,
                        NutritionCount = x.NutritionCount,
                        AccumlateiveRating = x.AccumlateiveRating,
                        TotalRating = x.TotalRating,
                        ServingSize = x.ServingSize,
                        CompleteImagePath = x.ImagePath,
                        VideoPath = x.VideoPath,
                        FilterTagList = x.FilterTagList,
                        IsNonVeg = x.IsNonVeg
                    };

                    variantsList.Add(new MenuItemWithVariant(menuItem));
                }

                // While the activity is finishing, neither the dialog nor any other action
                // follows.
                if (!Context.IsFinishing)
                {
                    var transaction = ((AppCompatActivity)Context).SupportFragmentManager.BeginTransaction();
                    MenuVariantItemsDialogFragment dialog = new MenuVariantItemsDialogFragment(Context, _appAnalytics, _httpClient, _userId, _userName, _inHouseOrderingSettings, variantsList, item, this, position);
                    dialog.Show(transaction, "Variants Item");
                    return;
                }
            }
            else if (item.AddOns != null && item.AddOns.Count > 0)
            {
                var transaction = ((AppCompatActivity)Context).SupportFragmentManager.BeginTransaction();

                List<AddOnListItemViewModal> addOnItems = new List<AddOnListItemViewModal>();
                // Groups the add-ons by rule. The dictionary key is the Rule object itself, while
                // the child rows below are matched by Rule.Id.
                Dictionary<AddOnRuleGroup, List<MenuItemAddOn>> rulesMap = new Dictionary<AddOnRuleGroup, List<MenuItemAddOn>>();
                foreach (MenuItemAddOn x in item.AddOns)
                {
                    if (!rulesMap.ContainsKey(x.Rule))
                    {
                        rulesMap.Add(x.Rule, new List<MenuItemAddOn>());
                    }
                    rulesMap[x.Rule].Add(x);
                }

                // Produces a flat list for the dialog: one header row per rule, ordered by rule
                // OrderId then name, each followed by its add-ons ordered by price then name. For
                // example, rule A (OrderId 1) with add-ons priced 30 and 10 yields header A, then
                // 10, then 30.
                foreach (var x in rulesMap.ToList().OrderBy(x => x.Key.OrderId).ThenBy(x => x.Key.Name))
                {
                    addOnItems.Add(new AddOnListItemViewModal { AddOnItem = null, Rule = x.Key, Selected = false, Title = x.Key.Name, Type = (int)AddOnItemViewType.Header });

                    foreach (MenuItemAddOn y in item.AddOns.Where(y => y.Rule.Id == x.Key.Id).OrderBy(x => x.AddOnItem.Price).ThenBy(x => x.AddOnItem.Name))
                    {
                        addOnItems.Add(new AddOnListItemViewModal { AddOnItem = y.AddOnItem, Selected = false, Title = string.Empty, Type = (int)AddOnItemViewType.Child, Rule = y.Rule });
                    }
                }

                if (!Context.IsFinishing)
                {
                    AddOnMenuItemsDialogFragment dialog = new AddOnMenuItemsDialogFragment(Context, addOnItems, item, this, position);
                    dialog.Show(transaction, "Add On Item");
                    return;
                }
            }
            else
            {
                // Only plain items change quantity in place; the dialogs above handle variant and
                // add-on items.
                item.Quantity += 1;

                // The offer snackbar appears only on the first add (quantity becomes 1), with an
                // anchor view, an offer marked for popup, a non-blank message and DataHolder's
                // approval for that offer id. Otherwise suggestions are tried instead, so one tap
                // never shows both.
                if (_parentView != null && item.Quantity == 1 && item.Offer != null && item.Offer.ShowPopup && DataHolder.GetInstance.ShouldDisplaySnackbar(item.Offer.Id) && !string.IsNullOrWhiteSpace(item.Offer.SnackbarMessage))
                {
                    Snackbar snackbar = Snackbar.Make(_parentView, item.Offer.SnackbarMessage, Snackbar.LengthLong);

                    snackbar.SetAction("Ok", obj =>
                    {
                        // Analytics failures in the snackbar action are swallowed so the tap
                        // cannot crash the UI.
                        try
                        {
                            _appAnalytics.TrackEvent("Offer-Snackbar-OK-Clicked");
                        }
                        catch { }
                    });

                    // Replaces the LengthLong duration given to Make with 10000 ms.
                    snackbar.SetDuration(10000);
                    snackbar.Show();

                    if (item.Offer.Id != null)
                    {
                        // Records the offer id in DataHolder's snackbar map after showing, which
                        // ShouldDisplaySnackbar can consult on later adds.
                        DataHolder.GetInstance.AddOfferIdToSnackbarMap(item.Offer.Id);
                    }
                }
                else
                {
                    ShowSuggestions(position);
                }

                holder.Quantity.Text = Convert.ToString(item.Quantity);
                PersistSelectedItems(item);

                Context.InvalidateOptionsMenu();

                Toast toast = Toast.MakeText(Context, Constants.ITEMADDEDTOAST, ToastLength.Short);
                // This toast sits higher above the bottom edge (250) than the removal toast (30).
                toast.SetGravity(GravityFlags.Bottom, 0, 250);
                toast.Show();

                if (_source == 2)
                {
                    _appAnalytics.TrackEvent("RelatedItem-Item-Added");
                }
            }
        }

        /// <summary>
        /// Writes the item's id, name, price, quantity, category name, variants and client id to
        /// the stored order for the selected restaurant and running order. Items with add-ons are
        /// skipped, so only plain and variant items are saved by this adapter.
        /// </summary>
        private void PersistSelectedItems(MenuItemWithVariant item)
        {
            if (item.AddOns == null || item.AddOns.Count == 0)
            {
                AndroidBasedMethods.SerializeOrderItem(Context,
                    DataHolder.GetInstance.GetSelectedRestauratId(Context),
                    DataHolder.GetInstance.GetCurrentRunningOrderId(Context),
                    item.Id,
                    item.Name,
                    item.Price,
                    item.Quantity,
                    item.Category.Name,
                    item.Variants,
                    item.ClientId,
                    null,
                    null);
            }
        }
    }
}
