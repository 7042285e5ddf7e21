// Stand-in for the QuadaTra REST backend: menus (categories, items, search, autocomplete) and item ratings.
using IxvoMex.Model;

namespace QuadaTra.Server
{
    public partial class Store
    {
        static void MapMenu(WebApplication app)
        {
            const string Items = "/api/User/{userId:int}/Restaurant/{id:int}/MenuItems";
            app.MapGet("/api/User/{userId:int}/Restaurant/{id:int}/Menu/Category", (int id, Store s) => s.ForRestaurant(id, p => p.Categories.Cast<Category>().ToList()));
            app.MapGet(Items, (int id, Store s) => s.ForRestaurant(id, p => p.AllItems().ToList()));
            app.MapPost(Items + "/Category", async (int id, HttpRequest r, Store s) =>
            {
                var q = await Body<MenuQuery>(r);
                return s.ForRestaurant(id, p => p.AllItems().Where(i => Same(i.Category.Name, q.Category)).ToList());
            });
            app.MapPost(Items + "/Search/ItemSubCategory", async (int id, HttpRequest r, Store s) =>
            {
                var q = await Body<MenuQuery>(r);
                return s.ForRestaurant(id, p => p.AllItems().Where(i => Same(i.ItemSubCategory, q.ItemSubCategory) || i.Variants?.Any(v => Same(v.ItemSubCategory, q.ItemSubCategory)) == true).ToList());
            });
            app.MapPost(Items + "/Search", async (int id, HttpRequest r, Store s) =>
            {
                var q = await Body<MenuQuery>(r);
                var words = (q.SearchQuery ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
                return s.ForRestaurant(id, p => p.AllItems().Where(i => i.Id == q.MenuItemId || words.Length > 0 && words.All(w => Has(Words(i), w)))
                    .OrderByDescending(i => i.Id == q.MenuItemId).ToList());
            });
            app.MapGet("/api/Restaurant/{id:int}/MenuItems/AutoCompleteList", (int id, Store s) => s.ForRestaurant(id, p => p.AllItems().Select(i => new AutoCompleteItem
            {
                Value = i.Name,
                Data = new AutocompleteData
                {
                    Id = i.Id,
                    SearchKeyWords = string.Join(",", i.SearchKeyWords ?? new()),
                    Category = i.Category.Name,
                    UnitPrice = i.Variants?.Count > 0 ? i.Variants.Min(v => v.Price) : i.Price,
                    ServingSize = i.ServingSize,
                    IsNonVeg = i.IsNonVeg,
                    NumberOfTimeSold = i.NumberOfTimeSold
                }
            }).ToList()));
            app.MapGet(Items + "/Rated/{itemId}", (int id, string itemId, Store s) =>
                s.ForRestaurant(id, p => s.Ratings.Where(x => x.RestaurantId == id && FindItem(p, x.Id).Item?.Id == itemId).ToList()));
            foreach (var (path, update) in new[] { ("rateitem", false), ("updaterating", true) })
            {
                app.MapPost("/api/order/{orderId:int}/user/{userId:int}/" + path, async (int orderId, int userId, HttpRequest r, Store s) => Done(s.Rate(orderId, userId, await Body<Rating>(r), update)));
            }
        }

        static string Words(MenuItemWithVariant i) => string.Join(" ", new[] { i.Name, i.Detail, i.ItemSubCategory, i.Category.Name }
            .Concat(i.SearchKeyWords ?? new()).Concat(i.FilterTagList ?? new()).Concat(i.Variants?.Select(v => v.Name) ?? Enumerable.Empty<string>()));

        static (MenuItemWithVariant Item, MenuItemVariant Variant) FindItem(Partner p, string id)
        {
            foreach (var item in p?.AllItems() ?? Enumerable.Empty<MenuItemWithVariant>())
            {
                if (item.Id == id || item.Variants?.Find(v => v.Id == id) is MenuItemVariant)
                {
                    return (item, item.Variants?.Find(v => v.Id == id));
                }
            }
            return (null, null);
        }

        void CountRating(Rating rating, int sign)
        {
            var (item, variant) = FindItem(Find(rating.RestaurantId), rating.Id);
            item.AccumlateiveRating += sign * rating.Score;
            item.TotalRating += sign;
            if (variant != null)
            {
                variant.AccumlateiveRating += sign * rating.Score;
                variant.TotalRating += sign;
            }
        }

        string Rate(int orderId, int userId, Rating r, bool update)
        {
            var o = Orders.Find(x => x.Id == orderId && x.UserId == userId);
            var line = o?.OrderItems.Find(i => i.Id == r.Id && i.PositionId == r.ClientId) ?? o?.OrderItems.Find(i => i.Id == r.Id);
            string error = o == null ? NoOrder
                : line == null ? $"This item is not part of order #{orderId}."
                : r.Score < 1 || r.Score > 5 ? "Rate the item from 1 to 5 stars."
                : !update && line.Rating != null ? "You have already rated this item."
                : null;
            if (error != null)
            {
                return error;
            }
            if (line.Rating != null)
            {
                Ratings.Remove(line.Rating);
                CountRating(line.Rating, -1);
            }
            line.Rating = new Rating
            {
                Score = r.Score,
                UserId = userId,
                UserName = r.UserName ?? UserById(userId)?.FName,
                Id = line.Id,
                OrderId = orderId,
                ClientId = line.PositionId,
                Comment = r.Comment,
                RestaurantId = o.RestaurantId
            };
            Ratings.Add(line.Rating);
            CountRating(line.Rating, 1);
            return null;
        }

        class MenuQuery
        {
            public string Category { get; set; }
            public string ItemSubCategory { get; set; }
            public string SearchQuery { get; set; }
            public string MenuItemId { get; set; }
        }
    }
}
