// Stands in for Android.Text.Style.ClickableSpan: a link in a text; a tap on a TextView whose MovementMethod is a
// LinkMovementMethod runs OnClick of its text's clickable span.
namespace Android.Text.Style
{
    public abstract class ClickableSpan : Java.Lang.Object
    {
        public abstract void OnClick(Android.Views.View widget);
    }
}
