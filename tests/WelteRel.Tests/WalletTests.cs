/*
 * Settles orders for a signed-in diner through App.Server.Settle with "PD", then opens the app on
 * a new device and compares the screens with sums over App.Server.Wallet and
 * App.Server.Notifications. The first test covers the rules dialog on the first visit, total and
 * per-restaurant balances, the transactions tab, and the dialog's absence on a later visit. The
 * second starts the app with goto=mywallet and checks the analytics event that is logged. The
 * third checks the notifications list before and after a paid order. Expected amounts go through
 * the app's own formatter so the strings match exactly.
 */
using System.Linq;
using Xunit;

namespace WelteRel.Tests
{
    // J21-J22: the wallet a user's paid orders made, and the notifications the server sent.
    public class WalletTests
    {
        [Fact]
        public void WalletBalancesTransactionsAndRules()
        {
            var (_, userId, data) = Diner.SignIn();
            foreach (var items in new[] { "SR102:4", "SR301:2", "DB201:3" })
            {
                // A null result from Settle is treated as success for every order.
                Assert.Null(App.Server.Settle(Diner.Order(userId, items), "PD"));
            }
            var wallet = App.Server.Wallet.Where(w => w.UserId == userId).ToList();
            // At least one debit must exist, and the transactions tab below expects exactly one.
            Assert.Contains(wallet, w => w.Amount < 0);

            var device = App.NewDevice(data);
            device.Execute("menu home");
            var screen = device.Execute("menu wallet");
            Assert.Contains("dialog \"Wallet Redeem Rules\"\n  message TextView \"a) QuadaTra works out", screen);
            screen = device.Execute("tap button1");
            // The headline value is the formatted sum of every wallet entry for this user across
            // all restaurants.
            Assert.Contains("textViewValue TextView \"" + Money(wallet.Sum(w => w.Amount)) + "\"", screen);
            foreach (var (name, id) in new[] { ("Spice Route", 1), ("Dragon Bowl", 2) })
            {
                // Each restaurant id's entries are summed separately and must appear beside that
                // restaurant's name, including the ** suffix.
                Assert.Contains("tv_name TextView \"" + name + "**\"\n    tv_balance TextView \"" + Money(wallet.Where(w => w.RestaurantId == id).Sum(w => w.Amount)) + "\"", screen);
            }
            Assert.Contains("textViewNote TextView \"Each paid bill earns cashback", screen);
            Assert.Contains("dialog \"Wallet Redeem Rules\"", device.Execute("tap buttonRules"));
            device.Execute("tap button1");

            screen = device.Execute("page tab_layout 1");
            Assert.Contains("heading TextView \"10 Recent Transactions\"", screen);
            var debit = wallet.Single(w => w.Amount < 0);
            // The debit's amount is negated, so the taken column shows a positive figure.
            Assert.Contains("tv_comment TextView \"" + debit.Comment + "\"\n    tv_date TextView \"" + debit.DisplayDate + "\"\n    tv_taken TextView \"" + Money(-debit.Amount) + "\"", screen);
            // The number of credit rows on screen must equal the number of positive wallet
            // entries.
            Assert.Equal(wallet.Count(w => w.Amount > 0), screen.Split('\n').Count(l => l.Contains("tv_added TextView")));

            device.Execute("back");
            device.Execute("menu home");
            // A second visit to the wallet must not show the rules dialog again.
            Assert.DoesNotContain("Wallet Redeem Rules", device.Execute("menu wallet"));
        }

        // J21 by a push: a tapped notification starts the app with goto=mywallet.
        [Fact]
        public void OpenFromNotification()
        {
            var (_, userId, data) = Diner.SignIn();
            Assert.Null(App.Server.Settle(Diner.Order(userId, "SR102:1"), "PD"));
            // button1 dismisses the rules dialog that opens over the wallet screen.
            var screen = App.NewDevice(data, "goto=mywallet").Execute("tap button1");
            Assert.StartsWith("[My Wallet]", screen);
            Assert.Contains("textViewValue TextView \"" + Money(App.Server.Wallet.Where(w => w.UserId == userId).Sum(w => w.Amount)) + "\"", screen);
            Assert.Contains("event WalletScreenFromPush {quadatra_user_id=" + userId + "}", Microsoft.AppCenter.AppCenter.Log);
        }

        private static string Money(double amount)
        {
            return IxvoMex.Utility.UtilityMethods.GetFormattedAmount(amount);
        }

        [Fact]
        public void Notifications()
        {
            var (device, userId, _) = Diner.SignIn();
            device.Execute("menu home");
            // A new user has no notifications, so a toast appears instead of a list.
            Assert.Contains("toast: We have no notification to show you.", device.Execute("menu sideMenu_Notifications"));
            device.Execute("back");

            App.Server.Settle(Diner.Order(userId, "SR202:1"), "PD");
            // Single requires that the one paid order produced exactly one notification for this
            // user.
            var sent = App.Server.Notifications.Single(n => n.UserId == userId);
            device.Execute("menu home");
            var screen = device.Execute("menu sideMenu_Notifications");
            // "0 min(s) ago" holds only because the list is read right after the order is settled.
            Assert.Contains("tv_title TextView \"Order placed\"\n    tv_message TextView \"" + sent.Notification + "\"\n    tv_date TextView \"0 min(s) ago\"", screen);
        }
    }
}
