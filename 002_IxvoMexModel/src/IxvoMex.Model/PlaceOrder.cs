/*
 * Request data for placing an order: table number, item lines, user and restaurant contacts,
 * mobile number, location check flag, tax note, comment, promo code and guest count.
 */
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class PlaceOrder
    {
        public int Id { get; set; }

        public string TableNumber { get; set; }

        public List<OrderItem> OrderItems { get; set; }

        public string UserName { get; set; }

        public string RestaurantContactNumber { get; set; }

        public string RestaurantName { get; set; }

        public string MobileNumber { get; set; }

        public bool LocationVerified { get; set; }

        public string TaxNoteText { get; set; }

        public string Comment { get; set; }

        public string PromoCode { get; set; }

        public int TotalGuests { get; set; }
    }
}
