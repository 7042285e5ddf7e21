/*
 * Turns a ClickableSpan tap into a C# event that hands subscribers the tapped view.
 */
using System;
using Android.Text.Style;
using Android.Views;

namespace WelteRel.Utility
{
    public class GenericClickableSpan : ClickableSpan
    {
        public event Action<View> Click;

        public override void OnClick(View widget)
        {
            Click?.Invoke(widget);
        }
    }
}
