/*
 * Wraps a rule dictionary for a group of add-ons and derives a minimum and maximum quantity, a
 * mandatory marker and a sort order from it. Min reads key QMin and Max reads key Q, and
 * AppDisplayName and OrderId both depend on Min. Equality and hashing use Id without regard to
 * case.
 */
using System;
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class AddOnRuleGroup
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public string AppDisplayName
        {
            get
            {
                if(Min <= 0)
                {
                    return Name;
                }

                // A positive Min marks the group mandatory, e.g. Min 1 turns a Name of Sauces into
                // Sauces*.
                return Name + "*"; 
            }
        }

        
        public Dictionary<string,object> Rule { get; set; }
        
        public int Min
        {
            get
            {
                // Rule must be non-null here. The stored value goes through ToString before
                // parsing, so a number 2 and a string "2" both give 2.
                if(! Rule.ContainsKey("QMin"))
                {
                    return 0;
                }
                return int.Parse(Rule["QMin"].ToString()); 
            }
        }

        public int Max
        {
            get
            {
                if (!Rule.ContainsKey("Q"))
                {
                    // An absent Q means no upper limit in practice, reported as 999.
                    return 999;
                }
                return int.Parse(Rule["Q"].ToString());
            }
        }

        public int OrderId
        {
            get
            {
                // Mandatory groups (Min above zero) sort first with 1, and optional ones get 2.
                if(Min <= 0)
                {
                    return 2; 
                }

                return 1; 
            }
        }

        public string UserAppRuleDisplay { get; set; }

        public override bool Equals(Object obj)
        {
            // Both Ids are lowercased, so "ABC" and "abc" match; GetHashCode lowercases the same
            // way so equal groups hash alike.
            return obj is AddOnRuleGroup &&
                    string.Compare(this.Id.ToLower(),((AddOnRuleGroup)obj).Id.ToLower()) == 0;
        }

        public override int GetHashCode()
        {
            return Id.ToLower().GetHashCode();
        }
    }
}
