/*
 * Displays wallet balances: a total amount, a note, an optional in-use note, a rules button and a
 * RecyclerView of per-source balances. NewInstance packs its inputs into the fragment's argument
 * Bundle, turning the balance list and the rules into JSON strings because a Bundle cannot hold
 * them directly. OnCreate reads them back into fields, and OnCreateView builds the views from
 * those fields. The arguments must therefore be set through NewInstance before the fragment is
 * created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using WelteRel.Adapters;
using WelteRel.Utility;
using Newtonsoft.Json;
using IxvoMex.Model;
using IxvoMex.Utility;

namespace WelteRel.Fragments
{
    internal class BalanceFragment : Fragment
    {
        /// <summary>
        /// Bundle keys shared by NewInstance and OnCreate; each value must be written and read
        /// under the same key.
        /// </summary>
        private const string LIST = "list";
        private const string BALANCE = "BALANCE";
        private const string QUADATRANOTE = "quadatraNote";
        private const string WALLETINUSENOTE = "walletinUseNote";
        private const string RULES = "rules";
        
        private List<Tuple<string,double,bool,bool>> _balances;
        private double _totalBalance;
        private string _note;
        private string _walletInUseNote;
        private List<string> _rules;

        public static BalanceFragment NewInstance(List<Tuple<string, double, bool, bool>> list, 
                                                  double totalBalance, 
                                                  string note, 
                                                  string walletInUseNote, 
                                                  List<string> rules)
        {
            var bundle = new Bundle();
            bundle.PutString(LIST, JsonConvert.SerializeObject(list));
            bundle.PutDouble(BALANCE, totalBalance);
            bundle.PutString(QUADATRANOTE, note);
            bundle.PutString(WALLETINUSENOTE, walletInUseNote);
            bundle.PutString(RULES, JsonConvert.SerializeObject(rules));
            // Keeping the data in Arguments lets it survive when the system recreates the
            // fragment, which values passed to a constructor would not.
            return new BalanceFragment() { Arguments = bundle };
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (Arguments != null)
            {
                 // Deserializes to the same tuple type that NewInstance serialized, so a change to
                 // the tuple shape must be made in both places.
                 _balances = JsonConvert.DeserializeObject<List<Tuple<string, double, bool, bool>>>(Arguments.GetString(LIST));
                _totalBalance = Arguments.GetDouble(BALANCE);
                _note = Arguments.GetString(QUADATRANOTE);
                _walletInUseNote = Arguments.GetString(WALLETINUSENOTE);
                _rules = JsonConvert.DeserializeObject<List<string>>(Arguments.GetString(RULES));
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Asks the host to keep this fragment instance across configuration changes.
            RetainInstance = true;
            var adapter = new WalletBalanceAdapter(_balances);
            var view = inflater.Inflate(Resource.Layout.fragment_balance, container, false);
            var recycerViewCartSummary = view.FindViewById<RecyclerView>(Resource.Id.listView);
            var textViewHeader = view.FindViewById<TextView>(Resource.Id.heading);
            var textViewValue = view.FindViewById<TextView>(Resource.Id.textViewValue);
            var buttonRule = view.FindViewById<Button>(Resource.Id.buttonRules);
            var textViewNote = view.FindViewById<TextView>(Resource.Id.textViewNote);
            var textViewWalletInUse = view.FindViewById<TextView>(Resource.Id.textViewWalletInUse);

            // The button reopens the same rules dialog that WalletActivity shows automatically on
            // a first visit.
            buttonRule.Click += (o, e) =>
            {
                AndroidBasedMethods.ShowRedeemRule(Activity, _rules);
            };
            textViewValue.Text = UtilityMethods.GetFormattedAmount(_totalBalance);

            textViewHeader.Visibility = ViewStates.Visible;
            textViewValue.Visibility = ViewStates.Visible;

            textViewNote.Visibility = ViewStates.Visible;
            textViewNote.Text = _note;

            var linearLayoutManager = new LinearLayoutManager(Activity);
            recycerViewCartSummary.SetLayoutManager(linearLayoutManager);
            recycerViewCartSummary.SetAdapter(adapter);

            textViewWalletInUse.Text = _walletInUseNote;
            // The in-use note is shown if at least one balance has its fourth item, the in-use
            // flag, set. Two balances with only one of them in use still show it.
            if(_balances.Any(x => x.Item4))
            {
                textViewWalletInUse.Visibility = ViewStates.Visible;
            }
            else
            {
                textViewWalletInUse.Visibility = ViewStates.Gone;
            }

            return view;
        }
    }
}
