/*
 * An AutoCompleteTextView that shows its suggestion list without waiting for typed text. Filtering
 * is allowed for any input length, including empty, and gaining focus forces the soft keyboard up
 * and runs the filter on the current text, so the dropdown opens at once.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace WelteRel.Utility
{
    public class InstantAutoCompleteTextView : AutoCompleteTextView
    {
        Context context;
        public InstantAutoCompleteTextView(Context context) : base(context)
        {
            this.context = context;
        }

        public InstantAutoCompleteTextView(Context context, IAttributeSet arg1) : base(context, arg1)
        {
            this.context = context;
        }

        public InstantAutoCompleteTextView(Context context, IAttributeSet arg1, int arg2) : base(context, arg1, arg2)
        {
            this.context = context;
        }

        public override bool EnoughToFilter()
        {
            return true;
        }

        /// <summary>
        /// Only gaining focus triggers the extra work; losing focus runs just the base behaviour.
        /// </summary>
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
            base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
            if (gainFocus == true)
            {
                var inputManager = (context.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager);
                inputManager.ShowSoftInput(this, Android.Views.InputMethods.ShowFlags.Forced);
                PerformFiltering(Text, 0);
            }
        }
    }
}
