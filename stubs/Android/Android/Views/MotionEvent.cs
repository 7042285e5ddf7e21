// Stands in for Android.Views.MotionEvent: a touch, handed to views' touch handlers.
namespace Android.Views
{
    /// <summary>
    /// Carries no action or coordinates, unlike Android's MotionEvent, which has both.
    /// </summary>
    public sealed class MotionEvent : Java.Lang.Object
    {
    }
}
