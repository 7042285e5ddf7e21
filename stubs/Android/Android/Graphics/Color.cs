// Stands in for Android.Graphics.Color (an ARGB colour) and the text style enums of Android.Graphics.
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        public static readonly Color Black = new Color(unchecked((int)0xff000000));
        public static readonly Color Red = new Color(unchecked((int)0xffff0000));

        public Color(int argb)
        {
            Argb = argb;
        }

        public int Argb { get; }

        // "#rrggbb" or "#aarrggbb".
        public static Color ParseColor(string colorString)
        {
            // Accepts only hex forms, while Android's ParseColor also takes names such as "red".
            var value = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber);
            return new Color((int)(colorString.Length == 7 ? value | 0xff000000 : value));
        }
    }

    public class Typeface : Java.Lang.Object
    {
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
    }

    [System.Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        StrikeThruText = 16,
    }

    public class Rect : Java.Lang.Object
    {
    }
}
