/*
 * Signs in, creates orders on the server in chosen states, and checks how My Orders groups and
 * opens them. The status rows are read by index, with running orders first and paid orders second.
 * Each row opens a different screen: the restaurant home for a running order and the bill summary
 * for a paid one.
 */
using IxvoMex.Utility;
using Xunit;

namespace WelteRel.Tests
{
    // J18: My Orders by status with counts, from the drawer and from Rate Previous Orders; a running order opens the
    // restaurant's home, a paid one its bill summary.
    public class MyOrdersTests
    {
        [Fact]
        public void MyOrdersListsAndOpensTheOrders()
        {
            var (device, userId, data) = Diner.SignIn();
            device.Execute("menu home");
            // Before any order exists, the list is empty.
            Assert.Contains("You do not have any orders.", device.Execute("menu sideMenu_Orders"));

            var paid = Diner.Order(userId, "SR301:1");
            App.Server.Settle(paid, Constants.OrderPaymentDoneStatus);
            // A paid order and a completed order are settled before Rate Previous Orders is
            // opened, and that screen then shows the completed group.
            App.Server.Settle(Diner.Order(userId, "SR302:1"), Constants.OrderCompletedStatus);
            device.Execute("tap button1");
            Assert.Contains("Title TextView \"Rate Previous Orders\"", device.Execute("tap restaurantListView 0 btn_selectres"));
            var screen = device.Execute("tap usersList 3");
            Assert.Contains("[My Orders]", screen);
            Assert.Contains("date TextView \"Completed orders\"", screen);
            var running = Diner.Order(userId, "SR202:2");
            // A new device on the same data folder is started after the running order is created.
            device = App.NewDevice(data);
            device.Execute("menu home_icon");
            device.Execute("tap button2");
            device.Execute("menu home");
            screen = device.Execute("menu sideMenu_Orders");
            // Each of the first two status rows counts one order; the completed order appears in
            // neither.
            Assert.Contains("[0]\n    date TextView \"Running orders\"\n    balance TextView \"1\"", screen);
            Assert.Contains("[1]\n    date TextView \"Paid orders\"\n    balance TextView \"1\"", screen);

            screen = device.Execute("tap lstViewStatuses 0");
            Assert.Contains($"restaurantId TextView \"Bill Number: {running.Id}\"\n    textviewReceiptRewards TextView \"Spice Route\"", screen);
            // Two of SR202 total ₹440.00, or 220 each. This matches the 220 + 240 = 460 in
            // OrderTests.
            Assert.Contains($"textviewReceiptRestaurantCost TextView \"{running.DisplayDate}\"\n    textviewReceiptCost TextView \"₹440.00\"", screen);
            Assert.Contains("[Spice Route]\ndialog \"Rate QuadaTra\"", device.Execute("tap lstViewOrders 0"));
            Assert.Contains($"card_home_status_layoutTitle TextView \"Order #{running.Id} is running\"", device.Execute("tap button2"));

            // Two backs return to the status list before the paid row is opened.
            device.Execute("back");
            device.Execute("back");
            device.Execute("tap lstViewStatuses 1");
            screen = device.Execute("tap lstViewOrders 0");
            Assert.Contains("[Bill Summary]", screen);
            Assert.Contains($"orderid TextView \"{paid.Id}\"", screen);
        }
    }
}
