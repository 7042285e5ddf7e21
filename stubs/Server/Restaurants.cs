// Stand-in for the QuadaTra REST backend: restaurant search, nearby, detail, the in-restaurant home view and the settings.
using IxvoMex.Model;
using Card = IxvoMex.Model.UserAppRestaurantHomeCardData;

namespace QuadaTra.Server
{
    public partial class Store
    {
        static void MapRestaurants(WebApplication app)
        {
            app.MapPost("/api/User/{userId:int}/Search/Restaurant", async (HttpRequest r, Store s) => s.Search(await Body<RestaurantSearchCriteria>(r)));
            app.MapPost("/api/User/{userId:int}/Restaurant/Suggested", (Store s) =>
                Ok(s.Restaurants.OrderByDescending(p => p.Score).Cast<Restaurant>().ToList(), "Here are the restaurants QuadaTra recommends. Turn on GPS to find those around you."));
            app.MapGet("/api/User/{userId:int}/Search/Restaurant/NearBy", (double latitude, double longitude, double maxDistance, Store s) => s.NearBy(latitude, longitude, maxDistance));
            app.MapGet("/api/User/{userId:int}/GetRestaurantDetail/{id:int}", (int id, Store s) => s.ForRestaurant<Restaurant>(id, p => p));
            app.MapGet("/api/user/{userId:int}/restaurant/{id:int}/RestaurantHomeViewData", (int userId, int id, Store s) => s.ForRestaurant(id, p => s.HomeView(userId, p)));
            foreach (var (kind, read) in new (string, Func<Partner, object>)[]
                { ("tablebooking", p => p.TableBookingSetting), ("menu", p => p.MenuSettings), ("feedback", p => p.FeedBackSettings), ("inhouseordering", p => p.InHouseOrderingSetting) })
            {
                app.MapGet("/api/User/{userId:int}/Restaurant/{id:int}/Setting/" + kind, (int id, Store s) => s.ForRestaurant(id, read));
            }
            app.MapGet("/api/SystemSetting/GetAll", (Store s) => Ok(s.AllSettings()));
            app.MapGet("/api/SystemSetting/userId/{userId:int}/ByPassAllowedDistanceCheckPlacingOrderV2", (int userId, Store s) => Ok(s.DistanceCheckBypassUserIds.Contains(userId)));
        }

        GenericJSONResponse<T> ForRestaurant<T>(int restaurantId, Func<Partner, T> read) => Find(restaurantId) is Partner p ? Ok(read(p)) : Fail<T>(NoRestaurant);

        static bool Has(string value, string query) =>
            string.IsNullOrWhiteSpace(query) || (value ?? "").Contains(query.Replace('_', ' ').Trim(), StringComparison.OrdinalIgnoreCase);

        GenericJSONResponse<List<Restaurant>> Search(RestaurantSearchCriteria c)
        {
            var found = Restaurants.Where(p => Has(p.Name, c.Name) && Has(p.Area + " " + p.City, c.Area)
                && Has(p.Speciality + ", " + string.Join(", ", p.Cuisines), c.Speciality) && Has(string.Join(", ", p.Cuisines), c.PreferredCuisine)).Cast<Restaurant>().ToList();
            var asked = new[] { c.Area, c.Name, c.Speciality, c.PreferredCuisine }.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x))?.Replace('_', ' ');
            return Ok(found, found.Count > 0 ? null : $"We could not find a restaurant for <b>{asked}</b>. Try another area, name or cuisine.");
        }

        GenericJSONResponse<List<Restaurant>> NearBy(double latitude, double longitude, double maxMetres)
        {
            var found = new List<Restaurant>();
            foreach (var p in Restaurants)
            {
                var km = Km(latitude, longitude, p.Latitude, p.Longitude);
                if (km * 1000 <= maxMetres)
                {
                    var r = QuadaTraServer.Copy<Restaurant>(p);
                    r.DistanceInKM = Math.Round(km, 2);
                    found.Add(r);
                }
            }
            return Ok(found.OrderBy(r => r.DistanceInKM).ToList(), found.Count > 0 ? null : $"No QuadaTra restaurant within {maxMetres / 1000} km of you. Search by area, name or cuisine instead.");
        }

        static double Km(double lat1, double lon1, double lat2, double lon2)
        {
            static double Rad(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }

        Dictionary<string, List<string>> AllSettings() => new(SystemSettings)
        {
            ["area"] = Restaurants.Select(p => p.Area).Distinct().ToList(),
            ["restaurantname"] = Restaurants.Select(p => p.Name).ToList(),
            ["cuisines"] = SystemSettings.GetValueOrDefault("cuisines", new()).Concat(Restaurants.SelectMany(p => p.Cuisines)).Select(c => c.Replace(' ', '_')).Distinct().ToList()
        };

        UserAppRestaurantHomeViewData HomeView(int userId, Partner p)
        {
            var latest = Orders.LastOrDefault(o => o.UserId == userId && o.RestaurantId == p.Id);
            bool running = latest != null && IsRunning(latest);
            var user = UserById(userId);
            return new UserAppRestaurantHomeViewData
            {
                RestaurantDetail = p,
                UserLatestOrderDetail = latest,
                UserWalletV2 = user == null ? null : WalletView(userId),
                AppFeedbackQuestion = AppFeedbackQuestions,
                MenuCategoryCardList = p.Categories.Where(c => c.AvailableMenuItemsCount > 0).OrderBy(c => c.OrderId).Take(2).Select(c => new Card
                {
                    Title = c.Name,
                    Text = c.Description,
                    ImagePath = c.Items[0].CompleteImagePath,
                    ActionButtons = new() { [c.Name] = "View " + c.Name }
                }).ToList(),
                ShowOrderRatingCard = latest != null && !running && latest.OrderItems.Any(i => i.Rating == null),
                ShowRestaurantFeedbackRatingCard = latest != null && p.FeedBackSettings.Status == 1
                    && !FeedbackSheets.Any(f => f.UserId == userId && f.OrderId == latest.Id),
                ShowRateUsCard = Orders.Any(o => o.UserId == userId && !IsRunning(o)) && !AppFeedback.Any(f => f.UserId == userId),
                StatusCard = running
                    ? new Card { Title = $"Order #{latest.Id} is running", Text = $"{latest.OrderItems.Sum(i => i.Quantity)} item(s) worth <b>{Money(latest.TotalAmount)}</b> for table <b>{latest.TableNumber}</b>. Tap <b>Order more</b> to add items or <b>View bill</b> when you are done." }
                    : new Card { Title = $"Welcome to {p.Name}", Text = "Tap <b>Start ordering</b> to see the menu and order from your table." },
                QuickInfoCard = p.Deals.Any(d => d.Running) ? new Card { Title = "Deals", Text = string.Join("<br/>", p.Deals.Where(d => d.Running).Select(d => d.HtmlFormattedText)) } : null,
                ExternalNavigationCard = string.IsNullOrEmpty(p.WebsiteURL) ? null
                    : new Card { Title = p.Name, Text = $"Know more about {p.Name} on its website.", ActionButtons = new() { [p.WebsiteURL] = "Visit website" } },
                UpdateProfileCard = user != null && user.BirthDay == null
                    ? new Card { Title = "Update your profile", Text = "Add your birthday and anniversary to get offers on your special days." } : null,
                OurPartnersCard = new Card { Title = "Our partners", Text = "Other restaurants where you can order with QuadaTra." },
                PartnersList = Restaurants.Where(x => x != p).Cast<Restaurant>().ToList()
            };
        }
    }
}
