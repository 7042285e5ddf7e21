/*
 * Binds wallet transactions to RecyclerView rows showing the comment, the date and an amount.
 * Credits show the amount in the added view, and every other type shows it in the redeemed view.
 */
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using WelteRel.ViewHolder;
using IxvoMex.Model;
using static IxvoMex.Model.Enums;
using IxvoMex.Utility;

namespace WelteRel.Adapters
{
    class WalletTransactionAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Public and read on each bind, so a caller that changes this list must notify the
        /// adapter.
        /// </summary>
        public List<WalletTransaction> _latest;
        public WalletTransactionAdapter(List<WalletTransaction> transactionList)
        {
            _latest = transactionList;
        }

        public override int ItemCount => _latest.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            WalletTransactionViewHolder viewHolder = (WalletTransactionViewHolder)holder;
            WalletTransaction transaction = _latest[position];
            viewHolder.Comment.Text = transaction.Comment;
            viewHolder.Date.Text = transaction.DisplayDate;
            // Both views' visibility is set on each bind, so a recycled holder never shows both.
            if (transaction.Type == WalletTransactionType.Credit)
            {
                viewHolder.AmountAdded.Visibility = ViewStates.Visible;
                viewHolder.AmountRedeemed.Visibility = ViewStates.Gone;
                viewHolder.AmountAdded.Text = UtilityMethods.GetFormattedAmount(transaction.Amount);
            }
            else
            {
                viewHolder.AmountAdded.Visibility = ViewStates.Gone;
                viewHolder.AmountRedeemed.Visibility = ViewStates.Visible;
                // Non-credit amounts are negated before formatting: a stored -50 is formatted as
                // 50, and a stored 50 as -50.
                viewHolder.AmountRedeemed.Text = UtilityMethods.GetFormattedAmount(transaction.Amount * -1);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new WalletTransactionViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.WalletTransactionRow, parent, false));
        }
    }
}
