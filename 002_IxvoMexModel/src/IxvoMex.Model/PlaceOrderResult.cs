/*
 * Pairs the placed order's id with a ServerMessage.
 */
namespace IxvoMex.Model
{
    public class PlaceOrderResult
    {
        public int Id { get; set; }
        public ServerMessage Message { get; set; }
    }
}
