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
            SingleChoice
        }

        public enum WalletTransactionType
        {
            Credit,
            Debit
        }
    }
}
