// Stands in for AndroidX.AppCompat.App.AlertDialog, AppCompatDialog and AppCompatDialogFragment: the AppCompat
// dialogs, which behave as the platform's (see Android.App.AlertDialog).
using Android.App;
using Android.Content;
using Android.OS;

namespace AndroidX.AppCompat.App
{
    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context) : base(context)
        {
        }
    }

    public class AlertDialog : AppCompatDialog
    {
        public AlertDialog(Context context) : base(context)
        {
        }

        public class Builder : AlertBuilder<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context, new AlertDialog(context))
            {
            }
        }
    }

    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        /// <summary>
        /// The fragment's theme is not passed here, unlike AndroidX, which builds the dialog with
        /// its theme.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new AppCompatDialog(Activity);
        }
    }
}
