/*
 * Shows one menu item's details, all read from Intent extras, and a star-by-star breakdown of its
 * ratings. BindUILayout stores every view in a field. OnCreate then awaits BindData. BindData
 * fills or hides each section depending on whether its extra is blank or zero, and wires the video
 * button to ShowDishVideo. When the item has been rated, BindData also fetches the rating list
 * from MenuService and hands it to BindRatingUI once for each star from 1 to 5. BindData's rating
 * load and OnRestart both use the same progress bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using IxvoMex.Service;
using WelteRel.Utility;
using Newtonsoft.Json;
using IxvoMex.Model;

namespace WelteRel.Activities
{
    [Activity(Theme = "@style/CustomActionBarTheme")]
    public class MenuItemDetailActivity : BaseActivity
    {
        private ImageView _itemImage;
        private TextView _name;
        private TextView _category;
        private TextView _description;
        private LinearLayout _ingredientsContainer;
        private TextView _ingredients;
        private LinearLayout _nutritionCountContainer;
        private TextView _nutritionCount;
        private LinearLayout _serveSizeContainer;
        private TextView _serveSize;
        private TextView _txtItemPrice;
        private TextView _customizationItemText;
        private RatingBar _ratingbar;
        private TextView _itemTotalRating;
        private Button _playVideo;
        private TextView _playVideoIntroText;
        private View _hrAbovePlayVideo;
        private View _hrBelowPlayVideo;
        private LinearLayout _ratingDetailContainer;
        private TextView _ratingDetailHeader;
        /// <summary>
        /// Visible only while the rating list is loading; BindData's finally block and OnRestart
        /// both hide it again.
        /// </summary>
        private ProgressBar _progressBarForRatingDetail;

        /// <summary>
        /// The override keeps its void signature, and the await lets BindData make its rating
        /// request without blocking the UI thread; BindData reads the view fields from
        /// BindUILayout, which must already be set when it runs.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);            
            await BindData().ConfigureAwait(true);
        }
        /// <summary>
        /// Inflates the layout, makes the default toolbar the action bar with an up arrow, and
        /// stores every view that BindData and OnRestart use later.
        /// </summary>
        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.MenuItemDetail);

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar_default);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _itemImage = FindViewById<ImageView>(Resource.Id.itemImageView);
            _name = FindViewById<TextView>(Resource.Id.name);
            _category = FindViewById<TextView>(Resource.Id.category);
            _description = FindViewById<TextView>(Resource.Id.description);
            _ingredientsContainer = FindViewById<LinearLayout>(Resource.Id.ingredientsContainer);
            _ingredients = FindViewById<TextView>(Resource.Id.ingredients);
            _nutritionCountContainer = FindViewById<LinearLayout>(Resource.Id.nutritionCountContainer);
            _nutritionCount = FindViewById<TextView>(Resource.Id.nutritionCount);
            _serveSizeContainer = FindViewById<LinearLayout>(Resource.Id.servesCountContainer);
            _serveSize = FindViewById<TextView>(Resource.Id.serveSize);
            _txtItemPrice = FindViewById<TextView>(Resource.Id.txtItemPrice);
            _customizationItemText = FindViewById<TextView>(Resource.Id.customizationItemText);
            _ratingbar = FindViewById<RatingBar>(Resource.Id.ratingbar);
            _itemTotalRating = FindViewById<TextView>(Resource.Id.itemTotalRating);
            _playVideo = FindViewById<Button>(Resource.Id.playVideo);
            _playVideoIntroText = FindViewById<TextView>(Resource.Id.playVideoIntroText);
            _hrAbovePlayVideo = FindViewById<View>(Resource.Id.hrAbovePlayVideo);
            _hrBelowPlayVideo = FindViewById<View>(Resource.Id.hrBelowPlayVideo);
            _ratingDetailContainer = FindViewById<LinearLayout>(Resource.Id.ratingDetailContainer);
            _ratingDetailHeader = FindViewById<TextView>(Resource.Id.ratingDetailHeader);
            _progressBarForRatingDetail = FindViewById<ProgressBar>(Resource.Id.progressBarForRatingDetail);
        }

        /// <summary>
        /// No handlers are attached here; the video button's click handler is attached in BindData
        /// because it needs the extras read there.
        /// </summary>
        protected override void BindUIEventHandler()
        {
         
        }

        /// <summary>
        /// FinishAfterTransition finishes the activity after running the reverse of any
        /// shared-element entry transition, before the default back handling.
        /// </summary>
        public override void OnBackPressed()
        {
            FinishAfterTransition();
            base.OnBackPressed();
        }

        /// <summary>
        /// Up navigation ends the screen the same way as back, running the reverse transition
        /// first.
        /// </summary>
        public override bool OnSupportNavigateUp()
        {
            FinishAfterTransition();
            return base.OnSupportNavigateUp();
        }

        /// <summary>
        /// Hides the rating spinner when the user returns to this screen, so it is not left showing
        /// from an earlier load.
        /// </summary>
        protected override void OnRestart()
        {
            base.OnRestart();
            _progressBarForRatingDetail.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Missing numeric extras default to 0, so a serve size of 0 or a rating count of 0 hides
        /// their sections; missing or blank strings hide theirs through the IsNullOrWhiteSpace
        /// checks.
        /// </summary>
        private async Task BindData()
        {
            var imagePath = Intent.GetStringExtra("ImagePath");
            var itemId = Intent.GetStringExtra("Id");
            var videoPath =Intent.GetStringExtra("VideoPath");
            var name = Intent.GetStringExtra("Name");
            var description = Intent.GetStringExtra("Description");
            var ingredients = Intent.GetStringExtra("Ingredients");
            var category = Intent.GetStringExtra("Category");
            var serveSize = Intent.GetIntExtra("ServeSize", 0);
            var nutritionDetail = Intent.GetStringExtra("NutritionDetail");
            var price = Intent.GetDoubleExtra("Price", 0.0);
            var rating = Intent.GetDoubleExtra("Rating", 0.0);
            var numberOfTimeRated = Intent.GetIntExtra("NumberOfTimeRated", 0);
            var otherText = Intent.GetStringExtra("OtherText");

            // The item name is also used as the screen title.
            Title = name;
            if (!String.IsNullOrWhiteSpace(imagePath))
            {
                Square.Picasso.Picasso.Get()
                 .Load(imagePath)
                 .Fit()                 
                 .Into(_itemImage);
                // ImageAlpha runs from 0 to 255, so 175 leaves the loaded image partly
                // transparent.
                _itemImage.ImageAlpha = 175;
            }
            else
            {
                // Without a path the image view takes no space at all.
                _itemImage.Visibility = ViewStates.Gone;
            }            
            _name.Text = name;
            if (!String.IsNullOrWhiteSpace(description))
            {
                _description.Text = description;
                _description.Visibility = ViewStates.Visible;
            }
            else
            {
                // Text is cleared as well as hidden, so a hidden section never keeps stale
                // content; the other optional sections follow the same pattern.
                _description.Visibility = ViewStates.Gone;
                _description.Text = String.Empty;
            }
            // The category name is wrapped by GetStandOutTextHtml and rendered from HTML, so it
            // shows as styled text after "In ".
            _category.TextFormatted = AndroidBasedMethods.FromHtml($"In {IxvoMex.Utility.UtilityMethods.GetStandOutTextHtml(category)}");
            _txtItemPrice.Text = IxvoMex.Utility.UtilityMethods.GetFormattedAmount(price);
            // Example: a ServeSize extra of 4 gives "Good For 4 people"; 0 or a missing extra
            // hides the whole row.
            if (serveSize > 0)
            {                                
                _serveSize.Text = $"Good For {serveSize} people";
                _serveSizeContainer.Visibility = ViewStates.Visible;
            }
            else
            {
                _serveSizeContainer.Visibility = ViewStates.Gone;
                _serveSize.Text = String.Empty;
            }

            if (!String.IsNullOrWhiteSpace(nutritionDetail))
            {
                _nutritionCountContainer.Visibility = ViewStates.Visible;
                _nutritionCount.Text = nutritionDetail;
            }
            else
            {
                _nutritionCountContainer.Visibility = ViewStates.Gone;
                _nutritionCount.Text = String.Empty;
            }

            if (!String.IsNullOrWhiteSpace(otherText))
            {
                _customizationItemText.Text = otherText;
                _customizationItemText.Visibility = ViewStates.Visible;
            }
            else
            {
                _customizationItemText.Visibility = ViewStates.Gone;
                _customizationItemText.Text = string.Empty;
            }

            if (!String.IsNullOrWhiteSpace(ingredients))
            {
                _ingredientsContainer.Visibility = ViewStates.Visible;
                _ingredients.Text = ingredients;
            }
            else
            {
                _ingredientsContainer.Visibility = ViewStates.Gone;
                _ingredients.Text = String.Empty;
            }

            // The button, its intro text and both divider lines are shown or hidden together, so
            // the video block never appears half-built.
            if (!String.IsNullOrWhiteSpace(videoPath))
            {
                _playVideo.Visibility = ViewStates.Visible;
                _hrAbovePlayVideo.Visibility = ViewStates.Visible;
                _hrBelowPlayVideo.Visibility = ViewStates.Visible;
                _playVideoIntroText.Visibility = ViewStates.Visible;
            }
            else
            {
                _playVideo.Visibility = ViewStates.Gone;
                _playVideoIntroText.Visibility = ViewStates.Gone;
                _hrAbovePlayVideo.Visibility = ViewStates.Gone;
                _hrBelowPlayVideo.Visibility = ViewStates.Gone;
            }

            // The lambda captures the item's id, name, video path and category from the extras;
            // each tap builds a Category that carries only the name.
            _playVideo.Click += (o, e) =>
            {
                var menuCategory = new Category() { Name = category };
                ShowDishVideo(itemId, name, videoPath, menuCategory);
            };

            // The breakdown is fetched only when the item has at least one rating; otherwise the
            // whole rating detail block and the spinner are hidden.
            if (numberOfTimeRated > 0)
            {
                // Rounds to one decimal before setting the bar. Example: a rating of 4.26 rated 12
                // times gives 4.3 and "(4.3) 12 times"; a count of 1 gives "time".
                _ratingbar.Rating = (float)Math.Round(rating, 1);
                _itemTotalRating.Text = $"({_ratingbar.Rating:0.0##}) {numberOfTimeRated} {(numberOfTimeRated > 1 ? "times":"time")}";

                // The header reads the value back from the bar rather than the raw extra, so it
                // matches the count text above.
                _ratingDetailHeader.Text = $"Avg. Rating {Math.Round(_ratingbar.Rating, 1)} Star (Rated {numberOfTimeRated} {(numberOfTimeRated == 1 ? "time" : "times")})";
                _progressBarForRatingDetail.Visibility = ViewStates.Visible;
                try
                {
                    // The service is scoped to the restaurant and id held in DataHolder for this
                    // context.
                    var menuService = new MenuService(_httpClient, WelteRel.Utility.DataHolder.GetInstance.GetSelectedRestauratId(this), DataHolder.GetInstance.GetId(this), _appAnalytics);
                    var ratingList = await menuService.RatingDetail(itemId).ConfigureAwait(true);
                    // One call per star, each passing the full list and its size as the total, so
                    // every bar shows its share of all ratings.
                    for (int star = 1; star <= 5; star++)
                    {
                        BindRatingUI(ratingList, ratingList.Count, star);
                    }
                }
                catch (Exception ex)
                {
                    // A failed load is only reported to analytics; any bars not yet updated keep
                    // what the layout gave them, and the screen stays usable.
                    _appAnalytics.TrackException(ex, "Menu Item Detail", "BindingRatingDetail");
                }
                finally
                {
                    // Runs on success and on failure, so the spinner never outlives the request.
                    _progressBarForRatingDetail.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                _ratingDetailContainer.Visibility = ViewStates.Gone;
                _progressBarForRatingDetail.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Logs the tap, then opens the video in a PlayVideoDialogFragment built with the inherited
        /// user id, first name, HTTP client and analytics.
        /// </summary>
        private void ShowDishVideo(string id, string name, string videoPath, Category menuCategory)
        {
            _appAnalytics.TrackClickEvent("PlayVideo", "MenuQuickScan");
            var transaction = SupportFragmentManager.BeginTransaction();
            var dialogFragment = new DialogFragment.PlayVideoDialogFragment(this, _userId, _userFirstName, _httpClient, _appAnalytics, id, name, videoPath, name, "Dish Video", false);
            // The dialog is shown only while the activity is not finishing.
            if (!IsFinishing)
            {
                dialogFragment.Show(transaction, "Play Video");
            }
        }

        /// <summary>
        /// Sizes one star's pair of bar views by weight. A rating counts toward the star equal to
        /// its score rounded up, so 3.2 counts as 4 stars, and a score of 0 counts toward no bar
        /// while still being part of ratedByHowMany. Example: 10 ratings with 3 rounding up to 4
        /// gives 0.3 filled, 0.7 empty, weights 0.24 and 0.56, and the label "30%".
        /// </summary>
        private void BindRatingUI(List<Rating> ratingList, int ratedByHowMany, int star)
        {
            var votedByPart = ratingList.Where(x => (int)Math.Ceiling(x.Score) == star).Count();
            var percentageFilledWidth = Convert.ToSingle(votedByPart) / Convert.ToSingle(ratedByHowMany);
            var percentageEmptyWidth = (1 - percentageFilledWidth);

            TextView filledView = null;
            TextView emptyView = null;
            // The star value picks one of five fixed pairs of views; BindData only passes values
            // from 1 to 5.
            if (star == 1)
            {
                filledView = (TextView)FindViewById(Resource.Id.star1_percent_width);
                emptyView = (TextView)FindViewById(Resource.Id.star1_empty_width);
            }
            if (star == 2)
            {
                filledView = (TextView)FindViewById(Resource.Id.star2_percent_width);
                emptyView = (TextView)FindViewById(Resource.Id.star2_empty_width);
            }
            if (star == 3)
            {
                filledView = (TextView)FindViewById(Resource.Id.star3_percent_width);
                emptyView = (TextView)FindViewById(Resource.Id.star3_empty_width);
            }
            if (star == 4)
            {
                filledView = (TextView)FindViewById(Resource.Id.star4_percent_width);
                emptyView = (TextView)FindViewById(Resource.Id.star4_empty_width);
            }
            if (star == 5)
            {
                filledView = (TextView)FindViewById(Resource.Id.star5_percent_width);
                emptyView = (TextView)FindViewById(Resource.Id.star5_empty_width);
            }

            // A width of 0 with a weight lets the LinearLayout split space by weight; the filled
            // and empty parts together take a weight of 0.8 in every row.
            LinearLayout.LayoutParams filledParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent)
            {
                Weight = percentageFilledWidth * .8f
            };

            var emptyParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent)
            {
                Weight = percentageEmptyWidth * .8f
            };

            filledView.LayoutParameters = filledParams;
            emptyView.LayoutParameters = emptyParams;
            filledView.Text = $"{Math.Round((percentageFilledWidth) * 100, 0)}%";
            
        }
        
    }
}
