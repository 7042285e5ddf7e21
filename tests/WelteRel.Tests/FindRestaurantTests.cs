/*
 * Drives a signed-in diner through the restaurant screens by sending text commands to a device and
 * matching the printed screen text. The first test searches, picks an area suggestion, and follows
 * the first result's deals, map and details. The second moves the device and checks the nearby
 * list and the check-in distance. It changes a server setting and puts it back in a finally block.
 */
using System.Linq;
using Android.App;
using Android.Gms.Maps;
using QuadaTra.Device;
using Xunit;

namespace WelteRel.Tests
{
    // J7, J8, J26: suggested, searched and nearby restaurants, a card's deals and map, the options and the details.
    public class FindRestaurantTests
    {
        [Fact]
        public void SearchAPickedAreaThenOpenTheRestaurantDetails()
        {
            var (device, _, _) = Diner.SignIn();
            App.Shows(device.Screen(), "[Recommended restaurants]", "Here are the restaurants QuadaTra recommends.");
            device.Execute("tap search");
            // Typing into search_auto_complete returns the suggestion list. Both a restaurant name
            // and an area name can appear, and the area is tagged AREA.
            App.Shows(device.Execute("type search_auto_complete caf"), "txt TextView \"GREEN LEAF CAFE\"");
            App.Shows(device.Execute("type search_auto_complete kor"), "txt TextView \"KORAMANGALA\"", "ResultType TextView \"AREA\"");
            // Tapping suggestion 0 picks the area, so only that area's restaurants should list.
            // The DoesNotContain check shows that a restaurant from elsewhere was filtered out.
            var screen = device.Execute("tap search_auto_complete 0");
            App.Shows(screen, "[Koramangala]", "We found 1 restaurant for your search.", "tvResLocation TextView \"Koramangala\"",
                "tvResCusines TextView \"Cuisines: North Indian, Mughlai\"", "Avg. bill size for 2: ₹900.00", "ratingbar RatingBar");
            Assert.DoesNotContain("Dragon Bowl", screen);
            device.Execute("tap search");
            // Tapping the search box again with nothing typed is expected to list the picked area
            // as a recent entry with a clock icon.
            App.Shows(device.Execute("tap search_auto_complete"), "cmdClock ImageView", "\"KORAMANGALA \"");
            device.Execute("back");

            App.Shows(device.Execute("tap restaurantListView 0 tvResDeals"), "Running Deals: Spice Route", "Lunch combo : Biryani with a lassi at Rs 349, 12-3 PM");
            device.Execute("back");
            App.Shows(device.Execute("tap restaurantListView 0 tvResMap"), "80 Feet Road, 4th Block\nNear Forum Mall");
            // The marker is read from the live map fragment rather than the printed screen.
            // Single() requires exactly one marker, and its title and latitude are then compared.
            var marker = ((MapFragment)AppHost.TopActivity.FragmentManager.FindFragmentById(Resource.Id.map2)).Map.Markers.Single();
            Assert.Equal(("Spice Route Koramangala", 12.9352), (marker.Title, marker.Position.Latitude));
            device.Execute("back");

            App.Shows(device.Execute("tap restaurantListView 0 btn_selectres"), "[Spice Route, Koramangala]", "Title TextView \"Restaurant Details\"");
            // On the details screen, row 3 of usersList opens the restaurant's information:
            // cuisines, phone, timings and price for two.
            App.Shows(device.Execute("tap usersList 3"), "restaurant_cuisines TextView \"North Indian, Mughlai\"", "restaurant_phone TextView \"9845000001\"",
                "restaurant_timings TextView \"Mon-Sun 12:00 PM - 11:00 PM\"", "price_two TextView \"₹900.00\"");
            App.Shows(device.Execute("tap website"), "intent: android.intent.action.VIEW https://spiceroute.example");
            Assert.StartsWith("[Menu : Spice Route]", device.Execute("tap menu"));
        }

        [Fact]
        public void NearbyListsByDistanceAndChecksInWithinTheOrderingDistance()
        {
            var (device, _, _) = Diner.SignIn();
            var screen = device.Execute("location 12.9330 77.6130");
            App.Shows(screen, "[Nearby Search]", "We found 2 restaurants around your area.");
            // The pattern requires the 1.2 km area to appear before the 2.2 km one, so the list
            // must be ordered nearest first. Each \d lets the second decimal vary.
            Assert.Matches("Koramangala \\(1\\.2\\d Km\\.\\)[\\s\\S]*Jayanagar \\(2\\.2\\d Km\\.\\)", screen);
            Assert.DoesNotContain("Dragon Bowl", screen);

            // maxDistanceAllowedPlacingOrder is in metres: 1500 m lets the user check in 1.2 km away.
            App.Server.SystemSettings["maxDistanceAllowedPlacingOrder"] = new() { "1500" };
            // App.Server is reached statically, so a change to it would outlive this test. The
            // finally block sets the distance back to 1000 even when an assertion fails.
            try
            {
                // The test signs in again before moving the device. At the same point, now 1.2 km
                // inside the 1500 m limit, the welcome screen opens.
                device = Diner.SignIn().Device;
                Assert.Contains("Welcome to Spice Route", device.Execute("location 12.9330 77.6130"));
            }
            finally
            {
                App.Server.SystemSettings["maxDistanceAllowedPlacingOrder"] = new() { "1000" };
                }
        }
    }
}
