// Stands in for AndroidX.Fragment.App.DialogFragment: Show adds it to the activity's FragmentManager, which runs
// OnCreate, OnCreateDialog and OnCreateView (its view becomes the dialog's content) and shows the dialog;
// Dismiss closes the dialog, and OnDismiss follows.
using Android.App;
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class DialogFragment : Fragment
    {
        public const int StyleNoTitle = 1;

        public Dialog Dialog { get; private set; }

        public bool Cancelable { get; set; } = true;

        public void SetStyle(int style, int theme)
        {
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new Dialog(Activity);
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
        }

        public int Show(FragmentTransaction transaction, string tag)
        {
            return transaction.Add(this, tag).Commit();
        }

        public void Dismiss()
        {
            Dialog?.Dismiss();
        }

        internal override void CreateView(ViewGroup container)
        {
            Dialog = OnCreateDialog(null);
            base.CreateView(null);
            if (View != null)
            {
                Dialog.SetContentView(View);
            }
            Dialog.SetCancelable(Cancelable);
            Dialog.Dismissed += (s, e) =>
            {
                OnDismiss(Dialog);
                Activity.SupportFragmentManager.Remove(this);
            };
            Dialog.Show();
        }

        internal override void PerformRemove()
        {
            base.PerformRemove();
            Dialog?.Dismiss();
        }
    }
}
