/*
 * Loads the user's wallet and shows it in two tabs, Balance and Transactions, over a ViewPager.
 * BindData fetches the wallet data through UserServices and the redeem rules through
 * SystemLevelSettingService. It converts each balance into a tuple and hands everything to
 * BalanceFragment and TransactionFragment through their NewInstance factories. After the tabs are
 * set up, the redeem rules are also shown automatically until DataHolder records them as seen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.OS;
using Google.Android.Material.Tabs;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Android.Views;
using Android.Widget;
using WelteRel.Adapters;
using WelteRel.Fragments;
using WelteRel.Utility;
using IxvoMex.Model;
using IxvoMex.Service;
using IxvoMex.Utility;

namespace WelteRel.Activities
{
    [Android.App.Activity(Theme = "@style/CustomActionBarTheme", Label = "My Wallet", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class WalletActivity : BaseActivity
    {
        private ViewPager _pager;
        private TabLayout _tabLayout;
        private ProgressBar _progressBar;
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            CheckRequiredData(false, false, true);

            // A launch from a push notification logs an extra analytics event before the data
            // loads.
            var comeFromPush = Intent.GetBooleanExtra(Constants.FROMPUSHNOTIFICATION, false);
            if (comeFromPush)
            {
                _appAnalytics.TrackEvent("WalletScreenFromPush");
            }

            await BindData().ConfigureAwait(true);
        }

        protected override void BindUIEventHandler()
        {
        }

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.activity_wallet);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _pager = FindViewById<ViewPager>(Resource.Id.pager);
            _tabLayout = FindViewById<TabLayout>(Resource.Id.tab_layout);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
        }

        private async Task BindData()
        {
            try
            {
                _progressBar.Visibility = ViewStates.Visible;

                var userService = new UserServices(_httpClient, _appAnalytics);
                var systemSettingService = new SystemLevelSettingService(_httpClient, _appAnalytics);
                var walletData = await userService.GetWalletData(_userId).ConfigureAwait(true);
                var rules = systemSettingService.WalletRedeemFAQ();

                // The tuple order is name, balance, credit-used flag and in-use flag.
                // BalanceFragment reads the fourth item to decide whether to show the in-use note,
                // so the order must not change.
                var balances = new List<Tuple<string, double, bool, bool>>();
                foreach (var b in walletData.Balances)
                {
                    balances.Add(new Tuple<string, double, bool, bool>(b.Name, b.Balance, b.QuadaTraCreditUsed, b.IsInUse));
                }
                var balanceFragment = BalanceFragment.NewInstance(balances, walletData.TotalBalance, walletData.QuadaTraDiscountPolicy, walletData.WalletInUseNote, rules);
                var transactionFragment = TransactionFragment.NewInstance(walletData.LatestTransaction);

                var fragments = new List<Fragment> { balanceFragment, transactionFragment };
                // Titles pair with fragments by index: Balance first, Transactions second.
                var titles = new List<string> { "Balance", "Transactions" };

                var adapter = new ViewPagerWithTitleAdapter(SupportFragmentManager) { Titles = titles, Fragments = fragments };

                _pager.Adapter = adapter;
                _pager.Visibility = ViewStates.Visible;
                // Called after the adapter is attached, so the tabs are created from the pager's
                // current pages.
                _tabLayout.SetupWithViewPager(_pager);

                // The rules dialog appears automatically only until it is marked seen; later
                // visits rely on the rules button in BalanceFragment.
                if (!DataHolder.GetInstance.HasSeenForcedRedeemRule(this))
                {
                    AndroidBasedMethods.ShowRedeemRule(this, rules);
                    DataHolder.GetInstance.ForcedRedeemRuleSeen(this);
                }
            }
            catch (Exception ex)
            {
                GenerateAlert.ShowGenericAlert(this, ex, Title, nameof(BindData), _appAnalytics, false, true);
            }
            finally
            {
                // Runs on success and failure alike, so the spinner never stays on screen.
                _progressBar.Visibility = ViewStates.Gone;
            }
        }

    }
}
