// Stands in for Android.Text.SpannableString, ISpanned and SpanTypes: text with spans (the app's clickable links)
// over parts of it.
using System.Collections.Generic;

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public class SpannableString : Java.Lang.Object, ISpanned
    {
        private readonly string _text;

        public SpannableString(string source)
        {
            _text = source;
        }

        internal List<Java.Lang.Object> Spans { get; } = new List<Java.Lang.Object>();

        public int Length()
        {
            return _text.Length;
        }

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            Spans.Add(what);
        }

        public override string ToString()
        {
            return _text;
        }
    }

    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
    }
}
