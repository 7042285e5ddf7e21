/*
 * Lets a signed-in user change their password. BindUILayout inflates the layout, sets up the
 * toolbar and stores the three password fields, the save button and the three visibility toggles.
 * BindUIEventHandler then wires the save click to SavePassword and each toggle to its own handler.
 * SavePassword runs a fixed chain of local checks and calls UserServices.UpdatePassword only when
 * all of them pass, showing an alert for the first failed check or for the service result. The
 * handlers read the stored views, so the layout must be bound before any handler runs.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelteRel.Utility;
using IxvoMex.Model;
using IxvoMex.Service;
using IxvoMex.Utility;
using System;
using System.Threading.Tasks;

namespace WelteRel.Activities
{
    #region Attribute

    [Activity(Theme = "@style/CustomActionBarTheme", Label = "Change Password")]

    #endregion

    public class ChangePasswordActivity : BaseActivity
    {
        #region Private members

        private EditText _oldPassword;
        private EditText _newPassword;
        private EditText _confirmNewPassword;
        private Button _savePassword;
        private ImageView _showOldPassword;
        private ImageView _showNewPassword;
        private ImageView _showConfirmNewPassword;

        #endregion

        #region Public Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        #endregion

        #region Protected Methods

        protected override void BindUILayout()
        {
            SetContentView(Resource.Layout.ChangePassword);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _oldPassword = FindViewById<EditText>(Resource.Id.oldPassword);
            _newPassword = FindViewById<EditText>(Resource.Id.newPassword);
            _confirmNewPassword = FindViewById<EditText>(Resource.Id.confirmNewPassword);
            _savePassword = FindViewById<Button>(Resource.Id.savePassword);
            _showOldPassword = FindViewById<ImageView>(Resource.Id.showOldPassword);
            _showNewPassword = FindViewById<ImageView>(Resource.Id.showNewPassword);
            _showConfirmNewPassword = FindViewById<ImageView>(Resource.Id.showConfirmNewPassword);
        }

        protected override void BindUIEventHandler()
        {
            // The tap is logged before SavePassword is awaited. Nothing follows the await, so
            // ConfigureAwait(false) leaves no UI code running off the main thread.
            _savePassword.Click += async (sender, e) =>
            {
                _appAnalytics.TrackClickEvent("Save", Title);
                await SavePassword(sender, e).ConfigureAwait(false);
            };

            _showOldPassword.Click += ShowOldPassword_Click;
            _showNewPassword.Click += ShowNewPassword_Click;
            _showConfirmNewPassword.Click += ShowConfirmNewPassword_Click;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Toggling visibility changes the field's input type, so the cursor is then moved back to
        /// the end of the text. The other two toggle handlers follow the same pattern for their own
        /// fields.
        /// </summary>
        private void ShowConfirmNewPassword_Click(object sender, EventArgs e)
        {
            AndroidBasedMethods.TogglePasswordVisibility(_confirmNewPassword);
            _confirmNewPassword.SetSelection(_confirmNewPassword.Text.Length);
        }

        private void ShowNewPassword_Click(object sender, EventArgs e)
        {
            AndroidBasedMethods.TogglePasswordVisibility(_newPassword);
            _newPassword.SetSelection(_newPassword.Text.Length);
        }

        private void ShowOldPassword_Click(object sender, EventArgs e)
        {
            AndroidBasedMethods.TogglePasswordVisibility(_oldPassword);
            _oldPassword.SetSelection(_oldPassword.Text.Length);
        }

        #region Event Handler

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: all three fields filled, new
        /// and confirm at least six characters, old differs from new, then new equals confirm. For
        /// example, old "abc123" with new "abc123" passes the first two checks and stops at the
        /// same-password alert without any network call. The sender is cast to Button, so this must
        /// only be attached to a Button's click.
        /// </summary>
        private async Task SavePassword(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            if (!string.IsNullOrEmpty(_oldPassword.Text)
                && !string.IsNullOrEmpty(_newPassword.Text)
                && !string.IsNullOrEmpty(_confirmNewPassword.Text))
            {
                // Only the new and confirm fields are length-checked; the old password may be any
                // non-empty length.
                if ((_newPassword.Length() >= 6) && (_confirmNewPassword.Length() >= 6))
                {
                    if (_oldPassword.Text == _newPassword.Text)
                    {
                        GenerateAlert.ShowMessage(this, Constants.OldandNewSamePassowordErrorMessage, "Alert!", shouldFinish: false);
                    }
                    else if (_newPassword.Text == _confirmNewPassword.Text)
                    {
                        //Show progressbar
                        ButtonLoadingState(btn, "Changing...");

                        // The button enters its loading state before the try, so the finally
                        // resets it whether the call succeeds, returns false or throws.
                        try
                        {
                            var loggedInUser = new User
                            {
                                Password = _oldPassword.Text,
                                NewPassword = _newPassword.Text
                            };
                            // The id is both set on the User and passed as a separate argument to
                            // UpdatePassword.
                            loggedInUser.Id = DataHolder.GetInstance.GetId(this);

                            var userService = new UserServices(_httpClient, _appAnalytics);
                            // ConfigureAwait(true) resumes on the UI thread, which the alerts and
                            // the button reset after this await need.
                            if (await userService.UpdatePassword(loggedInUser, DataHolder.GetInstance.GetId(this)).ConfigureAwait(true))
                            {
                                GenerateAlert.ShowMessage(this, Constants.PasswordUpdatedMessage, "Success!");
                            }
                            else
                            {
                                // nothing updated or there is an error
                                GenerateAlert.ShowMessage(this, Constants.PasswordNotUpdatedErrorMessage, "Error!", shouldFinish: false);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception from building the request or from the service call
                            // ends here and is shown and reported through ShowGenericAlert.
                            GenerateAlert.ShowGenericAlert(this, ex, Title, nameof(SavePassword), _appAnalytics);
                        }
                        finally
                        {
                            //hide progressbar
                            ButtonResetState(btn);
                        }
                    }
                    else
                    {
                        GenerateAlert.ShowMessage(this, Constants.PasswordsNotMatchingErrorMessage, "Alert!", shouldFinish: false);
                    }
                }
                else
                {
                    GenerateAlert.ShowMessage(this, Constants.MinLengthPasswordErrorMessage, "Alert!", shouldFinish: false);
                }
            }
            else
            {
                GenerateAlert.ShowMessage(this, Constants.EnterAllFields, "Alert!", shouldFinish: false);
            }
        }

        #endregion
        #endregion
    }
}
