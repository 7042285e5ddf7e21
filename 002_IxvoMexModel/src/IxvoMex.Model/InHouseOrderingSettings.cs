/*
 * In-house ordering options: status, cash and online payment flags, table numbers as a list and as
 * comma-separated text, order sharing and a payment gateway number.
 */
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class InHouseOrderingSettings
    {
        public int Status { get; set; }

        public bool PayByCash { get; set; }

        public bool PayOnline { get; set; }

        public List<string> TableNumbers { get; set; }

        public string TableNumberAsCommaSeparated { get; set; }

        public bool OrderSharing { get; set; }

        public int PaymentGateway { get; set; }

       
        public InHouseOrderingSettings() : base()
        {
            // Order sharing defaults to on, while the payment flags stay false.
            OrderSharing = true;
        }
    }
}
