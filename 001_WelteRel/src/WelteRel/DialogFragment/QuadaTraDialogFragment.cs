/*
 * Abstract base dialog that retains its instance, applies a no-title style with ObvevoTheme, sets
 * a window animation and optionally shows the soft keyboard when the dialog opens. Subclasses can
 * wire Closebutton_Click to a close control.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using System;

namespace WelteRel.DialogFragment
{
    public abstract class QuadaTraDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        private readonly string _screenName;
        private readonly bool _showKeyboard;
        public QuadaTraDialogFragment(string screenName, bool showKeyboard = false)
        {            
            _screenName = screenName;
            _showKeyboard = showKeyboard;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RetainInstance = true;
            SetStyle((int)DialogFragmentStyle.NoTitle, Resource.Style.ObvevoTheme);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            // Set on the dialog created by the base class, before the dialog is shown, so the
            // animation applies on open.
            dialog.Window.Attributes.WindowAnimations = Resource.Style.DialogAnimation;

            if(_showKeyboard)
            {
                // Requests the keyboard as the dialog window gains focus.
                dialog.Window.SetSoftInputMode(SoftInput.StateVisible);
            }
            return dialog;
        }

       
        /// <summary>
        /// Has the EventHandler signature, so it can be attached directly to a Click event.
        /// </summary>
        protected void Closebutton_Click(object sender, EventArgs e)
        {
            Dismiss();
        }
    }
}
