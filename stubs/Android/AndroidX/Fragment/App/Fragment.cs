// Stands in for AndroidX.Fragment.App.Fragment: a part of an activity's screen. Its FragmentManager runs
// OnCreate and OnCreateView when a transaction adds it, and puts its view into the container.
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        public Bundle Arguments { get; set; }

        public FragmentActivity Activity { get; private set; }

        public View View { get; private set; }

        public bool RetainInstance { get; set; }

        internal string Tag { get; set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnDestroyView()
        {
        }

        internal void PerformAdd(FragmentActivity activity, ViewGroup container)
        {
            Activity = activity;
            OnCreate(null);
            CreateView(container);
        }

        internal virtual void CreateView(ViewGroup container)
        {
            View = OnCreateView(Activity.LayoutInflater, container, null);
            if (View != null)
            {
                container?.AddView(View);
            }
        }

        internal virtual void PerformRemove()
        {
            (View?.Parent as ViewGroup)?.RemoveView(View);
            OnDestroyView();
            View = null;
        }
    }
}
