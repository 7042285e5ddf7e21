/*
 * Data for updating an existing order: its id, the item lines, user and restaurant contacts,
 * mobile number and a comment.
 */
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class UpdateOrderObject
    {
        public int Id { get; set; }

        public List<OrderItem> OrderItems { get; set; }

        public string UserName { get; set; }

        public string RestaurantContactNumber { get; set; }

        public string RestaurantName { get; set; }

        public string MobileNumber { get; set; }

        public string Comment { get; set; }
    }
}
