using System;
using System.Collections.Generic;
using IxvoMex.Utility;

namespace IxvoMex.Model
{
    public class OrderDetail
    {
        public string RestaurantName { get; set; }

        public List<OrderItem> OrderItems { get; set; }

        /// <summary>
        /// N_A (New Availabele My Collect, Only For Guest), P_A (Place Availale My Collect only for Requester), O_P (Order Placed), C_O(Confirmed Order), 
        /// S_O(Served Order), C( Completed )
        /// New Available OnPrem My Collect - N_A 
        /// Table Booking
        /// 	New - N_N
        /// 	Reverted By Restaurant - RR
        /// 	Orree Accepted by Restaurant - OA
        /// 	Orree Rejected By Restaurant
        /// 		Tble - R by Rest - RT
        /// 		Because of Menu - RM
        /// 	OREE is missing - OM
        /// 	Table is present - All successfulyy seated guest - TP
        /// </summary>
        public string Status { get; set; }

        public double TotalAmount { get; set; }

        public int RestaurantId { get; set; }

        public string TaxNoteText { get; set; }

        public string DisplayDate { get; set; }

        public string Comment { get; set; }

        public int Id { get; set; }

        public int GuestWaitingReason { get; set; }

        public DateTime Date { get; set; }

        public double AvgFeedbackRating { get; set; }

        /// <summary>
        /// This is an exact, case-sensitive match on the completed status. IsBillCleared checks the
        /// payment-done status, so the two flags are separate states.
        /// </summary>
        public bool IsOrderCompleted
        {
            get
            {
                return Status == Constants.OrderCompletedStatus;
            }
        }

        public bool IsBillCleared
        {
            get
            {
                return Status == Constants.OrderPaymentDoneStatus;
            }
        }

        /// <summary>
        /// Separate from Date. RateOrderViewHolder measures its seven-day window from this value,
        /// while it uses Date only for display.
        /// </summary>
        public DateTime ISTOrderTime { get; set; }
    }
}
