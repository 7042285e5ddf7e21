// Stands in for Android.Text.Html: HTML as the text it shows (tags dropped, <br> and </p> as line breaks,
// entities decoded).
using System.Net;
using System.Text.RegularExpressions;

namespace Android.Text
{
    public static class Html
    {
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var text = Regex.Replace(source ?? "", @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            return new SpannableString(WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", "")));
        }

        public static ISpanned FromHtml(string source, IImageGetter imageGetter, ITagHandler tagHandler)
        {
            return FromHtml(source, FromHtmlOptions.ModeLegacy);
        }

        public interface IImageGetter
        {
        }

        public interface ITagHandler
        {
        }
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
    }
}
