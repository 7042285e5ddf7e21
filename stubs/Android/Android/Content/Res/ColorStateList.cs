// Stands in for Android.Content.Res.ColorStateList: a colour of the app's values.
namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
        internal ColorStateList(Android.Graphics.Color color)
        {
            DefaultColor = color;
        }

        public Android.Graphics.Color DefaultColor { get; }
    }
}
