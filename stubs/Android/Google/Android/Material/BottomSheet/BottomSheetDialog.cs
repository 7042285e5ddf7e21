// Stands in for Google.Android.Material.BottomSheet.BottomSheetDialog: a dialog that slides up from the bottom; to the
// device, a dialog like any other.
using Android.Content;
using AndroidX.AppCompat.App;

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetDialog : AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context)
        {
        }
    }
}
