// Stands in for the platform's own Android.App.FragmentManager and FragmentTransaction, which hold the fragments a
// layout's <fragment android:name=... android:id=...> tag creates (the app's maps). The stand-in has no
// Android.App.Fragment, so that files naming both Android.App and AndroidX.Fragment.App mean AndroidX's.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.App
{
    public class FragmentManager : Java.Lang.Object
    {
        internal readonly Dictionary<int, Java.Lang.Object> Fragments = new Dictionary<int, Java.Lang.Object>();

        public Java.Lang.Object FindFragmentById(int id)
        {
            return Fragments.TryGetValue(id, out var fragment) ? fragment : null;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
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

        public FragmentTransaction Remove(Java.Lang.Object fragment)
        {
            _ops.Add(() => _manager.Fragments.Remove(_manager.Fragments.First(p => p.Value == fragment).Key));
            return this;
        }

        public int Commit()
        {
            _ops.ForEach(op => op());
            return 0;
        }
    }
}
