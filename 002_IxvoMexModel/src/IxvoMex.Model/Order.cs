using System;

namespace IxvoMex.Model
{
    public class Order
    {
        public int Id { get; set; }

        public int RestaurantFriendlyId { get; set; }

        /// <summary>
        /// Date and DisplayDate are plain strings. ISTOrderTime is the only DateTime here.
        /// </summary>
        public string Date { get; set; }
        public string RestaurantName { get; set; }

        public string RestaurantArea { get; set; }

        public int RestaurantId { get; set; }

        public string RestaurantContactNumber { get; set; }

        public double TotalAmount { get; set; }

        /// <summary>
        /// N_A (New Availabele My Collect, Only For Guest), P_A (Place Availale My Collect only for Requester), O_P (Order Placed), C_O(Confirmed Order), 
        /// S_O(Served Order), C( Completed ),PD(Paid)
        /// </summary>
        public string Status { get; set; }

        public string DisplayDate { get; set; }

        public string TaxNoteText { get; set; }

        public int TotalGuests { get; set; }

        public DateTime ISTOrderTime { get; set; }
    }
}
