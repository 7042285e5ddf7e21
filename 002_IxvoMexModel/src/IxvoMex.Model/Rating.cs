/*
 * One user's rating score and comment, tied to an order, a restaurant and a client id, with its
 * own string id.
 */
namespace IxvoMex.Model
{
    public class Rating
    {
        public double Score { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public string Id { get; set; }

        public int OrderId { get; set; }

        public int ClientId { get; set; }

        public string Comment { get; set; }

        public int RestaurantId { get;  set; }
    }
}
