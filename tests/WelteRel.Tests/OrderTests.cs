/*
 * Runs ordering journeys on a device placed at the restaurant's coordinates, then checks what the
 * server stored and the local cart file. Add finds an item's row with Ui.At and taps its add
 * button, so each step needs the item on the current screen. The first test fills a cart and
 * places it at a table. The second adds to an order already running. The third checks the
 * empty-cart, leaving, table-number and away-from-restaurant cases, ending with the order shared.
 */
using System.Linq;
using Android.App;
using Android.Widget;
using IxvoMex.Utility;
using QuadaTra.Device;
using WelteRel.Utility;
using Xunit;

namespace WelteRel.Tests
{
    // J12, J13, J14: items into the cart, the order summary, placing the order at a table, ordering more, and sharing the
    // order from outside the restaurant; then the cart and table checks.
    public class OrderTests
    {
        /// <summary>
        /// A location command that puts the device at the restaurant. The point 13.0500 77.7000 is
        /// used for outside.
        /// </summary>
        private const string Inside = "location 12.9353 77.6246";

        private static string Add(Device device, string item)
        {
            // The path is taken from the screen as it is now, so the item must be visible before
            // the tap.
            return device.Execute("tap " + Ui.At(device.Screen(), item) + " btnCAdd");
        }

        [Fact]
        public void AddToCartReviewAndPlaceTheOrder()
        {
            var (device, userId, _) = Diner.SignIn();
            device.Execute(Inside);
            device.Execute("tap start_ordering");
            var screen = Add(device, "Chicken Tikka");
            Assert.Contains("toast: Item added to cart", screen);
            // Adding Chicken Tikka also applies its Rs 40 offer.
            Assert.Contains("snackbar: Offer applied: Rs 40 off on Chicken Tikka", screen);
            Assert.Contains("orderCount TextView \"2\"", Add(device, "Dal Makhani"));
            Add(device, "Butter Chicken");
            device.Execute("tap verticalRecyclerView 1 ivIncreaseQuantity");
            screen = device.Execute("back");
            Assert.Contains("orderCount TextView \"3\"", screen);
            // Cutting from the Butter Chicken name up to the next [ keeps just that row, so the
            // quantity checked is its own.
            Assert.Contains("tvCItemQty TextView \"1\"", screen.Substring(screen.IndexOf("\"Butter Chicken\"")).Split('[')[0]);
            Add(device, "Hyderabadi Biryani");
            // Hyderabadi Biryani needs a mandatory add-on, and leaving without one drops it. The
            // second try picks row 2 before the count reaches 4.
            Assert.Contains("toast: Item not added to cart. Please select the mandatory add on.", device.Execute("back"));
            Add(device, "Hyderabadi Biryani");
            device.Execute("tap verticalListView 2 select");
            Assert.Contains("orderCount TextView \"4\"", device.Execute("back"));

            screen = device.Execute("tap imageWhyrange");
            Assert.Contains("[Order Summary : Spice Route]", screen);
            Assert.Contains("\"Butter Chicken (Full)\"", screen);
            Assert.Contains("tvAddons TextView \"Mixed raita : ₹40.00\"", screen);
            Assert.Contains("totalAmount TextView \"₹1,350.00\"", screen);
            // Raising Dal Makhani by one lifts the total from 1,350 to 1,570, so one Dal Makhani
            // costs 220.
            Assert.Contains("totalAmount TextView \"₹1,570.00\"", device.Execute("tap " + Ui.At(screen, "Dal Makhani") + " ivIncreaseQuantity"));
            // This path comes from the earlier summary screen, so it relies on rows keeping their
            // positions after the quantity change. Removing Chicken Tikka and confirming takes
            // 1,570 to 1,250, a drop of 320.
            device.Execute("tap " + Ui.At(screen, "Chicken Tikka") + " ivDeleteItem");
            Assert.Contains("totalAmount TextView \"₹1,250.00\"", device.Execute("tap button1"));

            device.Execute("tap placeOrder");
            device.Execute("type placeOrderConfirmation_noOfPax 2");
            device.Execute("type placeOrderConfirmation_tableNumber " + App.FreeTable(1));
            // The submit button is clicked on the dialog's own view. Its status message is read
            // from that view before the screen is printed again.
            var dialog = AppHost.TopActivity.TopDialog.ContentView;
            dialog.FindViewById<Button>(WelteRel.Resource.Id.btnSubmit).PerformClick();
            Assert.Equal("Your Order is flying to kitchen...", dialog.FindViewById<TextView>(WelteRel.Resource.Id.restHome_tableRequestConfirmation_status_message).Text);
            screen = device.Execute("screen");
            Assert.Contains("\"Order placed!\"", screen);
            Assert.Contains(Constants.placeOrder, screen);

            var order = App.Server.Orders.Single(o => o.UserId == userId);
            Assert.Equal(1250, order.TotalAmount);
            // The stored lines follow the cart without the deleted item. Dal Makhani at 2 × 220
            // plus the other two lines make the 1,250 total.
            Assert.Equal(new[] { "Dal Makhani:2", "Butter Chicken (Full):1", "Hyderabadi Biryani:1" }, order.OrderItems.Select(i => i.Name + ":" + i.Quantity));
            Assert.Equal(order.Id, DataHolder.GetInstance.GetCurrentRunningOrderId(AppHost.TopActivity));
            // After the order is placed, the saved cart for restaurant 1 is empty.
            Assert.Empty(AndroidBasedMethods.GetAllMenuItemsFromFile(1, 0));
            Assert.Contains("order_more Button", device.Execute("tap placeOrderSuccess_btnOk"));
        }

        [Fact]
        public void OrderMoreUpdatesTheRunningOrder()
        {
            var (_, userId, data) = Diner.SignIn();
            // Diner.Order creates a running order for the user. The returned object is read again
            // after the update, so the test expects it to carry the server's change.
            var order = Diner.Order(userId, "SR202:1");
            var device = App.NewDevice(data);
            device.Execute(Inside);
            device.Execute("tap order_more");
            Add(device, "Paneer Tikka");
            device.Execute("back");
            var screen = device.Execute("tap imageWhyrange");
            Assert.Contains("orderedItemsTitle TextView \"Already ordered\"", screen);
            Assert.Contains("\"Dal Makhani\"", screen);
            screen = device.Execute("tap placeOrder");
            Assert.Contains("dialog \"Order updated!\"", screen);
            // Dal Makhani at 220 plus Paneer Tikka at 240 gives 460. The user still has a single
            // order, so order-more changed the existing order.
            Assert.Equal(new[] { "Dal Makhani", "Paneer Tikka" }, order.OrderItems.Select(i => i.Name));
            Assert.Equal(460, order.TotalAmount);
            Assert.Single(App.Server.Orders, o => o.UserId == userId);
        }

        [Fact]
        public void CartTableAndShareChecks()
        {
            var (device, _, _) = Diner.SignIn();
            device.Execute("location 13.0500 77.7000");
            device.Execute("tap search");
            device.Execute("type search_auto_complete Kora");
            var screen = device.Execute("tap " + Ui.At(device.Execute("tap search_auto_complete 0"), "Spice Route") + " btn_selectres");
            device.Execute("tap " + Ui.At(screen, "Prepare your Order"));
            // An empty cart does not open the summary.
            Assert.Contains("Add at least one item to place an order.", device.Execute("tap imageWhyrange"));
            device.Execute("tap button1");
            Add(device, "Dal Makhani");
            // Leaving the menu with items in the cart asks for confirmation.
            Assert.Contains("There are items added to the cart. Are you sure you want to navigate away from this screen?", device.Execute("back"));
            device.Execute("tap button1");

            device.Execute("tap imageWhyrange");
            // The device moves inside before placing the order, so the table prompt appears.
            device.Execute(Inside);
            screen = device.Execute("tap placeOrder");
            Assert.Contains("placeOrderConfirmation_title TextView \"Enter Table Detail\"", screen);
            device.Execute("type placeOrderConfirmation_noOfPax 2");
            // A missing table number is flagged on the field. An unknown number such as T42
            // instead gives a message with no field error.
            Assert.Contains("error=\"Table number is required.\"", device.Execute("tap btnSubmit"));
            device.Execute("type placeOrderConfirmation_tableNumber T42");
            screen = device.Execute("tap btnSubmit");
            Assert.Contains("Table number T42 is not valid. Kindly enter the table number as printed on the stand", screen);
            Assert.DoesNotContain("error=", screen);
            device.Execute("tap btnycoNo");

            // Back outside, placing the order shows Sorry!, and button2 shares the cart. The last
            // shared order holds the one Dal Makhani, and the local cart is emptied.
            device.Execute("location 13.0500 77.7000");
            screen = device.Execute("tap placeOrder");
            Assert.Contains("titleLabel TextView \"Sorry!\"", screen);
            Assert.Contains("\"Thanks!\"", device.Execute("tap button2"));
            var shared = App.Server.SharedOrders.Last();
            Assert.Equal("Dal Makhani", shared.OrderItems.Single().Name);
            Assert.Empty(AndroidBasedMethods.GetAllMenuItemsFromFile(1, 0));
        }
    }
}
