// Stands in for Google.Android.Material.BottomSheet.BottomSheetDialog and BottomSheetDialogFragment: dialogs that
// slide up from the bottom; to the device, dialogs like any other.
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetDialog : AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context)
        {
        }
    }

    public class BottomSheetDialogFragment : AppCompatDialogFragment
    {
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new BottomSheetDialog(Activity);
        }
    }
}
