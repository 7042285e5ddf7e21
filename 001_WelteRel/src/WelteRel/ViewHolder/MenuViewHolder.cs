/*
 * Caches every view of one full menu item row: picture, name, description, category, prices and
 * offer labels, the rating bar and its total, quantity controls, related-item and customization
 * text, the nutrition, ingredients and serve-size sections, and the details and video buttons. All
 * lookups happen once, in the constructor. The binding code then fills these properties each time
 * the holder is reused, and EventAdded is the only value it can change.
 */
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using Square.Picasso;

namespace WelteRel.ViewHolder
{
    public class MenuViewHolder : RecyclerView.ViewHolder
    {
        public ImageView Increase { get; private set; }
        public ImageView Reduce { get; private set; }
        public TextView RelatedItemText { get; private set; }
        public TextView CustomizationText { get; private set; }
        public ImageView Pic { get; private set; }
        public TextView ItemTotalRating { get; private set; }
        public RatingBar Ratingbar { get; private set; }
        public TextView OfferPrice { get; private set; }
        public TextView OfferDescription { get; private set; }
        public TextView OffersIndicator { get; private set; }
        public TextView Name { get; private set; }
        public TextView Description { get; private set; }
        public TextView Price { get; private set; }
        public ImageView GoToDetails { get; private set; }
        public TextView Category { get; private set; }
        public TextView Quantity { get; private set; }
        public View Separator { get; private set; }
        /// <summary>
        /// Starts false and is never set in this class. Unlike the read-only view properties it has
        /// a public setter, so binding code can change it on a reused holder.
        /// </summary>
        public bool EventAdded { get; set; }

        public TextView NutritionCount { get; private set; }
        public LinearLayout NutritionCountLayout { get; private set;}
        public TextView Ingreditents { get; private set; }
        public LinearLayout IngreditentsLayout { get; private set; }
        public TextView ServeSize { get; private set; }
        public LinearLayout ServeSizeLayout { get; private set; }
        public Button ViewMoreDetails { get; private set; }
        public Button PlayStopVideo { get; private set; }
        public LinearLayout RatingbarContainer { get; private set; }

        /// <summary>
        /// Each FindViewById searches the row's view tree once. An id missing from the inflated
        /// layout leaves its property null, so a layout without one of these views needs a null
        /// check wherever that view is bound.
        /// </summary>
        public MenuViewHolder(View view) : base(view)
        {

            // The separator uses the short id v, which the order and restaurant row holders in
            // this folder also use.
            Separator = view.FindViewById<View>(Resource.Id.v);
            Increase = view.FindViewById<ImageView>(Resource.Id.ivIncreaseQuantity);
            Reduce = view.FindViewById<ImageView>(Resource.Id.ivReduceQuantity);
            RelatedItemText = view.FindViewById<TextView>(Resource.Id.tv_related_item);
            CustomizationText = view.FindViewById<TextView>(Resource.Id.customization);
            Pic = view.FindViewById<ImageView>(Resource.Id.ivItemImage);
            ItemTotalRating = view.FindViewById<TextView>(Resource.Id.tvItemTotalRating);
            Ratingbar = view.FindViewById<RatingBar>(Resource.Id.ratingbar);
            OfferPrice = view.FindViewById<TextView>(Resource.Id.tvOfferPrice);
            OfferDescription = view.FindViewById<TextView>(Resource.Id.tvOfferDescription);
            OffersIndicator = view.FindViewById<TextView>(Resource.Id.tvOfferIndicator);
            Name = view.FindViewById<TextView>(Resource.Id.tvItemName);
            Description = view.FindViewById<TextView>(Resource.Id.tvItemDescription);
            Price = view.FindViewById<TextView>(Resource.Id.tvItemPrice);
            GoToDetails = view.FindViewById<ImageView>(Resource.Id.go_detail);
            Category = view.FindViewById<TextView>(Resource.Id.tvItemCategory);
            Quantity = view.FindViewById<TextView>(Resource.Id.tvItemQty);
            NutritionCount = view.FindViewById<TextView>(Resource.Id.nutritiontext);
            // Nutrition, ingredients and serve size each pair a text view with its enclosing
            // layout, so a whole section can be shown or hidden apart from its text.
            NutritionCountLayout = view.FindViewById<LinearLayout>(Resource.Id.nocal);
            ViewMoreDetails = view.FindViewById<Button>(Resource.Id.rdetails);
            Ingreditents = view.FindViewById<TextView>(Resource.Id.ingredientstext);
            // Ids such as nocal and ingerdients are used exactly as spelled in the layout.
            // Renaming either side breaks the lookup and leaves the property null.
            IngreditentsLayout = view.FindViewById<LinearLayout>(Resource.Id.ingerdients);
            ServeSize = view.FindViewById<TextView>(Resource.Id.servesizetext);
            ServeSizeLayout = view.FindViewById<LinearLayout>(Resource.Id.servesize);
            PlayStopVideo = view.FindViewById<Button>(Resource.Id.btnPlayStopVideo);
            RatingbarContainer = view.FindViewById<LinearLayout>(Resource.Id.ratingbarcontainer);
        }
}
}
