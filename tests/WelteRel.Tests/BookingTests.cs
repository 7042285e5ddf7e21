/*
 * Books tables through the screens. OpenBooking opens the first restaurant's details, picks the
 * booking entry and fills in the date, time and guests; each test then taps reservetable itself.
 * The first test books the 20th of next month with a promo code, checks the confirmation text and
 * the stored booking, then lists, calls and cancels the booking under an Indian English culture.
 * The second test steps through each form error, a time in the past, an unknown promo code, and a
 * guest who skipped sign-in being sent to sign in.
 */
using System;
using System.Globalization;
using System.Linq;
using QuadaTra.Device;
using Xunit;

namespace WelteRel.Tests
{
    // J16-J17: book a table at Spice Route, see it among my bookings, call and cancel it.
    public class BookingTests
    {
        /// <summary>
        /// Tomorrow in yyyy-MM-dd form, the form the datePicker command is given.
        /// </summary>
        private static string Tomorrow => DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");

        /// <summary>
        /// Expects a home whose restaurant list shows, in row 0, the restaurant to book at.
        /// usersList 2 leads to the booking form, and each picker is closed with button1.
        /// </summary>
        private static void OpenBooking(Device device, string date, string time, string guests)
        {
            device.Execute("tap restaurantListView 0 btn_selectres");
            device.Execute("tap usersList 2");
            device.Execute("tap booking_date");
            device.Execute("type datePicker " + date);
            device.Execute("tap button1");
            device.Execute("tap booking_eta");
            device.Execute("type timePicker " + time);
            device.Execute("tap button1");
            device.Execute("type booking_guests " + guests);
        }

        [Fact]
        public void BookListAndCancel()
        {
            var (device, userId, _) = Diner.SignIn();
            var month = DateTime.Today.AddMonths(1);
            // Day 20 of next month is always a real date in the future, whatever today is.
            var visit = new DateTime(month.Year, month.Month, 20);
            OpenBooking(device, visit.ToString("yyyy-MM-dd"), "19:30", "4");
            // Checking the first extra option is what puts Window_seat into the stored booking's
            // MetaData.
            device.Execute("check 0");
            // The code is typed in lower case and then shown and stored as TABLE15, so the app
            // upper-cases it.
            device.Execute("type promocode table15");
            Assert.Contains("applyPromoCode Button \"Applied\"", device.Execute("tap applyPromoCode"));
            var screen = device.Execute("tap reservetable");
            // The expected text must match exactly, spaces included. 19:30 appears as 7:30 PM
            // after the date in MM/dd/yyyy form.
            Assert.Contains("\"Your are booking table at \"Spice Route\" for \"4 people\" on \"" + visit.ToString("MM/dd/yyyy") + " 7:30 PM\"  with promo code \"TABLE15\".\"", screen);
            Assert.Contains("messageLabel TextView \"Booking request is pending", device.Execute("tap button1"));
            var booking = App.Server.Bookings.Single(b => b.UserId == userId);
            // A new booking is stored with status W, which the list below shows as Waiting.
            Assert.Equal(("W", 4, "TABLE15", "Window_seat"), (booking.Status, booking.TotalGuest, booking.PromoCode, booking.MetaData.Single()));

            device.Execute("tap button1");
            device.Execute("back");
            device.Execute("menu home");
            // A phone set to India's English reads the booking's time in its own culture (day 20: no month).
            var culture = CultureInfo.CurrentCulture;
            // The culture is set before the list is read, so DisplayETA in the expected text and
            // the screen use the same culture. The finally restores it for later tests.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-IN");
            try
            {
                screen = device.Execute("menu sideMenu_Table_Bookings");
                Assert.Contains("date TextView \"Waiting\"\n    balance TextView \"1\"", screen);
                screen = device.Execute("tap lvBookingStatuses 0");
                Assert.Contains("today TextView \"Booking Id: " + booking.Id + "\"\n    restaurantName TextView \"Spice Route\"\n    guestsCount TextView \"4 PAX\"\n    time TextView \"" + booking.DisplayETA + "\"", screen);
                // Calling dials the primary number on the server's record for restaurant 1.
                Assert.Contains("intent: android.intent.action.DIAL tel:" + App.Server.Find(1).MobileNumberPrimary, device.Execute("tap listViewTableBookingsHistory 0 btn_call"));
                Assert.Contains("\"Are you sure you want to cancel this booking?\"", device.Execute("tap listViewTableBookingsHistory 0 btn_cancel"));
                Assert.Contains("\"Booking has been cancelled successfully.\"", device.Execute("tap button1"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // Cancelling from the list sets the server record's status to CAN.
            Assert.Equal("CAN", booking.Status);
        }

        [Fact]
        public void BookingChecksAndTheSignInGate()
        {
            var (device, userId, _) = Diner.SignIn();
            device.Execute("menu home");
            // With no bookings yet, the list shows a dialog instead.
            Assert.Contains("\"You do not have any table bookings.\"", device.Execute("menu sideMenu_Table_Bookings"));
            device.Execute("tap button1");
            device.Execute("tap restaurantListView 0 btn_selectres");
            device.Execute("tap usersList 2");
            // Reserving with nothing filled in reports the missing date.
            Assert.Contains("error=\"Date is missing.\"", device.Execute("tap reservetable"));
            device.Execute("back");
            device.Execute("back");

            // Today at 00:00 is already past, yet the guest count of 0 is reported first: field
            // errors come before the past-time check.
            OpenBooking(device, DateTime.Today.ToString("yyyy-MM-dd"), "00:00", "0");
            Assert.Contains("error=\"Number of guests should be in the acceptable range of 1 to 100.\"", device.Execute("tap reservetable"));
            device.Execute("type booking_guests 101");
            // 101 falls outside 1 to 100 just as 0 does.
            Assert.Contains("error=\"Number of guests should be in the acceptable range of 1 to 100.\"", device.Execute("tap reservetable"));
            device.Execute("type booking_guests 2");
            // 101 characters is one over the 100-character limit.
            device.Execute("type reservation_comment " + new string('x', 101));
            Assert.Contains("error=\"Comments need to be precise. You have crossed the limit of 100 characters.\"", device.Execute("tap reservetable"));
            device.Execute("type reservation_comment Quiet corner");
            // With every field valid, the only complaint left is the past time, shown as a
            // snackbar and not as a field error.
            var screen = device.Execute("tap reservetable");
            Assert.Contains("snackbar: Booking timing should not be in the past.", screen);
            Assert.DoesNotContain("error=", screen);
            device.Execute("type promocode NOPE");
            Assert.Contains("snackbar: NOPE is not a valid promo code at Spice Route.", device.Execute("tap applyPromoCode"));
            // None of these attempts stored a booking.
            Assert.DoesNotContain(App.Server.Bookings, b => b.UserId == userId);

            // A fresh device with no data folder. Tapping anonymous and confirming skips sign-in,
            // so reserving raises the Sign In dialog, and confirming it leads to the sign-in
            // screen.
            device = App.NewDevice();
            device.Execute("page viewpager 3");
            device.Execute("tap introduction_signin_button");
            device.Execute("tap anonymous");
            device.Execute("tap button1");
            OpenBooking(device, Tomorrow, "19:30", "2");
            Assert.Contains("dialog \"Sign In!\"", device.Execute("tap reservetable"));
            Assert.Contains("[Hello Foodie!]", device.Execute("tap button1"));
        }
    }
}
