/*
 * Caches the comment, date, amount added and amount redeemed views of one wallet transaction row,
 * looked up once per row view. Added and redeemed amounts are separate labels, and the class is
 * internal to the assembly.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace WelteRel.ViewHolder
{
    class WalletTransactionViewHolder : RecyclerView.ViewHolder
    {
        public TextView Comment { get; private set; }
        public TextView Date { get; private set; }
        public TextView AmountAdded { get; private set; }
        public TextView AmountRedeemed { get; private set; }

        public WalletTransactionViewHolder(View view) : base(view)
        {
            Comment = view.FindViewById<TextView>(Resource.Id.tv_comment);
            Date = view.FindViewById<TextView>(Resource.Id.tv_date);
            AmountAdded = view.FindViewById<TextView>(Resource.Id.tv_added);
            AmountRedeemed = view.FindViewById<TextView>(Resource.Id.tv_taken);
        }
    }
}
