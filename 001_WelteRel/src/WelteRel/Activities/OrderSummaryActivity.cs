/*
 * Lists the items the user is about to order, plus the confirmed items of any running order, and
 * sends the new items to the server. BindData fills the list from locally saved items and fetches
 * the ordering settings. Place Order checks for items, location permission and GPS, then asks for
 * a location. ApplyLocation compares the distance to the restaurant with the allowed limit and
 * then shows a sharing dialog, updates the running order, or opens the placing-order dialog, each
 * from an order that NewOrder builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using IxvoMex.Service;
using IxvoMex.Utility;
using WelteRel.Adapters;
using WelteRel.DialogFragment;
using WelteRel.Utility;
using Location = Android.Locations.Location;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace WelteRel.Activities
{
    [Activity(Label = "Order Summary", Theme = "@style/CustomActionBarTheme")]
    public class OrderSummaryActivity : LocationAwareActivity, IShareMyOrder
    {
        /// <summary>
        /// Items saved locally for this restaurant and order that are not yet sent; the list below
        /// it is filled only when a running order exists.
        /// </summary>
        private RecyclerView _newItemList;
        private RecyclerView _orderedItemList;
        private TextView _orderedItemsTitle;
        private TextView _totalText;
        private Button _placeOrder;
        private ProgressBar _progressBar;
        /// <summary>
        /// Null until BindData creates it; NewOrder reads its list directly, while the Place Order
        /// handler tests for null first.
        /// </summary>
        private NowOrderingSummaryAdapter _nowOrderingAdapter;
        /// <summary>
        /// Stays null if the settings fetch throws, and is handed on as is to the placing-order
        /// dialog.
        /// </summary>
        private InHouseOrderingSettings _inHouseOrderingSettings;
        /// <summary>
        /// Sum of the line prices on screen; starts at 0 and changes only through UpdateTotalText.
        /// </summary>
        private double _total;
        private int _restaurantId;
        /// <summary>
        /// A value above 0 marks a running order: BindData then lists its confirmed items, and
        /// ApplyLocation updates that order instead of placing a new one.
        /// </summary>
        private int _orderId;
        /// <summary>
        /// Fixed for the life of this screen and sent with both a new order and an update, so every
        /// submission from it carries the same id.
        /// </summary>
        private readonly Guid _sessionId = Guid.NewGuid();

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            CheckRequiredData(true, false, false);
            _internalScreenName = "OrderSummary";
            Title = "Order Summary : " + DataHolder.GetInstance.SelectedRestaurantName;
            _restaurantId = DataHolder.GetInstance.GetSelectedRestauratId(this);
            _orderId = DataHolder.GetInstance.GetCurrentRunningOrderId(this);
            // ConfigureAwait(true) resumes on the UI thread, where BindData's later view changes
            // must run; BindData catches its own errors, so none escape this async void method.
            await BindData().ConfigureAwait(true);
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.activity_order_summary);
            SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _newItemList = FindViewById<RecyclerView>(Resource.Id.newItemList);
            _orderedItemList = FindViewById<RecyclerView>(Resource.Id.orderedItemList);
            _orderedItemsTitle = FindViewById<TextView>(Resource.Id.orderedItemsTitle);
            _totalText = FindViewById<TextView>(Resource.Id.totalAmount);
            _placeOrder = FindViewById<Button>(Resource.Id.placeOrder);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
        }

        protected override void BindUIEventHandler()
        {
            _placeOrder.Click += (o, e) =>
            {
                _appAnalytics.TrackClickEvent("PlaceOrder", _internalScreenName);
                // The checks run in order: no items, then no location permission, then GPS off;
                // each shows its message and stops, and a location is asked for only when all
                // pass.
                if (_nowOrderingAdapter == null || _nowOrderingAdapter.GetRunningOrderList.Count == 0)
                {
                    GenerateAlert.ShowMessage(this, Constants.SelectOneMenuItemMessageOrderSummary, "Alert!");
                }
                else if (!CheckIfPermissionIsGranted())
                {
                    AskForPermission("QuadaTra needs your location to confirm that you are inside the restaurant.");
                }
                else if (!IsLocationServiceIsEnable())
                {
                    ShowGPSDisabledAlertToUser("Enable GPS on your device to confirm that you are inside the restaurant.");
                }
                else
                {
                    // The busy state set here is cleared in ApplyLocation's finally block.
                    ButtonLoadingState(_placeOrder);
                    GetCurrentLocation();
                }
            };
        }

        /// <summary>
        /// delta may be negative: with a total of 12.5 and a delta of -4, the text shows the
        /// formatted form of 8.5.
        /// </summary>
        public void UpdateTotalText(double delta)
        {
            _total += delta;
            _totalText.Text = UtilityMethods.GetFormattedAmount(_total);
        }

        /// <summary>
        /// Sends the order marked as not location-verified; on success the saved items are deleted
        /// and the dialog is shown with 2, and any exception becomes an alert and a false result.
        /// </summary>
        public async Task<bool> Share()
        {
            try
            {
                var shared = await new UserServices(_httpClient, _appAnalytics).ShareOrder(_userId, _restaurantId, NewOrder(false)).ConfigureAwait(true);
                if (shared)
                {
                    AndroidBasedMethods.DeleteMenuItemsFromFile(this, _restaurantId);
                    new ShareYourOrderDialogFragment(this, 2).Show(SupportFragmentManager.BeginTransaction(), "OrderShared");
                }
                return shared;
            }
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(this, ex, Title, nameof(Share), _appAnalytics);
                return false;
            }
        }

        protected override async void ApplyLocation(Location location)
        {
            try
            {
                var settingService = new SystemLevelSettingService(_httpClient, _appAnalytics);
                // DistanceBetween writes the distance in metres to the first element, so a
                // one-element array is enough.
                var distance = new float[1];
                Location.DistanceBetween(location.Latitude, location.Longitude, DataHolder.GetInstance.SelectedRestaurantLatitude, DataHolder.GetInstance.SelectedRestaurantLongitude, distance);
                // The bypass request runs only when the distance exceeds the limit, since || stops
                // at a true left side: with a limit of 100, a distance of 80 passes at once, while
                // 250 depends on the server's answer.
                bool isInside = distance[0] <= settingService.AllowedmaxDistancePlacingOrder()
                    || await settingService.ByPassAllowedDistanceCheckPlacingOrder(_userId).ConfigureAwait(true);
                if (!isInside)
                {
                    // Too far and not bypassed: the dialog gets 1 and this activity, which offers
                    // Share through IShareMyOrder.
                    new ShareYourOrderDialogFragment(this, 1).Show(SupportFragmentManager.BeginTransaction(), "ShareOrder");
                }
                else if (_orderId > 0)
                {
                    // UpdateOrder has no catch of its own, so its errors land in the catch below.
                    await UpdateOrder().ConfigureAwait(true);
                }
                else
                {
                    // isInside is always true in this branch, so the new order is marked
                    // location-verified.
                    new PlacingOrderDetailDialogFragment(this, _httpClient, _userId, NewOrder(isInside), _inHouseOrderingSettings, _appAnalytics, _sessionId)
                        .Show(SupportFragmentManager.BeginTransaction(), "PlaceOrder");
                }
            }
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(this, ex, Title, nameof(ApplyLocation), _appAnalytics);
            }
            finally
            {
                ButtonResetState(_placeOrder);
            }
        }

        private async Task BindData()
        {
            _progressBar.Visibility = ViewStates.Visible;
            try
            {
                // Each saved line becomes a summary item whose Price is unit price times quantity:
                // 3 at 40 gives UnitPrice 40 and Price 120.
                var items = AndroidBasedMethods.GetAllMenuItemsFromFile(_restaurantId, _orderId).Select(x => new ExtendedOrderSummaryItem
                {
                    Id = x.Id,
                    Name = x.Name,
                    Quantity = x.Quantity,
                    UnitPrice = x.Price,
                    Price = x.Price * x.Quantity,
                    Category = x.Category,
                    ClientId = x.ClientId,
                    AddOns = x.AddOns,
                    Parent = x.Parent,
                    Type = Protocols.Orders.OrderItemType.Regular
                }).ToList();
                _nowOrderingAdapter = new NowOrderingSummaryAdapter(items, this, _restaurantId, _orderId);
                _newItemList.SetLayoutManager(new LinearLayoutManager(this));
                _newItemList.SetAdapter(_nowOrderingAdapter);
                // Adds the line sum to the starting 0: lines of 120 and 35 show 155.
                UpdateTotalText(items.Sum(x => x.Price));

                // The settings and the running order are fetched after the local list is on
                // screen, so that list stays shown if either request throws.
                _inHouseOrderingSettings = await new RestaurantService(_httpClient, _appAnalytics, _restaurantId, _userId).GetInHouseOrderingSetting().ConfigureAwait(true);
                if (_orderId > 0)
                {
                    var runningOrder = await new UserServices(_httpClient, _appAnalytics).GetRunningOrderSummary(_userId, _orderId, Constants.OrderConfirmedStatus).ConfigureAwait(true);
                    _orderedItemsTitle.Visibility = ViewStates.Visible;
                    _orderedItemList.SetLayoutManager(new LinearLayoutManager(this));
                    _orderedItemList.SetAdapter(new OrderedSummaryAdapter(this, runningOrder.OrderItems, _restaurantId, _orderId));
                }
            }
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(this, ex, Title, nameof(BindData), _appAnalytics, true);
            }
            finally
            {
                _progressBar.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// locationVerified is false from Share and true from UpdateOrder and ApplyLocation;
        /// Cast&lt;OrderItem&gt; throws InvalidCastException at ToList if any adapter item is not
        /// an OrderItem.
        /// </summary>
        private PlaceOrder NewOrder(bool locationVerified)
        {
            return new PlaceOrder
            {
                OrderItems = _nowOrderingAdapter.GetRunningOrderList.Cast<OrderItem>().ToList(),
                UserName = _userFirstName,
                RestaurantContactNumber = DataHolder.GetInstance.SelectedRestaurantPhone,
                RestaurantName = DataHolder.GetInstance.SelectedRestaurantName,
                MobileNumber = DataHolder.GetInstance.GetMobileNumber(this),
                LocationVerified = locationVerified,
                TaxNoteText = DataHolder.GetInstance.SelectedRestaurantTaxNoteText
            };
        }

        private async Task UpdateOrder()
        {
            var order = NewOrder(true);
            // Copies the fields an update carries; the tax note and the location flag of the built
            // order are left out.
            var update = new UpdateOrderObject
            {
                Id = _orderId,
                OrderItems = order.OrderItems,
                UserName = order.UserName,
                RestaurantContactNumber = order.RestaurantContactNumber,
                RestaurantName = order.RestaurantName,
                MobileNumber = order.MobileNumber
            };
            var result = await new UserServices(_httpClient, _appAnalytics).UpdateOrder(_userId, _restaurantId, _orderId, update, _sessionId).ConfigureAwait(true);
            _appAnalytics.TrackOrder(result.Id, true, update.OrderItems.Count, DateTime.Now.Ticks - DataHolder.GetInstance.OrderStartTime);
            // The saved items are deleted only after the server call has returned a result.
            AndroidBasedMethods.DeleteMenuItemsFromFile(this, _restaurantId);
            var intent = new Intent(this, typeof(InHouseRestaurantHomeActivity));
            // ClearTop finishes the activities above an existing InHouseRestaurantHomeActivity, so
            // that activity comes back to the top.
            intent.AddFlags(ActivityFlags.ClearTop);
            // The server's message and title are used when present; otherwise the default update
            // text and "Success!" are shown.
            GenerateAlert.ShowMessage(this, result.Message?.Message ?? Constants.updateOrder, result.Message?.Title ?? "Success!", true, intent);
        }
    }
}
