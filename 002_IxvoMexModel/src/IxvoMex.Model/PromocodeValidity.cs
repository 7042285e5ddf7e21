/*
 * Reports whether a promo code was applied, with a message.
 */
namespace IxvoMex.Model
{
    public class PromocodeValidity
    {
        public string Message { get; set; }
        public bool IsApplied { get; set; }
    }
}
