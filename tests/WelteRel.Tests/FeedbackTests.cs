/*
 * Tests the feedback that follows a bill request. BillRequested signs a diner in, orders one item,
 * requests the bill and goes back. It returns the screen shown on return, which at first carries
 * the app feedback sheet. The first test closes that sheet, fills in the restaurant's sheet,
 * checks each answer as the server stores it, and sees a second sheet refused. The second test
 * answers the app sheet and sees it not asked again. It then shows that an untouched restaurant
 * sheet is not sent, that unchecking an option drops it, and covers the helpful card and the
 * rate-us link.
 */
using System.Linq;
using QuadaTra.Device;
using Xunit;

namespace WelteRel.Tests
{
    // J20: restaurant feedback after a bill request, the QuadaTra app feedback, "was this helpful" and the rate-us prompts.
    public class FeedbackTests
    {
        // A diner with an order at Spice Route who has asked for the bill and is back on the restaurant's home.
        private static (Device Device, int UserId, int OrderId, string Screen) BillRequested()
        {
            var (_, userId, data) = Diner.SignIn();
            var order = Diner.Order(userId, "SR202:1");
            var device = App.NewDevice(data);
            device.Execute("tap view_bill");
            device.Execute("tap bill_request_button");
            // The bill is requested with no payment choice made, and the toast asks the diner to
            // rate the order's items.
            Assert.Contains("toast: Your bill request is sent to the manager. Please take out a few seconds to rate the items on your order.", device.Execute("tap btnycoYes"));
            // The back step returns to the home, and that screen is handed to the tests.
            return (device, userId, order.Id, device.Execute("back"));
        }

        [Fact]
        public void RestaurantFeedbackAfterABillRequest()
        {
            var (device, userId, orderId, _) = BillRequested();
            device.Execute("tap btn_txt_txt_cancel");
            var screen = device.Execute("tap card_rateus_action");
            Assert.Contains("titleLabel TextView \"Leave Feedback : Spice Route\"", screen);
            Assert.Contains("rateMenuQuestionLabel TextView \"Did Spice Route,Koramangala meet your expectations? Rate them on:\"", screen);
            // Every question the server holds appears on the sheet.
            Assert.All(App.Server.FeedbackQuestions, q => Assert.Contains("question TextView \"" + q.Question + "\"", screen));

            // The answers are: rating 4, Yes, a text answer, the second radio option, and the
            // first and third check options.
            foreach (var command in new[] { "rate ratingbar 4", "check btnRadioYes", "type answer Loved the dal", "check btnRadioOption2", "check btnCheckOption1", "check btnCheckOption3" })
            {
                device.Execute(command);
            }
            Assert.Contains("toast: Thanks for sharing your feedback.", device.Execute("tap btn_txt_txt_ok"));
            var sheet = App.Server.FeedbackSheets.Single(f => f.UserId == userId);
            Assert.Equal(orderId, sheet.OrderId);
            // Sorted by key, the rating is stored as 4.0 and Yes as True. The checked options are
            // joined with "|", so options 1 and 3 become Food|Ambience. The radio choice is stored
            // as its label, Online, and the text as typed.
            Assert.Equal("q1=4.0 q3=True q4=Food|Ambience q5=Online q6=Loved the dal", string.Join(" ", sheet.Feedback.OrderBy(a => a.Key).Select(a => a.Key + "=" + a.Value)));
            // Once a sheet exists for the order, opening the card again is refused with a toast.
            Assert.Contains("toast: Thanks, you have already shared the feedback.", device.Execute("tap card_rateus_action"));
        }

        [Fact]
        public void QuestionKindsEmptyAnswersAppFeedbackOnceHelpfulCardsAndRateUs()
        {
            var (device, userId, orderId, screen) = BillRequested();
            Assert.Contains("titleLabel TextView \"QuadaTra Feedback\"", screen);
            device.Execute("rate ratingbar 5");
            device.Execute("check btnRadioNo");
            Assert.Contains("toast: Thanks for sharing your feedback.", device.Execute("tap btn_txt_txt_ok"));
            // The app sheet is stored per user and order, with the rating as 5.0 and No as False.
            Assert.Equal("a1=5.0 a2=False", string.Join(" ", App.Server.AppFeedback.Single(f => f.UserId == userId && f.OrderId == orderId).Feedback.Select(a => a.Key + "=" + a.Value)));
            device.Execute("tap view_bill");
            // Returning from the bill does not ask for the app sheet again.
            Assert.DoesNotContain("dialog", device.Execute("back"));

            screen = device.Execute("tap card_rateus_action");
            // Untouched, the sheet shows a rating of 0, unchecked options and an empty answer.
            Assert.Contains("\"How was the food?\"\n      ratingbar RatingBar rating=0\n", screen);
            Assert.Contains("\"Would you visit us again?\"\n      btnRadioYes RadioButton \"Yes\" unchecked\n      btnRadioNo RadioButton \"No\" unchecked\n", screen);
            Assert.Contains("\"What did you like?\"\n      btnCheckOption1 CheckBox \"Food\" unchecked\n", screen);
            Assert.Contains("\"How did you hear about us?\"\n      btnRadioOption1 RadioButton \"Friends\" unchecked\n", screen);
            Assert.Contains("\"Anything else you want to tell us?\"\n      answer EditText \"\"", screen);
            // Submitting it untouched sends nothing: no toast, no dialog left open, and no sheet
            // on the server.
            screen = device.Execute("tap btn_txt_txt_ok");
            Assert.DoesNotContain("dialog", screen);
            Assert.DoesNotContain("toast", screen);
            Assert.DoesNotContain(App.Server.FeedbackSheets, f => f.UserId == userId);

            device.Execute("tap card_rateus_action");
            // Option 2 is checked, option 4 is checked, then option 2 is unchecked, so q4 holds
            // only Price.
            device.Execute("check btnCheckOption2");
            device.Execute("check btnCheckOption4");
            device.Execute("check btnCheckOption2");
            device.Execute("tap btn_txt_txt_ok");
            Assert.Equal("Price", App.Server.FeedbackSheets.Single(f => f.UserId == userId).Feedback["q4"].ToString());

            device.Execute("tap card_quick_info_was_helpful_yes");
            var helpful = App.Server.HelpfulFeedback.Single(f => f.UserId == userId);
            Assert.Equal("QuickCardOne True", helpful.Meta["For"] + " " + helpful.Meta["WasHelpful"]);

            device.Execute("menu home_icon");
            device.Execute("tap button2");
            device.Execute("menu home");
            // The rate-us menu opens the store page for the app's package.
            Assert.Contains("intent: android.intent.action.VIEW market://details?id=com.quadatra.androidapp", device.Execute("menu rate_us"));
        }
    }
}
