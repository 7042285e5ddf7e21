/*
 * Caches the name, balance and note views of one wallet balance row, found by resource id once per
 * row view. With no access modifier, the class is internal to the assembly.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace WelteRel.ViewHolder
{
    class WalletBalanceViewHolder : RecyclerView.ViewHolder
    {
        public TextView Name { get; private set; }
        public TextView Balance { get; private set; }
        public TextView Note { get; private set; }

        public WalletBalanceViewHolder(View view) : base(view)
        {
            Name = view.FindViewById<TextView>(Resource.Id.tv_name);
            Balance = view.FindViewById<TextView>(Resource.Id.tv_balance);
            Note = view.FindViewById<TextView>(Resource.Id.tv_note);
        }
    }
}
