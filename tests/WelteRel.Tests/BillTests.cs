/*
 * Tests the bill screen of a running order: rating items, requesting the bill, and paying online.
 * Diner supplies a verified account signed in through the screens, and places orders over the
 * service. Each test keeps the data folder from sign-in and starts a second device on it, which
 * opens on the running order. The payment test reads the form the app posts to the PayU page and
 * recomputes its hash. The PayU helper then posts signed gateway replies to the app's success and
 * error pages. The test checks that only a reply signed with the server's salt moves the order to
 * paid. The extern alias reaches the server's StoredOrder and WalletEntry types.
 */
extern alias server;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using Android.App;
using Android.Webkit;
using IxvoMex.Model;
using IxvoMex.Service;
using IxvoMex.Utility;
using QuadaTra.Device;
using WelteRel.Utility;
using Xunit;
using StoredOrder = server::QuadaTra.Server.StoredOrder;

namespace WelteRel.Tests
{
    // A verified diner signed in through the device's screens, and orders placed through the app's service (at the restaurant of their items).
    internal static class Diner
    {
        /// <summary>
        /// Signs up over the service, marks the mobile verified on the server record, then signs in
        /// by paging the intro pager to 3 and tapping through the sign-in form. The data folder is
        /// returned so callers can open a new device on the same stored state.
        /// </summary>
        public static (Device Device, int UserId, string Data) SignIn(string firstName = "Nila")
        {
            var data = App.NewDataFolder();
            var device = App.NewDevice(data);
            var mobile = App.NewMobile();
            var userId = App.Run(Users().SignUp(new User { FName = firstName, MobileNumber = mobile, Password = "nila1234", EmailId = mobile + "@example.com" }));
            // Verification is set straight on the server's user record, with no verification step
            // on the device.
            App.Server.UserById(userId).MobileVerified = true;
            foreach (var command in new[] { "page viewpager 3", "tap introduction_signin_button", "tap signin", "type phone " + mobile, "type password nila1234", "tap signin" })
            {
                device.Execute(command);
            }
            return (device, userId, data);
        }

        /// <summary>
        /// Each item is written as "id:quantity"; for example, "SR102:2" means two of SR102. The
        /// restaurant is the first one whose menu holds the first item's id, so every item should
        /// come from that restaurant. The server's stored order is returned, so tests can read its
        /// later status, ratings and bill request directly.
        /// </summary>
        public static StoredOrder Order(int userId, params string[] items)
        {
            var restaurant = App.Server.Restaurants.First(p => p.AllItems().Any(i => i.Id == items[0].Split(':')[0])).Id;
            var order = new PlaceOrder
            {
                TableNumber = App.FreeTable(restaurant),
                OrderItems = items.Select(i => new OrderItem { Id = i.Split(':')[0], Quantity = int.Parse(i.Split(':')[1]) }).ToList()
            };
            var placed = App.Run(Users().PlaceOrder(userId, restaurant, order, Guid.NewGuid()));
            return App.Server.Orders.Single(o => o.Id == placed.Id);
        }

        /// <summary>
        /// Built anew on each call from the current top activity, so it follows whichever device
        /// was started last.
        /// </summary>
        private static UserServices Users()
        {
            var context = AppHost.TopActivity;
            return new UserServices(DataHolder.GetInstance.HttpClient(context), DataHolder.GetInstance.AppAnalytics(context));
        }
    }

    // J15, J19: the bill summary of a running order, rating its items, the bill request and paying online through PayU.
    public class BillTests
    {
        [Fact]
        public void BillSummaryRateItemsAndRequestTheBill()
        {
            var (_, userId, data) = Diner.SignIn();
            var order = Diner.Order(userId, "SR102:2", "SR202:1");
            // A new device on the same data folder opens where the running order and its view_bill
            // button are shown.
            var device = App.NewDevice(data);

            var screen = device.Execute("tap view_bill");
            Assert.Contains("[Bill Summary]", screen);
            // Chicken Tikka shows a unit price of 320 but a line price of 560 for two, below 2 ×
            // 320 = 640, so the line carries the discounted amount.
            Assert.Contains("my_order_item_name TextView \"Chicken Tikka\"\nmy_order_UnitPrice TextView \"₹320.00\"\nmy_order_QTPrice TextView \"Qty: 2\"\nmy_order_item_price TextView \"₹560.00\"", screen);
            Assert.Contains("my_order_item_name TextView \"Dal Makhani\"\nmy_order_UnitPrice TextView \"₹220.00\"\nmy_order_QTPrice TextView \"Qty: 1\"", screen);
            // The item total is 560 + 220 = 780.
            Assert.Contains("totalamount TextView \"₹780.00\"", screen);
            // The final amount is not hard-coded. It is whatever the server's Bill computes for
            // this order, formatted with GetFormattedAmount as the app shows it.
            Assert.Contains("final_bill_amount TextView \"" + App.Server.Bill(order).Amount.GetFormattedAmount() + "\"", screen);

            // The first RatingBar belongs to the first line, so the score lands on OrderItems[0].
            // Rating again replaces the score instead of adding another.
            screen = device.Execute("rate itemUserRating 4");
            Assert.Contains("toast: Thanks! you have given Chicken Tikka rating 4.", screen);
            Assert.Contains("itemUserRating RatingBar rating=4\nitemTotalRating TextView \"Good\"", screen);
            Assert.Equal(4, order.OrderItems[0].Rating.Score);
            device.Execute("rate itemUserRating 2");
            Assert.Equal(2, order.OrderItems[0].Rating.Score);

            // Requesting the bill with cash selected records "cash" as the stored order's
            // BillRequest.
            device.Execute("tap bill_request_button");
            device.Execute("check by_cash");
            screen = device.Execute("tap btnycoYes");
            Assert.Contains("messageLabel TextView \"Your bill request is sent to the manager. \"", screen);
            Assert.Equal("cash", order.BillRequest);
        }

        [Fact]
        public void PayingOnlineCountsOnlyWhatTheGatewayReturns()
        {
            // A first name with an ampersand and a second capitalised word checks how it reaches
            // the form: intact, with only its first letter kept upper case, as asserted below.
            var (_, userId, data) = Diner.SignIn("Nila & Ravi");
            var order = Diner.Order(userId, "SR301:2");
            var device = App.NewDevice(data);
            device.Execute("tap view_bill");
            // A refund of 10 is added to the wallet after the bill is open. Tapping pay then
            // reports the updated final amount before going on.
            App.Server.Wallet.Add(new server::QuadaTra.Server.WalletEntry { UserId = userId, RestaurantId = 1, Amount = 10, Comment = "Refund" });
            Assert.Contains("Final bill amount has been updated to Rs " + App.Server.Bill(order).Amount, device.Execute("tap buy_now_orderdetail"));
            // Accepting the update shows the server's new figure on the summary.
            Assert.Contains("final_bill_amount TextView \"" + App.Server.Bill(order).Amount.GetFormattedAmount() + "\"", device.Execute("tap button1"));

            var form = Pay(device);
            // udf1 carries the order id, and the gateway's reply echoes it back.
            Assert.Equal(App.Server.Bill(order).Amount.ToString(), form["amount"]);
            Assert.Equal(order.Id.ToString(), form["udf1"]);
            Assert.Equal("Nila & ravi", form["firstname"]);
            // The request hash is recomputed as SHA-512 over key, txnid, amount, productinfo,
            // firstname, email and udf1, then the empty fields, then the server's salt, all joined
            // with "|". It must equal the hash the app sent.
            Assert.Equal(UtilityMethods.Generatehash512(string.Join("|", form["key"], form["txnid"], form["amount"], form["productinfo"], form["firstname"], form["email"], form["udf1"], "", "", "", "", "", "", "", "", "", App.Server.PayUSalt)), form["hash"]);
            // Opening the success page directly, without a post from the gateway, just stays in
            // the WebView at that URL.
            Assert.Contains("WebView " + AppHost.TopActivity.ApiURL() + "/Payment/Success", device.Execute("web " + AppHost.TopActivity.ApiURL() + "/Payment/Success"));
            // A correctly signed failure reply leads to the could-not-be-processed message, and
            // the app returns to the bill summary.
            Assert.Contains("Your payment could not be processed. Please try again.", device.Execute("web " + PayU(form, "/Payment/Error", "failure")));
            Assert.Contains("[Bill Summary]", device.Execute("tap button1"));

            form = Pay(device);
            // A status URL naming another order id (order.Id + 1) is refused with its own message.
            Assert.Contains("Your request could not be processed.", device.Execute($"web {AppHost.TopActivity.ApiURL()}/payment/status?statuscode=0&orderid={order.Id + 1}"));
            device.Execute("tap button1");
            form = Pay(device);
            // A success reply signed with a wrong salt ends in the unknown-error message, and the
            // order is checked next to still be confirmed.
            Assert.Contains("due to an unknown error", device.Execute("web " + PayU(form, "/Payment/Success", "success", "guessed-salt")));
            device.Execute("tap button1");
            Assert.Equal(Constants.OrderConfirmedStatus, order.Status);

            form = Pay(device);
            // Only the success reply signed with the server's salt moves the order to
            // OrderPaymentDoneStatus.
            Assert.Contains("Your payment was successful.", device.Execute("web " + PayU(form, "/Payment/Success", "success")));
            Assert.Equal(Constants.OrderPaymentDoneStatus, order.Status);
            var screen = device.Execute("tap button1");
            Assert.Contains("[Bill Summary]", screen);
            // Once the order is paid, the pay button is gone from the summary.
            Assert.DoesNotContain("buy_now_orderdetail", screen);
            // The home under the bill stayed hidden through the recreated and cleared screens: one feedback sheet on return.
            Assert.Contains("titleLabel TextView \"QuadaTra Feedback\"", device.Execute("back"));
            Assert.DoesNotContain("dialog", device.Execute("tap btn_txt_txt_cancel"));
        }

        /// <summary>
        /// Taps pay, then reads the WebView the app opened. Its URL must be PayU's payment
        /// endpoint, and its form-encoded post body is parsed into fields.
        /// </summary>
        private static NameValueCollection Pay(Device device)
        {
            device.Execute("tap buy_now_orderdetail");
            var web = (WebView)AppHost.TopActivity.FindViewById(Resource.Id.webview_payment_gateway);
            Assert.Equal("https://secure.payu.in/_payment", web.Url);
            return HttpUtility.ParseQueryString(Encoding.UTF8.GetString(web.PostData));
        }

        // What PayU posts back to the page it was given, signed with the merchant's salt; returns where the page redirects.
        private static string PayU(NameValueCollection form, string page, string status, string salt = null)
        {
            // The reply echoes the request's fields and adds a status. Its hash runs in reverse
            // order: salt and status first, the empty fields, then udf1 back to key.
            var reply = new[] { "key", "txnid", "amount", "productinfo", "firstname", "email", "udf1" }.ToDictionary(k => k, k => form[k]);
            reply["status"] = status;
            reply["hash"] = UtilityMethods.Generatehash512(string.Join("|", salt ?? App.Server.PayUSalt, status, "", "", "", "", "", "", "", "", "",
                form["udf1"], form["email"], form["firstname"], form["productinfo"], form["amount"], form["txnid"], form["key"]));
            // Redirects are not followed, so the app's Location header can be returned, prefixed
            // with the API URL, for the test to open in the WebView.
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var response = http.PostAsync(AppHost.TopActivity.ApiURL() + page, new FormUrlEncodedContent(reply)).GetAwaiter().GetResult();
            return AppHost.TopActivity.ApiURL() + response.Headers.Location;
        }
    }
}
