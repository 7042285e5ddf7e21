/*
 * Shows the wallet's latest transactions as a vertical list under a fixed heading. The list
 * arrives through the argument Bundle as JSON, in the same way as BalanceFragment.
 */
using System.Collections.Generic;
using Android.OS;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using WelteRel.Adapters;
using Newtonsoft.Json;
using IxvoMex.Model;

namespace WelteRel.Fragments
{
    internal class TransactionFragment : Fragment
    {
        private const string LIST = "list";
        private List<WalletTransaction> _latestTransactions;
        public static TransactionFragment NewInstance(List<WalletTransaction> list)
        {
            var bundle = new Bundle();
            // The list is stored as a JSON string so it fits in a Bundle, and OnCreate restores it
            // from the same key.
            bundle.PutString(LIST, JsonConvert.SerializeObject(list));
            return new TransactionFragment() { Arguments = bundle };
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (Arguments != null)
            {
                // Restores the list before OnCreateView hands it to the adapter.
                _latestTransactions = JsonConvert.DeserializeObject<List<WalletTransaction>>(Arguments.GetString(LIST));
            }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Asks the host to keep this instance across configuration changes.
            RetainInstance = true;
            var adapter = new WalletTransactionAdapter(_latestTransactions);
            var view = inflater.Inflate(Resource.Layout.fragment_transaction, container, false);
            var recycerViewCartSummary = view.FindViewById<RecyclerView>(Resource.Id.listView);
            var textViewHeader = view.FindViewById<TextView>(Resource.Id.heading);
            // The heading text is fixed and is not computed from the number of transactions
            // received.
            textViewHeader.Text = "10 Recent Transactions";
            textViewHeader.Visibility = ViewStates.Visible;

            var linearLayoutManager = new LinearLayoutManager(Activity);
            recycerViewCartSummary.SetLayoutManager(linearLayoutManager);
            recycerViewCartSummary.SetAdapter(adapter);
            return view;
        }
    }
}
