/*
 * Message text tied to an order id, with an open metadata dictionary.
 */
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class QuadaTraBotMessage
    {
        public int OrderId { get; set; }
        public string Message { get; set; }

        public Dictionary<string, object> Meta { get; set; }
    }
}
