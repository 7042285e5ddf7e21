/*
 * Calls the cart methods of AndroidBasedMethods directly, the way the menu adapters, the add-on
 * dialog and the summary call them. A cart line is found by restaurant id, a second number, the
 * item id, and an optional slot number, so one item can fill several lines. The test builds a
 * cart, reads it back, and clears one line. It then starts new devices on the same data folder to
 * show that the cart is read back from storage and that deleting one restaurant's cart keeps other
 * restaurants' lines.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using IxvoMex.Model;
using WelteRel.Utility;
using Xunit;

namespace WelteRel.Tests
{
    // The cart kept by AndroidBasedMethods, called as the menu adapters, the add-on dialog and the summary call it.
    public class CartTests
    {
        /// <summary>
        /// One selected add-on whose id doubles as its name.
        /// </summary>
        private static List<MenuItemAddOn> AddOn(string id, double price)
        {
            return new List<MenuItemAddOn> { new MenuItemAddOn { AddOnItem = new AddOnItem { Id = id, Name = id, Price = price }, Selected = true } };
        }

        [Fact]
        public void CartLinesAreAddedUpdatedRemovedAndKeptAcrossStarts()
        {
            var data = App.NewDataFolder();
            App.NewDevice(data);
            var context = AppHost.TopActivity;

            AndroidBasedMethods.SerializeOrderItem(context, 7, 0, "naan", "Naan", 40, 2, "Breads", null, 0, null, null);
            // The same key again replaces the quantity: naan ends at 3, not 2 + 3.
            AndroidBasedMethods.SerializeOrderItem(context, 7, 0, "naan", "Naan", 40, 3, "Breads", null, 0, null, null);
            AndroidBasedMethods.SerializeOrderItem(context, 7, 0, "biryani", "Biryani", 330, 1, "Mains", null, 1, addOnItems: AddOn("raita", 30));
            // Biryani in slot 2, with a different add-on and price, is a separate line from slot
            // 1.
            AndroidBasedMethods.SerializeOrderItem(context, 7, 0, "biryani", "Biryani", 340, 1, "Mains", null, 2, addOnItems: AddOn("salan", 40));
            AndroidBasedMethods.SerializeOrderItem(context, 7, 55, "naan", "Naan", 40, 1, "Breads", null);
            AndroidBasedMethods.SerializeOrderItem(context, 8, 0, "naan", "Naan", 45, 1, "Breads", null);

            Assert.Equal(3, AndroidBasedMethods.SearchMenuItem(7, 0, "naan").Quantity);
            // Without a slot number, the lookup finds neither biryani line.
            Assert.Null(AndroidBasedMethods.SearchMenuItem(7, 0, "biryani"));
            Assert.Equal("salan", AndroidBasedMethods.SearchMenuItem(7, 0, "biryani", 2).AddOns.Single().AddOnItem.Id);
            // Under 7 and 0 the cart holds naan, biryani slot 1 and biryani slot 2, which is three
            // lines. The 7/55 and 8/0 lines are kept apart.
            Assert.Equal(3, AndroidBasedMethods.GetAllMenuItemsFromFile(7, 0).Count());

            // Quantity 0 for slot 1 removes that line, leaving naan and the slot 2 biryani.
            AndroidBasedMethods.SerializeOrderItem(context, 7, 0, "biryani", "Biryani", 0, 0, "Mains", null, 1);
            Assert.Equal(new[] { "naan:3", "biryani:1" }, AndroidBasedMethods.GetAllMenuItemsFromFile(7, 0).Select(x => x.Id + ":" + x.Quantity));

            // A new device on the same data folder reads the cart back, and slot 2 keeps its price
            // of 340.
            App.NewDevice(data);
            Assert.Equal(340, AndroidBasedMethods.SearchMenuItem(7, 0, "biryani", 2).Price);
            Assert.Single(AndroidBasedMethods.GetAllMenuItemsFromFile(7, 55));

            // Deleting for restaurant 7 clears its lines under both 0 and 55, while restaurant 8's
            // line survives the next start.
            AndroidBasedMethods.DeleteMenuItemsFromFile(AppHost.TopActivity, 7);
            App.NewDevice(data);
            Assert.Empty(AndroidBasedMethods.GetAllMenuItemsFromFile(7, 0));
            Assert.Empty(AndroidBasedMethods.GetAllMenuItemsFromFile(7, 55));
            Assert.Single(AndroidBasedMethods.GetAllMenuItemsFromFile(8, 0));
        }
    }
}
