/*
 * Lists the user's order status categories and, on tap, opens MyOrderDetails with the category key
 * under Constants.ORDERSTATUSKEYCATEGORY, the extra that screen reads to pick its endpoint.
 * BindData shows the spinner, fetches the categories for _userId with UserServices and passes them
 * to BindList.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using WelteRel.Adapters;
using WelteRel.Utility;
using IxvoMex.Model;
using IxvoMex.Service;
using System;
using System.Collections.Generic;
using Android.Views;
using IxvoMex.Utility;

namespace WelteRel.Activities
{
    [Activity(Theme = "@style/CustomActionBarTheme", Label = "My Orders")]
    public class OrdersActivity : BaseActivity
    {
        ListView _orderStatusList;
        List<OrderStatuses> _orderStatuses;
        ProgressBar _progressBar;
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Runs after base.OnCreate has set the views, services and _userId.
            await BindData();
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.OrdersActivity);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            SetSupportActionBar(toolbar);

            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _orderStatusList = FindViewById<ListView>(Resource.Id.lstViewStatuses);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.pbBars);
        }

        protected override void BindUIEventHandler()
        {
        }

        async System.Threading.Tasks.Task BindData()
        {
            try
            {
                UserServices _service = new UserServices(_httpClient, _appAnalytics);
                _progressBar.Visibility = ViewStates.Visible;
                _orderStatuses = await _service.GetOrderStats(_userId);
                BindList(_orderStatuses);
            }
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(this, ex, Title, "GetOrderStatuses", _appAnalytics, true, false);
            }
            finally
            {
                // Hidden in finally so success, an empty list or a failure all end with the
                // spinner gone.
                _progressBar.Visibility = ViewStates.Gone;
            }
        }

        void BindList(List<OrderStatuses> list)
        {
            // An empty list only raises an alert; no adapter or tap handler is attached.
            if (list.Count == 0)
            {
                GenerateAlert.ShowMessage(this, "You do not have any orders.", "Alert!", true);
                return;
            }

            OrderCategoriesAdapter adapter = new OrderCategoriesAdapter(this, list);
            _orderStatusList.Adapter = adapter;
            _orderStatusList.ItemClick += OnListItemClicked;
        }

        void OnListItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            OrderStatuses orderCatgory = _orderStatuses[e.Position];
            var intent = new Intent(this, typeof(MyOrderDetails));
            intent.PutExtra(Constants.ORDERSTATUSKEYCATEGORY, orderCatgory.Key);
            // e.Position indexes _orderStatuses, the list given to the adapter. If a
            // MyOrderDetails is already in the task, ClearTop removes the activities above it
            // before this launch.
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }
    }
}
