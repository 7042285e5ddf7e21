// Stand-in for the QuadaTra REST backend: restaurant feedback forms and answers, app feedback, was-it-helpful and write-to-us.
using System.Globalization;
using IxvoMex.Model;

namespace QuadaTra.Server
{
    public partial class Store
    {
        static void MapFeedback(WebApplication app)
        {
            const string Restaurant = "/api/User/{userId:int}/Restaurant/{id:int}";
            app.MapGet(Restaurant + "/Feedback/GetForm/{orderId:int}", (int userId, int id, int orderId, Store s) =>
                s.Find(id) is Partner p && p.FeedBackSettings.Status != 1 ? Fail<FeedbackForm>($"{p.Name} does not collect feedback on QuadaTra.")
                    : s.ForRestaurant(id, p => new FeedbackForm
                    {
                        Answer = s.FeedbackSheets.Find(f => f.UserId == userId && f.RestaurantId == id && f.OrderId == orderId),
                        QASet = s.Questions()
                    }));
            app.MapPost(Restaurant + "/Feedback", async (int userId, int id, HttpRequest r, Store s) => Done(s.SaveFeedback(userId, id, await Body<RestaurantFeedbackAnswerSheet>(r))));
            app.MapGet(Restaurant + "/Order/{orderId:int}/AppFeedback/GetForm", (Store s) => Ok(s.AppFeedbackQuestions));
            app.MapPost(Restaurant + "/Order/{orderId:int}/AppFeedback", async (int userId, int id, int orderId, HttpRequest r, Store s) =>
            {
                var sheet = await Body<AppFeedbackAnswerSheet>(r);
                return Done(s.SaveAppFeedback(new IxvoMexFeedbackAnswerSheet { UserId = userId, UserName = sheet.UserName, RestaurantId = id, OrderId = orderId, When = sheet.When, Feedback = sheet.Feedback }));
            });
            app.MapPost(Restaurant + "/QuadaTraAppFeedback", async (HttpRequest r, Store s) => Done(s.SaveAppFeedback(await Body<IxvoMexFeedbackAnswerSheet>(r))));
            app.MapPost(Restaurant + "/CaptureWasItHelpfulFeedback", async (HttpRequest r, Store s) =>
            {
                s.HelpfulFeedback.Add(await Body<WasItHelpfulFeedback>(r));
                return Ok(true);
            });
            app.MapPost("/api/User/{userId:int}/WriteToUs", async (int userId, HttpRequest r, Store s) =>
            {
                var message = await Body<ContactMessage>(r);
                if (string.IsNullOrWhiteSpace(message.Message))
                {
                    return Fail<bool>("Write your message first.");
                }
                message.UserId = userId;
                s.ContactMessages.Add(message);
                return Ok(true);
            });
        }

        List<FeedbackQA> Questions() => FeedbackQuestions.OrderBy(q => q.Order).ToList();

        static double Score(object answer) => double.TryParse(answer?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var score) ? score : 0;

        string SaveFeedback(int userId, int restaurantId, RestaurantFeedbackAnswerSheet sheet)
        {
            var p = Find(restaurantId);
            var order = Orders.Find(o => o.Id == sheet.OrderId && o.UserId == userId && o.RestaurantId == restaurantId);
            if (p == null || sheet.OrderId != 0 && order == null)
            {
                return p == null ? NoRestaurant : NoOrder;
            }
            if (FeedbackSheets.Any(f => f.UserId == userId && f.RestaurantId == restaurantId && f.OrderId == sheet.OrderId))
            {
                return "You have already shared your feedback for this visit. Thank you!";
            }
            sheet.UserId = userId;
            sheet.RestaurantId = restaurantId;
            sheet.RestaurantName = p.Name;
            sheet.RestaurantArea = p.Area;
            FeedbackSheets.Add(sheet);
            var rated = Questions().Where(q => q.Type == Enums.FeedbackFormQAType.Rated).ToList();
            var scores = FeedbackSheets.Where(f => f.RestaurantId == restaurantId)
                .SelectMany(f => rated.Select(q => (Sheet: f, Score: Score(f.GetAnswer(q.Id))))).Where(x => x.Score > 0).ToList();
            p.GuestAvgRating = scores.Count == 0 ? 0 : Math.Round(scores.Average(x => x.Score), 1);
            p.TotalTimeRated = FeedbackSheets.Count(f => f.RestaurantId == restaurantId);
            var mine = scores.Where(x => x.Sheet == sheet).ToList();
            if (order != null && mine.Count > 0)
            {
                order.AvgFeedbackRating = Math.Round(mine.Average(x => x.Score), 1);
            }
            return null;
        }

        string SaveAppFeedback(IxvoMexFeedbackAnswerSheet sheet)
        {
            if (sheet.UserId > 0 && AppFeedback.Any(f => f.UserId == sheet.UserId && f.OrderId == sheet.OrderId))
            {
                return "You have already shared your feedback. Thank you!";
            }
            AppFeedback.Add(sheet);
            return null;
        }

        class FeedbackForm
        {
            public RestaurantFeedbackAnswerSheet Answer { get; set; }
            public List<FeedbackQA> QASet { get; set; }
        }
    }
}
