/*
 * Search entry with display text, a type string and a suggested flag.
 */
using System;

namespace IxvoMex.Model
{
    public class UniversalSearchItem
    {
        public string DisplayText { get; set; }
        public string Type { get; set; }

        public bool IsSuggested { get; set; }

        /// <summary>
        /// Leaves all fields at their defaults: null text and type, not suggested.
        /// </summary>
        public UniversalSearchItem()
        {

        }

        /// <summary>
        /// Same as the three-argument form with isSuggested set to false.
        /// </summary>
        public UniversalSearchItem(string displayText, string type) 
        {
            DisplayText = displayText;
            Type = type;
            IsSuggested = false; 
        }

        public UniversalSearchItem(string displayText, string type, bool isSuggested)
        {
            DisplayText = displayText;
            Type = type;
            IsSuggested = isSuggested;
        }
    }
}
