/*
 * Binds wallet balances to RecyclerView rows, each given as a tuple of name, amount and two flags.
 * The name is marked with asterisks according to the flags, and the note view is always hidden.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using WelteRel.ViewHolder;
using IxvoMex.Utility;

namespace WelteRel.Adapters
{
    class WalletBalanceAdapter : RecyclerView.Adapter
    {
        private readonly List<Tuple<string, double, bool, bool>> _balances;
        public WalletBalanceAdapter(List<Tuple<string, double, bool, bool>> balances)
        {
            _balances = balances;
        }

        public override int ItemCount => _balances.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            WalletBalanceViewHolder viewHolder = (WalletBalanceViewHolder)holder;
            Tuple<string, double, bool, bool> balance = _balances[position];
            viewHolder.Balance.Text = UtilityMethods.GetFormattedAmount(balance.Item2);
            viewHolder.Name.Text = balance.Item1;
            // Each suffix is built afresh from Item1, so they don't add up: a false Item3 gives
            // "**" and replaces the "*" from a true Item4, so a row with both set still shows
            // "Name**".
            if (balance.Item4)
            {
                viewHolder.Name.Text = $"{balance.Item1}*";
            }
            if (!balance.Item3)
            {
                viewHolder.Name.Text = $"{balance.Item1}**";
            }
            viewHolder.Note.Visibility = ViewStates.Gone;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new WalletBalanceViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.WalletBalanceRow, parent, false));
        }
    }
}
