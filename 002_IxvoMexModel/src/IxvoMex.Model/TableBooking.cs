/*
 * Table booking record: status, guest count, arrival time as raw and display text, user and
 * restaurant contacts, a metadata list, a comment and a promo code.
 */
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class TableBooking
    {
       public int Id { get; set; }
        public string Status { get; set; }

        public int TotalGuest { get; set; }
        public string ETA { get; set; }
        public string UserName { get; set; }

        public string RestaurantContactNumber { get; set; }

        public string RestaurantName { get; set; }

        public string MobileNumber { get; set; }
        public string DisplayETA { get; set; }

        public List<string> MetaData { get; set; }

        public string Comment { get; set; }

        public string PromoCode { get; set; }
    }
}
