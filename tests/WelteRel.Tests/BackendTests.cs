/*
 * Drives the app's service classes directly, with no screens, over the http client and analytics
 * object that DataHolder hands out. Services starts a new device and builds a UserServices from
 * that device's top activity. Each test signs up a fresh mobile number. The first test follows one
 * diner from sign-up and sign-in through a restaurant search, that restaurant's table settings,
 * its menu, an order and the bill, and compares the server's stored total with the menu's offer
 * price. The second test checks the errors the services raise for a wrong password, a repeated
 * sign-up, a reused booking request id, no connectivity, a zero timeout and an unknown path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Net;
using IxvoMex.Model;
using IxvoMex.Model.Exceptions;
using IxvoMex.Service;
using WelteRel.Services;
using WelteRel.Utility;
using Xunit;

namespace WelteRel.Tests
{
    // The services of 003 through the app's own http client, as DataHolder hands it out, against the backend replacement.
    public class BackendTests
    {
        /// <summary>
        /// The device is started first so that TopActivity, read next, belongs to it. The context
        /// is returned as well, so callers can ask DataHolder for the same client and analytics.
        /// </summary>
        private static (UserServices Users, Android.Content.Context Context) Services()
        {
            App.NewDevice();
            var context = AppHost.TopActivity;
            return (new UserServices(DataHolder.GetInstance.HttpClient(context), DataHolder.GetInstance.AppAnalytics(context)), context);
        }

        [Fact]
        public void SignUpSignInSearchMenuOrderAndBill()
        {
            var (users, context) = Services();
            var http = DataHolder.GetInstance.HttpClient(context);
            var analytics = DataHolder.GetInstance.AppAnalytics(context);
            var mobile = App.NewMobile();

            // SignUp returns the new account's id, which is compared below with the id that
            // sign-in reports.
            var userId = App.Run(users.SignUp(new User { FName = "Meera", MobileNumber = mobile, Password = "meera123", EmailId = "" }));
            var signIn = new User { MobileNumber = mobile, Password = "meera123" };
            Assert.True(App.Run(users.AuthenticateUser(signIn)));
            // AuthenticateUser writes the account id into the User passed to it, so signIn carries
            // it after the call.
            Assert.Equal(userId, signIn.Id);

            // Search runs with restaurant id 0 because no restaurant has been chosen yet. The area
            // filter must match exactly one restaurant, or Assert.Single fails.
            var restaurants = App.Run(new RestaurantService(http, analytics, 0, userId).Search(new RestaurantSearchCriteria { Area = "Koramangala" }));
            var spiceRoute = Assert.Single(restaurants);
            // A second RestaurantService, bound to the found restaurant's id, reads its in-house
            // ordering settings. The table App picks must be one of the numbers listed there.
            var settings = App.Run(new RestaurantService(http, analytics, spiceRoute.Id, userId).GetInHouseOrderingSetting());
            var table = App.FreeTable(spiceRoute.Id);
            Assert.Contains(table, settings.TableNumbers);

            var menu = new MenuService(http, spiceRoute.Id, userId, analytics);
            var category = App.Run(menu.GetCategories(0, false)).First();
            // Only an item with an Offer is taken, so the expected total can be worked out from
            // the offer price.
            var item = App.Run(menu.GetMenu(category.Name, 0)).First(x => x.Offer != null);

            // UnitPrice 1 and Price 2 differ from any menu price. The server total checked below
            // therefore shows the charge comes from the server's own offer price and not from the
            // prices in the request.
            var order = new PlaceOrder
            {
                TableNumber = table,
                TotalGuests = 2,
                OrderItems = new List<OrderItem> { new OrderItem { Id = item.Id, Name = item.Name, Quantity = 2, UnitPrice = 1, Price = 2, Category = item.Category } }
            };
            var placed = App.Run(users.PlaceOrder(userId, spiceRoute.Id, order, Guid.NewGuid()));
            var bill = App.Run(users.GetFinalBill(userId, placed.Id));
            // For example, an offer price of 250 must give a stored TotalAmount of 500, even
            // though the request claimed a line price of 2.
            Assert.Equal(2 * item.Offer.Price, App.Server.Orders.Single(o => o.Id == placed.Id).TotalAmount);
            // The bill is only checked not to fall below the item total, which leaves room for
            // anything added on top of it.
            Assert.True(bill.Amount >= 2 * item.Offer.Price);
        }

        [Fact]
        public void RulesTheServerAndTheClientKeep()
        {
            var (users, context) = Services();
            var mobile = App.NewMobile();
            App.Run(users.SignUp(new User { FName = "Kabir", MobileNumber = mobile, Password = "kabir123", EmailId = "" }));

            // A wrong password surfaces as ApplicationException with a non-blank message, not as
            // ServerException.
            var wrongPassword = Assert.Throws<ApplicationException>(() => App.Run(users.AuthenticateUser(new User { MobileNumber = mobile, Password = "nope" })));
            Assert.False(string.IsNullOrWhiteSpace(wrongPassword.Message));
            // A second sign-up with the same mobile number yields a ServerException whose
            // ErrorCode is PhoneNumberAlreadyExist.
            var again = Assert.Throws<ServerException>(() => App.Run(users.SignUp(new User { FName = "Kabir", MobileNumber = mobile, Password = "kabir123", EmailId = "" })));
            Assert.Equal((int)ErrorCode.PhoneNumberAlreadyExist, again.ErrorCode);

            var signIn = new User { MobileNumber = mobile, Password = "kabir123" };
            App.Run(users.AuthenticateUser(signIn));
            // The ETA is a string in month/day/year form with a 24-hour time, set one day ahead.
            var booking = new TableBooking { TotalGuest = 2, ETA = DateTime.Now.AddDays(1).ToString("MM/dd/yyyy H:mm"), MetaData = new List<string>() };
            var requestId = Guid.NewGuid();
            // The same restaurant id 1, booking and requestId are sent twice. The second call must
            // fail with DuplicateRequest, so repeats are recognised by the request id.
            App.Run(users.BookATable(signIn.Id, 1, booking, requestId));
            var duplicate = Assert.Throws<ServerException>(() => App.Run(users.BookATable(signIn.Id, 1, booking, requestId)));
            Assert.Equal((int)ErrorCode.DuplicateRequest, duplicate.ErrorCode);

            // Online is a static switch. The finally puts it back so tests that run after this one
            // are not left offline.
            ConnectivityManager.Online = false;
            try
            {
                Assert.Throws<NoActiveInternetException>(() => App.Run(users.GetRunningOrder(signIn.Id)));
            }
            finally
            {
                ConnectivityManager.Online = true;
            }

            // A separate client with a TimeSpan.Zero timeout makes the request time out, and the
            // timeout is raised as RequestTimeoutException.
            var client = new OkHttpBasedHttpClient(context, DataHolder.GetInstance.AppAnalytics(context)) { Timeout = TimeSpan.Zero };
            Assert.Throws<RequestTimeoutException>(() => App.Run(client.MakeGetRequestAsync("/api/SystemSetting/GetAll")));
            // The shared client, with its usual timeout, turns a path the server does not know
            // into HttpRequestException.
            Assert.Throws<HttpRequestException>(() => App.Run(DataHolder.GetInstance.HttpClient(context).MakeGetRequestAsync("/api/SystemSetting/NoSuchSetting")));
        }
    }
}
