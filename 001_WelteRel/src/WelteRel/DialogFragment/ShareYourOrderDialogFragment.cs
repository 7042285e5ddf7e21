/*
 * Builds a two-step dialog about an order placed while the GPS check shows the user outside the
 * selected restaurant. Step 1 explains the problem and offers Share Order, the location settings,
 * or Close. Step 2 confirms the order was shared and finishes the host activity when acknowledged.
 * For step 1's share button to work, the host activity must implement IShareMyOrder, because the
 * current Activity is cast to it.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using IxvoMex.Model.Interfaces;
using System;
using Android.App;
using Android.Content;
using WelteRel.Utility;

namespace WelteRel.DialogFragment
{
    public class ShareYourOrderDialogFragment : AppCompatDialogFragment
    {
        /// <summary>
        /// Reads the fragment's current Activity instead of storing the constructor argument, so it
        /// follows the host after recreation; it is null while the fragment is detached.
        /// </summary>
        private Activity _context => Activity;
        private readonly int _stepId;
        public bool IsStepOneYes { get; set; }

        public ShareYourOrderDialogFragment(Activity context, int stepId)
        {
            _stepId = stepId;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RetainInstance = true;
        }
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {

            var view = Activity.LayoutInflater.Inflate(Resource.Layout.request_popup, null);
            var txt = view.FindViewById<TextView>(Resource.Id.messageLabel);
            var title = view.FindViewById<TextView>(Resource.Id.titleLabel);
            view.FindViewById<TextView>(Resource.Id.noteTitle);
            var noLayout = view.FindViewById<LinearLayout>(Resource.Id.noLayout);
            var yesLayout = view.FindViewById<LinearLayout>(Resource.Id.section_txt_ok);

            title.Text = "Sorry!";

            // Any stepId other than 1 shows the thanks text, while the buttons below are added
            // only for ids 1 and 2.
            if (_stepId == 1)
            {
                yesLayout.Visibility = ViewStates.Gone;
                noLayout.Visibility = ViewStates.Visible;
                txt.TextFormatted =
                    AndroidBasedMethods.FromHtml($"Your GPS location is showing that you are NOT inside {DataHolder.GetInstance.SelectedRestaurantName}. <b>You have 2 options</b><br/><br/>1) Enable the High Precision GPS from the Settings -> Location (On)-> Mode -> <b>High Accuracy</b> to place order.<br/><br/>2) <b>Share your order</b> with the restaurant if you are planning to come after sometime.");
            }
            else
            {
                title.Text = "Thanks!";
                yesLayout.Visibility = ViewStates.Visible;
                noLayout.Visibility = ViewStates.Gone;
                txt.Text = "Your Order is shared with the restaurant.";
            }

            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity);
            builder.SetView(view);
            builder.SetCancelable(false);

            if (_stepId == 1)
            {
                // Awaits the host's Share before dismissing; the same host cast is needed for this
                // to compile against the interface at run time.
                builder.SetNegativeButton("Share Order", async (a, c) =>
                {
                    await ((IShareMyOrder) _context).Share();
                    this.Dismiss();
                });
                builder.SetPositiveButton("GPS Setting", (a, c) =>
                {
                    // Opens the system location source settings, where the user can switch on high
                    // accuracy.
                    var intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                    StartActivity(intent);
                    this.Dismiss();
                });
                builder.SetNeutralButton("Close", (a, c) =>
                {
                    this.Dismiss();
                });
            }

            if (_stepId == 2)
            {
                builder.SetPositiveButton("Got it!", (a, c) =>
                {
                    // Finishing the host closes the screen the order was shared from.
                    this.Dismiss();
                    _context.Finish();
                });
            }
            
            return builder.Create();
        }
    }
}
