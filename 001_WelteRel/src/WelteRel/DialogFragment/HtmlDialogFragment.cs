/*
 * Shows a title and an HTML-formatted detail text in a bottom sheet that cannot be cancelled,
 * built from the two constructor strings.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using WelteRel.Utility;
using Google.Android.Material.BottomSheet;

namespace WelteRel.DialogFragment
{
    public class HtmlDialogFragment : AppCompatDialogFragment
    {
        private readonly string _detail;
        private readonly string _title;
        public HtmlDialogFragment(string title, string detail)
        {
            _detail = detail;
            _title = title;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            View v = Activity.LayoutInflater.Inflate(Resource.Layout.HtmlDialog, null);
            var description = v.FindViewById<TextView>(Resource.Id.description_dialog);
            var title = v.FindViewById<TextView>(Resource.Id.custom_title);
            title.Text = _title;
            // Converts the HTML through AndroidBasedMethods.FromHtml into formatted text, so
            // markup in _detail renders as styling.
            description.TextFormatted = AndroidBasedMethods.FromHtml(_detail);
            var dialog = new BottomSheetDialog(Activity);
            dialog.SetContentView(v);
            // Back press and outside touches do not close this sheet.
            dialog.SetCancelable(false);
            return dialog;
        }

     }
}
