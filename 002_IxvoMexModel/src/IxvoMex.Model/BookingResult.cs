/*
 * Pairs a booking id with a ServerMessage describing the outcome.
 */
namespace IxvoMex.Model
{
    public class BookingResult
    {
        public int Id { get; set; }
        public ServerMessage Message { get; set; }
    }
}
