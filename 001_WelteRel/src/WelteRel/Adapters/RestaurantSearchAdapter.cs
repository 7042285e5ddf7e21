/*
 * Lists restaurants in one of two row styles, chosen once by the constructor flag. A detail row
 * adds deals, average bill, rating and action buttons; a basic row has name, area, cuisines and
 * brand image. SetBasicDetailOnUI fills the parts both styles share, and the detail bind adds the
 * rest. Tapping a detail row copies that restaurant's details into the DataHolder singleton and
 * opens the action options activity, while the map and deals buttons open dialogs and report
 * clicks to analytics. Binding any row past position 2 also reports a scroll event that names the
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using WelteRel.ViewHolder;
using IxvoMex.Model;
using AndroidX.RecyclerView.Widget;
using IxvoMex.Utility;
using AndroidX.AppCompat.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Util;
using IxvoMex.Model.Interfaces;
using WelteRel.DialogFragment;
using Square.Picasso;

namespace WelteRel.Adapters
{
    public class RestaurantSearchAdapter : RecyclerView.Adapter
    {
        private readonly List<Restaurant> _restaurants;
        private readonly AppCompatActivity _context;
        /// <summary>
        /// These fields are copied from the last tapped restaurant in the select handler and then
        /// pushed to DataHolder; nothing else in this class reads them.
        /// </summary>
        private int _selectedRestaurantId;
        private string _selectedRestaurantName;
        private string _selectedRestaurantPhone;
        private string _selectedRestaurantLocation;
        private double _selectedRestaurantLatitude;
        private double _selectedRestaurantLongitude;
        /// <summary>
        /// Fixed at construction; it picks the row layout, the bind path and whether cuisines get a
        /// 'Cuisines: ' prefix.
        /// </summary>
        private readonly bool _detailView;
        private readonly IAppAnalytics _appAnalytics;
        /// <summary>
        /// Tick count, in 100 ns units, of the last accepted map click; used to throttle the map
        /// dialog.
        /// </summary>
        private long _mapViewLastClickTime;

        public RestaurantSearchAdapter(AppCompatActivity activity, List<Restaurant> restaurants, bool detailView, IAppAnalytics appAnalytics)
        {
            _context = activity;
            _restaurants = null;
            _restaurants = restaurants;
            _appAnalytics = appAnalytics;
            _detailView = detailView;
        }

        public override int ItemCount => _restaurants.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            Restaurant item = _restaurants[position];
            // Positions 0 to 2 are not reported. From 3 on, each bind sends an event with the
            // position in its name, such as 'RestaurantListScrolled-5' in detail view, and binding
            // the same position again sends it again.
            if (position > 2)
            {
                if (_detailView)
                {
                    _appAnalytics.TrackEvent(string.Format("RestaurantListScrolled-{0}", position));
                }
                else
                {
                    _appAnalytics.TrackEvent(string.Format("PromotedRestaurantListScrolled-{0}", position));
                }
            }
            if (_detailView)
            {
                // In detail view every holder comes from the detail branch of OnCreateViewHolder,
                // so this cast matches, and the holder is passed to SetBasicDetailOnUI for the
                // shared fields.
                RestaurantDetailItemHolder detailHolder = holder as RestaurantDetailItemHolder;
                SetBasicDetailOnUI(item, detailHolder);

                if (item.Deals.Count > 0)
                {
                    detailHolder.Deals.Visibility = ViewStates.Visible;
                }
                else
                {
                    detailHolder.Deals.Visibility = ViewStates.Gone;
                }

                // The bill line is built as HTML and converted with FromHtml so the formatted
                // amount can be styled inside the sentence; a zero or negative amount hides the
                // line.
                if (item.BillSizeForTwo > 0)
                {
                    detailHolder.BillSizeForTwo.Visibility = ViewStates.Visible;
                    detailHolder.BillSizeForTwo.TextFormatted = Utility.AndroidBasedMethods.FromHtml($"Avg. bill size for 2: {item.BillSizeForTwo.GetFormattedAmount().GetStandOutTextHtml()}");
                }
                else
                {
                    detailHolder.BillSizeForTwo.Visibility = ViewStates.Gone;
                }

                // Hide the separator under the last row only; with 10 restaurants that is position
                // 9.
                if ((position + 1) == ItemCount)
                {
                    detailHolder.Separator.Visibility = ViewStates.Gone;
                }
                else
                {
                    detailHolder.Separator.Visibility = ViewStates.Visible;
                }

                // The bar shows the average rounded to one decimal, so 4.26 becomes 4.3. The text
                // shows the number of ratings with a singular or plural word: 1 gives '1 rating'
                // and 12 gives '12 ratings'.
                if (item.GuestAvgRating > 0)
                {
                    detailHolder.RatingDetail.Visibility = ViewStates.Visible;
                    detailHolder.AvgRating.Visibility = ViewStates.Visible;
                    detailHolder.AvgRating.Rating = (float)Math.Round(item.GuestAvgRating, 1);
                    detailHolder.RatingDetail.Text = string.Format("{1} {2}", detailHolder.AvgRating.Rating, item.TotalTimeRated, (item.TotalTimeRated > 1 ? "ratings" : "rating"));
                }
                else
                {
                    // An unrated restaurant still shows an empty bar and empty text, which also
                    // clears what a recycled row showed before.
                    detailHolder.RatingDetail.Visibility = ViewStates.Visible;
                    detailHolder.RatingDetail.Text = string.Empty;
                    detailHolder.AvgRating.Rating = 0;
                    detailHolder.AvgRating.Visibility = ViewStates.Visible;
                }

                // Return so the basic-row cast below is not reached for detail rows.
                return;
            }

            RestaurantBasicDetailItemHolder holderCasted = holder as RestaurantBasicDetailItemHolder;
            SetBasicDetailOnUI(item, holderCasted);
        }

        /// <summary>
        /// Handlers are attached once per created holder and look up the restaurant through
        /// holder.AdapterPosition when clicked, so they act on the restaurant the recycled row
        /// shows at that moment.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {

            LayoutInflater inflater = LayoutInflater.From(parent.Context);
            if (_detailView)
            {
                View view = inflater.Inflate(Resource.Layout.RestaurantDetailItemHolder, parent, false);
                RestaurantDetailItemHolder holder = new RestaurantDetailItemHolder(view);

                holder.ClickToSelect.Click += (o, e) =>
                {
                    int adapterPosition = holder.AdapterPosition;
                    Restaurant restaurant = _restaurants[adapterPosition];
                    _selectedRestaurantName = restaurant.Name;
                    _selectedRestaurantId = restaurant.Id;
                    // The phone falls back from primary mobile to primary landline to secondary
                    // mobile; the secondary mobile is taken as is, even if empty.
                    if (!string.IsNullOrEmpty(restaurant.MobileNumberPrimary))
                    {
                        _selectedRestaurantPhone = restaurant.MobileNumberPrimary;
                    }
                    else if (!string.IsNullOrEmpty(restaurant.LandLinePrimary))
                    {
                        _selectedRestaurantPhone = restaurant.LandLinePrimary;
                    }
                    else
                    {
                        _selectedRestaurantPhone = restaurant.MobileNumberSecondary;
                    }

                    _selectedRestaurantLocation = restaurant.Area;
                    _selectedRestaurantLatitude = restaurant.Latitude;
                    _selectedRestaurantLongitude = restaurant.Longitude;
                    // The selected id is set and the running order id is reset to 0, and all
                    // selected-restaurant fields are set before the action options activity is
                    // started.
                    Utility.DataHolder.GetInstance.SetSelectedRestauratId(_context, _selectedRestaurantId);
                    Utility.DataHolder.GetInstance.SetCurrentRunningOrderId(_context, 0);
                    Utility.DataHolder.GetInstance.SelectedRestaurantLocation = _selectedRestaurantLocation;
                    Utility.DataHolder.GetInstance.SelectedRestaurantName = _selectedRestaurantName;
                    Utility.DataHolder.GetInstance.SelectedRestaurantLatitude = _selectedRestaurantLatitude;
                    Utility.DataHolder.GetInstance.SelectedRestaurantLongitude = _selectedRestaurantLongitude;
                    Utility.DataHolder.GetInstance.SelectedRestaurantPhone = _selectedRestaurantPhone;
                    Utility.DataHolder.GetInstance.SelectedRestaurantTotalTables = restaurant.TotalTables;
                    Utility.DataHolder.GetInstance.SelectedRestaurantTaxNoteText = restaurant.TaxNoteText;
                    // In-house ordering counts as enabled for any status other than Disabled,
                    // while table booking and menu need a status of exactly Enable; a missing
                    // setting means disabled for all three.
                    Utility.DataHolder.GetInstance.SelectedRestaurantInHouseOrderingEnable = restaurant.InHouseOrderingSetting != null && restaurant.InHouseOrderingSetting.Status != (int)Utility.RestaurantOrderModeConstant.Disabled;
                    Utility.DataHolder.GetInstance.SelectedRestaurantTableBookingEnable = restaurant.TableBookingSetting != null && restaurant.TableBookingSetting.Status == (int)Utility.PartnerSettings.Status.Enable;
                    Utility.DataHolder.GetInstance.SelectedRestaurantMenuEnable = restaurant.MenuSettings != null && restaurant.MenuSettings.Status == (int)Utility.PartnerSettings.Status.Enable;

                    _context.StartActivity(typeof(Activities.RestaurantActionOptionListActivity));
                };

                holder.MapText.Click += (o, e) =>
                {
                    try
                    {
                        // Ignore clicks within 3 seconds of the last accepted one, since
                        // 30,000,000 ticks of 100 ns make 3 s. A click 2.5 s after the last one
                        // returns here, and the finally block still makes the text clickable
                        // again.
                        if (DateTime.Now.Ticks - _mapViewLastClickTime < 30000000)
                        {
                            return;
                        }

                        _mapViewLastClickTime = DateTime.Now.Ticks;
                        // The text stays unclickable while the dialog is built and is made
                        // clickable again in finally, whether the handler succeeds, throws or
                        // returns early.
                        holder.MapText.Clickable = false;

                        int adapterPosition = holder.AdapterPosition;
                        Restaurant restaurant = _restaurants[adapterPosition];

                        AndroidX.Fragment.App.FragmentTransaction fragTransMapDialog = _context.SupportFragmentManager.BeginTransaction();
                        LatLng latLng = new LatLng(restaurant.Latitude, restaurant.Longitude);
                        Dictionary<string, string> dimensions = new Dictionary<string, string>
                        {
                            { "quadatra_restaurant_id", restaurant.Id.ToString() },
                            { "quadatra_restaurant_name", restaurant.Name },
                            { "quadatra_restaurant_area", restaurant.Area }
                        };
                        _appAnalytics.TrackClickEvent("Map", "RestaurantSearch", dimensions);
                        string address = string.Empty;
                        if (!string.IsNullOrWhiteSpace(restaurant.AddressLine1))
                        {
                            address = address + restaurant.AddressLine1;
                            if (!string.IsNullOrWhiteSpace(restaurant.AddressLine2))
                            {
                                address = $"{address}\n{restaurant.AddressLine2}";
                            }
                        }

                        RestaurantLocationMapDialogFragment restaurantLocationMapDialogFragment = new RestaurantLocationMapDialogFragment(latLng, restaurant.Name + " " + restaurant.Area, address, _context);

                        // Skip showing the dialog when the activity is finishing.
                        if (!_context.IsFinishing)
                        {
                            restaurantLocationMapDialogFragment.Show(fragTransMapDialog, "Map");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while building or showing the map dialog is only logged, so
                        // the tap does nothing visible.
                        Log.Debug(Constants.LoggingTag, ex.Message);
                    }
                    finally
                    {
                        holder.MapText.Clickable = true;
                    }
                };

                holder.Deals.Click += (o, e) =>
                {
                    int adapterPosition = holder.AdapterPosition;
                    Restaurant restaurant = _restaurants[adapterPosition];

                    string data = string.Empty;
                    Dictionary<string, string> dimensions = new Dictionary<string, string>
                    {
                        { "quadatra_restaurant_id", restaurant.Id.ToString() },
                        { "quadatra_restaurant_name", restaurant.Name },
                        { "quadatra_restaurant_area", restaurant.Area }
                    };
                    _appAnalytics.TrackClickEvent("Deals", "RestaurantSearch", dimensions);

                    // With no deals, the dialog still opens with empty content; otherwise each
                    // deal's HTML text is joined to the next with two <br/> tags.
                    if (restaurant.Deals.Count > 0)
                    {
                        data = string.Join("<br/><br/>", restaurant.Deals.Select(x => x.HtmlFormattedText));
                    }

                    AndroidX.Fragment.App.FragmentTransaction fragTransMapDialog = _context.SupportFragmentManager.BeginTransaction();
                    HtmlDialogFragment dealDetailDialogFragment = new HtmlDialogFragment($"Running Deals: {restaurant.Name}", data);
                    if (!_context.IsFinishing)
                    {
                        dealDetailDialogFragment.Show(fragTransMapDialog, "Deals");
                    }
                };

                return holder;
            }

            View viewBasic = inflater.Inflate(Resource.Layout.RestaurantBasicDetailItemHolder, parent, false);
            return new RestaurantBasicDetailItemHolder(viewBasic);
        }

        private void SetBasicDetailOnUI(Restaurant detail, RestaurantBasicDetailItemHolder detailHolder)
        {
            detailHolder.Name.Text = detail.Name;
            detailHolder.Location.Text = detail.Area;
            if (detail.DistanceInKM > 0)
            {
                // Distance is appended only when positive; 2.5 gives 'Area (2.5 Km.)'.
                detailHolder.Location.Text += " (" + detail.DistanceInKM.ToString() + " Km.)";
            }
            if (!string.IsNullOrEmpty(detail.AppCuisinesDisplay))
            {
                detailHolder.Cuisines.Visibility = ViewStates.Visible;
                detailHolder.Cuisines.Text = _detailView ? "Cuisines: " + detail.AppCuisinesDisplay : detail.AppCuisinesDisplay;
            }
            else
            {
                detailHolder.Cuisines.Visibility = ViewStates.Gone;
            }

            // Cancel any image load still pending for this recycled ImageView, so an earlier row's
            // image cannot arrive after this row's image or placeholder is set.
            Picasso.With(_context).CancelRequest(detailHolder.Photo);

            if (!string.IsNullOrEmpty(detail.CompleteBrandImagePath))
            {
                // Loads the brand image scaled to 200 by 200 and shows the placeholder until it
                // arrives.
                Picasso.With(_context).Load(detail.CompleteBrandImagePath)
                    .Placeholder(Resource.Drawable.Restaurant_Placeholder_2)
                    .Resize(200, 200)
                    .Into(detailHolder.Photo);
            }
            else
            {
                detailHolder.Photo.SetImageResource(Resource.Drawable.Restaurant_Placeholder_2);
            }
        }
    }
}
