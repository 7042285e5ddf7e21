// Stand-in for the QuadaTra REST backend: orders placed, updated and shared, priced from the menu; promo codes; order lists and stats.
using System.Globalization;
using IxvoMex.Model;
using IxvoMex.Utility;

namespace QuadaTra.Server
{
    public partial class Store
    {
        static readonly (string Key, string Text, string[] Statuses)[] OrderKinds =
        {
            ("Confirmed", "Running orders", new[] { Constants.OrderPendingStatus, Constants.OrderConfirmedStatus }),
            ("Paid", "Paid orders", new[] { Constants.OrderPaymentDoneStatus }),
            ("Completed", "Completed orders", new[] { Constants.OrderCompletedStatus })
        };

        static void MapOrders(WebApplication app)
        {
            const string Restaurant = "/api/User/{userId:int}/Restaurant/{id:int}";
            app.MapPost(Restaurant + "/PlaceOrder", async (int userId, int id, HttpRequest r, Store s) =>
            {
                var order = await Body<PlaceOrder>(r);
                return s.Once(r, null, () => s.Place(userId, id, order));
            });
            app.MapPost(Restaurant + "/Update/{orderId:int}", async (int userId, int id, int orderId, HttpRequest r, Store s) =>
            {
                var update = await Body<UpdateOrderObject>(r);
                return s.Once(r, null, () => s.Update(userId, id, orderId, update));
            });
            app.MapPost(Restaurant + "/ShareOrder", async (int id, HttpRequest r, Store s) => Done(s.Share(id, await Body<PlaceOrder>(r))));
            app.MapGet(Restaurant + "/Order/CheckPromocodeValidity/{code}", (int id, string code, Store s) => s.ForRestaurant(id, p => s.CheckPromo(p, code, false).Validity));
            app.MapGet("/api/User/{userId:int}/Order/{orderId:int}", (int userId, int orderId, Store s) => Found(s.UserOrder(userId, orderId)));
            app.MapGet("/api/User/{userId:int}/Order/{orderId:int}/Status/{status}", (int userId, int orderId, string status, Store s) =>
            {
                var o = s.UserOrder(userId, orderId);
                return o != null && !Same(o.Status, status) ? Fail<OrderDetail>($"Order #{orderId} is not in status {status}.") : Found(o);
            });
            app.MapGet("/api/User/{userId:int}/RunningOrder", (int userId, Store s) => Ok<OrderDetail>(s.Orders.LastOrDefault(o => o.UserId == userId && IsRunning(o))));
            app.MapGet("/api/User/{userId:int}/LatestCompletedOrder", (int userId, Store s) =>
                Ok<OrderDetail>(s.Orders.Where(o => o.UserId == userId && o.Status is Constants.OrderCompletedStatus or Constants.OrderPaymentDoneStatus).LastOrDefault()));
            app.MapGet("/api/user/{userId:int}/restaurant/{id:int}/latestorder", (int userId, int id, Store s) => Ok<OrderDetail>(s.Orders.LastOrDefault(o => o.UserId == userId && o.RestaurantId == id)));
            app.MapGet("/api/User/{userId:int}/Orders/stats", (int userId, Store s) => Ok(OrderKinds
                .Select(k => new OrderStatuses { Key = k.Key, DisplayText = k.Text, Value = s.Orders.Count(o => o.UserId == userId && k.Statuses.Contains(o.Status)) })
                .Where(k => k.Value > 0).ToList()));
            foreach (var (path, kind) in new[] { ("CurrentOrders", 0), ("PaidOrders", 1), ("CompletedOrders", 2) })
            {
                app.MapGet("/api/User/{userId:int}/" + path, (int userId, Store s) =>
                    Ok(s.Orders.Where(o => o.UserId == userId && OrderKinds[kind].Statuses.Contains(o.Status)).OrderByDescending(o => o.Id).Select(s.Row).ToList()));
            }
        }

        static GenericJSONResponse<OrderDetail> Found(StoredOrder o) => o == null ? Fail<OrderDetail>(NoOrder) : Ok<OrderDetail>(o);

        public static bool IsRunning(OrderDetail o) => o.Status is Constants.OrderPendingStatus or Constants.OrderConfirmedStatus;

        StoredOrder UserOrder(int userId, int orderId) => Orders.Find(o => o.Id == orderId && o.UserId == userId);

        Order Row(StoredOrder o)
        {
            var p = Find(o.RestaurantId);
            return new Order
            {
                Id = o.Id,
                Date = o.Date.ToString("dd MMM yyyy", CultureInfo.InvariantCulture),
                DisplayDate = o.DisplayDate,
                RestaurantName = p.Name,
                RestaurantArea = p.Area,
                RestaurantId = p.Id,
                RestaurantContactNumber = p.MobileNumberPrimary,
                TotalAmount = o.TotalAmount,
                Status = o.Status,
                TaxNoteText = o.TaxNoteText,
                TotalGuests = o.TotalGuests,
                ISTOrderTime = o.ISTOrderTime
            };
        }

        (PromoCode Code, PromocodeValidity Validity) CheckPromo(Partner p, string code, bool forBooking)
        {
            var promo = p.PromoCodes.Find(x => Same(x.Code, code));
            bool applied = promo != null && (forBooking ? promo.ForBookings : promo.ForOrders);
            var message = applied ? $"{promo.Code} applied: {promo.Description}"
                : promo == null ? $"{code} is not a valid promo code at {p.Name}."
                : $"{promo.Code} is not valid for {(forBooking ? "table bookings" : "orders at the table")}.";
            return (applied ? promo : null, new PromocodeValidity { IsApplied = applied, Message = message });
        }

        // Order lines priced from the restaurant's menu: the app's prices are not trusted.
        (List<OrderItem> Lines, string Error) Price(Partner p, List<OrderItem> lines, int position)
        {
            var priced = new List<OrderItem>();
            foreach (var line in lines ?? new())
            {
                var (item, variant) = FindItem(p, line.Id);
                var name = item == null ? line.Name ?? line.Id : variant == null ? item.Name : $"{item.Name} ({variant.Name})";
                if (item == null || !item.Available || variant?.Available == false || line.Quantity < 1)
                {
                    return (null, item == null ? $"{name} is not on the menu of {p.Name}." : line.Quantity < 1 ? $"Choose a quantity for {name}." : $"{name} is not available right now.");
                }
                var addOns = (item.AddOns ?? new()).Where(a => line.AddOns?.Any(x => x.Selected && x.AddOnItem?.Id == a.AddOnItem.Id) == true)
                    .Select(a => new MenuItemAddOn { AddOnItem = a.AddOnItem, Rule = a.Rule, Selected = true }).ToList();
                foreach (var rule in (item.AddOns ?? new()).Select(a => a.Rule).Distinct())
                {
                    int chosen = addOns.Count(a => a.Rule.Equals(rule));
                    if (chosen < rule.Min || chosen > rule.Max)
                    {
                        return (null, $"Choose {(chosen < rule.Min ? "at least " + rule.Min : "at most " + rule.Max)} of \"{rule.Name}\" for {name}.");
                    }
                }
                var unitPrice = (variant?.Price ?? item.Price) + addOns.Sum(a => a.AddOnItem.Price);
                var priceLine = new OrderItem
                {
                    Id = line.Id,
                    Name = name,
                    Quantity = line.Quantity,
                    UnitPrice = unitPrice,
                    Price = unitPrice * line.Quantity,
                    Category = item.Category,
                    ClientId = line.ClientId,
                    PositionId = position++,
                    AddOns = addOns
                };
                if (variant == null && item.Offer != null && item.Offer.Price < item.Price)
                {
                    priceLine.Offer = QuadaTraServer.Copy(item.Offer);
                    priceLine.Offer.Price = (unitPrice - item.Price + item.Offer.Price) * line.Quantity;
                }
                priced.Add(priceLine);
            }
            return priced.Count == 0 ? (null, Constants.SelectOneMenuItemMessage) : (priced, null);
        }

        void AddLines(StoredOrder o, List<OrderItem> lines)
        {
            o.OrderItems.AddRange(lines);
            o.TotalAmount = Math.Round(o.OrderItems.Sum(i => i.Offer != null && i.Offer.Price < i.Price ? i.Offer.Price : i.Price), 2);
            foreach (var line in lines)
            {
                var item = FindItem(Find(o.RestaurantId), line.Id).Item;
                item.NumberOfTimeSold += line.Quantity;
                Rank((MenuCategory)item.Category);
            }
        }

        GenericJSONResponse<PlaceOrderResult> Place(int userId, int restaurantId, PlaceOrder po)
        {
            var p = Find(restaurantId);
            var user = UserById(userId);
            var table = p?.InHouseOrderingSetting.TableNumbers.Find(t => Same(t, po.TableNumber));
            var running = Orders.Find(o => o.UserId == userId && IsRunning(o));
            var promo = p == null || string.IsNullOrWhiteSpace(po.PromoCode) ? default : CheckPromo(p, po.PromoCode, false);
            var (lines, error) = p == null ? (null, NoRestaurant) : Price(p, po.OrderItems, 1);
            int code = (int)ErrorCode.Other;
            if (p == null || user == null)
            {
                error = p == null ? NoRestaurant : "Sign in to place an order.";
            }
            else if (p.InHouseOrderingSetting.Status == 0)
            {
                error = $"{p.Name} does not take orders on QuadaTra.";
            }
            else if (table == null)
            {
                error = $"Table number {po.TableNumber} is not valid at {p.Name}. Check the number on the table stand.";
            }
            else if (running != null)
            {
                code = running.RestaurantId == restaurantId ? (int)ErrorCode.OrderAlreadyPlaced : (int)ErrorCode.Other;
                error = running.RestaurantId == restaurantId ? $"Your order #{running.Id} is already running here. Add items to it instead."
                    : $"You have a running order at {running.RestaurantName}. Settle its bill before ordering here.";
            }
            else if (Orders.Any(o => o.RestaurantId == restaurantId && IsRunning(o) && o.TableNumber == table))
            {
                code = (int)ErrorCode.TableNotFree;
                error = $"Table {table} has a running order of another guest. Check the table number or ask the steward.";
            }
            else if (promo.Validity?.IsApplied == false)
            {
                error = promo.Validity.Message;
            }
            if (error != null)
            {
                return Fail<PlaceOrderResult>(error, code);
            }
            var now = DateTime.Now;
            var order = new StoredOrder
            {
                Id = NextId(Orders.Select(o => o.Id), 1001),
                UserId = userId,
                RestaurantId = restaurantId,
                RestaurantName = p.Name,
                Status = Constants.OrderConfirmedStatus,
                TableNumber = table,
                TotalGuests = Math.Max(1, po.TotalGuests),
                PromoCode = promo.Code?.Code,
                Comment = po.Comment,
                TaxNoteText = p.TaxNoteText,
                Date = now,
                ISTOrderTime = now,
                DisplayDate = When(now),
                OrderItems = new()
            };
            AddLines(order, lines);
            Orders.Add(order);
            Notify(userId, "Order placed", $"Your order #{order.Id} at {p.Name} for table {table} is placed and will be served soon.");
            return Ok(OrderResult(order, "Order placed!", Constants.placeOrder));
        }

        static PlaceOrderResult OrderResult(StoredOrder o, string title, string message) => new()
        {
            Id = o.Id,
            Message = new ServerMessage
            {
                Title = title,
                Message = message,
                AdditionalTitle = $"Order #{o.Id}",
                AdditionalMessage = $"{o.OrderItems.Sum(i => i.Quantity)} item(s) worth <b>{Money(o.TotalAmount)}</b> before taxes, for table <b>{o.TableNumber}</b>."
            }
        };

        GenericJSONResponse<PlaceOrderResult> Update(int userId, int restaurantId, int orderId, UpdateOrderObject update)
        {
            var o = UserOrder(userId, orderId);
            if (o == null || o.RestaurantId != restaurantId || !IsRunning(o))
            {
                return Fail<PlaceOrderResult>($"Order #{orderId} is not running any more. Place a new order.", (int)ErrorCode.Other);
            }
            var (lines, error) = Price(Find(restaurantId), update.OrderItems, o.OrderItems.Count + 1);
            if (error != null)
            {
                return Fail<PlaceOrderResult>(error, (int)ErrorCode.Other);
            }
            AddLines(o, lines);
            o.Comment = update.Comment ?? o.Comment;
            return Ok(OrderResult(o, "Order updated!", Constants.updateOrder));
        }

        // A pre-order from outside the restaurant: priced, kept, and texted to the restaurant.
        string Share(int restaurantId, PlaceOrder order)
        {
            var p = Find(restaurantId);
            var (lines, error) = p == null ? (null, NoRestaurant) : Price(p, order.OrderItems, 1);
            if (error == null)
            {
                order.OrderItems = lines;
                SharedOrders.Add(order);
                Text(p.MobileNumberPrimary, $"QuadaTra pre-order from {order.UserName} ({order.MobileNumber}): {string.Join(", ", lines.Select(l => $"{l.Quantity} x {l.Name}"))}.");
            }
            return error;
        }
    }
}
