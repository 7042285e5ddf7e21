/*
 * Deal record whose HtmlFormattedText joins a highlighted Title and the deal description with a
 * colon.
 */
using System;
using IxvoMex.Utility;

namespace IxvoMex.Model
{
    public class Deal
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string WhatsTheDeal { get; set; }
        public bool Running { get; set; }
        public string AppDisplayText { get; set; }
        public int Attribute { get; set; }
        public Deal()
        {
            // Attribute defaults to 3 for every new deal.
            Attribute = 3; 
        }

        public string HtmlFormattedText
        {
            get
            {
                // UtilityMethods.GetStandOutTextHtml supplies the markup around Title;
                // WhatsTheDeal is appended unchanged.
                return UtilityMethods.GetStandOutTextHtml(Title) + " : " + WhatsTheDeal;
            }
        }
    }
}
