/*
 * Shows a non-cancelable confirmation with a title, a message and an optional note, and every
 * button closes the host activity. Ok simply finishes it. When a redirect intent is supplied, a
 * View Menu button also appears; it finishes the activity and then starts the intent.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Views;
using Android.Widget;

namespace WelteRel.DialogFragment
{
    public class TableBookingRequestConfirmationDialog : AppCompatDialogFragment
    {
        /// <summary>
        /// Uses the fragment's current Activity rather than the constructor argument, so it stays
        /// valid after recreation.
        /// </summary>
        private Activity _context => Activity;
        private readonly string _title, _message, _notemessage;
        private readonly Intent _redirectIntent;

        public TableBookingRequestConfirmationDialog(Activity context, string title, string message, string notemessage,Intent redirectIntent)
        {
            _title = title;
            _message = message;
            _notemessage = notemessage;
            _redirectIntent = redirectIntent;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.RetainInstance = true;
        }


        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var view = Activity.LayoutInflater.Inflate(Resource.Layout.request_popup, null);
            var txt = view.FindViewById<TextView>(Resource.Id.messageLabel);
            var note = view.FindViewById<TextView>(Resource.Id.noteLabel);
            var noteTitle = view.FindViewById<TextView>(Resource.Id.noteTitle);
            view.FindViewById<ImageView>(Resource.Id.icon).Visibility = ViewStates.Visible;

            txt.Text = _message;
            // The note and its heading are shown or hidden together, so an empty note never leaves
            // a bare heading.
            if (!string.IsNullOrEmpty(_notemessage))
            {
                note.Visibility = ViewStates.Visible;
                noteTitle.Visibility = ViewStates.Visible;
                note.Text = _notemessage;
            }
            else
            {
                noteTitle.Visibility = ViewStates.Gone;
                note.Visibility = ViewStates.Gone;
            }
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity);
            builder.SetTitle(_title);
            builder.SetView(view);
            builder.SetCancelable(false);

            builder.SetPositiveButton("Ok", (a, c) =>
            {
                _context.Finish();
            });

            if (_redirectIntent != null)
            {
                // Finish only schedules the activity's closing, so the following StartActivity
                // still runs and the target screen replaces this one.
                builder.SetNegativeButton("View Menu", (a, c) =>
                {
                    _context.Finish();
                    _context.StartActivity(_redirectIntent);
                });
            }

            return builder.Create();
        }

    }
}
