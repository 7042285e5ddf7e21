/*
 * Shows a bottom sheet that cannot be cancelled, with a title, a message, an optional note and an
 * optional OK image. Its OK button closes the sheet and, if an Intent was supplied, starts that
 * activity. Everything shown comes from the constructor arguments, which are held in readonly
 * fields of a retained instance.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.BottomSheet;

namespace WelteRel.DialogFragment
{
    public class CustomMessageDialogSheet : AppCompatDialogFragment
    {
        private readonly string _title;
        private readonly string _message;
        private readonly string _notemessage;
        private readonly Intent _redirectIntent;
        private readonly bool _showOkSign;
        /// <summary>
        /// redirectIntent may be null to close without navigating. showOkSign defaults to false,
        /// which hides the image.
        /// </summary>
        public CustomMessageDialogSheet(string title, string message, string notemessage, Intent redirectIntent, bool showOkSign = false)
        {
            _title = title;
            _message = message;
            _notemessage = notemessage;
            _redirectIntent = redirectIntent;
            _showOkSign = showOkSign;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RetainInstance = true;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Inflated without a parent because the view is handed to the BottomSheetDialog below
            // as its content.
            View v = Activity.LayoutInflater.Inflate(Resource.Layout.MessageDialogSheet, null);

            var title = v.FindViewById<TextView>(Resource.Id.custom_title);
            var okBtn = v.FindViewById<Button>(Resource.Id.okbutton);
            var message = v.FindViewById<TextView>(Resource.Id.custom_message);
            var notemessage = v.FindViewById<TextView>(Resource.Id.note_label);
            var noteHeader = v.FindViewById<TextView>(Resource.Id.note_header);
            var image = v.FindViewById<ImageView>(Resource.Id.imageView_message);

            // The title and the button are null-checked, but the message, note and image views are
            // used without checks, so the layout must contain them.
            if (title != null)
            {
                title.Text = _title;
                title.Visibility = Android.Views.ViewStates.Visible;
            }

            if (okBtn != null)
            {
                okBtn.Visibility = ViewStates.Visible;
                // Because of SetCancelable(false) below, neither back press nor an outside touch
                // closes the sheet, so this button is how the user leaves it. Dismiss runs before
                // the redirect starts.
                okBtn.Click += delegate
                {
                    Dismiss();
                    if (_redirectIntent != null)
                        StartActivity(_redirectIntent);
                };
            }

            message.Text = _message;

            // A null or empty note hides both the note header and the note text, so no empty
            // header is left behind.
            if (!string.IsNullOrEmpty(_notemessage))
            {
                noteHeader.Visibility = Android.Views.ViewStates.Visible;
                notemessage.Visibility = Android.Views.ViewStates.Visible;
                notemessage.Text = _notemessage;
            }
            else
            {
                noteHeader.Visibility = Android.Views.ViewStates.Gone;
                notemessage.Visibility = Android.Views.ViewStates.Gone;
            }

            image.Visibility = _showOkSign ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

            // Replaces the default dialog so the content appears as a bottom sheet.
            var dialog = new BottomSheetDialog(Activity);
            dialog.SetTitle(_title);
            dialog.SetContentView(v);
            dialog.SetCancelable(false);
            return dialog;
        }
    }
}
