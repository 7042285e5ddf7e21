// Stands in for AndroidX.Fragment.App.FragmentManager and FragmentTransaction: a transaction's adds and removes run,
// in order, when it is committed (the stand-in commits at once).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity _activity;
        private readonly List<Fragment> _added = new List<Fragment>();

        internal FragmentManager(FragmentActivity activity)
        {
            _activity = activity;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        public Fragment FindFragmentByTag(string tag)
        {
            return _added.LastOrDefault(f => f.Tag == tag);
        }

        internal void Add(Fragment fragment, ViewGroup container, string tag)
        {
            fragment.Tag = tag;
            // Adding a fragment that is already added puts it in the list a second time here.
            // Android throws an IllegalStateException for that.
            _added.Add(fragment);
            fragment.PerformAdd(_activity, container);
        }

        internal void Remove(Fragment fragment)
        {
            if (_added.Remove(fragment))
            {
                fragment.PerformRemove();
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<Action> _ops = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            _ops.Add(() => _manager.Add(fragment, null, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            _ops.Add(() => _manager.Remove(fragment));
            return this;
        }

        public int Commit()
        {
            foreach (var op in _ops)
            {
                op();
            }
            _ops.Clear();
            // Always 0 in this stub. Android returns the back stack entry's id, or a negative
            // number when the transaction was not added to the back stack.
            return 0;
        }

        public int CommitAllowingStateLoss()
        {
            return Commit();
        }
    }
}
