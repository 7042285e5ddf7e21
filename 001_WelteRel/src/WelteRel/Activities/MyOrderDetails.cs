/*
 * Shows one category of the user's orders, chosen by the key passed under
 * Constants.ORDERSTATUSKEYCATEGORY. ShowOrderDetails maps the key to a title and endpoint and
 * fetches the JSON. ParseAndDisplay deserializes it into _orderDetailsList, and
 * BindOrderDetailsView fills the list and picks the tap handler for that category. Paid and
 * completed orders open the bill summary, while confirmed ones resume the running order after
 * storing its restaurant and order in DataHolder. When launched with source "splash", back and up
 * go to RestaurantActivity instead of just closing.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using WelteRel.Adapters;
using WelteRel.Utility;
using IxvoMex.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Android.Views;
using IxvoMex.Utility;

namespace WelteRel.Activities
{
    [Activity(Theme = "@style/CustomActionBarTheme", Label = "Order Details")]
    public class MyOrderDetails : BaseActivity
    {
        string _apiUrl;
        List<Order> _orderDetailsList;
        ListView _orderListView;
        string _source = string.Empty;
        string _statusCategoryKey;
        ProgressBar _progressBar;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The extras are read after base.OnCreate so _userId is already loaded when
            // ShowOrderDetails builds the URL.
            _statusCategoryKey = Intent.GetStringExtra(Constants.ORDERSTATUSKEYCATEGORY);
            _source = Intent.GetStringExtra("source");
            await ShowOrderDetails(_statusCategoryKey);
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.MyOrderDetails);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            SetSupportActionBar(toolbar);

            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _orderListView = FindViewById<ListView>(Resource.Id.lstViewOrders);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.pbBars);
        }

        protected override void BindUIEventHandler()
        {
        }
        protected override async void OnResume()
        {
            base.OnResume();

            string statusCategoryKey = Intent.GetStringExtra(Constants.ORDERSTATUSKEYCATEGORY);

            // Reloads only when the current Intent's key differs, ignoring case, from the one last
            // shown. On a normal first start both come from the same Intent, so OnCreate's fetch
            // is not repeated.
            if (string.Compare(_statusCategoryKey, statusCategoryKey, StringComparison.OrdinalIgnoreCase) != 0)
            {
                _orderListView = FindViewById<ListView>(Resource.Id.lstViewOrders);
                _statusCategoryKey = statusCategoryKey;

                await ShowOrderDetails(_statusCategoryKey);
            }
        }

        public override void OnBackPressed()
        {
            // Only a "splash" source, in any case, reroutes to RestaurantActivity with ClearTop;
            // otherwise BaseActivity finishes the screen.
            if (string.Compare(_source, "splash", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // coming from the landing page (notification), take the user home.
                Intent intent = new Intent(this, typeof(RestaurantActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);

                Finish();
            }
            else
            {
                base.OnBackPressed();
            }
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item != null && item.ItemId == Android.Resource.Id.Home)
            {
                // Up follows the same rule as back: an empty or non-splash source falls through to
                // BaseActivity, which finishes the screen.
                if (!string.IsNullOrEmpty(_source))
                {
                    if (string.Compare(_source, "splash", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // coming from the landing page (notification), take the user home.
                        Intent intent = new Intent(this, typeof(RestaurantActivity));
                        intent.AddFlags(ActivityFlags.ClearTop);
                        StartActivity(intent);

                        Finish();
                        return true;
                    }

                    return base.OnOptionsItemSelected(item);
                }
                else
                    return base.OnOptionsItemSelected(item);
            }
            else
                return base.OnOptionsItemSelected(item);
        }

        async System.Threading.Tasks.Task ShowOrderDetails(string statusKey)
        {

            // Keys match case-sensitively here; e.g. "Paid" with user 42 gives
            // "/api/User/42/PaidOrders". Any other key leaves Title and _apiUrl as they were.
            switch (statusKey)
            {
                case "Confirmed":
                    Title = "Running Order";
                    _apiUrl = "/api/User/" + _userId + "/CurrentOrders";
                    break;
                case "Paid":
                    Title = "Paid Orders";
                    _apiUrl = "/api/User/" + _userId + "/PaidOrders";
                    break;
                case "Completed":
                    Title = "Completed Orders";
                    _apiUrl = "/api/User/" + _userId + "/CompletedOrders";
                    break;
                default:
                    break;
            }

            try
            {
                _progressBar.Visibility = ViewStates.Visible;
                string json = await _httpClient.MakeGetRequestAsync(_apiUrl);
                // BindUI binds nothing when the response is empty or holds no orders, so the list
                // keeps any adapter it already had.
                BindUI(json);
            }
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(this, ex, Title, "ShowOrderDetails", _appAnalytics, true, false);
            }
            finally
            {
                _progressBar.Visibility = ViewStates.Gone;
            }
        }

        void BindUI(string json)
        {
            if (!string.IsNullOrEmpty(json))
            {
                List<Order> records = ParseAndDisplay(json);
                if (records.Count > 0)
                    BindOrderDetailsView(records);
            }
        }

        List<Order> ParseAndDisplay(string json)
        {
            var records = JsonConvert.DeserializeObject<GenericJSONResponse<List<Order>>>(json);

            // A failed response keeps what _orderDetailsList already held, and a null list is
            // replaced by an empty one before returning.
            if (records.IsSuccess)
                _orderDetailsList = records.Result;

            if (_orderDetailsList == null)
                _orderDetailsList = new List<Order>();

            // The field itself is returned and the tap handlers index into it, so tap positions
            // match the rows given to the adapter.
            return _orderDetailsList;
        }


        void BindOrderDetailsView(List<Order> list)
        {
            var adapter = new OrderDetailsAdapter(this, list);
            _orderListView.Adapter = adapter;

            // Unlike the switch in ShowOrderDetails, these comparisons ignore case. A key matching
            // none of them gets a list with no tap handler.
            if (_statusCategoryKey.Equals("paid", StringComparison.OrdinalIgnoreCase) ||
                _statusCategoryKey.Equals("completed", StringComparison.OrdinalIgnoreCase))
            {
                Toast.MakeText(this, "Select an order to view the bill summary.", ToastLength.Long).Show();

                _orderListView.ItemClick += CheckFinalBill;
            }
            else if (_statusCategoryKey.Equals("confirmed", StringComparison.OrdinalIgnoreCase))
            {
                Toast.MakeText(this, "Select an order to update it or to pay the bill.", ToastLength.Long).Show();
                _orderListView.ItemClick += ResumeOrderFlow;
            }
        }

        void ResumeOrderFlow(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The running order id and restaurant id stored here are the values CheckRequiredData
            // in BaseActivity tests for being positive. They are set before
            // InHouseRestaurantHomeActivity is started.
            Order order = _orderDetailsList[e.Position];

            Intent intent = new Intent(this, typeof(InHouseRestaurantHomeActivity));
            DataHolder.GetInstance.SelectedRestaurantName = order.RestaurantName;
            DataHolder.GetInstance.SelectedRestaurantPhone = order.RestaurantContactNumber;
            DataHolder.GetInstance.SetCurrentRunningOrderId(this, order.Id);
            DataHolder.GetInstance.SelectedRestaurantTaxNoteText = order.TaxNoteText;
            DataHolder.GetInstance.SetSelectedRestauratId(this, order.RestaurantId);
            intent.PutExtra("selected_status", _statusCategoryKey);
            StartActivity(intent);
        }

        void CheckFinalBill(object sender, AdapterView.ItemClickEventArgs e)
        {
            Order order = _orderDetailsList[e.Position];
            // The bill summary receives the status key and the order's id under "orderid".
            Intent intent = new Intent(this, typeof(BillSummaryActivity));
            intent.PutExtra("selected_status", _statusCategoryKey);
            intent.PutExtra("orderid", order.Id);
            StartActivity(intent);
        }
    }
}
