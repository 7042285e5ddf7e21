/*
 * Wallet view data: a total balance, recent transactions, per-partner balance details and two text
 * notes, plus a transaction record whose ToString gives a one-line text summary.
 */
using System;
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class UserWalletAppViewV2
    {
        public double TotalBalance { get; set; }
        public List<WalletTransaction> LatestTransaction { get; set; }
        public List<PartnerWalletDetail> Balances { get; set; }
        public string QuadaTraDiscountPolicy { get; set; }
        public string WalletInUseNote { get; set; }
    }

    public class WalletTransaction
    {
        public Enums.WalletTransactionType Type { get; set; }
        public DateTime TimeStamp { get; set; }
        public double Amount { get; set; }
        public string Comment { get; set; }
        public string DisplayDate { get; set; }

        /// <summary>
        /// Formats Type, Amount, TimeStamp and Comment with the current culture's defaults and
        /// leaves out DisplayDate; for example, an Amount of 50 appears as "Amount : 50".
        /// </summary>
        public override string ToString()
        {
            return string.Format("Type : {0} , Amount : {1} , TS : {2} , Comment {3}", Type, Amount, TimeStamp, Comment);
        }
    }
}
