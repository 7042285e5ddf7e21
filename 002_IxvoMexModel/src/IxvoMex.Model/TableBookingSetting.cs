/*
 * Table booking options: status, maximum tables, guest preferences and mobile numbers for SMS
 * notification.
 */
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class TableBookingSetting
    {
        public TableBookingSetting():base()
        {
            // Both lists start empty, so callers can add to them without null checks.
            MobileNumbersForSMSNotification = new List<string>();
            GuestPreferences = new List<string>(); 
        }
        public int Status { get; set; }

        public int MaxTable { get; set; }

        public List<string> GuestPreferences { get; set; }

        public List<string> MobileNumbersForSMSNotification { get; set; }
    }
}
