// Stand-in for the QuadaTra REST backend: the in-memory store, seeded from seed.json, and the helpers every area shares.
using System.Globalization;
using System.Text.Json;
using IxvoMex.Model;
using IxvoMex.Utility;

namespace QuadaTra.Server
{
    public partial class Store
    {
        const string NoRestaurant = "We could not find this restaurant.";
        const string NoOrder = "We could not find this order.";
        const string NoUser = "We could not find your account. Please sign in again.";

        // Seeded
        public Dictionary<string, List<string>> SystemSettings { get; set; } = new();
        public List<User> Users { get; set; } = new();
        public List<Partner> Restaurants { get; set; } = new();
        public List<FeedbackQA> FeedbackQuestions { get; set; } = new();
        public List<FeedbackQA> AppFeedbackQuestions { get; set; } = new();
        public List<Rating> Ratings { get; set; } = new();
        public List<WalletEntry> Wallet { get; set; } = new();
        public List<int> DistanceCheckBypassUserIds { get; set; } = new();
        public string MediaBaseUrl { get; set; }
        public string PayUKey { get; set; }
        public string PayUSalt { get; set; }
        public string WalletPolicy { get; set; }

        // Kept while running
        public Dictionary<string, int> Tokens { get; } = new();
        public Dictionary<int, int> VerificationCodes { get; } = new();
        public Dictionary<int, string> PushTokens { get; } = new();
        public List<OutboxMessage> Outbox { get; } = new();
        public List<UserNotification> Notifications { get; } = new();
        public List<StoredOrder> Orders { get; } = new();
        public List<PlaceOrder> SharedOrders { get; } = new();
        public List<StoredBooking> Bookings { get; } = new();
        public List<RestaurantFeedbackAnswerSheet> FeedbackSheets { get; } = new();
        public List<IxvoMexFeedbackAnswerSheet> AppFeedback { get; } = new();
        public List<WasItHelpfulFeedback> HelpfulFeedback { get; } = new();
        public List<ContactMessage> ContactMessages { get; } = new();
        readonly Dictionary<string, object> _requests = new();

        public static Store Load(string path)
        {
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), QuadaTraServer.Json);
            foreach (var p in store.Restaurants)
            {
                store.Prepare(p);
            }
            foreach (var r in store.Ratings)
            {
                store.CountRating(r, 1);
            }
            return store;
        }

        internal static void Map(WebApplication app)
        {
            MapUsers(app);
            MapRestaurants(app);
            MapMenu(app);
            MapOrders(app);
            MapBills(app);
            MapBookings(app);
            MapFeedback(app);
        }

        static GenericJSONResponse<T> Ok<T>(T result, string message = null) => new() { S = "Success", Result = result, SuccessMessage = message };

        static GenericJSONResponse<T> Fail<T>(string error, int code = 0) => new() { S = "Fail", ErrorMessage = error, ErrorCode = code };

        static GenericJSONResponse<bool> Done(string error) => error == null ? Ok(true) : Fail<bool>(error);

        static async Task<T> Body<T>(HttpRequest request) where T : new()
        {
            var text = await new StreamReader(request.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new T() : JsonSerializer.Deserialize<T>(text, QuadaTraServer.Json);
        }

        // A request id seen before replays its first success, or, with duplicateMessage, is refused as a duplicate.
        GenericJSONResponse<T> Once<T>(HttpRequest request, string duplicateMessage, Func<GenericJSONResponse<T>> work)
        {
            string id = request.Headers["X-Request-Id"];
            if (string.IsNullOrEmpty(id))
            {
                return work();
            }
            var key = request.Path + "|" + id;
            if (_requests.TryGetValue(key, out var first))
            {
                return duplicateMessage == null ? (GenericJSONResponse<T>)first : Fail<T>(duplicateMessage, (int)ErrorCode.DuplicateRequest);
            }
            var result = work();
            if (result.IsSuccess)
            {
                _requests[key] = result;
            }
            return result;
        }

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        static int NextId(IEnumerable<int> ids, int first) => ids.DefaultIfEmpty(first - 1).Max() + 1;

        static string Money(double amount) => UtilityMethods.GetFormattedAmount(amount);

        static string When(DateTime time) => time.ToString("ddd, dd MMM h:mm tt", CultureInfo.InvariantCulture);

        public Partner Find(int restaurantId) => Restaurants.Find(p => p.Id == restaurantId);

        public User UserById(int userId) => Users.Find(u => u.Id == userId);

        // What a real backend would text: printed on the console and kept in the outbox.
        void Text(string to, string message)
        {
            Console.WriteLine($"[SMS to {to}] {message}");
            Outbox.Add(new OutboxMessage(to, message));
        }

        void Notify(int userId, string title, string message) =>
            Notifications.Add(new UserNotification { UserId = userId, Title = title, Notification = message, CreatedDate = DateTime.Now });

        // The display order is the popularity: the most sold first, then the menu's own order.
        static void Rank(MenuCategory c)
        {
            var rank = 0;
            foreach (var item in c.Items.OrderByDescending(i => i.NumberOfTimeSold))
            {
                item.DisplayOrderId = ++rank;
            }
        }

        void Prepare(Partner p)
        {
            p.CompleteBrandImagePath = MediaBaseUrl + p.BrandImagePath;
            p.AppCuisinesDisplay = string.Join(", ", p.Cuisines);
            p.AppMetaDisplay = string.Join(", ", p.Meta);
            p.WHTimingDisplay = p.WorkingHours.Select(w => w.DisplayText).ToList();
            foreach (var c in p.Categories)
            {
                foreach (var item in c.Items)
                {
                    item.Category = c;
                    item.CompleteImagePath = MediaBaseUrl + item.ImagePath;
                }
                Rank(c);
                c.AvailableMenuItemsCount = c.Items.Count(i => i.Available);
                c.TotalNonVegItemCount = c.Items.Count(i => i.IsNonVeg);
                c.IsNonVegOnly = c.Items.Count > 0 && c.Items.All(i => i.IsNonVeg);
            }
            p.TodaysSpecial = p.AllItems().Where(i => i.FilterTagList?.Contains("Today's Special") == true).Cast<MenuItem>().ToList();
            p.AppTodaysSpecialDisplay = p.TodaysSpecial.Select(i => $"{i.Name} ({Money(i.Price)})").ToList();
        }
    }

    // A restaurant with what the backend keeps beside it; sent to the app as a plain Restaurant.
    public class Partner : Restaurant
    {
        public List<MenuCategory> Categories { get; set; } = new();
        public List<Tax> Taxes { get; set; } = new();
        public List<PromoCode> PromoCodes { get; set; } = new();
        public double CashbackPercent { get; set; }
        public double MaxRedeemPercent { get; set; }

        public IEnumerable<MenuItemWithVariant> AllItems() => Categories.SelectMany(c => c.Items);
    }

    public class MenuCategory : Category
    {
        public List<MenuItemWithVariant> Items { get; set; } = new();
    }

    public class Tax
    {
        public string Name { get; set; }
        public double Percent { get; set; }
    }

    public class PromoCode
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public double Percent { get; set; }
        public double MaxDiscount { get; set; }
        public bool ForOrders { get; set; }
        public bool ForBookings { get; set; }
    }

    public class StoredOrder : OrderDetail
    {
        public int UserId { get; set; }
        public string TableNumber { get; set; }
        public int TotalGuests { get; set; }
        public string PromoCode { get; set; }
        public string BillRequest { get; set; }
        public string TxnId { get; set; }
        public double Redeemed { get; set; }
    }

    public class StoredBooking : TableBooking
    {
        public int UserId { get; set; }
    }

    public class WalletEntry : WalletTransaction
    {
        public int UserId { get; set; }
        public int RestaurantId { get; set; }
    }

    public class UserNotification : PushNotificationTemplate
    {
        public int UserId { get; set; }
    }

    public class ContactMessage
    {
        public int UserId { get; set; }
        public string EmailId { get; set; }
        public string Topic { get; set; }
        public string Message { get; set; }
    }

    public record OutboxMessage(string To, string Text);
}
