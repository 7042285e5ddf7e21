/*
 * Reports errors and messages to the user with AppCompat alert dialogs. ShowGenericAlert first
 * sends the exception to the analytics object. Unless told to show nothing, it then picks a
 * message based on the exception type and adds buttons that either dismiss the dialog (optionally
 * finishing the activity) or recreate the activity to retry. The two ShowMessage overloads show a
 * non-cancelable dialog with a single Ok button, which can finish the activity and, in the second
 * overload, start another one.
 */
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using System;
using IxvoMex.Model.Interfaces;
using IxvoMex.Model.Exceptions;
using WelteRel.Activities;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using IxvoMex.Utility;

namespace WelteRel.Utility
{
    public class GenerateAlert
    {
        public static void ShowGenericAlert(Activity context, Exception ex, string screenName, string methodName,
            IAppAnalytics appAnalytics, bool finishAcitivty = false, bool retry = false, bool showAlert = true, bool showStandardAlert = false)
        {
            string eventMessage = string.Empty;
            if (!string.IsNullOrEmpty(ex.Message))
            {
                eventMessage += ex.Message;
            }

            if (!string.IsNullOrEmpty(ex.StackTrace))
            {
                eventMessage += ex.StackTrace;
            }

            // Tracking happens before the showAlert check, so the exception is recorded even when
            // no dialog is shown.
            appAnalytics.TrackException(ex, screenName, methodName, null);
            if (!showAlert)
                return;
            if (showStandardAlert)
            {
                ShowMessage(context, ex.Message, "Alert!", finishAcitivty);
                return;
            }

            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            builder.SetTitle(Constants.ExceptionGenericTitle);

            // Timeouts and missing-internet errors turn retry on whatever the caller passed;
            // ApplicationException shows its own message; any other exception gets the generic
            // text.
            if (ex is RequestTimeoutException)
            {
                builder.SetMessage(Constants.ApiCallTookLongTimeErrorMessage);
                retry = true;
            }
            else if (ex is NoActiveInternetException)
            {
                builder.SetMessage(ex.Message);
                retry = true;
            }
            else if (ex is ApplicationException)
            {
                builder.SetMessage(ex.Message);
            }
            else
            {
                builder.SetMessage(Constants.ExceptionGenericMessage);
            }

            // With retry the dismiss button reads "No" and a "Yes" button is added; without retry
            // only an "Ok" button exists. Either dismiss button finishes the activity only when
            // finishAcitivty is set.
            if (retry)
            {
                builder.SetNegativeButton("No", delegate
                {
                    if (finishAcitivty)
                    {
                        context.Finish();
                    }
                });
            }
            else
            {
                builder.SetNegativeButton("Ok", delegate
                {
                    if (finishAcitivty)
                    {
                        context.Finish();
                    }
                });
            }

            if (retry)
            {
                builder.SetPositiveButton("Yes", delegate (object sender, DialogClickEventArgs e)
                {
                    // Recreate rebuilds the activity from scratch, and this is how the retry is
                    // carried out.
                    context.Recreate();
                });
            }

            Dialog dialog = builder.Create();
            dialog.SetCanceledOnTouchOutside(false);
            // The dialog is skipped while the activity is finishing, since it would have no live
            // window to attach to.
            if (!context.IsFinishing)
                dialog.Show();
        }

        public static void ShowMessage(Activity context, string message, string title, bool shouldFinish = false)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            builder.SetTitle(title);
            builder.SetMessage(message);
            builder.SetCancelable(false);
            builder.SetPositiveButton("Ok", delegate
            {
                if (shouldFinish)
                    context.Finish();
            });

            Dialog dialog = builder.Create();
            dialog.SetCanceledOnTouchOutside(false);
            if (!context.IsFinishing)
                dialog.Show();
        }

        public static void ShowMessage(Activity context, string message, string title, bool finishActivity, Intent newActivity)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            builder.SetTitle(title);
            builder.SetMessage(message);
            builder.SetCancelable(false);
            builder.SetPositiveButton("Ok", delegate
            {
                // Finish comes before StartActivity, so a single click closes the old activity and
                // opens the new one from it.
                if (finishActivity)
                    context.Finish();

                context.StartActivity(newActivity);
            });

            Dialog dialog = builder.Create();
            dialog.SetCanceledOnTouchOutside(false);
            if (!context.IsFinishing)
                dialog.Show();
        }
    }
}
