/*
 * Lets the user pick one of several nearby restaurants and check in to it. OnCreateDialog fills a
 * radio group with one button per restaurant, using the restaurant's Id as the button's view id.
 * ValidateAndCheckIn later looks the buttons up by those same ids to find the checked one. A valid
 * pick is stored as the selected restaurant, after which the in-house home activity starts with
 * ClearTop and the current activity finishes.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using WelteRel.Activities;
using WelteRel.Utility;
using IxvoMex.Model;

namespace WelteRel.DialogFragment
{
    public class RestaurantCheckInOptionDialogFragment : AppCompatDialogFragment
    {
        private readonly Activity _activity;
        private readonly List<Restaurant> _optionList;

        public RestaurantCheckInOptionDialogFragment(Activity activity, List<Restaurant> optionList)
        {
            _activity = activity;
            _optionList = optionList;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RetainInstance = true;
        }
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {

            LayoutInflater inflater = _activity.LayoutInflater;
            View v = inflater.Inflate(Resource.Layout.Restaurant_Option_popup, null);
            var text = v.FindViewById<TextView>(Resource.Id.messageLabel);
            var title = v.FindViewById<TextView>(Resource.Id.titleLabel);

            var radioGroup = v.FindViewById<RadioGroup>(Resource.Id.rbGroup);

            text.Text =
                $"We have {_optionList.Count} QuadaTra partners nearby, please select the one you want to check in to";

             foreach (var option in _optionList)
             {
                 // The view id is the restaurant Id so ValidateAndCheckIn can find each button.
                 // Because the lookup by id searches the whole popup, these ids must not clash
                 // with other view ids in the layout.
                 var button = new RadioButton(_activity){ Text = option.Name, Id = option.Id };
                 button.SetTextSize(Android.Util.ComplexUnitType.Sp,14);
                 radioGroup.AddView(button);
             }

             var builder = new Android.App.AlertDialog.Builder(_activity);
             builder.SetView(v);
             // Not cancelable, so only the Check In or Dismiss button closes it.
             builder.SetCancelable(false);
             builder.SetPositiveButton("Check In", (a,c) => ValidateAndCheckIn(v));
             builder.SetNegativeButton("Dismiss", (a, c) => {
                 this.Dismiss();
             });
            return builder.Create();
        }

        private void ValidateAndCheckIn(View v)
        {
            // -1 marks "nothing chosen". The loop keeps the last checked option in list order, and
            // the radio group allows at most one.
            var checkedRadioButtonId = -1;
            foreach (var option in _optionList)
            {
                RadioButton rb = v.FindViewById<RadioButton>(option.Id);
                if (rb.Checked)
                {
                    checkedRadioButtonId = option.Id;
                }
            }

            if (checkedRadioButtonId == -1)
            {
                Toast.MakeText(_activity, "Sorry, no partner was selected", ToastLength.Long).Show();
                return;
            }
            // The selection is saved before the new activity starts so that the home screen reads
            // the chosen restaurant.
            this.Dismiss();
            DataHolder.GetInstance.SetSelectedRestauratId(_activity,checkedRadioButtonId);
            var intent = new Intent(_activity, typeof(InHouseRestaurantHomeActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            _activity.StartActivity(intent);
            this._activity.Finish();
        }
    }
}
