// Stand-in for the QuadaTra REST backend: table bookings, their statuses and promo codes.
using System.Globalization;
using IxvoMex.Model;
using IxvoMex.Utility;

namespace QuadaTra.Server
{
    public partial class Store
    {
        const string BookingWaiting = "W", BookingConfirmed = "CON", BookingRejected = "R", BookingCancelled = "CAN", BookingCheckedIn = "CI";

        static readonly (string Key, string Path, string Status, string Word)[] BookingKinds =
        {
            ("Waiting", "waiting", BookingWaiting, "waiting for the restaurant's confirmation"),
            ("Confirmed", "confirmed", BookingConfirmed, "confirmed"),
            ("Rejected", "reject", BookingRejected, "rejected by the restaurant"),
            ("Cancel", "cancel", BookingCancelled, "cancelled"),
            ("Checked In", "checkedin", BookingCheckedIn, "checked in")
        };

        static void MapBookings(WebApplication app)
        {
            app.MapPost("/api/tablebooking/User/{userId:int}/Book/{id:int}", async (int userId, int id, HttpRequest r, Store s) =>
            {
                var booking = await Body<TableBooking>(r);
                return s.Once(r, "You have already sent this booking request. Do you want to book again?", () => s.Book(userId, id, booking));
            });
            app.MapPost("/api/User/{userId:int}/Restaurant/{id:int}/TableBooking/CheckPromocodeValidity/{code}", (int id, string code, Store s) =>
                s.ForRestaurant(id, p => s.CheckPromo(p, code, true).Validity));
            app.MapGet("/api/User/{userId:int}/tablebooking/stats", (int userId, Store s) => Ok(BookingKinds
                .Select(k => new BookingStatuses { Key = k.Key, Value = s.Bookings.Count(b => b.UserId == userId && b.Status == k.Status) })
                .Where(k => k.Value > 0).ToList()));
            app.MapGet("/api/User/{userId:int}/tablebooking/{kind}", (int userId, string kind, Store s) =>
                BookingKinds.FirstOrDefault(k => Same(k.Path, kind)).Status is string status
                    ? Ok(s.Bookings.Where(b => b.UserId == userId && b.Status == status).OrderByDescending(b => b.Id).Cast<TableBooking>().ToList())
                    : Fail<List<TableBooking>>($"There are no {kind} bookings."));
            app.MapPost("/api/User/{userId:int}/tablebooking/cancel/{bookingId:int}", (int userId, int bookingId, Store s) =>
            {
                var b = s.Bookings.Find(x => x.Id == bookingId && x.UserId == userId);
                return Done(b == null ? "We could not find this booking."
                    : b.Status is BookingWaiting or BookingConfirmed ? s.SetBookingStatus(b, BookingCancelled) : "This booking can no longer be cancelled.");
            });
        }

        GenericJSONResponse<BookingResult> Book(int userId, int restaurantId, TableBooking b)
        {
            var p = Find(restaurantId);
            var user = UserById(userId);
            bool timeRead = DateTime.TryParseExact(b.ETA, "MM/dd/yyyy H:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var eta) || DateTime.TryParse(b.ETA, out eta);
            var promo = p == null || string.IsNullOrWhiteSpace(b.PromoCode) ? null : CheckPromo(p, b.PromoCode, true).Validity;
            string error = p == null ? NoRestaurant
                : user == null ? "Sign in to book a table."
                : p.TableBookingSetting?.Status != 1 ? $"{p.Name} does not take table bookings on QuadaTra."
                : b.TotalGuest < 1 || b.TotalGuest > 100 ? "Book a table for 1 to 100 guests."
                : !timeRead ? "Choose the date and time of your visit."
                : eta < DateTime.Now ? "Choose a time in the future."
                : promo?.IsApplied == false ? promo.Message
                : null;
            if (error != null)
            {
                return Fail<BookingResult>(error);
            }
            var booking = new StoredBooking
            {
                Id = NextId(Bookings.Select(x => x.Id), 501),
                UserId = userId,
                TotalGuest = b.TotalGuest,
                ETA = eta.ToString("o", CultureInfo.InvariantCulture),
                DisplayETA = When(eta),
                UserName = b.UserName ?? user.FName,
                MobileNumber = b.MobileNumber ?? user.MobileNumber,
                RestaurantName = p.Name,
                RestaurantContactNumber = p.MobileNumberPrimary,
                MetaData = b.MetaData ?? new(),
                Comment = b.Comment,
                PromoCode = promo == null ? null : b.PromoCode.Trim().ToUpperInvariant()
            };
            Bookings.Add(booking);
            SetBookingStatus(booking, BookingWaiting);
            return Ok(new BookingResult
            {
                Id = booking.Id,
                Message = new ServerMessage
                {
                    Title = "Booking requested!",
                    Message = Constants.bookingMessage,
                    Note = $"Booking #{booking.Id}: a table for {booking.TotalGuest} at {p.Name} on {booking.DisplayETA}."
                }
            });
        }

        // Each change is pushed to the user.
        string SetBookingStatus(StoredBooking b, string status)
        {
            b.Status = status;
            var kind = BookingKinds.First(k => k.Status == status);
            Notify(b.UserId, $"Table booking #{b.Id}", $"Your booking #{b.Id} at {b.RestaurantName} for {b.TotalGuest} on {b.DisplayETA} is {kind.Word}.");
            return null;
        }
    }
}
