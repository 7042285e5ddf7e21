/*
 * Checks in at restaurants by sending the device a location, then follows what the in-restaurant
 * home shows. The first test reads another restaurant's details before checking in, then exercises
 * the help card, the helpful card, the deals list and the leave dialog. The second test moves
 * restaurant 3 on the server so that one point offers a choice of two restaurants. It places an
 * order over UserServices and restarts on the same data to see the running order. It sets the
 * app-feedback flag, then marks the order paid to see the rating prompts. Restaurant 3's
 * coordinates are restored in a finally, since later tests share the server state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using AndroidX.Preference;
using IxvoMex.Model;
using IxvoMex.Service;
using WelteRel.Utility;
using Xunit;

namespace WelteRel.Tests
{
    // J9: checking in at a restaurant, its in-restaurant home screen, and leaving it.
    public class CheckInTests
    {
        [Fact]
        public void CheckInAtARestaurantLandsOnItsHome()
        {
            var (device, userId, _) = Diner.SignIn();
            // Row 1 is a different restaurant from the one the location below checks in at;
            // usersList 3 shows its facilities.
            device.Execute("tap restaurantListView 1 btn_selectres");
            Assert.Contains("facilities TextView \"Live music on Fridays\"", device.Execute("tap usersList 3"));
            device.Execute("back");
            device.Execute("back");
            // The home is titled with the restaurant checked in at, not the one whose details were read last.
            var screen = device.Execute("location 12.9352 77.6245");
            Assert.StartsWith("[Spice Route]", screen);
            App.Shows(screen, "card_home_status_layoutTitle TextView \"Welcome to Spice Route\"", "deals TextView \"1 deal\"",
                "card_in_house_home_menu_category_1_action Button \"View Starters\"", "card_in_house_home_menu_category_2_action Button \"View Main Course\"",
                "card_wallet_balance TextView \"Balance ₹0.00\"", "card_update_profile_layoutTitle TextView \"Update your profile\"",
                "tvResName TextView \"Dragon Bowl\"", "help_layout_container", "start_ordering Button");

            // Tapping the help card removes it from the home.
            Assert.DoesNotContain("help_layout_container", device.Execute("tap help_layout_container"));
            Assert.Contains("card_quick_info_was_this_helpful TextView \"Thanks for your feedback\"", device.Execute("tap card_quick_info_was_helpful_yes"));
            var helpful = App.Server.HelpfulFeedback.Single(f => f.UserId == userId);
            // The answer is stored with the restaurant id and a Meta map holding the card name and
            // the answer as text.
            Assert.Equal((1, "QuickCardOne", "True"), (helpful.RestaurantId, helpful.Meta["For"].ToString(), helpful.Meta["WasHelpful"].ToString()));
            Assert.Contains("Running Deals: Spice Route", device.Execute("tap btn_more_deals"));
            device.Execute("back");

            // Leaving the in-restaurant home asks first: button1 stays, and button2 goes to the
            // nearby search.
            Assert.Contains("Are you sure you want to navigate away from this screen", device.Execute("menu home_icon"));
            Assert.Contains("Welcome to Spice Route", device.Execute("tap button1"));
            device.Execute("menu home_icon");
            App.Shows(device.Execute("tap button2"), "[Nearby Search]", "We found 1 restaurant around your area.");
        }

        [Fact]
        public void CheckInDialogRunningOrderStartAndFeedbackPrompt()
        {
            // Restaurant 3 is moved to 12.9380, 77.6245. The point 12.9366 lies halfway between
            // that and 12.9352, where the first test checks in at restaurant 1, so two partners
            // are offered.
            var greenLeaf = App.Server.Restaurants.Single(p => p.Id == 3);
            var (latitude, longitude) = (greenLeaf.Latitude, greenLeaf.Longitude);
            (greenLeaf.Latitude, greenLeaf.Longitude) = (12.9380, 77.6245);
            try
            {
                var (device, userId, data) = Diner.SignIn();
                var screen = device.Execute("location 12.9366 77.6245");
                App.Shows(screen, "We have 2 QuadaTra partners nearby, please select the one you want to check in to", "3 RadioButton \"Green Leaf Cafe\" unchecked");
                // Confirming with nothing chosen shows a toast and does not check in, so the
                // choice is opened again from the menu.
                Assert.Contains("toast: Sorry, no partner was selected", device.Execute("tap button1"));
                device.Execute("menu nearBySearch");
                // The radio button's id is the restaurant id.
                device.Execute("check 3");
                Assert.Contains("Welcome to Green Leaf Cafe", device.Execute("tap button1"));

                var context = AppHost.TopActivity;
                // The GL201 order is placed over the service, not through the screens.
                var order = new PlaceOrder { TableNumber = App.FreeTable(3), TotalGuests = 1, OrderItems = new List<OrderItem> { new OrderItem { Id = "GL201", Name = "Filter Coffee", Quantity = 2 } } };
                var placed = App.Run(new UserServices(DataHolder.GetInstance.HttpClient(context), DataHolder.GetInstance.AppAnalytics(context)).PlaceOrder(userId, 3, order, Guid.NewGuid()));

                // Restarting on the same data folder lands on the running order's card.
                device = App.NewDevice(data);
                App.Shows(device.Screen(), $"Order #{placed.Id} is running", "order_more Button", "view_bill Button");

                // A bill request leaves this flag (BillRequestDialogFragment); the home asks for app feedback when it resumes.
                PreferenceManager.GetDefaultSharedPreferences(AppHost.TopActivity).Edit().PutBoolean("ask_user_quadatra_app_feedback", true).Apply();
                // Opening the menu and coming back resumes the home, which reads the flag set
                // above and shows the feedback sheet.
                device.Execute("tap order_more");
                App.Shows(device.Execute("back"), "Hi Nila, how was ordering with QuadaTra at Green Leaf Cafe?", "question TextView \"Would you recommend QuadaTra to a friend?\"");

                device.Execute("tap btn_txt_txt_cancel");
                device.Execute("menu home_icon");
                device.Execute("tap button2");
                // While an order is running, choosing row 2 of the list offers to go to that
                // order.
                Assert.Contains("Title TextView \"Go to Running Order\"", device.Execute("tap restaurantListView 2 btn_selectres"));
                Assert.Contains($"Order #{placed.Id} is running", device.Execute("tap usersList 0"));
                // Paid: the list and the home ask to rate it.
                App.Server.Orders.Single(o => o.Id == placed.Id).Status = IxvoMex.Utility.Constants.OrderPaymentDoneStatus;
                // With the stored order marked paid, the restarted home asks for a food rating.
                device = App.NewDevice(data);
                Assert.Contains("tvTitle TextView \"Rate Green Leaf Cafe's food\"", device.Screen());
                device.Execute("location 12.9380 77.6245");
                device.Execute("check 3");
                Assert.Contains("dialog \"Rate QuadaTra\"", device.Execute("tap button1"));
                App.Shows(device.Execute("tap button2"), "tvrate TextView \"Do you like Filter Coffee on your current order?\"",
                    "card_rateus_title TextView \"Rate Green Leaf Cafe\"");
            }
            finally
            {
                (greenLeaf.Latitude, greenLeaf.Longitude) = (latitude, longitude);
            }
        }
    }
}
