/*
 * Shows a payment page in a WebView for the order passed in the launching Intent, then reads the
 * gateway's redirect back to the app's own status URL to tell the user the outcome. OnCreate reads
 * the order details, gets a form body from the payment service, and posts it in UTF-8 to the
 * gateway with a PaymentWebViewClient attached. That client intercepts navigation. URLs under
 * ApiURL()/payment/status are parsed for statuscode and orderid and turned into a message, and any
 * other URL is loaded into the same view.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using WelteRel.DialogFragment;
using WelteRel.Utility;
using IxvoMex.Service;
using IxvoMex.Utility;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace WelteRel.Activities
{
    [Activity(Label = "Pay Your Bill", Theme = "@style/CustomActionBarTheme")]
    public class PaymentGatewayActivity : BaseActivity
    {
        private Android.Webkit.WebView _webviewPayment;
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A value of -1 marks a missing numeric extra; the values are passed to the service
            // unchanged.
            double amount = Intent.GetDoubleExtra("amount", -1);
            int orderId = Intent.GetIntExtra("orderid", -1);
            string txnId = Intent.GetStringExtra("txnid");
            int restId = Intent.GetIntExtra("restaurantId", -1);
            string restName = Intent.GetStringExtra("restaurantName");
            // _webviewPayment is assigned in BindUILayout, which has to have run before these
            // lines; JavaScript and DOM storage are enabled for the gateway page.
            _webviewPayment.Settings.JavaScriptEnabled = true;
            _webviewPayment.Settings.DomStorageEnabled = true;
            _webviewPayment.Settings.LoadWithOverviewMode = true;
            _webviewPayment.Settings.UseWideViewPort = false;

            int id = DataHolder.GetInstance.GetId(this);
            string postData = string.Empty;
            string URL = string.Empty;

            try
            {
                // ConfigureAwait(true) resumes on the UI thread, which the WebView and Toast calls
                // below need.
                postData = await new PayUMoneyService(_httpClient, this.ApiURL(), id, _appAnalytics).GetPostData(orderId, amount, txnId, DataHolder.GetInstance.GetFirstName(this), DataHolder.GetInstance.GetEmailid(this), DataHolder.GetInstance.GetMobileNumber(this), restName, restId).ConfigureAwait(true);
                URL = "https://secure.payu.in/_payment";

                // A blank post body means there is nothing to submit, so a toast asks the user to
                // retry or pay another way instead of loading the page.
                if (!string.IsNullOrWhiteSpace(postData) && !string.IsNullOrWhiteSpace(URL))
                {
                    // The client is attached before PostUrl so that redirects from this load go
                    // through ShouldOverrideUrlLoading.
                    _webviewPayment.SetWebViewClient(new PaymentWebViewClient(this, orderId));
                    byte[] postDataBytes = Encoding.UTF8.GetBytes(postData);
                    _webviewPayment.PostUrl(URL, postDataBytes);
                }
                else
                {
                    Toast.MakeText(this, "Online payment process failed to start, please try again or pay by cash/card.", ToastLength.Long).Show();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the service call or the WebView setup goes to the shared
                // alert helper.
                GenerateAlert.ShowGenericAlert(this, ex, "PaymentGateway", "OnCreate", _appAnalytics, true, false);
            }
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.PaymentGatewayLayout);

            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar_layout_payment_gateway);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this._webviewPayment = FindViewById<Android.Webkit.WebView>(Resource.Id.webview_payment_gateway);
        }

        protected override void BindUIEventHandler()
        {
        }
    }

    /// <summary>
    /// Keeps the activity, used for ApiURL and dialogs, and the order id the page was opened for,
    /// so a status redirect for a different order is rejected.
    /// </summary>
    public class PaymentWebViewClient : Android.Webkit.WebViewClient
    {
        private readonly Android.App.Activity context;
        private readonly int currentOrderId = -1;

        public PaymentWebViewClient(Android.App.Activity context, int orderId)
        {
            this.context = context;
            currentOrderId = orderId;
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);
        }

        /// <summary>
        /// Returns true for every URL, so the WebView never navigates on its own. Status URLs are
        /// handled here, other URLs go through LoadUrl, and a blank URL or null view is dropped.
        /// Example: ApiURL()/payment/status?statuscode=0&amp;orderid=42 with currentOrderId 42
        /// shows the success message for order 42.
        /// </summary>
        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
        {
            if (!string.IsNullOrWhiteSpace(url) && view != null)
            {
                // The prefix comparison ignores case.
                if (url.StartsWith(this.context.ApiURL() + "/payment/status", StringComparison.OrdinalIgnoreCase))
                {
                    NameValueCollection queryString = System.Web.HttpUtility.ParseQueryString(new Uri(url).Query);
                    int statuscode = int.Parse(queryString["statuscode"]);
                    int orderId = int.Parse(queryString["orderid"]);

                    // An order id that differs from the one this page was opened for gets a
                    // generic error, whatever the status code.
                    if (this.currentOrderId == orderId)
                    {
                        // Status 0 means success, 1 means failure, and any other value is reported
                        // as an unknown error.
                        if (statuscode == 0)
                        {
                            Intent intent = new Intent(context, typeof(BillSummaryActivity));
                            // ClearTop brings an existing BillSummaryActivity forward and closes
                            // the activities above it, so a second copy is not stacked on top.
                            intent.AddFlags(ActivityFlags.ClearTop);
                            intent.PutExtra("orderid", orderId);
                            GenerateAlert.ShowMessage(context, "Your payment was successful. You will receive the final bill on your email id as well after few minutes. Thanks for trying QuadaTra.", "Alert!", true, intent);
                        }
                        else if (statuscode == 1)
                        {
                            GenerateAlert.ShowMessage(context, "Your payment could not be processed. Please try again. Please try again or pay by card/cash.", "Alert!", true);
                        }
                        else
                        {
                            GenerateAlert.ShowMessage(context, "Your payment could not be processed due to an unknown error. Please try again or pay by card/cash.", "Alert!", true);
                        }
                    }
                    else
                    {
                        GenerateAlert.ShowMessage(context, "Your request could not be processed. Please try again or pay by card/cash.", "Alert!", true);
                    }

                    return true;
                }
                else
                {
                    view.LoadUrl(url);
                }
            }

            return true;
        }
    }
}
