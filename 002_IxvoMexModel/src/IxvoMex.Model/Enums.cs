/*
 * Container class holding nested enums for feedback question types and the direction of a wallet
 * transaction.
 */
using System;

namespace IxvoMex.Model
{
    public class Enums
    {
        public Enums() 
        {
        
        }

        public enum FeedbackFormQAType
        {
            Rated,
            Boolean, 
            FreeText,
            MultiChoice,
            SingleChoice,
            /// <summary>
            /// The upper-case names are aliases sharing values, e.g. OVERALL_RATING equals Rated
            /// (0).
            /// </summary>
            OVERALL_RATING = Rated,
            BOOLEAN = Boolean,
            FREETEXT = FreeText,
            MULTI_CHOICE = MultiChoice,
            SINGLE_CHOICE = SingleChoice
        }

        public enum WalletTransactionType
        {
            Credit,
            Debit
        }
    }
}
