// Stands in for Android.Widget.Filter and IFilterable: filters an adapter's rows by a text; the stand-in runs
// PerformFiltering and PublishResults at once, on the UI thread.
using Java.Lang;

namespace Android.Widget
{
    public abstract class Filter : Object
    {
        public void InvokeFilter(ICharSequence constraint)
        {
            PublishResults(constraint, PerformFiltering(constraint));
        }

        protected abstract FilterResults PerformFiltering(ICharSequence constraint);

        protected abstract void PublishResults(ICharSequence constraint, FilterResults results);

        public class FilterResults : Object
        {
            public Object Values { get; set; }

            public int Count { get; set; }
        }
    }

    public interface IFilterable
    {
        Filter Filter { get; }
    }
}
