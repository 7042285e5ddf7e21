/*
 * Bill total plus its component amounts keyed by integer, with display names looked up by the same
 * integer.
 */
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class FinalBill
    {
        public FinalBill()
        {
            // Both collections start empty rather than null.
            Component = new List<KeyValuePair<int, double>>();
            ComponentDisplayName = new Dictionary<int, string>(); 
        }
        public double Amount { get; set; }

        public List<KeyValuePair<int,double>> Component { get; set; }

        public Dictionary<int,string> ComponentDisplayName { get; set; }
    }
}
