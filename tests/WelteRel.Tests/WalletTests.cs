using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using IxvoMex.Model;
using IxvoMex.Service;
using WelteRel.Utility;
using Xunit;

namespace WelteRel.Tests
{
    // J21-J22: the wallet a user's paid orders made, and the notifications the server sent.
    public class WalletTests
    {
        // An order of the restaurant's first item placed through the services, settled as paid when paid is set.
        private static void Order(int userId, int restaurantId, string table, bool paid = true)
        {
            var context = AppHost.TopActivity;
            var users = new UserServices(DataHolder.GetInstance.HttpClient(context), DataHolder.GetInstance.AppAnalytics(context));
            var item = App.Server.Find(restaurantId).AllItems().First(i => i.Available);
            var order = new PlaceOrder
            {
                TableNumber = table,
                TotalGuests = 2,
                OrderItems = new List<OrderItem> { new OrderItem { Id = item.Id, Name = item.Name, Quantity = 4, UnitPrice = item.Price, Price = 4 * item.Price } }
            };
            var placed = App.Run(users.PlaceOrder(userId, restaurantId, order, Guid.NewGuid()));
            Assert.Null(paid ? App.Server.Settle(App.Server.Orders.Single(o => o.Id == placed.Id), "PD") : null);
        }

        [Fact]
        public void WalletBalancesTransactionsAndRules()
        {
            var data = App.NewDataFolder();
            ProfileTests.SignedIn(out var userId, data);
            Order(userId, 1, App.FreeTable(1));
            Order(userId, 1, App.FreeTable(1));
            Order(userId, 2, App.FreeTable(2));
            var wallet = App.Server.Wallet.Where(w => w.UserId == userId).ToList();
            Assert.Contains(wallet, w => w.Amount < 0);

            var device = App.NewDevice(data);
            device.Execute("menu home");
            var screen = device.Execute("menu wallet");
            Assert.Contains("dialog \"Wallet Redeem Rules\"\n  message TextView \"a) QuadaTra works out", screen);
            screen = device.Execute("tap button1");
            Assert.Contains("textViewValue TextView \"" + Money(wallet.Sum(w => w.Amount)) + "\"", screen);
            foreach (var (name, id) in new[] { ("Spice Route", 1), ("Dragon Bowl", 2) })
            {
                Assert.Contains("tv_name TextView \"" + name + "**\"\n    tv_balance TextView \"" + Money(wallet.Where(w => w.RestaurantId == id).Sum(w => w.Amount)) + "\"", screen);
            }
            Assert.Contains("textViewNote TextView \"Each paid bill earns cashback", screen);
            Assert.Contains("dialog \"Wallet Redeem Rules\"", device.Execute("tap buttonRules"));
            device.Execute("tap button1");

            screen = device.Execute("page tab_layout 1");
            Assert.Contains("heading TextView \"10 Recent Transactions\"", screen);
            var debit = wallet.Single(w => w.Amount < 0);
            Assert.Contains("tv_comment TextView \"" + debit.Comment + "\"\n    tv_date TextView \"" + debit.DisplayDate + "\"\n    tv_taken TextView \"" + Money(-debit.Amount) + "\"", screen);
            Assert.Equal(wallet.Count(w => w.Amount > 0), screen.Split('\n').Count(l => l.Contains("tv_added TextView")));

            device.Execute("back");
            device.Execute("menu home");
            Assert.DoesNotContain("Wallet Redeem Rules", device.Execute("menu wallet"));
        }

        private static string Money(double amount)
        {
            return IxvoMex.Utility.UtilityMethods.GetFormattedAmount(amount);
        }

        [Fact]
        public void Notifications()
        {
            var device = ProfileTests.SignedIn(out var userId);
            device.Execute("menu home");
            Assert.Contains("toast: We have no notification to show you.", device.Execute("menu sideMenu_Notifications"));
            device.Execute("back");

            Order(userId, 1, App.FreeTable(1), paid: false);
            var sent = App.Server.Notifications.Single(n => n.UserId == userId);
            device.Execute("menu home");
            var screen = device.Execute("menu sideMenu_Notifications");
            Assert.Contains("tv_title TextView \"Order placed\"\n    tv_message TextView \"" + sent.Notification + "\"\n    tv_date TextView \"0 min(s) ago\"", screen);
        }
    }
}
